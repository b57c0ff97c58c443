/*
 * Shows an unlock dialog for a locked actor: its face, the stars still needed, the diamond price
 * and a hint chosen by the actor's item type. ShowActorInfo fills the labels, stores the type and
 * opens the window; OnUnlock uses the stored type to unlock, then opens the training panel and
 * closes itself.
 */
using UnityEngine;


public class MDUIControlActorUnlock : MDUIControl {
	public UILabel labelName;
	
	public UILabel labelUnlockStar;
	public UILabel labelDaimond;
	public UILabel labelUnlockAll;

	public UISprite spriteActorFace;
	public UISprite spriteLock;

	public GameObject objUnlockTip;
	public GameObject objUnlockTip2;
	
	private ACTOR_TYPE _actorType;
	private ITEM_TYPE _itemType;
	private int _daimondCount;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
    
	public override void Show(bool b)
	{
		base.Show(b);
		if (b)
		{
			base.gameObject.GetComponent<TweenScale>().Reset();
			base.gameObject.GetComponent<TweenScale>().Play(true);
		}
	}    
	private void OnClose()
	{
		Show(false);
	}    
	/// <summary>
	/// The star text is only written when stars remain; otherwise labelUnlockStar and objUnlockTip
	/// keep the state from a previous call.
	/// </summary>
	public void ShowActorInfo(ACTOR_TYPE type)
	{
		_actorType = type;
		MDActorInfoManager actorDataMgr = MDHelper.GetActorInfoManager();
		MDActorInfoManager.ActorInfo info = actorDataMgr.GetActorInfo(type);
		MDActorProperty prop = info.GetPrefab().GetComponent<MDActorProperty>();
		
		string name = MDHelper.GetActorTypeName(type);
		
		labelName.text = name;

		spriteActorFace.spriteName = info.spriteName;

		string str = string.Empty;
		
		if (info.unlockRemandStar > 0)
		{
			// Actors that need buying get the "Tip2" texts and hide objUnlockTip; the others get
			// the standard star tip and show it.
			if (info.needBuy)
			{
				if (info.won)
				{
					str = MDHelper.LoadString("UnlockActor_Tip2");
				}
				else
				{
					str = MDHelper.LoadString("UnlockActor_Tip2-2");
				}
				labelUnlockStar.text = string.Format(str, info.unlockRemandStar.ToString());
                objUnlockTip.SetActive(false);
			}
			else
			{
				if (info.won)
				{
					str = MDHelper.LoadString("UnlockActor_Tip");
				}
				else
				{
					str = MDHelper.LoadString("UnlockActor_Tip1-2");
				}
			labelUnlockStar.text = string.Format(str, info.unlockRemandStar.ToString());

				objUnlockTip.SetActive(true);
			}
		}
        
        
		_daimondCount = info.unlockRemandDiamond;
		str = MDHelper.LoadString("UnlockActor_Tip3");
		labelDaimond.text = string.Format(str, _daimondCount);

		_itemType = info.GetPrefab().GetComponent<MDActorProperty>().itemType;
		if (_itemType == ITEM_TYPE.Soldier)
		{
			labelUnlockAll.text = MDHelper.LoadString("UnlockActor_Tip4");
		}
		else if (_itemType == ITEM_TYPE.Machine)
		{
			labelUnlockAll.text = MDHelper.LoadString("UnlockActor_Tip5");
		}

		if (info.itemType == ITEM_TYPE.Soldier)
		{
			objUnlockTip2.SetActive(true);
		}
		else
		{
			objUnlockTip2.SetActive(false);
		}

		// The face is always drawn black here, as a locked actor.
		spriteActorFace.color = Color.black;
		spriteLock.gameObject.SetActive(info.locked);

        Show(true);
	}    
	/// <summary>
	/// On a successful UpdateActor call with true, the actor panel refreshes, the training panel
	/// opens for the same type with navigation hidden, and this dialog closes.
	/// </summary>
	private void OnUnlock()
	{
		if (MDHelper.GetPlayer().UpdateActor(_actorType, true))
		{
			MDHelper.GetSoundManager().PlaySound("LevelUp");
			MDHelper.GetUIManager().UpateActorPanel();
			MDHelper.GetUIManager().ShowActorTrain(_actorType);
			MDHelper.GetUIManager().uiControlBase.ShowNavigate(false);
			OnClose();
		}
	}

	private void OnShop()
	{
		MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.Shop, true);
	}
}
