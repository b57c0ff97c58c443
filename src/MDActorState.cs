/*
 * Per-actor state record whose State setter stamps _stateTime with MDGameManager.timeGame, so time
 * spent in a state can be measured; assigning the same state again restarts that time. StateEX
 * carries no timestamp. Both properties are virtual so subclasses such as MDActorState_Shield can
 * react to transitions.
 */
using UnityEngine;

public class MDActorState : MonoBehaviour 
{
    public float _healthLeft = 0;
    public float _energy = 0;
    public Vector3 _moveDirection = Vector3.zero;
    public Vector3 _localEulerAngles = Vector3.zero;
    public Vector3 _position = Vector3.zero;
    public float _moveSpeed = 0;
    protected ACTOR_STATE _state = ACTOR_STATE.STAND;
    protected ACTOR_STATE_EX _stateEX = ACTOR_STATE_EX.NONE;
    public float _stateTime = 0;
    public float armor = 0;
    public float armorHeroAttack = 0;
    public virtual ACTOR_STATE State
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
            _stateTime = MDGameManager.timeGame;
        }
    }
    public virtual ACTOR_STATE_EX StateEX
    {
        get
        {
            return _stateEX;
        }
        set
        {
            _stateEX = value;
        }
    }
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
