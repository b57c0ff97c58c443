/*
 * Tracks game tasks: each can be started, shown as a UI hint with an optional localized tip, timed
 * out, and finished. Finishing a task can start the task named as its trigger. Tasks are found by
 * id through a map built lazily from the tasks array, so Serialize and Deserialize can run before
 * Start. ShowTaskTip sets a timer flag that makes Update poll timed tasks each frame until none
 * are pending.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class MDTaskManager : MonoBehaviour {
    [System.Serializable]
	public class Task{
		public string desctription;
		public TASK_ID id;
		public GameObject UIObjectPrefab;
		[System.NonSerialized]
		public bool started;
		[System.NonSerialized]
		public bool finished;
		public GameObject UIObject;
		public Transform AttackObject;
		public MDGameManager.GAME_STATE state;
		public string TipContent;
		public TASK_ID triggerTask;
		public float duration;
		[System.NonSerialized]
		public float startTime;
	}
	
	public GameObject TipUIObject;
	public Task[] tasks;
	public enum TASK_ID{
		None = 0x0,
		Shoot_Soldier = 0x1,
		Hard_Shoot_Soldier = 0x2,
		Hard_Hard_Shoot_Soldier = 0x3,
		Shoot_Back_soldier = 0x4,
		Build_soldier = 0x5,
		Upgrade_Solider = 0x6,
		Buy_Soldier = 0x7,
		Select_Soldier = 0x8,
		Upgrade_Weapon = 0x9,
		Select_Level_Big = 0xa,
		Select_Level = 0xb,
		Select_ActorInfo = 0xc,
		Select_Shop = 0xd,
		Start_Game = 0xe,
		Got_New_Soldier = 0xF,
		Got_Soldier_Grade = 0x10,
		Buy_Soldier_Step2 = 0x11,
		Buy_Soldier_Step3 = 0x12,
	}

	Hashtable _taskMap=new Hashtable();
	void Start () {
		Init();
	}

	void Init(){
		// The map is built once; if two tasks share an id, the later one wins.
		if(_taskMap.Count==0){
			foreach(Task t in tasks)
				_taskMap[t.id]=t;
		}
	}

    bool _checkTaskTime;
    
    
    void CheckTaskTime() {
        if(_checkTaskTime) {
            bool allTrackTimeCompleted=true;
            foreach(Task t in tasks) {
                // Only timers started by ShowTaskTip are checked, e.g. startTime 10 and duration 5
                // finish the task once timeGame reaches 15, and SetTaskFinished then zeroes
                // startTime.
                if(t.startTime!=0.0f&&t.duration!=0.0f) {
                    if(MDGameManager.timeGame>=t.startTime+t.duration) {
                        SetTaskFinished(t.id,true);
                    }
                    else {
                        allTrackTimeCompleted=false;
                    }
                }
            }
            // Polling stops once no timed task is waiting; ShowTaskTip turns it back on.
            if(allTrackTimeCompleted) {
                _checkTaskTime=false;
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
        CheckTaskTime();
    }


	public bool GetTaskFinished(TASK_ID id)
	{
		bool gotTask=false;
		Task task=(Task)_taskMap[id];
		if(task!=null){
			gotTask=task.finished;
		}

		return gotTask;
		
	}

	public void ShowTaskTip(TASK_ID id, Transform actor = null){
		Task task=(Task)_taskMap[id];
		if(task!=null&&task.started&&!task.finished){
			if(task.UIObject!=null){
				task.UIObject.SetActive(true);
				if(!string.IsNullOrEmpty(task.TipContent)){
					MDHelper.GetUIManager().ShowTipContent(MDHelper.LoadString(task.TipContent));
				}
			}
			// The timer starts on the first show only, and later calls keep the original
			// startTime.
			if(task.duration!=0.0f&&task.startTime==0.0f){
				task.startTime=MDGameManager.timeGame;
				_checkTaskTime=true;
			}
		}
	}
	public void SettaskStarted(TASK_ID id, bool b){
		Task task=(Task)_taskMap[id];
		if(task!=null){
			task.started=b;
		}
	}

	public void SetTaskFinished(TASK_ID id, bool b){
		Task task=(Task)_taskMap[id];
		if(task!=null){
			// Tasks that are not started are left unchanged, which is why Deserialize applies
			// started before finished.
			if(task.started==true){
				// Side effects run only on the change to finished: the hint and tip are hidden,
				// then the trigger task is marked started.
				if(task.finished==false&&b==true){
					if(task.UIObject!=null){
						task.UIObject.SetActive(false);
						
						if(!string.IsNullOrEmpty(task.TipContent)){
							MDHelper.GetUIManager().HideTipContent();
						}
					}
					if(task.triggerTask!=TASK_ID.None){
						Task triggerTask=(Task)_taskMap[task.triggerTask];
						triggerTask.started=true;
					}

				}
				// Both finishing and unfinishing clear the timer.
				task.startTime=0.0f;
				task.finished=b;
			}
		}

		
	}


    public Task GetTask(TASK_ID id) {
		Task task=(Task)_taskMap[id];
        return task;
    }


	/// <summary>
	/// The id is written as the enum name and the flags as True or False text, which Deserialize
	/// parses back.
	/// </summary>
	public void Serialize(XmlDocument xml,XmlNode node){
		Init();

		foreach(Task t in tasks){
			XmlNode child=xml.CreateElement("Task");
			node.AppendChild(child);
			
			XmlAttribute attr;
			attr=xml.CreateAttribute("id");
			attr.Value=t.id.ToString();
			child.Attributes.Append(attr);
			
			attr=xml.CreateAttribute("started");
			attr.Value=t.started.ToString();
			child.Attributes.Append(attr);
			
			attr=xml.CreateAttribute("finished");
			attr.Value=t.finished.ToString();
			child.Attributes.Append(attr);
		}
	}

	public void Deserialize(XmlDocument xml,XmlNode node){
		Init();
		for(int i=0;i<node.ChildNodes.Count;i++){
			XmlNode child=node.ChildNodes[i];
			if(child.Name=="Task"){
				string str;
				str=child.Attributes["id"].Value;
				TASK_ID id=(TASK_ID)System.Enum.Parse(typeof(TASK_ID),str);
				
				
				// Restoring a finished task re-runs its finish side effects, such as starting its
				// trigger task.
				bool tempStarted=bool.Parse(child.Attributes["started"].Value);
                SettaskStarted(id,tempStarted);

                bool tempFinished=bool.Parse(child.Attributes["finished"].Value);
                SetTaskFinished(id,tempFinished);
            }
		}
	}
	
}
