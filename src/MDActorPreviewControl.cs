/*
 * Turns an actor into a preview: it shifts and scales the actor, hides its health and energy bars,
 * then loops either through named animations or through the actor's skills. In skill mode nothing
 * plays until a target has been supplied through SetTargetActor. Both modes share _currentIndex
 * and _animationTime, and both are timed against MDGameManager.timeGame.
 */
using UnityEngine;


public class MDActorPreviewControl : MonoBehaviour{
	
	public float preViewScale;
	public Vector3 offset;
	MDActor _attachActor = null;
	public string[] animationList;
	public float animationInterval;
	public bool playSkill;
	
	void Start () {
		_attachActor = base.gameObject.GetComponent<MDActor>();
		base.gameObject.transform.position += offset;
		_attachActor.transform.localScale *= preViewScale;
		if(_attachActor.healthyHud!=null)
		{
			_attachActor.healthyHud.gameObject.SetActive(false);
		}
		
		if(_attachActor.energyHud!=null)
		{
			_attachActor.energyHud.gameObject.SetActive(false);
		}
		
		// Starting at -1 means the first advance lands on index 0.
		_currentIndex = -1;
		
		if(playSkill == true)
		{
			PlayNextSkill();
		}
		else
		{
			PlayNextAnimation();
		}
		
		_animationTime = MDGameManager.timeGame;
	}
	
	float _animationTime = 0;
	int _currentIndex = 0;
	string _currentName;
	MDSkill _currentSkill = null;
	MDActor _targetActor = null;
	public void SetTargetActor(MDActor actor)
	{
		_targetActor = actor;
	}
	
	void Update () {
		// Skill mode waits for a target; until SetTargetActor is called, the first skill that
		// Start tried to play is retried here.
		if(playSkill == true && _targetActor!=null)
		{
			if(MDGameManager.timeGame > _animationTime + animationInterval)
			{
				PlayNextSkill();
			}
			else
			{
				// Between skills, a finished skill returns the actor to standing and clears its
				// current skill.
				if(_currentSkill!=null && _currentSkill.IsPlaying()==false)
				{
					_attachActor.Stand(false);
					_attachActor.CurrentSkill = null;
				}
			}
		}
		else if(!string.IsNullOrEmpty(_currentName))
		{
			
			// Index 0 is treated as the resting clip: the actor stays on it for animationInterval
			// before the next clip starts.
			if(_currentIndex == 0)
			{
				if(MDGameManager.timeGame > _animationTime + animationInterval)
				{
					PlayNextAnimation();
				}
			}
			else
			{
				
				// Any other clip runs to its end and then cross-fades back to animationList[0],
				// restarting the interval timer.
				if(_attachActor.boneAnimation.IsPlaying(_currentName)==false)
				{
					_attachActor.boneAnimation.CrossFade(animationList[0]);
					_animationTime = MDGameManager.timeGame;
					_currentIndex = 0;
				}
			}
		}
	}
	
	void PlayNextAnimation()
	{
		
		_currentIndex++;
		// Wraps to 1, not 0, so index 0 is never chosen by the wrap. With an empty list the index
		// ends at 1, nothing plays, and _currentName stays null, so Update does nothing.
		if(_currentIndex >= animationList.Length)
		{
			_currentIndex = 1;	
		}
		
		if(_currentIndex < animationList.Length)
		{
			_currentName = animationList[_currentIndex];
			_attachActor.boneAnimation.CrossFade(_currentName);
			_animationTime = MDGameManager.timeGame;
		}
	}
	
	void PlayNextSkill()
	{
		if(_targetActor == null)
		{
			return;	
		}
		_currentIndex++;
		// Unlike animations, skills wrap back to index 0.
		if(_currentIndex >= _attachActor.skills.Length)
		{
			_currentIndex = 0;	
		}
		
		if(_currentIndex < _attachActor.skills.Length)
		{

			
			_currentSkill = _attachActor.skills[_currentIndex];
			_attachActor.CurrentSkill = _currentSkill;
			_currentSkill.SetTarget(_targetActor, _targetActor.GetHeartPosition());
			_currentSkill.PlaySkill();
			
			_attachActor.actorState.State = ACTOR_STATE.ATTACK;
			
			
			_animationTime = MDGameManager.timeGame;
		}
	}
}
