/*
 * Honor exchange window. OnExchange reads the honor amount and diamond cost from the sender's
 * MDUIHonorInfo, asks the player to buy, and reports success or failure in a localized message
 * box.
 */
using UnityEngine;

public class MDUIControlHonor : MDUIControl
{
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
	
	void OnClose() {
		Show(false);
	}
	
	void OnExchange(GameObject sender) {
		MDUIHonorInfo info = sender.GetComponent<MDUIHonorInfo>();
		if(info != null)
		{
			if(MDHelper.GetPlayer().BuyHonor(info.honorCount, info.costDiamond)) {
				MDHelper.GetUIManager().ShowMessageBoxLocalize("Exchange Honor", "Exchange succeed");
			} else {
				MDHelper.GetUIManager().ShowMessageBoxLocalize("Exchange Honor", "Exchange failed");
			}
		}
	}
}
