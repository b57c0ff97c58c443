/*
 * A two-button confirmation dialog. ShowMessage fills in the title and content, pops the box in
 * with a scale tween and stores a callback. OnOK and OnClose hide the box and pass true or false
 * to that callback.
 */
using UnityEngine;

public class MDUIComfirmBox : MonoBehaviour {

	public UILabel labelTitle;
	public UILabel labelContent;

	public delegate void ComfirmDelegate(bool bOK);
	public event ComfirmDelegate ComfirmEvent;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void ShowMessage(string title, string content, ComfirmDelegate d)
	{
		labelTitle.text = title;
		labelContent.text = content;
		
		this.Show(true);
		// Assigning with = replaces any earlier callback, so only the latest caller is notified.
		this.ComfirmEvent = d;
	}

	private void OnOK()
	{
		// The box is hidden before the callback runs, so the callback can show it again with a new
		// message.
		this.Show(false);
		
		if (this.ComfirmEvent != null) {
			this.ComfirmEvent(true);			
		}
	}
	
	private void OnClose()
	{
		this.Show(false);
		
		if (this.ComfirmEvent != null) {
			this.ComfirmEvent(false);			
		}
	}
	
	public void Show(bool b)
	{
		if (b) {
			this.gameObject.SetActive(true);
			
			this.gameObject.GetComponent<TweenScale>().Reset();
			this.gameObject.GetComponent<TweenScale>().Play(true);
		} else {
			this.gameObject.SetActive(false);
		}
	}
}
