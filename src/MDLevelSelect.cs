/*
 * Configures one small level button from an MDLevel. It picks a boss or normal background, and for
 * an unlocked level shows the localized title and a star sprite matching the record. For a locked
 * level it shows the lock and hides the title and stars.
 */
using UnityEngine;

public class MDLevelSelect : MonoBehaviour {

	public MDLevel level;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetLevel(MDLevel l)
	{	
		level = l;
		
		Transform stars = gameObject.transform.FindChild("Stars");
		UILabel title = gameObject.transform.FindChild("Caption").GetComponent<UILabel>();
		UISlicedSprite lockSprite = gameObject.transform.FindChild("Locked").GetComponent<UISlicedSprite>();
		UILabel recordScore = gameObject.transform.FindChild("RecordScore").GetComponent<UILabel>();
		UISlicedSprite background = gameObject.transform.FindChild("Background").GetComponent<UISlicedSprite>();
		
		UISlicedSprite starSprite = null;

		// The Stars child is optional; the other four child lookups are used without null checks.
		if (stars != null) {
			starSprite = stars.GetComponent<UISlicedSprite>();
		}

		if (level.bossLevel) {
			background.spriteName = "Level_Small_Background1";
		} else {
			background.spriteName = "Level_Small_Background";
		}
		
		if (level.Locked) {
			lockSprite.gameObject.SetActive(true);
			title.gameObject.SetActive(false);
			if (starSprite != null) {
				starSprite.gameObject.SetActive(false);
			}
		} else {
			lockSprite.gameObject.SetActive(false);			
			title.gameObject.SetActive(true);
			title.text = MDHelper.LoadString(level.levelName);
			
			if (starSprite != null) {
				starSprite.gameObject.SetActive(true);
				
				string spriteName;
				
				// recordStars of 1 to 3 picks Star1 to Star3; 0, negative values or anything above
				// 3 all fall through to Star0.
				if (level.recordStars == 3) {
					spriteName = "Star3";
				} else if (level.recordStars == 2) {
					spriteName = "Star2";
				} else if (level.recordStars == 1) {
					spriteName = "Star1";
				} else {
					spriteName = "Star0";
				}
				
				starSprite.spriteName = spriteName;
			}
		}
	}
	
	private void OnClick()
	{
	}
}
