/*
 * Refreshes an actor's face icon from the actor and tune types set on it. The Icon child's sprite
 * comes from the actor info, and the Tune child is hidden or shown with its Icon2 sprite taken
 * from the tune info. Nothing here calls UpdateUI, so it must be called after these fields change.
 */
using UnityEngine;

public class MDActorFaceIcon : MonoBehaviour
{
    public ACTOR_TYPE actorType;
    public TUNE_TYPE tuneType;
	// Use this for initialization
	void Start () 
    {
	}

    // Update is called once per frame
    void Update()
    {
    }
    public void UpdateUI()
    {
        Transform tBG = transform.FindChild("Icon");
        if (tBG != null && actorType != ACTOR_TYPE.None)
        {
            UISprite sprite = tBG.GetComponent<UISprite>();
            sprite.spriteName = MDHelper.GetActorInfoManager().GetActorInfo(actorType).spriteName;
        }

        Transform tTune = transform.FindChild("Tune");
        if (tuneType == TUNE_TYPE.None)
        {
            tTune.gameObject.SetActive(false);
        }
        else
        {
            tTune.gameObject.SetActive(true);
            if (tTune != null)
            {
                Transform tProgress = tTune.transform.FindChild("Icon2");
                UISprite sprite = tProgress.GetComponent<UISprite>();
                sprite.spriteName = MDHelper.GetTuneManager().GetTuneInfo(tuneType).icon;
            }
        }
    }
}
