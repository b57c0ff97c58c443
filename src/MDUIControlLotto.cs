/*
 * Runs a pick-a-card lotto popup. Show(true) resets it to the Select state; a click on a card
 * rolls the prize by weight, and the state then moves Rotate to Light to ShowAll as the animation
 * callbacks arrive, with UpdateUI redrawing the cards for each state. Closing grants the rolled
 * prize, while the collect button buys a product whose success grants every prize. LottoEvent is
 * called with true in both cases.
 */
using System.Collections.Generic;
using UnityEngine;

public class MDUIControlLotto : MDUIControl
{
	[System.Serializable]
	public enum LOTTO_ITEM_TYPE
	{
		None,

		Coin,

		Diamond,
	}

	public enum LOTTO_STATE
	{
		None,

		Select,

		Rotate,

		Light,

		ShowAll,
	}

	[System.Serializable]
	public class LottoItemInfo
	{
		public LOTTO_ITEM_TYPE type;
		public int count;
		public int weight;
	}

	public delegate void LottoDelegate(bool bFinished);

	public UILabel labelDesc;
	public LottoItemInfo[] lottoItemInfos;
	public MDUILottoItem[] lottoItemObjects;
	public LottoDelegate LottoEvent;

	public GameObject closeButton;
	public GameObject collectButton;

	public MDUILottoItem lottoLightItem;

	public TweenAlpha lottoLight;

	public UILabel labelBuyBtn;

	/// <summary>
	/// Sum of every lottoItemInfos weight, computed once in Init.
	/// </summary>
	int _totalWeight = 0;

	int _selectIndex = -1;

	/// <summary>
	/// Non-null once a prize is rolled; blocks more clicks until the next Show(true).
	/// </summary>
	LottoItemInfo _lottoItemSelected;

	/// <summary>
	/// The clicked card, whose slot must show the rolled prize.
	/// </summary>
	MDUILottoItem _itemSender;

	LOTTO_STATE _lottoState;
	
	void Start()
	{
		Init();
	}
	
	void Update()
	{
		
	}
	
	public override void Show(bool b)
	{
		base.Show(b);

		if (b)
		{
			MDHelper.GetPlayer().ClearLottoPoints();

			MDHelper.GetSoundManager().PlaySound("Unlock");

			_lottoItemSelected = null;
			_selectIndex = -1;

			foreach (var item in lottoItemObjects)
			{
				item.SetLottoInfo(null, false);
			}

			string strDesc = MDHelper.LoadString("Lotto_Tip1");
			labelDesc.text = strDesc;
			labelDesc.gameObject.SetActive(true);
			lottoLight.transform.parent.gameObject.SetActive(false);

			closeButton.SetActive(false);
			collectButton.SetActive(false);

			_lottoState = LOTTO_STATE.Select;
		}
	}

	void Init()
	{
		MDHelper.GetShopManager().onBuyEvent += OnBuyProduct;

		_totalWeight = 0;
		foreach (var item in lottoItemInfos)
		{
			_totalWeight += item.weight;
		}

		if (labelBuyBtn != null)
		{
			string strBuy = MDHelper.LoadString("Get_Lotto");
			labelBuyBtn.text = strBuy;
		}
	}

	void OnLotto(GameObject senderObject)
	{
		if (_lottoItemSelected != null)
		{
			return;
		}

		if (!PreviewLabs.PlayerPrefs.GetBool("Lotto_First_Rand"))
		{
			int selectIndex = Random.Range(5, 7);
			_lottoItemSelected = lottoItemInfos[selectIndex];

			PreviewLabs.PlayerPrefs.SetBool("Lotto_First_Rand", true);
		}
		else
		{
			int r = Random.Range(0, _totalWeight);

			foreach (var item in lottoItemInfos)
			{
				if (r < item.weight)
				{
					_lottoItemSelected = item;
					break;
				}
				else
				{
					r -= item.weight;
				}
			}
		}
		
		_itemSender = senderObject.GetComponent<MDUILottoItem>();

		lottoLight.transform.parent.gameObject.SetActive(true);

		lottoLight.Reset();
		lottoLight.Play(true);

		// The light item tweens from the clicked card's position before its rotation starts.
		TweenPosition tweenPos = lottoLightItem.GetComponent<TweenPosition>();
		tweenPos.from = _itemSender.transform.localPosition;
		tweenPos.Reset();
		tweenPos.Play(true);

		lottoLightItem.PlayRotation();

		_lottoState = LOTTO_STATE.Rotate;

		UpdateUI();
	}

	void UpdateUI()
	{
		int selectIndex = -1;
		int senderIndex = -1;

		if (_lottoItemSelected == null)
		{
			return;
		}

		List<int> listTmp = new List<int>();
		List<int> listTmp2 = new List<int>();

		for (int i=0; i<lottoItemInfos.Length; i++)
		{
			listTmp.Add(i);

			if (lottoItemInfos[i] == _lottoItemSelected)
			{
				selectIndex = i;
			}
		}

		while (listTmp.Count > 0)
		{
			int r = Random.Range(0, listTmp.Count);
			listTmp2.Add(listTmp[r]);
			listTmp.RemoveAt(r);
		}

		for (int i=0; i<lottoItemObjects.Length; i++)
		{
			if (lottoItemObjects[i] == _itemSender)
			{
				senderIndex = i;
				break;
			}
		}

		int iTmp = listTmp2[senderIndex];
		listTmp2[senderIndex] = selectIndex;
		for (int i=0; i<listTmp2.Count; i++)
		{
			if (listTmp2[i] == selectIndex && i != senderIndex)
			{
				listTmp2[i] = iTmp;
				break;
			}
		}



		for (int i=0; i<lottoItemObjects.Length; i++)
		{
			bool isSender = i == senderIndex;
			// Card faces appear only in ShowAll; the light item shows the prize only in Light.
			if (_lottoState == LOTTO_STATE.ShowAll)
			{
				lottoItemObjects[i].SetLottoInfo(lottoItemInfos[listTmp2[i]], isSender);
			}
			else
			{
				lottoItemObjects[i].SetLottoInfo(null, false);
			}

		}

		if (_lottoState == LOTTO_STATE.Light)
		{
			lottoLightItem.SetLottoInfo(_lottoItemSelected, true);
		}
		else
		{
			lottoLightItem.SetLottoInfo(null, false);
		}

		if (_lottoState == LOTTO_STATE.ShowAll)
		{
			string strDesc = MDHelper.LoadString("Lotto_Tip2");
			labelDesc.text = strDesc;

			closeButton.SetActive(true);
			collectButton.SetActive(true);

			labelDesc.gameObject.SetActive(true);
		}
	}

	void OnClose()
	{
		if (_lottoItemSelected != null)
		{
			GetItem(_lottoItemSelected);
		}

		Show(false);

		LottoEvent(true);
	}

	void OnCollect()
	{
		MDHelper.GetShopManager().Buy("com.selnolia.metaldefense.Lotto", 0f);
	}

	void GetItem(LottoItemInfo info)
	{
		if (info.type == LOTTO_ITEM_TYPE.Coin)
		{
			MDHelper.GetPlayer().Money += info.count;
		}
		else if (info.type == LOTTO_ITEM_TYPE.Diamond)
		{
			MDHelper.GetPlayer().Diamonds += info.count;
		}
	}

	public void OnLottoRotateFinish()
	{
		MDHelper.GetSoundManager().PlaySound("Unlock");

		_lottoState = LOTTO_STATE.Light;

		UpdateUI();
	}

	void OnLightFinish()
	{
		lottoLight.transform.parent.gameObject.SetActive(false);

		_lottoState = LOTTO_STATE.ShowAll;

		UpdateUI();
	}

	void OnBuyProduct(string strIdentifier, bool b)
	{
		if (strIdentifier == "com.selnolia.metaldefense.Lotto")
		{
			if (b)
			{
				foreach (var item in lottoItemInfos)
				{
					GetItem(item);
				}

				MDHelper.GetSoundManager().PlaySound("Unlock");
				
				Show(false);
				
				LottoEvent(true);
			}
		}
	}
}
