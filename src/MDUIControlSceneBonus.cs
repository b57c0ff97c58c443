/*
 * Runs the bonus-level HUD. It shows the money count with an animation and the remaining time on a
 * slider. Two tip objects stay visible until the player first presses either side button; after
 * that a saved flag keeps them hidden on every later show.
 */
using UnityEngine;
public class MDUIControlSceneBonus : MDUIControl
{
	public UILabel labelMoney;
	public UISlider sliderTime;
	public GameObject tipObjectLeft;
	public GameObject tipObjectRight;
	/// <summary>
	/// Cached copy of the saved guide flag, loaded in Init. Once it is true, button presses skip
	/// both the save and the tip refresh.
	/// </summary>
	private bool _guide_bonusLevel_Button;
	// Use this for initialization
	private void Start()
	{
	}
	// Update is called once per frame
	private void Update()
	{
	}
	public void OnBtnRightPress()
	{
		if (!_guide_bonusLevel_Button) {
			_guide_bonusLevel_Button = true;
			// Saving the flag before UpdateUI matters because UpdateUI reads the saved value, not
			// this field, to decide whether the tips show.
			PreviewLabs.PlayerPrefs.SetBool("guide_bonusLevel_Button", true);
			UpdateUI();
		}
	}
	public void OnBtnLeftPress()
	{
		if (!_guide_bonusLevel_Button) {
			_guide_bonusLevel_Button = true;
			PreviewLabs.PlayerPrefs.SetBool("guide_bonusLevel_Button", true);
			UpdateUI();
		}
	}
	public void OnBtnRightRelease()
	{
	}
	public void OnBtnLeftRelease()
	{
	}
	public void UpdateMoney(int money)
	{
		labelMoney.text = money.ToString();
		labelMoney.GetComponent<Animation>().Play();
	}
	public void UpdateTime(float percent)
	{
		// The slider shows time left, so 0.25 elapsed gives a slider value of 0.75.
		sliderTime.sliderValue = 1.0f - percent;
	}
	private void OnPause()
	{
		MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_PAUSE);

		Pause();
	}
	public void Pause()
	{
		MDHelper.GetGameManager().Pause();
		MDHelper.GetUIManager().uiControlPause.SetRestartVisible(false);
		MDHelper.GetUIManager().uiControlPause.Show(true);
	}

	public override void Show(bool b)
	{
		base.Show(b);
		// Init zeroes the money label and reloads the cached flag before the tips are refreshed,
		// so each show starts from the saved state.
		Init();
		UpdateUI();
	}
	public void Init()
	{
		labelMoney.text = "0";
		_guide_bonusLevel_Button = PreviewLabs.PlayerPrefs.GetBool("guide_bonusLevel_Button");
	}
	void UpdateUI()
	{
		if(PreviewLabs.PlayerPrefs.GetBool("guide_bonusLevel_Button") == false){
			tipObjectLeft.SetActive(true);
			tipObjectRight.SetActive(true);
		}else{
			tipObjectLeft.SetActive(false);
			tipObjectRight.SetActive(false);
		}
	}
}
