/*
 * Shows one confirmation message at a time and queues any that arrive while it is visible. SetTip
 * either displays the text and delegate at once or appends them to a first-in, first-out list.
 * OnOK moves to the next queued entry through CheckShow, hides the object when the list is empty,
 * then reports true to the delegate that belonged to the message just confirmed.
 */
using System.Collections.Generic;
using UnityEngine;

public class MDUITipContentComfirm : MonoBehaviour {

    public UILabel labelContent;
    public delegate void ComfirmDelegate(bool bOK);
    public event ComfirmDelegate ComfirmEvent;

    /// <summary>
    /// Pending messages, oldest first; each one replaces the shown text only after OK.
    /// </summary>
    List<tagContentInfo> _lstContentInfo = new List<tagContentInfo>();

    //---------------------------------------------------------------------------------------------------
    void Start() {

    }
    
    //---------------------------------------------------------------------------------------------------
    void Update() {

    }

    //---------------------------------------------------------------------------------------------------
    void OnOK() {

        // The handler is captured before CheckShow swaps in the next entry's delegate, so the
        // callback that fires belongs to the confirmed message, not the next one.
        ComfirmDelegate handler = ComfirmEvent;
        if(!CheckShow()) {

            gameObject.SetActive(false);
        }

        if(handler != null) {

            handler(true);
        }
    }

    //---------------------------------------------------------------------------------------------------
    public void SetTip(string content, ComfirmDelegate d, bool clear = false) {

        // SetTip does not activate the object itself. With clear true, the shown text and delegate
        // are replaced, but entries already queued stay in the list.
        if(gameObject.activeSelf && !clear) {

            tagContentInfo info = new tagContentInfo();
            info.str = content;
            info.d = d;
            _lstContentInfo.Add(info);

        } else {

            labelContent.text = content;
            // Assigning the event replaces every previous subscriber instead of adding one.
            ComfirmEvent = d;
        }
    }

    //---------------------------------------------------------------------------------------------------
    bool CheckShow() {

        // Returns true only when a queued entry was loaded onto the label.
        bool b = false;

        if(_lstContentInfo.Count > 0) {

            tagContentInfo info = _lstContentInfo[0];
            _lstContentInfo.RemoveAt(0);
            labelContent.text = info.str;
            ComfirmEvent = info.d;
            b = true;
        }

        return b;
    }

    /// <summary>
    /// Pairs a queued message with the callback that runs when it is confirmed.
    /// </summary>
    public class tagContentInfo {

        public string str;
        public ComfirmDelegate d;
    }
}
