/*
 * Holds inspector-assigned references to the hero's aim objects, energy and health sliders, money
 * and count labels, camera, weapon slot and victory panel, for other code to read.
 */
using UnityEngine;

public class MDHeroProp : MonoBehaviour
{
	public GameObject				aimLine;
	public GameObject				aimPrivot;

	public UISlider					sliderEnergy;
	public UISlider					sliderHealth;
	public UISlider					sliderHealth2;

	public MDUIEnergyProgress       energyProgress;

	public Camera					mainCamera;

	public MDUIItemSlot				weaponItemSlot;

	public UILabel					labelMoney;

	public UILabel					labelEnemyCount;
	public UILabel					labelMyActorCount;

	public UIPanel					victoryPanel;

	// Use this for initialization
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
	}
}
