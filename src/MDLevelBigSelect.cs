/*
 * A clickable entry for one big level. UpdateLevelBig looks up levelBigIndex in the level manager
 * and shows a lock sprite and grey caption when the level is locked. OnClick either explains the
 * unlock requirement in a message box, or stores the choice in preferences, selects the level and
 * marks the matching tutorial task done.
 */
using UnityEngine;

public class MDLevelBigSelect : MonoBehaviour {

	public int levelBigIndex;
	public MDLevelBig levelBig;

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void UpdateLevelBig()
	{		
		// An out-of-range index keeps whatever levelBig was already assigned.
		if (levelBigIndex < MDHelper.GetLevelManager().arrLevelBig.Length) {
			levelBig = MDHelper.GetLevelManager().arrLevelBig[levelBigIndex];
		}
		
		if (levelBig == null) {
			return;
		}
		
		UILabel title = gameObject.transform.FindChild("Caption").GetComponent<UILabel>();
		UISlicedSprite lockSprite = gameObject.transform.FindChild("Locked").GetComponent<UISlicedSprite>();
		UITexture icon = gameObject.transform.FindChild("Texture").GetComponent<UITexture>();
		
		if (levelBig.Locked) {
			lockSprite.gameObject.SetActive(true);
			title.color = new Color(0.7372549f, 0.7372549f, 0.7372549f, 1f);
		} else {
			lockSprite.gameObject.SetActive(false);
			title.color = Color.white;
		}
	}

	private void OnClick()
	{
		if (levelBig.Locked) {
			string str = MDHelper.LoadString("unlock_level_tip");
			// The localized tip format gets unlockStars and the localized name of the dependency
			// level as its first and second arguments.
			string strTip = string.Format(str, levelBig.unlockStars, MDHelper.LoadString(levelBig.dependLevelBigName));
			MDHelper.GetUIManager().ShowMessageBox(MDHelper.LoadString("Unlock"), strTip);
			return;
		}
		
		string unlockIndex = PreviewLabs.PlayerPrefs.GetString("levelbig_unlock_index");
		// Clears the stored unlock marker once the player opens the level it names.
		if (unlockIndex == levelBig.levelName) {
			PreviewLabs.PlayerPrefs.SetString("levelbig_unlock_index", string.Empty);
		}
		
		// Remembers the most recently picked big level by its name.
		PreviewLabs.PlayerPrefs.SetString("levelbig_last_index", levelBig.levelName);
		UpdateLevelBig ();
		MDHelper.GetLevelManager().SelectLevelBig(levelBig);

		// The task is written only on the first selection; later clicks find it already finished.
		if ( ! MDHelper.GetTaskManager().GetTaskFinished(MDTaskManager.TASK_ID.Select_Level_Big)) {
			MDHelper.GetTaskManager().SetTaskFinished(MDTaskManager.TASK_ID.Select_Level_Big, true);			
		}
	}
}
