/*
 * Drives the hero in the bonus level: each frame while the round is running, Update reads
 * left/right input from the arrow keys or touched UI buttons, then moves the hero sideways and
 * clamps it between the two spawn x positions. InitHero must run first, since it fetches the
 * MDActor that every other step uses. The round ends, freezing Update, when HitBomb kills the hero
 * or Victory plays the win animation. AddMoney keeps a running total and pushes it to the bonus
 * UI.
 */
using UnityEngine;

public class MDHeroBonus : MonoBehaviour
{
	RaycastHit _hit = new RaycastHit();
	float _moveSpeed;

	MDActor _attachActor;

	int _totalMoney;
	bool _end;

	bool _leftPress;
	bool _rightPress;

	// Use this for initialization
	void Awake()
	{
		_totalMoney = 0;
		_end = false;
	}

	void Start()
	{
	}

	void OnDestory()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// Once a bomb or victory sets _end, the hero takes no more input or movement.
		if(_end == true) {
			return;
		}

		UpdateInput();
		UpateMove();
	}

	public void InitHero()
	{
		_attachActor = GetComponent<MDActor>();
		_moveSpeed = 0;
		_end = false;

		_attachActor.Stand (false);

		InitAvator ();
	}

	public void PressLeft(bool press)
	{
		_leftPress = press;
	}

	public void PressRight(bool press)
	{
		_rightPress = press;
	}

	void UpdateInput()
	{
		if(_attachActor.actorState.State == ACTOR_STATE.DIE) {
			return;
		}

		// Flags are rebuilt from scratch each frame, so values set through PressLeft or PressRight
		// last only until the next UpdateInput while the actor is alive.
		_leftPress = false;
		_rightPress = false;

		if(Input.GetKey(KeyCode.LeftArrow)) {
			_leftPress = true;
		}
		if(Input.GetKey(KeyCode.RightArrow)) {
			_rightPress = true;
		}

		Camera uiCamera = MDHelper.GetUICamera();

		for(int i=0;i<Input.touchCount;i++) {
			Touch touch = Input.touches[i];
			if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
				
				Ray ray = uiCamera.ScreenPointToRay(touch.position);
				int layer = LayerMask.NameToLayer("UIBackground");
				// Only colliders on the UIBackground layer are tested, and a button counts by its
				// GameObject name.
				if (Physics.Raycast(ray, out _hit, Mathf.Infinity, 1 << layer)) {
					if(_hit.collider.gameObject.name == "Button - Left") {
						_leftPress = true;
					}
					else if(_hit.collider.gameObject.name == "Button - Right") {
						_rightPress = true;
					}
				}
			}
		}
	}

	void UpateMove()
	{
		if(_attachActor.actorState.State == ACTOR_STATE.DIE) {
			return;
		}

		// Both buttons held, or neither, count as a stop.
		if(_leftPress == true && _rightPress == false) {
			GoLeft();
		}
		else if(_leftPress == false && _rightPress == true) {
			GoRight();
		}
		else {
			Stop();
		}

		if(_moveSpeed != 0) {
			// The signed speed scales the right vector, so -15 moves left; at 60 fps one frame
			// moves 15/60 = 0.25 units.
			gameObject.transform.position += MDHelper.g_vecDirRight * _moveSpeed * Time.deltaTime;

			if(gameObject.transform.position.x <= MDGameManager.redSpawnPosition) {
				Vector3 pos = gameObject.transform.position;
				pos.x = MDGameManager.redSpawnPosition;
				gameObject.transform.position = pos;
			}
			if(gameObject.transform.position.x >= MDGameManager.blackSpawnPosition) {
				Vector3 pos = gameObject.transform.position;
				pos.x = MDGameManager.blackSpawnPosition;
				gameObject.transform.position = pos;
			}
		}
	}

	public void GoLeft()
	{
		float old = _moveSpeed;
		_moveSpeed = -15.0f;

		// Walk and SetDirection run only when the speed changes, not on every frame the button is
		// held.
		if (old != _moveSpeed) {
			_attachActor.SetDirection (MDHelper.g_vecDirLeft);
			_attachActor.Walk ();
		}
	}

	public void GoRight()
	{
		float old = _moveSpeed;
		_moveSpeed = 15.0f;

		if (old != _moveSpeed) {
			_attachActor.SetDirection (MDHelper.g_vecDirRight);
			_attachActor.Walk ();
		}
	}

	public void Stop()
	{
		// Unlike GoLeft and GoRight, this calls Stand every time, including each idle frame.
		_moveSpeed = 0;

		_attachActor.Stand (false);
	}

	public void AddMoney(int money)
	{
		_totalMoney += money;

		ShowText (money);

		MDHelper.GetUIManager ().uiControlSceneBonus.UpdateMoney (_totalMoney);

	}

	public int GetMoney()
	{
		return _totalMoney;
	}

	public void HitBomb(int bomb)
	{
		_attachActor.DoDead ();
		_end = true;

		// Tells the current bonus level it finished with a false flag.
		MDHelper.GetGameManager ().GetCurrentLevelBonus ().SetFinishFlag (false);
	}

	void InitAvator()
	{
		string heroType = MDHelper.GetPlayer().GetHeroType();
		string avatorType = MDHelper.GetPlayer().GetCurrentAvatorType();

		EquitAvator(heroType, avatorType);
	}

	public void EquitAvator(string heroType, string avatorType)
	{
		MDActorAvator.tagAvatorInfo avatorInfo = MDHelper.GetHeroAvatorInfo(heroType, avatorType);

		// A null lookup leaves the bone colours as they are.
		if(avatorInfo != null) {
			foreach(MDActorAvator.tagAvatorBoneInfo boneInfo in avatorInfo.avatorBoneInfo) {
				_attachActor.boneAnimation.SetBoneColor(boneInfo.boneName, boneInfo.color, 1.0f);
			}
		}
	}

	public void Victory()
	{
		_attachActor.boneAnimation.Play ("Win");

		_end = true;
	}

	public bool IsFinished()
	{
		return _end;
	}

	public void ShowText(int money)
	{
		// The floating number uses a yellow tint, from RGB 208, 210, 79 divided by 255, and is
		// tied to the hero's actor.
		MDHelper.GetScoreHudManager ().AddScoreText (money.ToString (), new Color (208.0f/255.0f, 210.0f/255.0f, 79.0f/255.0f), 0.6f, false, _attachActor, 2.0f);
	}
}
