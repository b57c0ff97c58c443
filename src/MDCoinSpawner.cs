/*
 * Spawns coin actors from a Resources prefab at a timed interval while the current level bonus is
 * running. Each coin's money value is picked by weighted random choice from spawnInfos. Awake must
 * total the weights before the first spawn. Start fetches the level bonus that gates spawning.
 */
using UnityEngine;

public class MDCoinSpawner : MonoBehaviour {
	
	public string prefabName;

	public float angleMin;
	public float angleMax;
	public float spawnInterval;
	public Vector3 spawnPosition;
	public tagSpawnInfo[] spawnInfos;
	
	float _SpawnTime = 0;
	int _spawnTotalWeight;
	
	MDLevelBonus _levelBonus;
	
	[System.Serializable]
	public class tagSpawnInfo
	{
		public int money;
		public float weight;
	}
	
	// Use this for initialization
	void Awake() 
	{
		// Each weight is truncated to int before summing, so a weight of 2.7 counts as 2 here.
		// GetSpawnInfo subtracts the full float value.
		_spawnTotalWeight = 0;
		foreach(var info in spawnInfos)
		{
			_spawnTotalWeight+=(int)info.weight;
		}
	}
	
	void Start()
	{
		_levelBonus = MDHelper.GetGameManager().GetCurrentLevelBonus();
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		// Spawning stops when no level bonus exists or once it reports finished.
		if(_levelBonus==null||_levelBonus.IsFinished())return;
		UpdateSpawn();
	}

	void UpdateSpawn() 
	{
		// Uses Time.time, not game time, so the interval follows Unity's scaled clock. Integer
		// Random.Range excludes its max, so x falls in -12..11 and the downward speed is 0, 1 or
		// 2.
		if(Time.time>(_SpawnTime+spawnInterval))
		{
			var fx = Random.Range(0, 3);
			var left = Random.Range(-12, 12);
			var speed = new Vector3(0,-fx,0);
			var pos = new Vector3(left, 15, 0);
			
			// The weight ranges from 0 to total-1. GetSpawnInfo returns the first entry at which
			// the running subtraction drops below zero, or the last entry if none does; an
			// empty spawnInfos yields null.
			var weight = Random.Range(0, _spawnTotalWeight);
			var info = GetSpawnInfo(weight);
			
			CreateCoin(pos, speed, info.money);
			
			_SpawnTime = Time.time;
		}
	}

	MDActorCoin CreateCoin(Vector3 pos, Vector3 speedStart, int money)
	{
		MDActorCoin com = null;
		// The prefab is loaded on every spawn. If it is missing, null is returned and nothing is
		// created.
		GameObject prefab = (GameObject)Resources.Load("Prefabs/"+prefabName, typeof(GameObject));
		if(prefab!=null)
		{
			GameObject o = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
			com = o.GetComponent<MDActorCoin>();
			com.money = money;
			com.speedStart = speedStart;
			com.transform.position = pos;
			
			// Scale grows with value: up to 20 gives 1, up to 100 gives 2, up to 200 gives 3, up
			// to 500 gives 4. Larger amounts keep the prefab's own scale.
			if(money<=20)
			{
				com.transform.localScale = new Vector3(1, 1, 1);
			}
			else if(money<=100)
			{
				com.transform.localScale = new Vector3(2, 2, 2);
			}
			else if(money<=200)
			{
				com.transform.localScale = new Vector3(3, 3, 3);
			}
			else if(money<=500)
			{
				com.transform.localScale = new Vector3(4, 4, 4);
			}
			o.layer = 12;
		}
		return com;
	}
	
	/// <summary>
	/// With weights 5, 3, 2 and weight 6: 6-5=1 is not below zero, then 1-3=-2 is, so the second
	/// entry is returned.
	/// </summary>
	tagSpawnInfo GetSpawnInfo(float weight)
	{
		tagSpawnInfo info = null;
		for(int i=0;i<spawnInfos.Length;i++)
		{
			info = spawnInfos[i];
			weight-=info.weight;
			if(weight<0)
			{
				break;
			}
		}
		return info;
	}
}
