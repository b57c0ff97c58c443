/*
 * Keeps a networked actor in step across Photon clients: the owning client streams position,
 * rotation, health and energy, and every other client eases toward and applies those values each
 * frame. OnPhotonInstantiate reads the spawn data, parents the object under its faction's spawner,
 * registers it with the managers, and sets up heroes. Most RPC handlers pass straight through to
 * the attached MDActor. Stand and walk RPCs are the exception: on a client that does not own the
 * view they are queued in _animationList and replayed in the next Update. OnDestroy removes heroes
 * from the network level again.
 */
using UnityEngine;
using System.Collections.Generic;


public class MDActorNetworkControl : Photon.MonoBehaviour{
	
	/// <summary>
	/// Fetched in Awake and fetched again in OnPhotonInstantiate; every handler assumes an MDActor
	/// sits on this GameObject.
	/// </summary>
	MDActor _attachActor = null;
	
	void Awake() {
		_attachActor = base.gameObject.GetComponent<MDActor>();
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	/// <summary>
	/// Latest owner state received through OnPhotonSerializeView. A value of -1 for health or
	/// energy means nothing has arrived yet, so Update leaves the actor's own values alone.
	/// </summary>
	Vector3 correctPlayerPos = Vector3.zero;
	Quaternion correctPlayerRot = Quaternion.identity;
	float healthyLeft = -1;
	float energyLeft = -1;
	// Update is called once per frame
	void Update () {
		// Only views owned by another client are driven from the network; the owner's actor runs
		// its own logic.
		if(!photonView.isMine)
		{
			// Moves a fraction of the remaining gap each frame, at 5 × game delta time. With a
			// delta of 0.02, that is 10% of the distance per frame, which smooths the jumps
			// between network packets.
			transform.position = Vector3.Lerp(transform.position, this.correctPlayerPos, MDGameManager.deltaTimeGame * 5);
			_attachActor.transform.rotation = correctPlayerRot;
			
			if(healthyLeft>=0)
			{
				_attachActor.SetHealthy(healthyLeft);
			}
			if(energyLeft>=0)
			{
				_attachActor.SetEnergy(energyLeft);
			}
			
			UpdateAnimation();
			UpdateSkill();
		}
	}
	
	void OnDestroy() {
		MDHero h = _attachActor.GetComponent<MDHero>();
		if(h!=null)
		{
			MDHelper.GetNetworkManager().networkLevel.RemoveHero(h);
		}
	}
	
	void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		// The spawn data is expected as [0] rotation, [1] faction as an int, [2] start position;
		// the casts throw if the sender used another layout.
		object[] instanceData = this.photonView.instantiationData;
		
		Quaternion rot = (Quaternion)instanceData[0];
		FACTION f = (FACTION)(int)instanceData[1];
		Vector3 initpos = (Vector3)(instanceData[2]);
		MDActorSpawner s = null;
		if(f==FACTION.RED)
		{
			s = MDHelper.GetRedActorSpawner();
		}
		else
		{
			s = MDHelper.GetBlackActorSpawner();
		}
		
		//SetParent
		base.gameObject.transform.position = initpos;
		// Seeds the interpolation target so Update does not lerp back toward the origin before the
		// first stream packet arrives.
		correctPlayerPos = initpos;
		correctPlayerRot = rot;
		
		
		base.gameObject.SetActive(true);
		
		// Parents the object under the spawner of its own faction, RED or otherwise black.
		base.gameObject.transform.parent = s.gameObject.transform;
		
		base.gameObject.transform.FindChild("Actor").rotation = rot;
		
		//Build things
		_attachActor = base.gameObject.GetComponent<MDActor>();
		_attachActor.SetFaction(f);
		
		if(!_attachActor.photonView.isMine)
		{
			MDHelper.GetActorInfoManager().AddActor(_attachActor);
			
			// A remote actor of this player's faction frees a building slot in the spawner, so the
			// actor count and slot UI are refreshed.
			if(f==MDHelper.GetMyFaction())
			{
				
				s.RemoveBuildingActor(_attachActor.actorProperty.actorType);
				MDHelper.GetGameManager().GetCurrentLevel().UpdateActorCount();
				
				MDHelper.GetUIManager().GetSceneUI().UpdateActorSlotEnable();
				
			}
		}
		
		if(_attachActor.onAir)
		{
			// Flying actors are raised by the shared air height after placement.
			_attachActor.transform.position += new Vector3(0, MDActor.g_airHeight, 0);
		}

		MDHero hero = _attachActor.GetComponent<MDHero>();
		if(hero!=null)
		{
			hero.heroActor.fxDead = MDHelper.GetSceneControl().GetHeroDestoryFX();
			
			MDHelper.GetNetworkManager().networkLevel.SetHero(hero);
			
			
			// Heroes of this player's faction only lose auto-shoot; heroes of the other faction
			// have control turned off entirely.
			if(_attachActor.GetFaction()==MDHelper.GetNetworkManager().GetMyFaction())
			{
				hero.autoShoot = false;
			}
			else
			{
				hero.SetControl(false);
			}
			
			hero.heroActor.UpdateHud();
		}
		
	}
	
	void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
    {
		// The write and read branches must use the same order and types: position, rotation,
		// health and energy, with the last two read back as floats.
		if (stream.isWriting)
        {
            // We own this player: send the others our data
	    	stream.SendNext(transform.position);
	    	// Rotation is taken from the actor's own transform, and Update applies it to that same
	    	// transform on remote clients.
	    	stream.SendNext(_attachActor.gameObject.transform.rotation);
			stream.SendNext(_attachActor.actorState._healthLeft);
			stream.SendNext(_attachActor.actorState._energy);
	    }
	    else
	    {
			// Network player, receive data
	    	correctPlayerPos = (Vector3)stream.ReceiveNext();
	    	correctPlayerRot = (Quaternion)stream.ReceiveNext();
			healthyLeft = (float)stream.ReceiveNext();
			energyLeft = (float)stream.ReceiveNext();
		}
		
	}
	
	//Player
	List<string> _animationList = new List<string>();
	
	/// <summary>
	/// Replays the queued stand and walk commands in the order they arrived, then empties the queue
	/// so each command runs once.
	/// </summary>
	void UpdateAnimation()
	{
		if(!photonView.isMine)
		{
			foreach(string animationName in _animationList)
			{
				if(animationName == "Stand")
				{
					_attachActor.actorAI.DoStand();	
				}
				if(animationName == "Walk")
				{
					_attachActor.actorAI.DoWalk();	
				}
			}
			_animationList.Clear();
		}
	}
	
	List<string> _skillList = new List<string>();
	void UpdateSkill()
	{
		if(!photonView.isMine)
		{
			foreach(string skillName in _skillList)
			{
				
			}
			_skillList.Clear();
		}
	}
	
	[RPC]
	void OnNetworkResetActor(int flag)
	{
		_attachActor.DoResetActor();
	}

	[RPC]
	void OnNetworkInitActor(Vector3 pos, int nFaction,bool godMode)
	{
		correctPlayerPos = pos;
		_attachActor.DoInitActor(pos,(FACTION)nFaction,godMode);
	}
	
	[RPC]
	void OnNetworkSetGrade(int grade)
	{
		_attachActor.DoSetGrade(grade);
	}
	
	[RPC]
	void OnNetworkSetTune(int nTuneType)
	{
		_attachActor.DoSetTune((TUNE_TYPE)nTuneType);
	}
	
	[RPC]
	void OnNetworkStand(int flag)
	{
		if(photonView.isMine)
		{
			_attachActor.actorAI.DoStand();
		}
		else
		{
			_animationList.Add("Stand");
		}
	}
	
	[RPC]
	void OnNetworkWalk(int flag)
	{
		if(photonView.isMine)
		{
			_attachActor.actorAI.DoWalk();	
		}
		else
		{
			_animationList.Add("Walk");
		}
	}
	
	
	[RPC]
	void OnNetworkSkill(string strSkillName, int idTarget, Vector3 pos,PhotonMessageInfo info)
	{
		// The target is looked up by its PhotonView id. A missing view is logged; a view without
		// an MDActor is skipped silently.
		PhotonView targetView = PhotonNetwork.networkingPeer.GetPhotonView(idTarget);
		if(targetView !=null)
		{
			MDActor actorTarget = targetView.gameObject.GetComponent<MDActor>();
			if(actorTarget!=null)
			{
				_attachActor.actorAI.DoSkill(strSkillName, actorTarget, pos);
			}
		}
		else
		{
			string str = "OnNetworkSkill Error, idTarget=";
			str += idTarget;
			Debug.Log(str);
		}
	}
	
	[RPC]
	void OnNetworkHeroSkill(string strSkillName, Vector3 posFrom,Vector3 posTo,PhotonMessageInfo info)
	{
		if(_attachActor.IsHero())
		{
			// A skill name that the hero does not have is ignored, and its state stays unchanged.
			MDSkill skill = _attachActor.GetSkill(strSkillName);
			if(skill!=null)
			{
				_attachActor.CurrentSkill = skill;
				skill.PlaySkill(posFrom,posTo);
				
				_attachActor.actorState.State = ACTOR_STATE.ATTACK;
			}
		}
	}
	
	[RPC]
	void OnNetworkHeroChangeWeapon(string weaponName,int grade,PhotonMessageInfo info)
	{
		if(_attachActor.IsHero())
		{
			_attachActor.GetComponent<MDHero>().DoChangeWeapon(weaponName, grade);
		}
	}
	
	[RPC]
	void OnNetworkDead(int flag)
	{
		_attachActor.DoDead();
	}
	
	[RPC]
	void OnNetworkPlayBlood(int v)
	{
		_attachActor.DoPlayBlood(v);
	}
	
	[RPC]
	void OnNetworkStartStrategy(int faction, int StrategyType, int viewId,Vector3 pos, Vector3 dir)
	{
		if(_attachActor.IsHero())
		{
			MDActor targetActor = null;
			// A view id of 0 means the strategy has no target actor, so null is passed on together
			// with the position and direction.
			if(viewId!=0)
			{
				PhotonView targetView = PhotonNetwork.networkingPeer.GetPhotonView(viewId);
				if(targetView!=null)
				{
					targetActor = targetView.gameObject.GetComponent<MDActor>();
				}
			}
			_attachActor.GetComponent<MDHero>().DoStrategy((FACTION)faction, (MDStrategy.Strategy_Type)StrategyType, targetActor, pos, dir);
		}
	}
}
