/*
 * Deactivates or destroys its GameObject once time seconds of game time have passed since it was
 * last enabled, checked every half second.
 */
using UnityEngine;
using System.Collections;

public class MDAutoDestory : MonoBehaviour 
{
    public float time = 0;
    public bool onlyDeactive = false;
    float _startTime =0;
	// Use this for initialization
    void Start()
    {
        _startTime = MDGameManager.timeGame;
    }
    void OnEnable()
    {
        _startTime = MDGameManager.timeGame;
        // Each enable restarts both the clock and the check, so the actual lifetime rounds up to
        // the next 0.5 s check.
        StartCoroutine("CheckIfAlive");
    }
    
    IEnumerator CheckIfAlive()
    {
        while(true){
            yield return new WaitForSeconds(0.5f);
            if(MDGameManager.timeGame - _startTime >= time){
                if(onlyDeactive){
                    gameObject.SetActive(false);
                }else{
                    Object.Destroy(gameObject);
                }
                break;
            }
        }
    }
}
