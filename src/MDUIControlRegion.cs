/*
 * Region picker. UpdateUI checks the box for the network manager's current region on Start.
 * OnCheckRegion maps the clicked button's GameObject name to a region and stores it in the network
 * manager. Any name not listed selects Auto.
 */
using UnityEngine;
using System.Collections.Generic;

public class MDUIControlRegion : MDUIControl
{
  public UICheckbox checkBoxAuto;
  public UICheckbox checkBoxEU;
  public UICheckbox checkBoxJapan;
  public UICheckbox checkBoxUS;
  public UICheckbox checkBoxAsia;
  public UICheckbox checkBoxChina;
  
  static Dictionary<string,int> cg;
    
  //-------------------------------------------------------------------------
  // Use this for initialization
  void Start()
  {
    UpdateUI();
  }

  // Update is called once per frame
  void Update()
  {
  }
  
  void UpdatePing()
  {
  }
  
  /// <summary>
  /// Only the matching checkbox is set.
  /// </summary>
  void UpdateUI()
  {
    // Regions without a case here leave every checkbox as it was.
    MDNetworkManager.REGION_TYPE regionType = MDHelper.GetNetworkManager().GetRegionType();
    switch(regionType)
    {
     case MDNetworkManager.REGION_TYPE.Auto:
      checkBoxAuto.isChecked = true;
      break;
     case MDNetworkManager.REGION_TYPE.Asia:
      checkBoxAsia.isChecked = true;
      break;
     case MDNetworkManager.REGION_TYPE.EU:
      checkBoxEU.isChecked = true;
      break;
     case MDNetworkManager.REGION_TYPE.US:
      checkBoxUS.isChecked = true;
      break;
     case MDNetworkManager.REGION_TYPE.Japan:
      checkBoxJapan.isChecked = true;
      break;
     case MDNetworkManager.REGION_TYPE.China:
      checkBoxChina.isChecked = true;
      break;
       
    }
  }
  
  void OnCheckRegion(GameObject sender)
  {
    MDNetworkManager.REGION_TYPE regionType;
    // Cases match the button objects' names in the scene; a renamed button falls through to Auto.
    switch(sender.name)
    {
     case "Button_Asia":
      regionType = MDNetworkManager.REGION_TYPE.Asia;
      break;
     case "Button_EU":
      regionType = MDNetworkManager.REGION_TYPE.EU;
      break;
     case "Button_Japan":
      regionType = MDNetworkManager.REGION_TYPE.Japan;
      break;
     case "Button_US":
      regionType = MDNetworkManager.REGION_TYPE.US;
      break;
     case "Button_China":
      regionType = MDNetworkManager.REGION_TYPE.China;
      break;
     default:
      regionType = MDNetworkManager.REGION_TYPE.Auto;
      break;
    }
    MDHelper.GetNetworkManager().SetRegionType(regionType);
  }
  
  void OnClose()
  {
    // Only this object is deactivated; the stored region stays as last set.
    gameObject.SetActive(false);
  }
}
