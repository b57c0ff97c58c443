/*
 * Holds the HUD prefabs and exposes the last awakened instance through a static field.
 * CreateActorHud turns a HUD type into one of those prefabs and instantiates it under the HUD
 * root.
 */
using UnityEngine;

public class MDActorPrefabProp : MonoBehaviour {
	public GameObject prefabHudText;
	public GameObject prefabHudHealthy;
	public GameObject prefabHudEnergy;
	public GameObject prefabActorHud;
	
	public GameObject prefabActorHudOne;
	public GameObject prefabActorHudOneTune;
	public GameObject prefabActorHudTwo;
	public GameObject prefabActorHudTwoTune;
	
	public GameObject prefabActorHudOneBig;
	public GameObject prefabActorHudOneTuneBig;
	public GameObject prefabActorHudTwoBig;
	public GameObject prefabActorHudTwoTuneBig;
	
	public GameObject prefabActorHudTwoBigBoss;
	/// <summary>
	/// Set in Awake, so CreateActorHud callers need this component to have woken up first.
	/// </summary>
	public static MDActorPrefabProp go;
	
	
	void Awake()
	{
		go = base.gameObject.GetComponent<MDActorPrefabProp>();
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Returns null when the type has no case here or the matching prefab field is unassigned.
	/// Otherwise NGUITools.AddChild creates the instance under HUDRoot.go.
	/// </summary>
	public GameObject CreateActorHud(MDActor.ACTOR_HUD_TYPE type)
	{
		
		GameObject hudPrefab = null;
		
		GameObject prefab = null;
		
		switch(type)
		{
		case MDActor.ACTOR_HUD_TYPE.One:
			prefab = prefabActorHudOne;
			break;
		case MDActor.ACTOR_HUD_TYPE.OneTune:
			prefab = prefabActorHudOneTune;
			break;
		case MDActor.ACTOR_HUD_TYPE.Two:
			prefab = prefabActorHudTwo;
			break;
		case MDActor.ACTOR_HUD_TYPE.TwoTune:
			prefab = prefabActorHudTwoTune;
			break;
		case MDActor.ACTOR_HUD_TYPE.OneBig:
			prefab = prefabActorHudOneBig;
			break;
		case MDActor.ACTOR_HUD_TYPE.OneTuneBig:
			prefab = prefabActorHudOneTuneBig;
			break;
		case MDActor.ACTOR_HUD_TYPE.TwoBig:
			prefab = prefabActorHudTwoBig;
			break;
		case MDActor.ACTOR_HUD_TYPE.TwoTuneBig:
			prefab = prefabActorHudTwoTuneBig;
			break;
		case MDActor.ACTOR_HUD_TYPE.TwoBigBoss:
			prefab = prefabActorHudTwoBigBoss;
			break;
		default:
		break;
		}
		
		if(prefab!=null)
		{
			hudPrefab = NGUITools.AddChild(HUDRoot.go, prefab);
		}
		
		
		return hudPrefab;
	}
}
