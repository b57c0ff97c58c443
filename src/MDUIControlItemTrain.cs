/*
 * Holds references to the name, description, attribute and cost labels of an item training window,
 * on top of the MDUIControl base.
 */
using UnityEngine;

public class MDUIControlItemTrain : MDUIControl
{
	
	public UILabel labelName;
	public UILabel labelDesc;
	public UILabel labelAtrribute1;
	public UILabel labelAtrribute2;
	public UILabel labelCost;
	public UILabel labelCostCoin;
	public UILabel labelCostDaimond;
	
	#region Game Object Refs
	#endregion
	
	#region MonoBehaviour Functions.
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	#endregion
	
	void UpdateUI() {
		
	}
}
