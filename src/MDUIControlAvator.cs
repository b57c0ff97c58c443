/*
 * Lets the player pick a hero gender and an avatar, with a live preview of the hero. Show calls
 * Load before opening; Load clears old items and rebuilds the preview and a row of radio-button
 * items, one per avatar of the current hero type. Clicking an item previews it and saves it only
 * if unlocked; buying unlocks it or offers the shop.
 */
using UnityEngine;


public class MDUIControlAvator : MDUIControl {

	public GameObject heroPreviewParent;
	public GameObject avatorListParent;

	public UICheckbox checkBoxMale;
	public UICheckbox checkBoxFemale;

    private MDUIAvatorControl _heroAvator;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public override void Show(bool b)
    {
        if (b)
        {
            Load();
        }
        base.Show(b);
    }
	

	private void OnClose()
	{
		base.gameObject.SetActive(false);
	}
	
    /// <summary>
    /// Destroys children from the last index down, and drops the preview hero so Load can rebuild
    /// it.
    /// </summary>
    private void Clear()
    {
        for (int i = avatorListParent.transform.childCount-1; i>=0; --i)
        {
            Object.Destroy(avatorListParent.transform.GetChild(i).gameObject);
        }

        if (_heroAvator != null)
        {
            GameObject.Destroy(_heroAvator.gameObject);
            _heroAvator = null;
        }
    }

    private void Load()
    {
        Clear();

        string heroType = MDHelper.GetPlayer().GetHeroType();
		string avatorName = MDHelper.GetPlayer().GetAvatorType(heroType);

		// Any hero type other than "Female" selects the Male checkbox.
		if (heroType == "Female")
		{
			checkBoxFemale.isChecked = true;
		}
		else
		{
			checkBoxMale.isChecked = true;
		}

        _heroAvator = MDHelper.CreateUIHeroAvator(heroPreviewParent, heroType, avatorName);
        if (_heroAvator != null)
        {
            _heroAvator.gameObject.SetActive(true);
            _heroAvator.transform.localScale = new Vector3(1.2f, 1.2f, 1);
            _heroAvator.transform.localPosition = new Vector3(0, 65, -2);
            
            Vector3 v3 = new Vector3(0, 0, 0);
            
            MDActorAvator heroAvator = MDHelper.GetHeroAvator(heroType);
            if (heroAvator != null)
            {
                // Every item reports its clicks and checks to this object and joins one radio
                // group rooted at avatarListParent, so only one stays checked.
                GameObject selPrefab = (GameObject)Resources.Load("Prefabs/UIAvatorSelectItem", typeof(GameObject));

				foreach (MDActorAvator.tagAvatorInfo info in heroAvator.avatorInfos)
                {
					GameObject item = NGUITools.AddChild(avatorListParent, selPrefab);
		            MDAvatorSelectInfo mdInfo = item.GetComponent<MDAvatorSelectInfo>();
		            mdInfo.SetAvator(heroType, info.avatorName);
		            item.GetComponent<UIButtonMessage>().target = base.gameObject;
		
		            UICheckbox checkBox = item.GetComponent<UICheckbox>();
		            checkBox.radioButtonRoot = avatorListParent.transform;
		            checkBox.eventReceiver = base.gameObject;
		            if (info.avatorName == avatorName)
		            {
		                checkBox.isChecked = true;
		            }
		
		            mdInfo.ShowBuy(info.costDiamand);
		            mdInfo.btnBuy.GetComponent<UIButtonMessage>().target = base.gameObject;
		
		            mdInfo.SetLock(info.locked);
		            
		
		            item.SetActive(true);
		            item.transform.localPosition = v3;
		
		            // Items are laid out left to right, 120 units apart, starting at x = 0.
		            v3.x += 120;
		        }
			}

		}
    }

    private void OnTabHero(GameObject sender)
    {
		// The gender is chosen by whether the sender's name contains "Female", then the whole list
		// is rebuilt.
		if (sender.name.Contains("Female"))
		{
			MDHelper.GetPlayer().SetHeroType("Female");
		}
		else
		{
			MDHelper.GetPlayer().SetHeroType("Male");
		}
		
        Load();
    }
    
	private void OnCheckAvator()
	{
	}

    /// <summary>
    /// The preview always changes to the clicked avatar, but the choice is saved only when the
    /// avatar exists and is unlocked.
    /// </summary>
    private void OnClickAvator(GameObject obj)
    {
        MDAvatorSelectInfo avatorInfo = obj.GetComponent<MDAvatorSelectInfo>();
        if (avatorInfo != null)
        {
			MDActorAvator.tagAvatorInfo heroInfo = MDHelper.GetHeroAvatorInfo(avatorInfo.heroType, avatorInfo.avatorName);
			if (heroInfo != null && !heroInfo.locked)
			{
				MDHelper.GetPlayer().SetAvatorType(avatorInfo.avatorName);
			}

			_heroAvator.ChangeAvator(avatorInfo.avatorName);
        }
    }

    private void OnBuyAvator(GameObject obj)
    {
		// The buy button sits under its item, so the avatar data is read from its parent; if the
		// lookup or purchase fails, a confirm box offers to open the shop.
		MDAvatorSelectInfo avatorInfo = obj.transform.parent.GetComponent<MDAvatorSelectInfo>();

		if (avatorInfo != null && MDHelper.GetPlayer().BuyAvator(avatorInfo.heroType, avatorInfo.avatorName))
		{
			avatorInfo.SetLock(false);
		}
		else
		{
			MDHelper.GetUIManager().ShowComfirmBoxLocalize("Unlock Avator", "Unlock_Avator_Diamond_Tip", OnAvatorShopComfirm);
		}
    }
    
    private void OnAvatorShopComfirm(bool b)
    {
        if (b)
        {
            MDHelper.GetUIManager().ShowWindow(MDUIManager.WINDOW_TYPE.Shop, true);
        }
    }
}
