using UnityEngine;

/// <summary>
/// Holds the HUD slider prefab assigned in the inspector. It has no behaviour.
/// </summary>
public class MDHudSlider : MonoBehaviour
{
	public GameObject  hudSliderPrefab;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
}
