// Stand-in for NGUI: NGUITools, UIRoot, ByteReader, Localization.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent) { return AddChild(parent, null); }
    // A clone of prefab (or a new empty object) under parent: parent's layer, zero position, identity rotation, unit scale, active.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) : new GameObject("GameObject");
        if (go == null) return null;
        if (parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = new Vector3(1f, 1f, 1f);
            go.layer = parent.layer;
        }
        if (!go.activeSelf) go.SetActive(true);
        return go;
    }

    // The first T on go or its parents.
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            T c = t.gameObject.GetComponent<T>();
            if ((Object)c != null) return c;
        }
        return null;
    }

    public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
    public static void Broadcast(string funcName) { Broadcast(funcName, null); }
    // BroadcastMessage(funcName, param) to the hierarchy of every root object.
    public static void Broadcast(string funcName, object param)
    {
        foreach (GameObject go in Engine.AllGameObjects().Where(g => g.transform.parent == null).ToList())
            if (go != null) go.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
    }
}

public class ByteReader
{
    readonly string mText;
    public ByteReader(byte[] bytes) { mText = bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); }
    public ByteReader(TextAsset asset) { mText = asset == null || asset.text == null ? "" : asset.text.TrimStart('\uFEFF'); }

    // "key = value" lines; blank lines, lines starting with "//" and lines without '=' are skipped;
    // key and value are trimmed and "\n" in a value becomes a newline. A later key wins.
    public Dictionary<string, string> ReadDictionary()
    {
        var dict = new Dictionary<string, string>();
        foreach (string raw in mText.Split('\n'))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("//")) continue;
            int eq = line.IndexOf('=');
            if (eq < 0) continue;
            string key = line.Substring(0, eq).Trim();
            if (key.Length > 0) dict[key] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
        }
        return dict;
    }
}

public class Localization : MonoBehaviour
{
    static Localization mInstance;
    // The scene's Localization, or a new persistent "_Localization" object holding one.
    public static Localization instance
    {
        get
        {
            if (mInstance == null) mInstance = Object.FindObjectOfType(typeof(Localization)) as Localization;
            if (mInstance == null)
            {
                GameObject go = new GameObject("_Localization");
                Object.DontDestroyOnLoad(go);
                mInstance = go.AddComponent<Localization>();
            }
            return mInstance;
        }
    }
}
