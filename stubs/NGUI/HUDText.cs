// Stand-in for the NGUI HUDText add-on: HUDText, HUDRoot, UIFollowTarget.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
    public struct Entry { public string text; public Color color; public float stay; public bool overlay; }
    // Every Add, in order (what the add-on would show as floating text).
    public readonly List<Entry> entries = new List<Entry>();
    public void Add(object obj, Color c, float stayDuration, bool overlay)
    {
        entries.Add(new Entry { text = obj == null ? "" : obj.ToString(), color = c, stay = stayDuration, overlay = overlay });
    }
}

public class HUDRoot : MonoBehaviour
{
    public static new GameObject go;   // hides the engine stand-in's internal Component.go
    void Awake() { go = gameObject; }
}

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Vector2 offset;
}
