/*
 * At Start, pushes a left- or right-anchored object outward horizontally when the screen is wider
 * than the base aspect ratio. With gameWidth set, the ratio used is capped at width_max divided by
 * the base height.
 */
using UnityEngine;

public class MDUIWallControl : MonoBehaviour {

    public enum ACHOR {

        left = 0,
        right,
        top,
        bottom,
    };

    public ACHOR anchor;
    public bool gameWidth;

    void Start () {

        float _fScreenWidth = Screen.width;
        float _fScreenHeight = Screen.height;
        float _fAspectRatio = _fScreenWidth / _fScreenHeight;

        if (gameWidth) _fAspectRatio = Mathf.Min(ResolutionFix.width_max / ResolutionFix.m_fBaseHeight, _fScreenWidth / _fScreenHeight);

        float _fAspectRatioDif = ResolutionFix.m_fBaseWidth / ResolutionFix.m_fBaseHeight;

        if (_fAspectRatioDif < _fAspectRatio) {

            // Example: a base ratio of 1.5 and a screen ratio of 2.0 give a factor of about 1.333,
            // so x of 300 becomes 400, capped at width_max; top and bottom anchors are left
            // unchanged.
            float _fDaoPi = _fAspectRatio / _fAspectRatioDif;
            Vector3 v = transform.localPosition;

            if (anchor == ACHOR.left || anchor == ACHOR.right)
                v.x = Mathf.Min(ResolutionFix.width_max, v.x * _fDaoPi);

            transform.localPosition = v;
        }
    }
    
//---------------------------------------------------------------------------------------------------
    void Update () {
	
	}
}
