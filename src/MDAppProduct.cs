/*
 * Holds a purchasable product's display data plus per-platform variants, picks a variant for a
 * platform, and writes the top-level name and price strings into two child labels.
 */
using UnityEngine;

public class MDAppProduct : MonoBehaviour
{
	public string productIdentifier;
	public string productName;
	public string productPriceString;
	public float productPrice;
	public tagProductInfo[] pruductInfos;
	
	void Start () 
	{
	}
	
	void Update () 
	{
	}
	
	[System.Serializable]
	public enum PlatformType
	{
		All = 0,
		IPhone = 1,
		Android = 2
	}
	
	[System.Serializable]
	public class tagProductInfo
	{
		public PlatformType platform = PlatformType.All;
		public string productIdentifier;
		public string productName;
		public string productPriceString;
		public float productPrice;
		
	}
	
	public tagProductInfo GetProductInfo(PlatformType type)
	{
		tagProductInfo info = null;
		foreach (tagProductInfo item in pruductInfos) {
			// The first entry that matches the requested platform or is marked All wins, so an All
			// entry placed earlier shadows a platform-specific one; null comes back when nothing
			// matches.
			if (item.platform == type || item.platform == PlatformType.All) {
				info = item;
				break;
			}
		}
		return info;
	}
	
	public void UpdateProduct()
	{		
		// Expects children named UILabelName and UILabelPrice, and writes the top-level fields,
		// not those of a tagProductInfo entry.
		transform.FindChild ("UILabelName").GetComponent<UILabel> ().text = productName;
		transform.FindChild ("UILabelPrice").GetComponent<UILabel> ().text = productPriceString;
	}
}
