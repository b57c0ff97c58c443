/*
 * Shows a tip string on a label and reacts when the sibling MDAutoControl raises DeadEvent: with a
 * restore string set, that string goes back on the label; otherwise the whole object is
 * deactivated. Init hooks OnFinish to DeadEvent, and both Awake and SetDuration call it.
 * SetDuration gives the control a new time and resets it.
 */
using UnityEngine;

public class MDUITipContent : MonoBehaviour {

    public UILabel labelContent;
    MDAutoControl _autoControl;
    /// <summary>
    /// Text put back on the label when the control finishes; null or empty means hide instead. It
    /// is never cleared here, so it is reused on every later finish.
    /// </summary>
    string _strRestoreContent;

    //---------------------------------------------------------------------------------------------------
    void Awake() {

        Init();
    }

    //---------------------------------------------------------------------------------------------------
    void Init() {

        // The null check keeps the subscription to a single one, whichever of Awake or SetDuration
        // calls Init first; later calls do nothing.
        if (_autoControl == null) {

            _autoControl = GetComponent<MDAutoControl>();
            _autoControl.DeadEvent += OnFinish;
        }
    }

    //---------------------------------------------------------------------------------------------------
    void Start() {

    }

    //---------------------------------------------------------------------------------------------------
    void Update() {

    }

    //---------------------------------------------------------------------------------------------------
    public void SetTip(string content) {

        labelContent.text = content;
    }

    //---------------------------------------------------------------------------------------------------
    public void SetRestoreContent(string str) {

        _strRestoreContent = str;
    }

    //---------------------------------------------------------------------------------------------------
    public void SetDuration(float f) {

        // Calling Init here lets SetDuration work even if it runs before Awake.
        Init();

        if(_autoControl != null) {

            _autoControl.time = f;
            _autoControl.Reset();
        }
    }

    //---------------------------------------------------------------------------------------------------
    void OnFinish(MDAutoControl p) {

        // Example: with restore text "Ready" the label shows "Ready" and the object stays active;
        // with none set, the object is hidden.
        if(string.IsNullOrEmpty(_strRestoreContent)) {

            gameObject.SetActive(false);

        } else {

            SetTip(_strRestoreContent);
        }
    }
}
