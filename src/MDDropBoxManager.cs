/*
 * Chooses a drop box type by weighted random choice from named weight tables. Awake must total
 * each table's weights before any lookup.
 */
using UnityEngine;

public class MDDropBoxManager : MonoBehaviour {
	
	public tagDropBoxInfo[] dropBoxInfos;
	
	[System.Serializable]
	public class tagDropBoxWeightInfo
	{
		public DROPBOX_TYPE boxType;
		public float weight;
	}

	[System.Serializable]
	public class tagDropBoxInfo
	{
		public string name;
		public tagDropBoxWeightInfo[] dropBoxWeightInfos;
		
		[System.NonSerialized]
		public float weightTotal;
		
		/// <summary>
		/// Subtracts weights until the remainder is ≤0. With weights 4 and 6, a weight of 4 gives
		/// the first type and 5 gives the second. A weight above the total returns None.
		/// </summary>
		public DROPBOX_TYPE GetBoxType(float weight) 
		{
			float w = weight;
			Debug.Log("GetBoxType, weight="+w);
			DROPBOX_TYPE t = DROPBOX_TYPE.None;
			foreach(tagDropBoxWeightInfo info in dropBoxWeightInfos)
			{
				w-=info.weight;
				if(w<=0)
				{
					t = info.boxType;
					break;
				}
			}
			return t;
		}
	}
	
	// Use this for initialization
	void Awake() {
		foreach(tagDropBoxInfo info in dropBoxInfos)
		{
			info.weightTotal = 0;
			foreach(tagDropBoxWeightInfo weightInfo in info.dropBoxWeightInfos)
			{
				info.weightTotal+=weightInfo.weight;
			}
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	// random in union weight and then to get the box type
	public DROPBOX_TYPE GetDropBoxType(int index) 
	{
		DROPBOX_TYPE t = DROPBOX_TYPE.None;
		if(index>=0&&index<dropBoxInfos.Length)
		{
			var info = dropBoxInfos[index];
			// Float Random.Range includes both ends, so the total itself can be drawn.
			var weight = Random.Range(0, info.weightTotal);
			t = info.GetBoxType(weight);
		}
		return t;
	}
	
	/// <summary>
	/// Uses the first table with this name. An unknown name returns None.
	/// </summary>
	public DROPBOX_TYPE GetDropBoxType(string name) 
	{
		int index = -1;
		int count = -1;
		var boxType = DROPBOX_TYPE.None;
		foreach(tagDropBoxInfo info in dropBoxInfos)
		{
			count++;
			if(info.name==name)
			{
				index = count;
				break;
			}
		}
		if(index>=0)
		{
			boxType = GetDropBoxType(index);
		}
		return boxType;
	}
}
