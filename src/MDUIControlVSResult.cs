/*
 * Shows the end screen of a two-player network match. The local hero is loaded from a victory or
 * defeat prefab and the opponent gets the opposite outcome. Both are placed in slots chosen by
 * whether the local side is player 1, then dressed in their avatars. Only the retry button on the
 * local side can signal Retry, and SetOtherLeft marks the opponent's button. Clear destroys the
 * spawned heroes both before each showing and on close.
 */
using UnityEngine;

public class MDUIControlVSResult : MDUIControl
{
	/// <summary>
	/// Kept so Clear can destroy the spawned hero objects.
	/// </summary>
	private MDUIAvatorControl avatorControlOther;
	private MDUIAvatorControl avatorControlMe;	
	
	/// <summary>
	/// Slot 1 is player 1's side whichever player is local; spriteBtn1 is that side's button.
	/// </summary>
	public Transform play1Transform;
	public Transform play2Transform;
	
	/// <summary>
	/// Prefab names are loaded from Resources under "Prefabs/".
	/// </summary>
	public string prefabHeroMaleVictory;
	public string prefabHeroMaleDefeat;
	public string prefabHeroFemaleVictory;
	public string prefabHeroFemaleDefeat;
	
	public UISlicedSprite spriteBtn1;
	public UISlicedSprite spriteBtn2;
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	public void ShowResult(bool victory)
	{
		// Destroys heroes from an earlier result so repeated calls do not stack models.
		Clear();
		
		this.gameObject.SetActive(true);
		
		MDNetworkManager pMDNetworkManager = MDHelper.GetNetworkManager();
		
		GameObject heroObjMe = null;
		GameObject heroObjOther = null;
		
		string prefaeStrMe = string.Empty;
		string strOther = string.Empty;
		
		// Any hero type other than "Female" uses the male prefabs.
		if(MDHelper.GetPlayer().GetHeroType() == "Female")
		{
			if(victory)
			{
				prefaeStrMe = prefabHeroFemaleVictory;
			}
			else
			{
				prefaeStrMe = prefabHeroFemaleDefeat;
			}
		}
		else
		{
			if(victory)
			{
				prefaeStrMe = prefabHeroMaleVictory;
			}
			else
			{
				prefaeStrMe = prefabHeroMaleDefeat;
			}
		}	

		heroObjMe = (GameObject)Resources.Load("Prefabs/" + prefaeStrMe, typeof(GameObject));
		
		// The opponent gets the opposite prefab: with victory true and a female opponent,
		// prefabHeroFemaleDefeat is used.
		if(pMDNetworkManager.GetOtherHeroType() == "Female")
		{
			if(victory)
			{
				strOther = prefabHeroFemaleDefeat;
			}
			else
			{
				strOther = prefabHeroFemaleVictory;
			}
		}
		else
		{
			if(victory)
			{
				strOther = prefabHeroMaleDefeat;
			}
			else
			{
				strOther = prefabHeroMaleVictory;
			}
		}	
		
		heroObjOther = (GameObject)Resources.Load("Prefabs/" + strOther, typeof(GameObject));
		
		
		// As player 1, the local hero goes in slot 1 and button 1 offers a rematch while button 2
		// shows "Not ready"; the else branch mirrors this.
		if(pMDNetworkManager.IsPlayer1())
		{
			GameObject heroObj = NGUITools.AddChild(play1Transform.gameObject, heroObjMe);
			GameObject heroObj2 = NGUITools.AddChild(play2Transform.gameObject, heroObjOther);
			
			heroObj.SetActive(true);
			heroObj2.SetActive(true);
			

			// Both heroes sit at z = -1 inside their slot.
			heroObj.transform.localPosition = new Vector3(0, 0, -1.0f);
			heroObj2.transform.localPosition = new Vector3(0, 0, -1.0f);
			
			avatorControlMe = heroObj.GetComponent<MDUIAvatorControl>();
			avatorControlMe.EquitAvator(MDHelper.GetPlayer().GetHeroType(), MDHelper.GetPlayer().GetCurrentAvatorType());

			avatorControlOther = heroObj2.GetComponent<MDUIAvatorControl>();
			avatorControlOther.EquitAvator(pMDNetworkManager.GetOtherHeroType(), pMDNetworkManager.GetOtherHeroAvator());
			
			spriteBtn1.spriteName = "Actor_Select_VS_Again";
			spriteBtn2.spriteName = "Not ready";
		}
		else
		{
			GameObject heroObj = NGUITools.AddChild(play1Transform.gameObject, heroObjOther);
			GameObject heroObj2 = NGUITools.AddChild(play2Transform.gameObject, heroObjMe);
			
			heroObj.SetActive(true);
			heroObj2.SetActive(true);	
			
			heroObj.transform.localPosition = new Vector3(0, 0, -1.0f);
			heroObj2.transform.localPosition = new Vector3(0, 0, -1.0f);
			
			avatorControlOther = heroObj.GetComponent<MDUIAvatorControl>();
			avatorControlOther.EquitAvator(pMDNetworkManager.GetOtherHeroType(), pMDNetworkManager.GetOtherHeroAvator());	

			
			
			avatorControlMe = heroObj2.GetComponent<MDUIAvatorControl>();
			avatorControlMe.EquitAvator(MDHelper.GetPlayer().GetHeroType(), MDHelper.GetPlayer().GetCurrentAvatorType());	
			
			spriteBtn2.spriteName = "Actor_Select_VS_Again";
			spriteBtn1.spriteName = "Not ready";
		}
	}
	
	
	/// <summary>
	/// Removes the heroes, hides the screen and returns the game to the menu state.
	/// </summary>
	void OnClose()
	{
		Clear();
		
		this.gameObject.SetActive(false);
		MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.menu;
	}
	
	/// <summary>
	/// Acts only when the local side is player 1: it sends the Retry state and marks button 1 as
	/// ready. OnRetry2 is the mirror for player 2.
	/// </summary>
	void OnRetry1()
	{
		MDNetworkManager pMDNetworkManager = MDHelper.GetNetworkManager();
		
		if(pMDNetworkManager.IsPlayer1())
		{	
			MDHelper.GetNetworkManager().SetNetworkState(MDNetworkManager.NETWORK_STATE.Retry);
			
			spriteBtn1.spriteName = "Got ready";
		}
	}
	
	void OnRetry2()
	{
		MDNetworkManager pMDNetworkManager = MDHelper.GetNetworkManager();
		
		if(!pMDNetworkManager.IsPlayer1())
		{	
			MDHelper.GetNetworkManager().SetNetworkState(MDNetworkManager.NETWORK_STATE.Retry);
			
			spriteBtn2.spriteName = "Got ready";
		}
	}
	
	void Clear()
	{
		if(avatorControlOther != null)
		{
			Destroy(avatorControlOther.gameObject);
			avatorControlOther = null;
		}	
		
		if(avatorControlMe != null)
		{
			Destroy(avatorControlMe.gameObject);
			avatorControlMe = null;
		}
	}	
	
	
	/// <summary>
	/// When the screen is visible, shows the "left" sprite on the opponent's button, which is
	/// button 2 for player 1 and button 1 otherwise.
	/// </summary>
	public void SetOtherLeft()
	{
		if(this.gameObject.activeSelf)
		{	
			MDNetworkManager pMDNetworkManager = MDHelper.GetNetworkManager();
		
			if(pMDNetworkManager.IsPlayer1())
			{	
				spriteBtn2.spriteName = "Actor_Select_VS_Left";
			}
			else
			{
				spriteBtn1.spriteName = "Actor_Select_VS_Left";
			}		
		}
	}
}
