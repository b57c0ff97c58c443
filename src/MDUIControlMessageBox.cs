using UnityEngine;

public class MDUIControlMessageBox : MDUIControl {
  //-------------------------------------------------------------------------
  public UILabel labelTitle;
  public UILabel labelContent;
  
  //-------------------------------------------------------------------------
  public delegate void ComfirmDelegate(bool bOK);
  public event ComfirmDelegate ComfirmEvent;
  
  //-------------------------------------------------------------------------
  // Use this for initialization
  void Start () {
  }
  
  // Update is called once per frame
  void Update () {
  }
  
  public void ShowMessage(string title,string content)
  {
    // Clearing the event makes a plain message carry no callback from an earlier ShowMessage2.
    ComfirmEvent = null;
    labelTitle.text = title;
    labelContent.text = content;
    
    Show(true);
  }
  
  public void ShowMessage2(string title,string content,ComfirmDelegate d)
  {
    // The handler is replaced, not added, so only the latest ShowMessage2 handler
    // runs on close.
    ComfirmEvent = d;
    labelTitle.text = title;
    labelContent.text = content;
    
    Show(true);
  }
  
  /// <summary>
  /// Hides before calling back so a handler can open another box. Closing always reports true.
  /// </summary>
  void OnClose()
  {
    Show(false);
    
    if(ComfirmEvent != null)
    {
      ComfirmEvent(true);
    }
  }
  
  public override void Show(bool b)
  {
    base.Show(b);
    if(b)
    {
      // Resetting first replays the scale-in animation from its start on every show.
      gameObject.GetComponent<TweenScale>().Reset();
      gameObject.GetComponent<TweenScale>().Play(true);
    }
  }
}
