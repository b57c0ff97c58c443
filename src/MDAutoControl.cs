/*
 * Times out a GameObject: Start or Reset begins the timer, Update calls DoDead once time seconds
 * of game time have passed, and DoDead raises DeadEvent and then deactivates, destroys or leaves
 * the object according to type.
 */
using UnityEngine;

// 規定された時間に応じて、OBJを消したり、消失したりする制御コンポネント。
public class MDAutoControl : MonoBehaviour 
{
    public enum CONTROL_TYPE{
        Dispear,
        Destroy,
        DoNothing,
    }
    public CONTROL_TYPE type;
    // 一定時間後に破棄
    public float time = 0.0f;
    // 破棄開始時間
    float startTime = -1;
    public delegate void DeadDelegate(MDAutoControl p);
    public event DeadDelegate DeadEvent;

	// Use this for initialization
	void Start () 
    {
        Reset();
	}
	
	// Update is called once per frame
	void Update () 
    {
        if(startTime != -1 && MDGameManager.timeGame >= startTime + time){
            DoDead();
        }
	}
    
    // called when time out
    void DoDead()
    {
        startTime = -1;
        if(DeadEvent != null){
            DeadEvent( this );
        }
        if(type == CONTROL_TYPE.Dispear){
            gameObject.SetActive( false );
            this.enabled = false;
        }else if(type == CONTROL_TYPE.Destroy){
            GameObject.DestroyObject( gameObject );
        }
    }
    
    /// <summary>
    /// Restarts the timer and reactivates the object, which lets a Dispear object be reused.
    /// </summary>
    public void Reset()
    {    
        startTime = MDGameManager.timeGame;
        this.enabled = true;
        gameObject.SetActive( true );
    }
    
    public bool isAlive()
    {
        return (startTime != -1);
    }
}
