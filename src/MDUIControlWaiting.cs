/*
 * Panel that hides itself once showDuration seconds have passed since Show(true); a _startTime of
 * -1 means no timer is running.
 */
using UnityEngine;

public class MDUIControlWaiting : MDUIControl
{
	public UILabel labelWaiting;
	public float showDuration;
	private float _startTime;
	void Start () 
	{
	}

	// Update is called once per frame
	void Update () 
	{
		if(_startTime != -1 && Time.time >= _startTime + showDuration)
		{
			Show(false);
		}
	}

    public override void Show(bool b)
    {
        base.Show(b);
		
		if(b)
		{
			_startTime = Time.time;
		}	
		else
		{
			_startTime = -1;
		}
		
    }

	void OnClose()
	{
		Show(false);
	}
}
