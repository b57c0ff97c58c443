/*
 * Tutorial overlay that darkens the screen around a rectangular focus area and performs the taught
 * action when the user clicks. SetFocus stores the focus position (truncated to whole units), size
 * and tutorial event, and Show lays out the sprites from them through UpdateFocus, so SetFocus
 * must come first, as ShowFocus and ShowFocus2 do. Four sprites cover the screen outside the
 * focus, while spriteMid and the light objects mark the focus itself. OnUserClick acts on the
 * stored event, then hides the overlay and resumes the game unless the event is MP.
 */
using UnityEngine;

public class MDUIControlTeach : MDUIControl {
	public enum TEACH_EVENT
	{
		None = 0,
		Shoot_Dir,
		Shoot_Actor,
		Build_Actor,
		Distance_Power,
		MP,
		Score,
	}
	
	public GameObject spriteLeft;
	public GameObject spriteRight;
	public GameObject spriteTop;
	public GameObject spriteBottom;
	
	public GameObject spriteMid;
	public GameObject objLight;
	public GameObject spriteLight1;
	public GameObject spriteLight2;
		
	public Vector2 focusSize;
	
	Vector3 focusPosition = Vector3.zero;
	TEACH_EVENT teachEvent;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SetFocus(Vector3 pos, Vector2 size, TEACH_EVENT e)
	{
		focusPosition = pos;
		focusPosition.x = (int)focusPosition.x;
		focusPosition.y = (int)focusPosition.y;
		focusSize = size;
		teachEvent = e;
	}
	
	public override void Show (bool b)
	{
		base.Show(b);
		
		UpdateFocus(focusPosition);
	}
	
	public void ShowFocus(Vector3 pos, Vector2 size, TEACH_EVENT e)
	{
		SetFocus(pos, size, e);
		this.Show (true);
	}
	
	public void ShowFocus2(Vector3 pos, Vector2 size, TEACH_EVENT e)
	{
		// The world position is placed on spriteMid and read back as its local position,
		// converting it into the overlay's local space.
		spriteMid.transform.position = pos;
		
		pos = spriteMid.transform.localPosition;
		SetFocus(pos, size, e);
		this.Show (true);
	}
	
	void UpdateFocus(Vector3 pos)
	{
		// A zero focus size means no hole: only spriteRight is shown, scaled to the full screen
		// and placed at minus half the width.
		if(focusSize == Vector2.zero)
		{
			objLight.SetActive(false);
			spriteMid.gameObject.SetActive(false);
			spriteLeft.gameObject.SetActive(false);
			spriteRight.gameObject.SetActive(true);
			spriteBottom.gameObject.SetActive(false);
			spriteTop.gameObject.SetActive(false);
			
			Vector3 s = new Vector3(ResolutionFix.currentWidth, ResolutionFix.currentHeight, 1f);
			
			Vector3 p = new Vector3(-ResolutionFix.currentWidth/2f, 0f, 0f);
			spriteRight.transform.localPosition = p;
			spriteRight.transform.localScale = s;
			return;
		}
		else
		{
			objLight.SetActive(true);
			spriteMid.gameObject.SetActive(true);
			spriteLeft.gameObject.SetActive(true);
			spriteRight.gameObject.SetActive(true);
			spriteBottom.gameObject.SetActive(true);
			spriteTop.gameObject.SetActive(true);
		}
		
		// The layout treats local coordinates as centred on the screen. Example with a 960x640
		// screen, focus at (100, 50) and size (200, 100): left sprite at x 0 with width 480, right
		// sprite at x 200 with width 280, bottom sprite at (100, 0) with width 200 and height 320,
		// top sprite at (100, 100) with width 200 and height 220.
		Vector2 halfSize = focusSize/2f;
		Vector3 scale = new Vector3(1f, 1f, 1f);
		Vector3 position = new Vector3(pos.x, pos.y, 0f);
		scale.x = (float)focusSize.x;
		scale.y = (float)focusSize.y;
		spriteMid.transform.localPosition = position;
		spriteMid.transform.localScale = scale;
		
		objLight.transform.localPosition = position;
		spriteLight1.transform.localScale = scale;
		// The inner light sprite is 2 units smaller in each direction than the outer one.
		scale.x = (float)(focusSize.x-2);
		scale.y = (float)(focusSize.y-2);
		spriteLight2.transform.localScale = scale;
		
		position.x = pos.x - halfSize.x;
		position.y = (float)0;
		// Widths and heights are clamped to at least 0.01, so a focus at or past the screen edge
		// leaves a tiny positive scale.
		scale.x = (float)Mathf.Max(ResolutionFix.currentWidth/2f + position.x, 0.01f);
		scale.y = ResolutionFix.currentHeight;
		spriteLeft.transform.localPosition = position;
		spriteLeft.transform.localScale = scale;
		
		position.x = pos.x + (focusSize.x-halfSize.x);
		position.y = (float)0;
		scale.x = (float)Mathf.Max(ResolutionFix.currentWidth/2f - position.x, 0.01f);
		scale.y = ResolutionFix.currentHeight;
		spriteRight.transform.localPosition = position;
		spriteRight.transform.localScale = scale;
		
		
		position.x = pos.x;
		position.y = (float)(pos.y - halfSize.y);
		// Bottom and top strips span between the left and right sprites, which equals the focus
		// width.
		scale.x = (int)(spriteRight.transform.localPosition.x - spriteLeft.transform.localPosition.x);
		scale.y = Mathf.Max(0.01f, ResolutionFix.currentHeight/2f + position.y);
		spriteBottom.transform.localPosition = position;
		spriteBottom.transform.localScale = scale;
		
		position.x = pos.x;
		position.y = (float)(pos.y+(focusSize.y-halfSize.y));
		scale.x = (int)(spriteRight.transform.localPosition.x - spriteLeft.transform.localPosition.x);
		scale.y = Mathf.Max(ResolutionFix.currentHeight/2f - position.y, 0.01f);
		spriteTop.transform.localPosition = position;
		spriteTop.transform.localScale = scale;
	}
	
	void OnUserClick()
	{
		bool hasEvent = false;
		if (teachEvent == TEACH_EVENT.Shoot_Dir)
		{
			MDGameManager.pauseTime = 0f;
		} 
		else if (teachEvent == TEACH_EVENT.Build_Actor)
		{
			MDHelper.GetUIManager().GetSceneUI().BuildActor(0);
		}
		else if (teachEvent == TEACH_EVENT.Shoot_Actor)
		{
			// The tutorial shot aims and fires at the last actor in the opponent spawner's list;
			// with an empty or null list the shot is skipped.
			MDActorSpawner aSpawner = MDHelper.GetOpponentActorSpawner();
			var actorList = aSpawner.GetActorList();
			if (actorList != null && actorList.Count > 0)
			{
				MDHelper.GetHero().AutoAim();
				MDHelper.GetHero().ShootActor(actorList[actorList.Count-1]);
			}
		}
		else if (teachEvent == TEACH_EVENT.MP)
		{
			// The MP step advances the level's MDLevelTech and keeps the overlay open without
			// resuming the game.
			hasEvent = true;
			MDLevel level = MDHelper.GetGameManager().GetCurrentLevel ();
			if (level != null)
			{
				MDLevelTech levelTech = level.GetComponent<MDLevelTech>();
				if(levelTech != null)
				{
					levelTech.DoNext();
				}
			}
		}
		
		if (hasEvent == false)
		{
			gameObject.SetActive(false);
			
			MDHelper.GetGameManager().Resume();
		}
		
	}

}
