// Stand-in for NGUI: UIWidget, UILabel (+UILabel.Effect), UISprite, UISlicedSprite, UITexture.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color { get; set; } = Color.white;
    public virtual Material material { get; set; }
    // Size in units of the widget's scale; a plain widget is one unit.
    public virtual Vector2 relativeSize { get { return Vector2.one; } }
    public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline }
    string mText = "";
    public string text { get { return mText; } set { mText = value ?? ""; } }
    public string processedText { get { return mText; } }
    public UIFont font { get; set; }
    public Effect effectStyle { get; set; }
    public Color effectColor { get; set; } = Color.black;
    public Vector2 effectDistance { get; set; } = Vector2.one;
    // Printed size in units of the label's scale (the font size): longest line in characters by line count.
    public override Vector2 relativeSize
    {
        get
        {
            string[] lines = mText.Split('\n');
            int w = 0;
            foreach (string l in lines) w = System.Math.Max(w, l.Length);
            return new Vector2(w, lines.Length);
        }
    }
}

public class UISprite : UIWidget
{
    public UIAtlas atlas { get; set; }
    public string spriteName { get; set; }
}

public class UISlicedSprite : UISprite { }

public class UITexture : UIWidget { }
