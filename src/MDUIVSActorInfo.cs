/*
 * Holds inspector references to a face texture, a victory object, and name and honors labels; its
 * Start and Update are empty, so it has no logic of its own.
 */
using UnityEngine;

public class MDUIVSActorInfo : MonoBehaviour {

    public UITexture textureFace;
    public GameObject victoryObject;
    public UILabel labelName;
    public UILabel labelHonors;

    //---------------------------------------------------------------------------------------------------
    void Start() {

    }

    //---------------------------------------------------------------------------------------------------
    void Update() {

    }
}
