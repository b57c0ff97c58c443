/*
 * Runs one strategy object's skill on the MDActor of the same GameObject. StartStrategy sets
 * faction, position, direction and target. It then plays the skill at once if Start has run, or
 * defers it to Start otherwise. Update asks the strategy manager to destroy this object once the
 * actor's current skill has stopped playing.
 */
using UnityEngine;

public class MDStrategy : MonoBehaviour {
	public enum	Strategy_Type
	{
		None,
		Thunder,
		Wind,
		Fire,
		Bomb,
		AddHealth,
		Protecter,
		Ice,
		ThunderDark,
	}

	public	enum	Strategy_TargetType
	{
		None,
		Actor,
		Background,
	}


	private MDActor _attachActor;
	public	Strategy_Type		strategyType;
	public	float				speed;
	public	bool				needTarget;
	public	Strategy_TargetType	targetType;
	public	bool				friend;
	public	MDSkill				skill;

	private	Vector3				_direction;
	private	Vector3				_startPos;
	private	FACTION				_faction;
	private MDActor				_targetObject;

	/// <summary>
	/// _started and toPlay together cover StartStrategy being called before Start, as happens right
	/// after instantiation.
	/// </summary>
	private	bool				_started = false;
	private	bool				toPlay = false;

	void Awake()
	{
		_attachActor = this.gameObject.GetComponent<MDActor>();
	}


	// Use this for initialization
	void Start () 
	{
		_started = true;
		if (toPlay)
		{
			StartSkill();
		}

	}
	
	// Update is called once per frame
	void Update ()
	{
		if (_attachActor.CurrentSkill != null && !_attachActor.CurrentSkill.IsPlaying())
		{
			MDHelper.GetStrategyManager().DestoryStrategy(this);
		}
	}

	public	virtual	void	StartStrategy(FACTION faction, MDActor target, Vector3 pos, Vector3 dir)
	{
		_attachActor.SetFaction(faction);
		_faction = faction;
		_startPos = pos;
		_direction = dir;
		_targetObject = target;
		
		transform.position = pos;
		
		if (_started)
		{
			StartSkill();
		}
		else
		{
			toPlay = true;
		}
	}

	public	void	StartSkill()
	{
		DoSkill(skill);
	}

	public void	DoSkill(MDActor target, Vector3 pos)
	{
		_targetObject = target;
		_startPos = pos;
		DoSkill(skill);
	}
	
	/// <summary>
	/// A null skill returns early, leaving the actor's current skill and state as they were.
	/// </summary>
	public void	DoSkill(MDSkill skill)
	{
		if (skill == null)
		{
			return ;
		}
		skill.SetTarget(_targetObject, _startPos);
		skill.PlaySkill();
		_attachActor.CurrentSkill = skill;
		_attachActor.actorState.State = ACTOR_STATE.ATTACK;
	}

}
