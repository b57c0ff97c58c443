/*
 * Keeps one faction's actors in a list, spawns new ones from prefab info either locally or through
 * Photon, and caches which of them stand furthest left and right, overall, on the ground and in
 * the air. CreateActor, AddActor and RebornActor fill the list; the death handler and RemoveActor
 * drain it. UpdateActor must run to refresh the cached extremes that the Get*Actor accessors
 * return. heroActor sits at index 0, is left out of GetActorCount and also marks an empty slot in
 * UpdateActor.
 */
using UnityEngine;
using System.Collections.Generic;

public class MDActorSpawner : Photon.MonoBehaviour
{
    public MDActor heroActor;
    private float _spawnTime = 0.0f;
    public FACTION faction;
    public Vector3 spawnPosition;
    public Vector3 spawnDirection;
    /// <summary>
    /// Compared against GetActorCount, so with the default of 0 CreateActor refuses every spawn
    /// until this is raised.
    /// </summary>
    public int maxCount = 0;
    public float spawnRate;
    public bool autoSpawn;
    public bool godModeSpawn = false;
    /// <summary>
    /// Holds every actor this spawner manages, hero and Opponent-state actors included; the
    /// extremes and all counts are derived from it.
    /// </summary>
    private List<MDActor> lstActors = new List<MDActor>();
    private List<ACTOR_TYPE> _lstBuildingActors = new List<ACTOR_TYPE>();
    public delegate bool SpawnDelegate(int moneyCost, ACTOR_TYPE type);
    public event SpawnDelegate spawnEvent;
    bool _networkSpawn = false;
    /// <summary>
    /// True only while Clear runs; RemoveActor does nothing while it is set.
    /// </summary>
    bool _clearing = false;
    private MDActor _actorLeft;
    private MDActor _actorRight;
    private Vector3 _vecLeft;
    private Vector3 _vecRight;
    private MDActor _actorLeftAir;
    private MDActor _actorLeftLand;
    private MDActor _actorRightAir;
    private MDActor _actorRightLand;
    /// <summary>
    /// Snapshot of spawnPosition taken in Awake, so later edits to spawnPosition do not change
    /// GetNetworkSpawnPosition.
    /// </summary>
    private Vector3 _vecSpawnOrg;  

    void Awake()
    {
		_vecSpawnOrg = spawnPosition;
	}
	
	// Use this for initialization
    void Start()
    {
		_spawnTime = 0;
    }

    public MDActor GetLeftActor()
    {
        return _actorLeft;
    }
    public MDActor GetRightActor()
    {
        return _actorRight;
    }
    // 自陣の一番前の敵
    public MDActor GetFrontActor()
    {
        // RED's front is the largest x and any other faction's is the smallest x, taken from the
        // last UpdateActor; the result may be heroActor when nothing qualified, or null after
        // RemoveActor or Clear.
        MDActor actor = null;
        if(faction == FACTION.RED){
            actor = _actorRight;
        }
        else{
            actor = _actorLeft;
        }
        return actor;
    }
    // 自陣の一番後ろの敵
    public MDActor GetBehindActor()
    {
        // Mirror of GetFrontActor: BLACK's rearmost is the largest x, any other faction's the
        // smallest x.
        MDActor actor = null;
        if (faction == FACTION.BLACK){
            actor = _actorRight;
        }
        else{
            actor = _actorLeft;
        }
        return actor;
    }
    
    // 自陣の一番前の地上
    public MDActor GetFrontLandActor()
    {
        MDActor actor = null;
        if(faction == FACTION.RED){
            actor = _actorRightLand;
        }
        else{
            actor = _actorLeftLand;
        }
        return actor;
    }
    
    // 自陣の一番前の空中
    public MDActor GetFrontAirActor()
    {
        MDActor actor = null;
        if(faction == FACTION.RED){
            actor = _actorRightAir;
        }
        else{
            actor = _actorLeftAir;
        }
        return actor;
    }

    public Vector3 GetLeftPosition()
    {
        return _vecLeft;
    }
    public Vector3 GetRightPosition()
    {
        return _vecRight;
    }
    
    // Update is called once per frame
	void Update ()
    {
	}
    
    /// <summary>
    /// Rebuilds all six extremes in one pass, skipping actors whose StateEX is Opponent. Each slot
    /// starts as heroActor and any actor takes a slot while it still equals heroActor. Example with
    /// non-hero actors at x = 3, -2, 5: left goes 3 then -2, right goes 3 then 5. With an empty
    /// list or only Opponent actors, every slot stays heroActor and both vectors stay zero.
    /// </summary>
    public void UpdateActor()
    {
        // clear
        _vecLeft = Vector3.zero;
        _vecRight = Vector3.zero;
        _actorLeft = heroActor;
        _actorRight = heroActor;
        _actorLeftLand = heroActor;
        _actorLeftAir = heroActor;
        _actorRightAir = heroActor;
        _actorRightLand = heroActor;
        
        foreach(MDActor actor in lstActors){
            // actor other state
            if(actor.actorState.StateEX != ACTOR_STATE_EX.Opponent){
                // left.
                if(actor.transform.position.x < _vecLeft.x || _actorLeft == heroActor){
                    _actorLeft = actor;
                    _vecLeft = actor.transform.position;
                }
                // left air.
                if(actor.onAir){
                    if(_actorLeftAir == heroActor || actor.transform.position.x < _actorLeftAir.transform.position.x){
                        _actorLeftAir = actor;
                    }
                }
                // left land.
                if(!actor.onAir){
                    if(_actorLeftLand == heroActor || actor.transform.position.x < _actorLeftLand.transform.position.x){
                        _actorLeftLand = actor;
                    }
                }
                // right.
                if(actor.transform.position.x > _vecRight.x || _actorRight == heroActor){
                    _actorRight = actor;
                    _vecRight = actor.transform.position;
                }
                // right air
                if(actor.onAir){
                    if(_actorRightAir == heroActor || actor.transform.position.x > _actorRightAir.transform.position.x){
                        _actorRightAir = actor;
                    }
                }
                // right land
                if(!actor.onAir){
                    if(_actorRightLand == heroActor || actor.transform.position.x > _actorRightLand.transform.position.x){
                        _actorRightLand = actor;
                    }
                }
            }
        }
    }
 
    /// <summary>
    /// Returns null without spawning when the non-hero count has reached maxCount, when no info
    /// exists for the type, or when the prefab's actorType differs. Example: maxCount 3 with the
    /// hero plus three others gives a count of 3, so nothing is made.
    /// </summary>
    public MDActor CreateActor(ACTOR_TYPE type, Vector3 position, Vector3 direction)
    {
        MDActor retActor = null;

        int count = GetActorCount();
        if( count >= maxCount ){
            return retActor;
        }

        MDActorInfoManager.ActorInfo actorInfo = MDHelper.GetActorInfoManager().GetActorInfo(type);
        if(actorInfo != null){
            GameObject actorObject = actorInfo.GetPrefab();
            MDActor actor = actorObject.GetComponent<MDActor>();
            if(actor.actorProperty.actorType == type){
                Vector3 axis = new Vector3(-1, 0, 0);
                // This rotation, turning -x toward direction, only travels in the Photon
                // instantiation data; both paths instantiate with Quaternion.identity.
                Quaternion quat = Quaternion.FromToRotation(axis, direction);
                GameObject newObject = null;
                if(_networkSpawn){
                    object[] datas = { quat, faction };
                    string prefabName = "Prefabs/" + actorObject.name;
                    newObject = PhotonNetwork.Instantiate(prefabName, 
                                                   position, 
                                                   Quaternion.identity, 0,
                                                   datas);
                }else{
                    newObject = (GameObject)Instantiate(actorObject, position, Quaternion.identity);
                }
                newObject.SetActive(true);
                newObject.transform.parent = this.transform;
                retActor = newObject.GetComponent<MDActor>();                
                
                retActor.SetFaction(faction);
                retActor.DeadEvent += OnActorDeadEvent;
                
                // 空中にいるよかもしれないので高さを調整する
                if(retActor.onAir){
                    retActor.transform.position += new Vector3(0, MDActor.g_airHeight, 0);
                }
                
                if(godModeSpawn){
                    // Clones the shared template so each actor's buff keeps its own timers;
                    // applied only when the actor has an AI.
                    MDBuff godModeBuff = MDHelper.GetBuffManager().godModeBuff.CloneBuff();
                    if(retActor.actorAI != null){
                        retActor.actorAI.AddBuff( godModeBuff );
                    }
                }
                
                lstActors.Add(retActor);
            }
        }
        
        return retActor; 
    }
    
    /// <summary>
    /// Pays the current level the actor's moneyReward only for BLACK actors that did not die by the
    /// wall, then hands the object to the dead-object manager and drops it from the list. Only the
    /// owning client destroys it: a normal local death waits 2 seconds, a wall death is immediate,
    /// and a networked destroy is always immediate.
    /// </summary>
    private void OnActorDeadEvent(MDActor actor, bool byWall)
    {
        if (actor.actorProperty.faction == FACTION.BLACK && !byWall){
            MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
            if (level != null){
                level.AddAwardMoney(actor.actorProperty.moneyReward);
            }
        }
        foreach(MDActor a in lstActors){
            if(a == actor){
                MDHelper.GetDeadObjectManager().AddObject(a.gameObject);
				
				if( actor == heroActor ){
					heroActor = null;
				}
				
                lstActors.Remove(a);
                if(!byWall){
                    if(actor.photonView.isMine){
                        if(_networkSpawn){
                            PhotonNetwork.Destroy(a.gameObject);
                        }
                        else{
                            GameObject.Destroy(a.gameObject, 2.0f);
						}
                    }
                }else{
                    if(actor.photonView.isMine){
			            if(_networkSpawn){
			                PhotonNetwork.Destroy(a.gameObject);
			            }
			            else{
			                GameObject.Destroy(a.gameObject);
			            }
	                }
                }
                // Leaving right after Remove is required; continuing a foreach over a modified
                // List throws InvalidOperationException.
                break;
            }
        }
    }
    /// <summary>
    /// Assumes a set hero is in the list: five entries with a hero count as 4.
    /// </summary>
    public int GetActorCount()
    {
        int ret = lstActors.Count;
        if(heroActor != null){
            ret--;
        }
        return ret;
    }
    /// <summary>
    /// Forgets every tracked actor and build entry without destroying any GameObject; _vecLeft and
    /// _vecRight keep their old values.
    /// </summary>
    public void Clear()
    {
        _clearing = true;
        _actorLeft = null;
        _actorRight = null;
        _actorLeftAir = null;
        _actorLeftLand = null;
        _actorRightAir = null;
        _actorRightLand = null;
        _lstBuildingActors.Clear();
        lstActors.Clear();
        heroActor = null;
        _clearing = false;
    }
    /// <summary>
    /// Returns the live list itself, so callers that add or remove entries change this spawner's
    /// state.
    /// </summary>
    public List<MDActor> GetActorList()
    {
			return lstActors;
    }
    /// <summary>
    /// Matching cached extremes become null rather than heroActor, so the Get*Actor accessors can
    /// return null until the next UpdateActor.
    /// </summary>
    public void RemoveActor(MDActor actor)
    {
        if(!_clearing){
            if(_actorLeft == actor){
                _actorLeft = null;
            }
			if( _actorRight == actor ){
				_actorRight = null;
			}
			if( _actorLeftAir == actor ){
				_actorLeftAir = null;
			}
			if( _actorLeftLand == actor ){
				_actorLeftLand = null;
			}
			if( _actorRightAir == actor ){
				_actorRightAir = null;
			}
			if( _actorRightLand == actor ){
				_actorRightLand = null;
			}
			if ( actor == heroActor ){
				heroActor = null;
			}
            lstActors.Remove( actor );
			
        }
    }
    /// <summary>
    /// The hero goes to index 0 and becomes heroActor. With no duplicate check, adding an actor
    /// already present lists and counts it twice.
    /// </summary>
    public void AddActor(MDActor actor, bool attachDeadEvent = false)
    {
        if(actor.IsHero()){
            // ヒーローは先頭に入れる
            lstActors.Insert(0, actor);
        }
        else{
            lstActors.Add(actor);
        }
        if(actor.IsHero()){
            heroActor = actor;
        }
    }
    /// <summary>
    /// Unlike AddActor, first removes one existing entry, so a revived actor is not duplicated and
    /// the hero returns to the front.
    /// </summary>
    public void RebornActor(MDActor actor)
    {
        if( lstActors.Find(a => a == actor) != null ){
            lstActors.Remove(actor);
        }
        if(actor.IsHero()){
            // ヒーローは先頭に入れる
            lstActors.Insert(0, actor);
        }
        else{
            lstActors.Add(actor);
        }
        if(actor.IsHero()){
            heroActor = actor;
        }
    }
    public void SetNetworkSpawn(bool b)
    {
        _networkSpawn = b;
    }
    public void AddBuildingActor(ACTOR_TYPE type)
    {
        _lstBuildingActors.Add(type);
    }
    
    public void RemoveBuildingActor(ACTOR_TYPE type)
    {
        // Walks backward so RemoveAt does not shift entries still to visit; every entry of the
        // type goes, e.g. [A, B, A] minus A leaves [B].
        for(int i=_lstBuildingActors.Count-1; i>=0; --i){
            if(_lstBuildingActors[i] == type){
                _lstBuildingActors.RemoveAt(i);
            }
        }
    }
    
    // 出現しているユニット数と製造中のユニット数
    public int GetExistActorCount()
    {
        // Example: two units being built plus a hero and three others in the list gives 2 + 3 = 5.
        int count = _lstBuildingActors.Count + GetActorCount();
        return count; 
    }
    
    // ボスが出現しているか
    public bool CheckBoss()
    {
        bool ret = false;
        foreach(MDActor actor in lstActors){
            if(MDHelper.IsBossActorType( actor.actorProperty.actorType )){
                ret = true;
                break;
            }
        }
        return ret;
    }
    public bool CheckActorType(ACTOR_TYPE type)
    {
        bool ret = false;
        foreach(MDActor actor in lstActors){
            if(actor.actorProperty.actorType == type){
                ret = true;
                break;
            }
        }
        return ret;
    }
    
    public Vector3 GetNetworkSpawnPosition()
    {
        return _vecSpawnOrg;
    }
}
