/*
 * Empty component: its Start and Update do nothing, so it adds no behaviour of its own.
 */
using UnityEngine;

public class MDUITipText : MonoBehaviour {

    //---------------------------------------------------------------------------------------------------
    void Start() {

    }

    //---------------------------------------------------------------------------------------------------
    void Update() {

    }
}
