using UnityEngine;

public partial class MDAwardManager : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
    /// <summary>
    /// Holds no behaviour, only the fields id and finished.
    /// </summary>
    public class Award
    {
        AWARD_ID id;
        bool finished;
    }
}

public enum AWARD_ID
{
}
