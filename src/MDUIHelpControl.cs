/*
 * Shows a localized tutorial tip under a scroll panel and updates it whenever the panel reports a
 * new index. Indices out of range leave the text unchanged.
 */
using UnityEngine;

public class MDUIHelpControl : MonoBehaviour 
{
	public MDUIScrollPanelControl scrollPanelControl;
	public UILabel labelTips;
	public string[] tutorialTips;
	
	// Use this for initialization
	void Start () 
	{
		scrollPanelControl.ScrollChangeEvent += OnScrollChange;
		// Requires at least one entry in tutorialTips.
		labelTips.text = MDUILocalization.instance.LoadString(tutorialTips[0]);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	void OnScrollChange(int index)
	{
		if (index >= 0 && index < tutorialTips.Length)
		{
			string str = tutorialTips[index];
			str = MDUILocalization.instance.LoadString(str);
			labelTips.text = str;
		}
	}
	
	void Reset()
	{
		scrollPanelControl.SetScrollIndex(0, false);
	}
}
