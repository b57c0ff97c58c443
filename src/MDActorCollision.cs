/*
 * Caches the MDActor on the parent transform in Awake so that a collider object can report its
 * owning actor.
 */
using UnityEngine;


public class MDActorCollision : MonoBehaviour 
{

    private MDActor _attachActor;

 
	void Awake () {
        _attachActor = transform.parent.GetComponent<MDActor>();

	}
	
	void Start () {
	}
	
	void Update () {

	}

    public MDActor GetActor()
    {
        return _attachActor;
    }

}
