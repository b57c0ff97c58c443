/*
 * Shows speech bubbles above actors and records, per actor type and faction, the game time at
 * which each last spoke. DoTalk keeps one bubble per actor, creating it from tipPrefab under
 * tipParent on first use. Each call refreshes the text and background size and stamps the time.
 * ClearActor destroys an actor's bubble.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MDTalkManager : MonoBehaviour {

	//action类型 + 阵营 + 最后说话时间
	protected	Hashtable mapTalkTimeRed = new Hashtable();
	/// <summary>
	/// Keys are ACTOR_TYPE values and values are boxed float times from MDGameManager.timeGame;
	/// SetTalkTime files every faction other than RED here.
	/// </summary>
	protected	Hashtable mapTalkTimeBlack = new Hashtable();
	public	GameObject	tipParent;
	public	GameObject	tipPrefab;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public	void	SetTalkTime(ACTOR_TYPE type, FACTION faction)
	{
		if (faction == FACTION.RED)
		{
			if (mapTalkTimeRed.Contains(type))
			{
				mapTalkTimeRed[type] = MDGameManager.timeGame;
			}
			else
			{
				mapTalkTimeRed.Add(type, MDGameManager.timeGame);
			}
		}
		else
		{
			if (mapTalkTimeBlack.Contains(type))
			{
				mapTalkTimeBlack[type] = MDGameManager.timeGame;
			}
			else
			{
				mapTalkTimeBlack.Add(type, MDGameManager.timeGame);
			}
		}
	}

	/// <summary>
	/// Returns 0 when that type has not spoken for that faction; a faction other than RED or BLACK
	/// also gets 0, even though SetTalkTime stores it in the black table.
	/// </summary>
	public	float	GetTalkTime(ACTOR_TYPE type, FACTION faction)
	{
		float time = 0;
		if (faction == FACTION.RED && mapTalkTimeRed.ContainsKey(type))
		{
			time = (float)mapTalkTimeRed[type];
		}
		if (faction == FACTION.BLACK && mapTalkTimeBlack.ContainsKey(type))
		{
			time = (float)mapTalkTimeBlack[type];
		}
		return time;
	}

	protected	void	UpdateTalk()
	{

	}

	public class tagActorTalkInfo
	{
		public	MDActor		actor;
		public	GameObject	talkObject;
	}
	protected	List<tagActorTalkInfo>	lstActorTalk = new List<tagActorTalkInfo>();
	//让某个演员冒泡一些话
	public	void	DoTalk(MDActor actor, string message)
	{
		tagActorTalkInfo info = null;
		// A bubble found here is reused, so repeated talk from one actor replaces its text and
		// does not stack.
		for (int i = lstActorTalk.Count - 1; i >= 0; i--)
		{
			if (lstActorTalk[i].actor == actor)
			{
				info = lstActorTalk[i];
				break;
			}
		}
		if (info == null)
		{
			GameObject obj = NGUITools.AddChild(tipParent, tipPrefab);
			obj.AddComponent<UIFollowTarget>().target = actor.targetScore;
			obj.GetComponent<UIFollowTarget>().offset = new Vector2(0, 40);
			info = new tagActorTalkInfo();
			info.actor = actor;
			info.talkObject = obj;
			lstActorTalk.Add(info);
		}
		//开始自动播放
		info.talkObject.GetComponent<MDAutoControl>().Reset();
		//播放时修改数据
		UILabel label = info.talkObject.transform.FindChild("UILabel").GetComponent<UILabel>();
		label.text = 
			message;
		// The label's size, scaled by its x scale and raised to at least 100 by 30, plus 6 on each
		// axis, sizes the background: a 60 by 20 label gives a 106 by 36 background.
		Vector2 sizeSave = label.relativeSize * label.transform.localScale.x;
		
		sizeSave.x = Mathf.Max(sizeSave.x, 100);
		sizeSave.y = Mathf.Max(sizeSave.y, 30);
		info.talkObject.transform.FindChild("Background").localScale = new Vector3(sizeSave.x + 6, sizeSave.y + 6, 1f);
		
		info.talkObject.SetActive(true);
		
		//记录显示时间
		SetTalkTime(actor.actorProperty.actorType, actor.GetFaction());
	}

	/// <summary>
	/// Walks backwards so that removals do not skip entries; without this call, an actor's bubble
	/// stays in lstActorTalk.
	/// </summary>
	public void ClearActor(MDActor actor)
	{
		for (int i = lstActorTalk.Count - 1; i >= 0; i--)
		{
			tagActorTalkInfo info = lstActorTalk[i];
			if (info.actor == actor)
			{
				Destroy(info.talkObject);
				lstActorTalk.RemoveAt(i);
			}
		}
	}

}
