// Stand-in for NGUI: UIPanel, UIDrawCall (+UIDrawCall.Clipping), UIGrid, UICenterOnChild, UIAnchor, UIAtlas, UIFont, UIInput.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

public class UIPanel : MonoBehaviour
{
    public UIDrawCall.Clipping clipping { get; set; }
    public Vector4 clipRange { get; set; }
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f, cellHeight = 200f;
    public int maxPerLine = 0;
    // Lays the active children out in rows of maxPerLine (0 = one row), cellWidth apart, rows cellHeight down.
    public void Reposition()
    {
        int i = 0;
        for (int c = 0; c < transform.childCount; c++)
        {
            Transform t = transform.GetChild(c);
            if (!t.gameObject.activeSelf) continue;
            int x = maxPerLine > 0 ? i % maxPerLine : i, y = maxPerLine > 0 ? i / maxPerLine : 0;
            t.localPosition = new Vector3(x * cellWidth, -y * cellHeight, t.localPosition.z);
            i++;
        }
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;
    public void Recenter() { }
}

public class UIAnchor : MonoBehaviour { }
public class UIAtlas : MonoBehaviour { }
public class UIFont : MonoBehaviour { }

public class UIInput : MonoBehaviour
{
    public UILabel label;
    public string defaultText { get; set; }
}
