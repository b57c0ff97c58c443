/*
 * Shifts the actor's bone animation sideways according to the screen's aspect ratio compared with
 * the base resolution. InitForSolution maps the screen width, expressed in base-height units, onto
 * the range from ResolutionFix.m_fBaseWidth to width_max. The actor moves by the full delta at
 * base width and not at all at width_max.
 */
using UnityEngine;

public class MDActorSolutionFix : MonoBehaviour {

    public float basePosition;

    public float delta;
	// Use this for initialization
	void Awake () 
	{
	}
	
	void Start () 
    {
	}

    void Update()
    {

    }

    void InitForSolution()
    {
        float dest = this.delta;
        float srcX = basePosition;
        MDActor actor = GetComponent<MDActor>();
        if (actor.direction.x > 0)
            srcX = 0 - srcX;
        float srcScreenWidth = Screen.width;
        float srcScreenHeight = Screen.height;
        float srcRatio = srcScreenWidth / srcScreenHeight;

        float destScreenRatio = ResolutionFix.width_max / ResolutionFix.m_fBaseHeight;
        float destBaseRatio = ResolutionFix.m_fBaseWidth / ResolutionFix.m_fBaseHeight;
        Vector3 pos = new Vector3(srcX, 0f, 5f);
        pos = actor.boneAnimation.transform.localPosition;

        Debug.Log(string.Format("Hero actor pos={0},{1},{2})", pos.x, pos.y, pos.z));

        // The effective width is the screen ratio divided by the base ratio, times the base width,
        // clamped to [base width, width_max]. A screen with the base ratio gives exactly the base
        // width.
        srcScreenWidth = Mathf.Min(ResolutionFix.width_max, (srcRatio / destBaseRatio) * ResolutionFix.m_fBaseWidth);
        srcScreenWidth = Mathf.Max(srcScreenWidth, ResolutionFix.m_fBaseWidth);
        // At base width the factor is 1 and x moves by delta; at width_max it is 0 and x stays
        // put. Widths in between interpolate linearly.
        pos.x = pos.x + ((srcScreenWidth - ResolutionFix.width_max) / (ResolutionFix.m_fBaseWidth - ResolutionFix.width_max)) * dest;
        actor.boneAnimation.transform.localPosition = pos;

    }

}
