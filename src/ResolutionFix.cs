/*
 * Fits a UI root and an orthographic camera to the screen's aspect ratio when the component
 * starts, against a 960x640 design size. Screens narrower than 3:2 enlarge the UI height and
 * camera size. Wider screens widen the static currentWidth instead, up to width_max.
 */
using UnityEngine;

public class ResolutionFix : MonoBehaviour
{
    public UIRoot m_UIRoot;

    public Camera m_MainCamera;

    public static float m_fBaseWidth = 960f;

    public static float m_fBaseHeight = 640f;

    public static float m_fBaseOrthographicSize = 9.6f;

    public static float width_max = 1138f;

#region UI真实缩放
    public static float currentWidth = 960f;
    public static float currentHeight = 640f;
    public static float screenWidth = 960f;
    public static float screenHeight = 640f;
#endregion
    void Start()
    {
        InitSolution();
    }

    void Update()
    {
    }

    void InitSolution()
    {
        float screenwidth = Screen.width;
        float screenheight = Screen.height;
        currentHeight = m_fBaseHeight;
        currentWidth = m_fBaseWidth;
        screenWidth = screenwidth;
        screenHeight = screenheight;

        // Screen aspect, capped at 1138/640 (about 1.778), so ultra-wide screens are treated as
        // 16:9.
        float rate = Mathf.Min(width_max / m_fBaseHeight, screenwidth / screenheight);

        float basenumber = m_fBaseWidth / m_fBaseHeight;

        if (basenumber > rate)
        {
            string aa = m_MainCamera.orthographicSize.ToString();

            Debug.Log("m_MainCamera.orthographicSiz = " + aa);
            // On 4:3, rate is 1.333, so manualHeight is 640*1.5/1.333, or 720.
            m_UIRoot.manualHeight = (int)(m_fBaseHeight * basenumber / rate);
            m_MainCamera.orthographicSize = (m_fBaseOrthographicSize) * basenumber / rate ;
        }
        else if (basenumber < rate)
        {
            // On 16:9, 960*1.778/1.5 gives about 1138.
            currentWidth = currentWidth * rate / basenumber;
            currentWidth = Mathf.Min(currentWidth, width_max);
        }
    }
}
