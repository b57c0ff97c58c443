/*
 * While showTip is true, shows a random localized tip, after a yellow hint heading, every Interval
 * seconds.
 */
using UnityEngine;
using System.Collections;

public class MDGameTipManager : MonoBehaviour 
{
	public string[] Tips ;

	public float Interval ;

	public bool showTip = false;

	// Use this for initialization
	void Start () 
	{
		this.StartCoroutine(this.ShowTip());
	}
	
	// Update is called once per frame
	void Update () 
	{

	}

	public IEnumerator ShowTip()
	{
		// showTip is checked only at Start and after each tip; setting it later does not restart
		// the loop.
		while(showTip)
		{
			yield return new WaitForSeconds(this.Interval);

			int index = Random.Range(0, Tips.Length );

			string Tip = Tips[index];

			string stip = MDHelper.LoadString(Tip);
			
			string Content = MDHelper.LoadString("Game Hint");

			Tip = "[FFFF00]" + Content + ":[-]" +stip;

			MDHelper.GetUIManager().uiControlBase.ShowTip(Tip);
		}
	}
}
