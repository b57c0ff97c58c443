using UnityEngine;

public class MDPrefabLoadInfo : MonoBehaviour {

	/// <summary>
	/// Prefabs listed here are only held as references by this component.
	/// </summary>
	public GameObject[] preLoadPrefab;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
