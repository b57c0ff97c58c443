/*
 * Drives a tutorial level on top of the base MDLevel update: each frame, it starts every
 * unfinished tip whose time since level start has arrived. StartTip marks a tip finished, shows
 * its text, places a focus marker and pauses the game. Confirm-style text calls back into DoNext,
 * which chains the Distance_Power, MP and Score tips by event and otherwise hides the teaching
 * overlay and resumes. Clear resets the finished flags so the tips can play again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MDLevelTech : MDLevel
{
	[System.Serializable]
	public class tagTechTip
	{
		public float time;
		public float duration;
		public string tipContent;
		public Transform tipHandAttachObject;
		public Transform tipArrowAttachObject;
		public bool attachToActor;
		public bool comfirmMessage;
		public Vector3 offset;
		public Vector2 size;
		public MDUIControlTeach.TEACH_EVENT teachEvent;
	
		/// <summary>
		/// Runtime only; StartTip sets it so that Update fires a tip once per run, and Clear resets
		/// it.
		/// </summary>
		[System.NonSerialized]
		public bool finished;
	}

	public tagTechTip[] TechTips = null;
	private MDUIControlTeach.TEACH_EVENT currentTeachEvent;


	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();
		for ( int i=0; i<TechTips.Length; ++i)
		{
			tagTechTip tip = TechTips[i];
			if ( tip.finished == false && tip.time <= MDGameManager.timeGame - _levelStartTime )
			{
				StartTip(tip);
			}
		}
	}

	public override void Clear()
	{
		base.Clear();
		foreach ( tagTechTip tip in TechTips )
		{
			tip.finished = false;
		}
	}
	
	/// <summary>
	/// Starts every tip with this event, whether or not its time has come or it has already run.
	/// </summary>
	private void StartTip(MDUIControlTeach.TEACH_EVENT e)
	{
		for ( int i=0; i<TechTips.Length; ++i)
		{
			tagTechTip tip = TechTips[i];
			if ( tip.teachEvent == e )
			{
                StartTip(tip);
			}
		}
	}

    private void StartTip( tagTechTip tip)
    {
		tip.finished = true;
		
		this.currentTeachEvent = tip.teachEvent;
		
		
        //show content
        if (!string.IsNullOrEmpty(tip.tipContent))
        {
			// Confirm-style messages pause the game, which resumes through OnComfirmCallBack and
			// DoNext.
			if ( tip.comfirmMessage )
			{
				MDHelper.GetUIManager().GetSceneUI().ShowTipContentComfirm(MDHelper.LoadString(tip.tipContent), tip.duration,
				OnComfirmCallBack,
				true);
				MDHelper.GetGameManager().Pause();
			}
			else
			{
	            MDHelper.GetUIManager().GetSceneUI().ShowTipContent(MDHelper.LoadString(tip.tipContent), tip.duration);
			}
        }
        //show hand
        if (tip.tipHandAttachObject != null)
        {
			Vector3 anchor = MDHelper.GetUIManager().uiRoot.transform.InverseTransformPoint(tip.tipHandAttachObject.position);
			// The hand marker sits at the attach object's world position, expressed in the space
			// of the focus light's parent, plus offset.
			Vector3 uiPos = MDHelper.GetUIManager().uiControlTeach.objLight.transform.parent.InverseTransformPoint(tip.tipHandAttachObject.position);
			uiPos = uiPos + tip.offset;
            MDHelper.GetUIManager().uiControlTeach.ShowFocus(uiPos, tip.size, tip.teachEvent);
            MDHelper.GetGameManager().Pause();
        }
        else if (tip.tipArrowAttachObject != null)
        {
            // The arrow branch uses the attach object's local position plus offset, with no space
            // conversion.
            Vector3 arrowPos = tip.tipArrowAttachObject.localPosition + tip.offset;
            MDHelper.GetUIManager().uiControlTeach.ShowFocus(arrowPos, tip.size, tip.teachEvent);
            MDHelper.GetGameManager().Pause();
        }
        else if ( tip.teachEvent == MDUIControlTeach.TEACH_EVENT.Shoot_Dir )
        {
			Vector3 pos = tip.offset;
            MDHelper.GetUIManager().uiControlTeach.ShowFocus(pos, tip.size, tip.teachEvent);
            MDHelper.GetGameManager().Pause();
        }
        else
        {
			MDHelper.GetUIManager().uiControlTeach.ShowFocus(Vector3.zero, Vector2.zero, tip.teachEvent);
			MDHelper.GetGameManager().Pause();
        }
		// Focuses on the last actor in the opponent spawner's list, at its aim heart position
		// converted to UI space; nothing is shown when the list is empty.
		if ( tip.attachToActor ) {
			List<MDActor> lst = MDHelper.GetOpponentActorSpawner().GetActorList();
			if ( lst != null && lst.Count>0 )
			{
				Vector3 pos = MDHelper.Position_Scene2UI(lst[lst.Count-1].GetAimHeartPosition());
				pos = pos + tip.offset;
				MDHelper.GetUIManager().uiControlTeach.ShowFocus2(pos, tip.size, tip.teachEvent);
				MDHelper.GetGameManager().Pause();
			}
		}
    }

	public override void ReStart()
	{
		base.ReStart();
	}
    
	IEnumerator ShowTutorial()
	{
		// Waits 0.01 s before pausing the game and opening the tutorial panel.
		yield return new WaitForSeconds(0.01f);
        MDHelper.GetGameManager().Pause();
		MDHelper.GetUIManager().GetTutorial().Show(true);
	}

	void OnComfirmCallBack(bool b)
	{
		DoNext();
	}
	
	public void DoNext()
	{
		// Distance_Power leads to MP and MP leads to Score; any other current event closes the
		// teaching overlay and resumes the game.
		if (this.currentTeachEvent == MDUIControlTeach.TEACH_EVENT.Distance_Power)
		{
			StartTip(MDUIControlTeach.TEACH_EVENT.MP);
		}
		else if ( this.currentTeachEvent == MDUIControlTeach.TEACH_EVENT.MP )
		{
			StartTip(MDUIControlTeach.TEACH_EVENT.Score);
		}
		else
		{
			MDHelper.GetUIManager().uiControlTeach.Show(false);
			MDHelper.GetGameManager().Resume();
		}
	}
}
