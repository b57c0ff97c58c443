using UnityEngine;

public class MDActorWallControl : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        Vector3 vec = transform.position;
        // Out of bounds means more than 5 units past either spawn x, or y outside -1 to 17.
        if(vec.x < MDGameManager.redSpawnPosition - 5 || 
           vec.x > MDGameManager.blackSpawnPosition + 5 ||
           vec.y < -1 ||
           vec.y > 17)
        {
            // The method name string has to match the receiver exactly.
            gameObject.SendMessage("DestoryByWall");
            // prevent message to be sent mul times
            enabled = false;
        }
	}
}
