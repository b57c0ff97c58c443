// Stand-in for NGUI: UIButtonMessage, UICheckbox, UISlider, UIScrollBar (+OnScrollBarChange), UIPopupList.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps only the value logic and callbacks of NGUI's button, checkbox, slider, scroll bar and
/// popup list: a click sends a message or toggles a checkbox, unchecking the rest of its radio
/// group, and setting a different value sends a change message or calls onChange.
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;      // null: the button's own object
    public string functionName;
    // NGUI's camera sends "OnClick" to the clicked object.
    void OnClick()
    {
        if (!enabled || string.IsNullOrEmpty(functionName)) return;
        GameObject t = target != null ? target : gameObject;
        t.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public class UICheckbox : MonoBehaviour
{
    public Transform radioButtonRoot;   // checkboxes sharing it form a radio group
    public GameObject eventReceiver;
    public string functionName = "OnActivate";
    bool mChecked;

    public bool isChecked { get { return mChecked; } set { Set(value); } }

    // A click toggles; a checked radio checkbox stays checked.
    void OnClick()
    {
        if (!enabled || (mChecked && radioButtonRoot != null)) return;
        Set(!mChecked);
    }

    void Set(bool state)
    {
        if (mChecked == state) return;
        if (state && radioButtonRoot != null)
        {
            var all = new List<UICheckbox>();
            Collect(radioButtonRoot, all);
            foreach (UICheckbox cb in all)
                if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
        }
        mChecked = state;
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
    }

    static void Collect(Transform t, List<UICheckbox> list)   // active or not
    {
        list.AddRange(t.gameObject.GetComponents<UICheckbox>());
        for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), list);
    }
}

public class UISlider : IgnoreTimeScale
{
    /// <summary>
    /// This stub never moves or resizes foreground, whereas NGUI's slider adjusts it to show the
    /// value.
    /// </summary>
    public Transform foreground;
    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";
    float mValue = 1f;
    // Clamped to 0..1; a change sends functionName(value) to eventReceiver.
    public float sliderValue
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == mValue) return;
            mValue = v;
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public class UIScrollBar : MonoBehaviour
{
    public delegate void OnScrollBarChange(UIScrollBar sb);
    public OnScrollBarChange onChange;
    float mValue;
    // Clamped to 0..1; a change calls onChange.
    public float scrollValue
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == mValue) return;
            mValue = v;
            if (onChange != null) onChange(this);
        }
    }
}

public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();
    public GameObject eventReceiver;
    public string functionName = "OnSelectionChange";
    string mSelection;
    // A change sends functionName(selection) to eventReceiver.
    public string selection
    {
        get { return mSelection; }
        set
        {
            if (mSelection == value) return;
            mSelection = value;
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, mSelection, SendMessageOptions.DontRequireReceiver);
        }
    }
}
