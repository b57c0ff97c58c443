/*
 * A tap-to-start screen: on any frame where mouse button 0 goes down, it records the play click
 * and sets the game state to level. TryOpen only logs progress at 3-second steps.
 */
using UnityEngine;
using System.Collections;

public class MDUIControlMenuNew : MDUIControl
{
  // Use this for initialization
  void Start()
  {
    
  }

  // Update is called once per frame
  void Update()
  {
    if(Input.GetMouseButtonDown(0))
    {
      OnClickPlay();
    }
  }

  void OnClickPlay()
  {
    MDMTAHelper.MTATrackCustomEvent(MDMTAHelper.KEY_BUTTON_CLICK_PLAY);
    MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.level;
  }
  
  IEnumerator TryOpen()
  {
    Debug.Log("TryOpen START");
    
    yield return new WaitForSeconds(3.0f);
    
    Debug.Log("TryOpen START2");
    
    // Eight 3-second waits in all, one before the loop and seven inside it, logging i from 0 to 6
    // over about 24 seconds.
    for(int i = 0 ; i < 7 ; ++i)
    {
      yield return new WaitForSeconds(3.0f);
      Debug.Log("TryOpen " + i);
    }
    
    Debug.Log("TryOpen END");
  }
}
