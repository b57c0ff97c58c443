/*
 * Pools floating coin-bonus UI widgets. A caller passes an amount and a world target. The widget
 * is placed over the target on the UI camera, shown and restarted.
 */
using UnityEngine;
using System.Collections.Generic;

public class MDCoinBonusFXManager : MonoBehaviour {
	
	public GameObject coinBonusPrefab;
	public GameObject coinBonusParent;
	
	private List<MDUICoinBonus> _lstCoinBonus = new List<MDUICoinBonus>();
	
	public Camera gameCamera;
	public Camera uiCamera;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// Reuses the first pooled widget whose MDAutoControl is no longer alive. Otherwise it creates
	/// one under coinBonusParent and keeps it for later reuse.
	/// </summary>
	public MDUICoinBonus CreateCoinBonus(int money, Transform target) 
	{
		MDUICoinBonus com = null;
		foreach(var c in _lstCoinBonus)
		{
			if(!c.GetComponent<MDAutoControl>().isAlive())
			{
				com = c;
				break;
			}
		}
		if(com==null)
		{
			GameObject obj = NGUITools.AddChild(coinBonusParent, coinBonusPrefab);
			com = obj.GetComponent<MDUICoinBonus>();
			_lstCoinBonus.Add(com);
		}
		//init position...
		Vector3 toScreen = gameCamera.WorldToViewportPoint(target.position);
		// Maps through viewport space so the game-camera position lands at the same screen spot on
		// the UI camera. The local position is then floored to whole units.
		com.gameObject.transform.position = uiCamera.ViewportToWorldPoint(toScreen);
		Vector3 p = com.gameObject.transform.localPosition;
		p.x = Mathf.FloorToInt(p.x);
		p.y = Mathf.FloorToInt(p.y);
		com.gameObject.transform.localPosition = p;
		
		com.Show(money);
		com.GetComponent<MDAutoControl>().Reset();
		return com;
	}
}
