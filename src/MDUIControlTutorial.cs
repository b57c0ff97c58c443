/*
 * Paged tutorial panel: a scroll panel holds the pages, and OnScrollChange shows the matching tip
 * and swaps the Next button for Play on the last page. Play hides the panel, resumes the game and
 * asks the UI manager to destroy the tutorial.
 */
using UnityEngine;

public class MDUIControlTutorial : MDUIControl {
	public MDUIScrollPanelControl scrollPanelControl;
	public UILabel labelTips;
	public GameObject btnPlay;
	public GameObject btnNext;
	public string[] tutorialTips;
	
	// Use this for initialization
	void Start () {
		scrollPanelControl.ScrollChangeEvent += OnScrollChange;
		
		labelTips.text = tutorialTips[0];
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Show(bool b)
	{
		base.Show(b);
		if(b)
		{
			gameObject.GetComponent<TweenScale>().Reset();
			gameObject.GetComponent<TweenScale>().Play(true);
			
			btnNext.SetActive(true);
			btnPlay.SetActive(false);
			
			// Opening rewinds to page 0 with the Next button visible.
			scrollPanelControl.SetScrollIndex(0, false);
		}
		else
		{
		}
	}
	
	void OnPlay()
	{
		Show(false);
		
		MDHelper.GetGameManager().Resume();
		MDHelper.GetUIManager().DestoryTutorial();
	}
	
	void OnNext()
	{
		scrollPanelControl.Next();
	}
	
	void OnScrollChange(int index)
	{
		// Indexes without a tip keep the current label text.
		if(index >= 0 && index < tutorialTips.Length)
		{
			string tips = tutorialTips[index];
			labelTips.text = tips;
		}
		
		if(index == scrollPanelControl.itemCount -1)
		{
			btnPlay.SetActive(true);
			btnNext.SetActive(false);
		}
		else
		{
			btnPlay.SetActive(false);
			btnNext.SetActive(true);
		}
	}
}
