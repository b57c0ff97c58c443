using UnityEngine;

/// <summary>
/// Holds the HUD widget references for one actor, to be assigned in the editor. It has no logic of
/// its own.
/// </summary>
public class MDActorHud : MonoBehaviour {
	public GameObject background;
	public UISlider sliderHealthy;
	public UISlider sliderEnergy;
	public UISprite spriteTune;
	public GameObject tuneObject;
	public MDActor.ACTOR_HUD_TYPE hudType;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
