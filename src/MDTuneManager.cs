/*
 * Holds the player's tunes. Each configured entry records how many copies are owned, up to a
 * maximum, and which actor types use a copy. An award adds a copy once the level it names is
 * unlocked. Attaching a tune needs a free copy and a high enough actor level. Each actor holds at
 * most one tune, recorded both in the actor's info and in the tune's attach list. Owned counts,
 * lock flags and award flags are saved to XML and loaded back, except in actor debug mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class MDTuneManager : MonoBehaviour {
	[System.Serializable]
	public class tagTuneInfo{
		public TUNE_TYPE tuneType;
		public string tuneName;
		public TUNE_EFFECT_TYPE tuneEffectType;
		public float effectValue;
		public bool locked;
		public string icon;
		public string tip;
		public int gotCount;
		public int maxCount;
        public int requirActorLevel;
        public string description;
        public List<ACTOR_TYPE> attachTypeList=new List<ACTOR_TYPE>();
		public int diamondPrice;
	}

	[System.Serializable]
	public class tagTuneAwardInfo{
		public string awardId;
		public TUNE_TYPE tuneType;
		public string unlockByLevelName;
		/// <summary>
		/// Not serialized by Unity; set by CheckAndUnlockTuneAward and restored by Deserialize.
		/// </summary>
		[System.NonSerialized]
		public bool awarded;
	}
	public tagTuneInfo[] lstTuneInfo;
	public tagTuneAwardInfo[] lstTuneAwardInfo;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public tagTuneInfo GetTuneInfo(int index){
		tagTuneInfo tuneInfo=null;
		// Out-of-range indexes, negatives included, return null.
		if(index<lstTuneInfo.Length&&index>=0){
			tuneInfo=lstTuneInfo[index];
		}
		return tuneInfo;
	}

	public tagTuneInfo GetTuneInfo(TUNE_TYPE type){
		tagTuneInfo tuneInfo=null;
		// Returns the first entry of this type, or null.
		for(int i=0;i<lstTuneInfo.Length;i++){
			if(lstTuneInfo[i].tuneType==type){
				tuneInfo=lstTuneInfo[i];
				break;
			}
		}

		return tuneInfo;
	}

	public bool AddTune(TUNE_TYPE type){

		bool gotAdded=false;
		tagTuneInfo tuneInfo=GetTuneInfo(type);
		if(tuneInfo!=null){
			// Adding stops at maxCount: with gotCount 3 and maxCount 3 the call returns false.
			if(tuneInfo.gotCount<tuneInfo.maxCount){
				tuneInfo.gotCount++;
				gotAdded=true;
			}
		}
		return gotAdded;
	}

	public bool AttachTune(TUNE_TYPE tuneType,ACTOR_TYPE actorType){
		if(tuneType==TUNE_TYPE.None){
			return false;
		}

		bool gotAttached=false;
		tagTuneInfo tuneInfo=GetTuneInfo(tuneType);
		// A free copy is needed. With gotCount 2 and one actor attached the call goes on; with two
		// attached it returns false and shows no message. An actor already using this tune is
		// refused.
		if(tuneInfo.attachTypeList.Count<tuneInfo.gotCount){
			foreach(ACTOR_TYPE tp in tuneInfo.attachTypeList){
				if(tp==actorType){
					return false;
				}
			}
            MDActorInfoManager.ActorInfo actorInfo = MDHelper.GetActorInfoManager().GetActorInfo(actorType);
            if (tuneInfo.requirActorLevel <= actorInfo.level) {
                // The actor's current tune is released first, so the actor keeps only one and that
                // copy becomes free.
                DetachTune(actorType);
                tuneInfo.attachTypeList.Add(actorType);
                actorInfo.tuneType = tuneType;
                gotAttached=true;
            }
            else {
                string tipStr = MDHelper.LoadString("Attach_Rune_Grade_Tip");
                MDHelper.GetUIManager().ShowMessageBox(MDHelper.LoadString("Attach rune failed"), string.Format(tipStr, tuneInfo.requirActorLevel));
            }
		}
		return gotAttached;
	}

	public void DetachTune(ACTOR_TYPE actorType){
		TUNE_TYPE type=MDHelper.GetActorInfoManager().GetActorInfo(actorType).tuneType;
		if(type==TUNE_TYPE.None){
			return;
		}
		MDHelper.GetActorInfoManager().GetActorInfo(actorType).tuneType=TUNE_TYPE.None;

		tagTuneInfo tuneInfo=GetTuneInfo(type);
		if(tuneInfo.attachTypeList.Count<=tuneInfo.gotCount){
			foreach(ACTOR_TYPE tp in tuneInfo.attachTypeList){
				if(tp==actorType){
					// The loop must stop right after Remove, since continuing a foreach over a
					// changed List throws.
					tuneInfo.attachTypeList.Remove(tp);
					break;
				}
			}
		}
	}






	public void Serialize(XmlDocument xml,XmlNode node){
		if(MDHelper.IsActorDebugMode()) return;
		XmlNode nodeTuneInfos=xml.CreateElement("tuneInfos");
		node.AppendChild(nodeTuneInfos);
		
		XmlAttribute attr;
		foreach(tagTuneInfo tti in lstTuneInfo){
			XmlNode child=xml.CreateElement("tuneInfo");
			nodeTuneInfos.AppendChild(child);
			
			// Only type, locked and gotCount are saved for each tune; attach lists are not
			// written.
			attr=xml.CreateAttribute("type");
			attr.Value=tti.tuneType.ToString();
			child.Attributes.Append(attr);
			
			attr=xml.CreateAttribute("locked");
			attr.Value=tti.locked.ToString();
			child.Attributes.Append(attr);
			
			attr=xml.CreateAttribute("gotCount");
			attr.Value=tti.gotCount.ToString();
			child.Attributes.Append(attr);
		}
		
		XmlNode nodeTuneAwardInfos=xml.CreateElement("tuneAwardInfos");
		node.AppendChild(nodeTuneAwardInfos);
		foreach(tagTuneAwardInfo ttai in lstTuneAwardInfo){
			XmlNode child=xml.CreateElement("tuneAwardInfo");
			nodeTuneAwardInfos.AppendChild(child);
			
			attr=xml.CreateAttribute("awardId");
			attr.Value=ttai.awardId;
			child.Attributes.Append(attr);
			
			attr=xml.CreateAttribute("awarded");
			attr.Value=ttai.awarded.ToString();
			child.Attributes.Append(attr);
		}
	}
	
	public void Deserialize(XmlDocument xml,XmlNode node){
		if(MDHelper.IsActorDebugMode()) return;
		for(int i=0;i<node.ChildNodes.Count;i++){
			XmlNode child=node.ChildNodes[i];
			if(child.Name=="tuneInfos"){
				for(int j=0;j<child.ChildNodes.Count;j++){
					XmlNode childTuneInfo=child.ChildNodes[j];
					if(childTuneInfo.Name=="tuneInfo"){
						string str;
						// Tune types that are not configured are skipped, and empty attribute
						// values leave the field unchanged.
						str=childTuneInfo.Attributes["type"].Value;
						TUNE_TYPE type=(TUNE_TYPE)System.Enum.Parse(typeof(TUNE_TYPE),str);
						tagTuneInfo tuneInfo=GetTuneInfo(type);
						if(tuneInfo!=null){
							str=childTuneInfo.Attributes["locked"].Value;
							if(!string.IsNullOrEmpty(str)){
								bool locked=bool.Parse(str);
								tuneInfo.locked=locked;
							}
							
							str=childTuneInfo.Attributes["gotCount"].Value;
							if(!string.IsNullOrEmpty(str)){
								int gotCount=int.Parse(str);
								tuneInfo.gotCount=gotCount;
							}
						}
					}
				}
			}
			else if(child.Name=="tuneAwardInfos"){
				for(int j=0;j<child.ChildNodes.Count;j++){
					XmlNode childTuneAwardInfo=child.ChildNodes[j];
					if(childTuneAwardInfo.Name=="tuneAwardInfo"){
						string str;
						str=childTuneAwardInfo.Attributes["awardId"].Value;
						tagTuneAwardInfo tuneAwardInfo=GetTuneAwardInfo(str);
						if(tuneAwardInfo!=null){
							str=childTuneAwardInfo.Attributes["awarded"].Value;
							if(!string.IsNullOrEmpty(str)){
								bool awarded=bool.Parse(str);
								tuneAwardInfo.awarded=awarded;
							}
						}
					}
				}
			}
		}
	}

	public List<TUNE_TYPE> CheckAndUnlockTuneAward(){
		List<TUNE_TYPE> gotTunes=new List<TUNE_TYPE>();
		MDLevelManager levelManager=MDHelper.GetLevelManager();
		// hasTune is read once before the loop. If the player had no tunes, the shop flag and
		// player info refresh run for each award granted in this call.
		bool hasTune=HasTune();
		if(!MDHelper.IsLevelDebugMode()){
			foreach(tagTuneAwardInfo t in lstTuneAwardInfo){
				// An award is marked only when AddTune succeeds. An award blocked by maxCount
				// stays pending and is tried again on the next call.
				if(!t.awarded){
					MDLevel level=(MDLevel)levelManager.GetLevel(t.unlockByLevelName);
					if(level!=null&&!level.Locked){
						if(AddTune(t.tuneType)){
							gotTunes.Add(t.tuneType);
							t.awarded=true;
							if(!hasTune)
							{
								PreviewLabs.PlayerPrefs.SetBool("shop_update",true);
								MDHelper.GetUIManager().uiControlBase.UpdatePlayerInfo();
							}
						}
					}
				}
			}
		}

		return gotTunes;
	}

	public tagTuneAwardInfo GetTuneAwardInfo(string id){
		tagTuneAwardInfo tuneAwardInfo=null;
		for(int i=0;i<lstTuneAwardInfo.Length;i++){
			if(lstTuneAwardInfo[i].awardId==id){
				tuneAwardInfo=lstTuneAwardInfo[i];
				break;
			}
		}
		return tuneAwardInfo;
	}

	public bool HasTune(){
		bool hasTune=false;
		for(int i=0;i<lstTuneInfo.Length;i++){
			if(lstTuneInfo[i].gotCount>0){
				hasTune=true;
				break;
			}
		}

		return hasTune;
	}
}
