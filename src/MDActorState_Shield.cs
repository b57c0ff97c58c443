/*
 * While State is ATTACK, armor is swapped for armorWhenAttack, with the previous value held in
 * _armorBackup and restored when State leaves ATTACK.
 */
using UnityEngine;

public class MDActorState_Shield : MDActorState 
{
    public float armorWhenAttack = 0;
    float _armorBackup = 0;
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
    
    public override ACTOR_STATE State{
        get{
            return _state;
        }
        set{
            // Only the transition into ATTACK saves armor, so setting ATTACK again does not
            // overwrite the saved value.
            if(_state != ACTOR_STATE.ATTACK && value == ACTOR_STATE.ATTACK){
                _armorBackup = armor;
                armor = armorWhenAttack;
            }
            if(_state == ACTOR_STATE.ATTACK && value != ACTOR_STATE.ATTACK){
                armor = _armorBackup;
                _armorBackup = 0;
            }
            
            _state = value;
            _stateTime = MDGameManager.timeGame;
        }
    }
}
