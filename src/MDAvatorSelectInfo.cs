/*
 * Shows one selectable hero avatar: SetAvator stores the hero and avatar, sets the caption from
 * the localized avatar string and replaces the spawned avatar preview, while SetLock and ShowBuy
 * drive the lock sprite, buy button and diamond cost label.
 */
using UnityEngine;

public class MDAvatorSelectInfo : MonoBehaviour {

	public string heroType;
	public string avatorName;
	public UILabel caption;	
	public UISprite spriteLock;
	public UILabel labelCastDiamand;
	public GameObject btnBuy;

	private MDUIAvatorControl _heroAvator;
	
	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void DoSelectAvator()
	{
	}
	
	private void Clear()
	{
		if (_heroAvator != null) {
			Destroy(_heroAvator.gameObject);
			_heroAvator = null;
		}
	}
	
	public void SetAvator(string hero, string avator)
	{
		heroType = hero;
		avatorName = avator;
		caption.text = MDHelper.LoadString (avator);

		// Destroying the preview from an earlier call first keeps at most one preview child on
		// this object.
		Clear ();
		_heroAvator = MDHelper.CreateUIHeroAvator (gameObject, heroType, avatorName);

		if (_heroAvator != null) {
			// The preview is shrunk to 80% and moved to z -2 only when creation returned an
			// object.
			_heroAvator.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
			_heroAvator.transform.localPosition = new Vector3(0f, 0f, -2f);
		}
	}

	public void SetLock(bool b)
	{
		spriteLock.gameObject.SetActive (b);
		btnBuy.SetActive (b);
	}
	
	public void ShowBuy(int costDiamond)
	{
		labelCastDiamand.text = costDiamond.ToString ();
	}
}
