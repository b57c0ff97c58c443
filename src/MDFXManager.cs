/*
 * Keeps one pool of effect instances per effect type, configured by fxPrefabInfos. Start builds an
 * empty list for every type, pre-creates the configured number of silent instances and kills them
 * at once, so they wait as dead entries. CreateFX reuses the first dead instance of the requested
 * type, or instantiates a new one while the pool is below its maximum. KillFX returns an instance
 * by marking it dead and parenting it back under the manager. ClearFX trims pools back to their
 * pre-created size, while DetachActor, DestoryFX and OnResetState remove and destroy instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MDFXManager : MonoBehaviour
{
    /// <summary>
    /// Per-type pool settings; uiLayer effects are parented under the UI root instead of the
    /// manager and skip the layer change.
    /// </summary>
    [System.Serializable]
    public class FXInfo
    {
        public MDFX.FX_TYPE type;
        public string prefabName;
        public int prefabMaxCount;
        public int preCreateCount;
        public bool uiLayer = false;

        private GameObject _fxPrefab;

        /// <summary>
        /// Loads the prefab from Resources under Prefabs/ on first use and caches it; a failed load
        /// stays null and is retried on the next call.
        /// </summary>
        public GameObject GetPrefab()
        {
            if (_fxPrefab == null)
            {
                _fxPrefab = (GameObject)Resources.Load("Prefabs/" + prefabName, typeof(GameObject));
            }
            return _fxPrefab;
        }
    }

    /// <summary>
    /// Arguments captured by ActiveFX so the coroutine can create the effect a frame later.
    /// </summary>
    public class ActiveFxInfo
    {
        public MDFX.FX_TYPE type;
        public Vector3 position;
        public int direction;
        public string value;
        public int layer;
    }

    public FXInfo[] fxPrefabInfos;
  
    /// <summary>
    /// Maps each effect type to its list of live and dead instances; PrepareFX fills it for every
    /// type.
    /// </summary>
    private Hashtable _prefabMap = new Hashtable();
    /// <summary>
    /// Maps each effect type to its FXInfo; types missing from fxPrefabInfos have no entry, and
    /// CreateFX returns null for them.
    /// </summary>
    private Hashtable _prefabMapFXInfo = new Hashtable();


    void Awake()
    {
    }

    /// <summary>
    /// Hashtable.Add throws on a repeated key, so fxPrefabInfos may list each type only once.
    /// </summary>
    void PrepareFX()
    {
        for (int i = 0; i < (int)MDFX.FX_TYPE.Count; ++i)
        {
            List<MDFX> fxList = new List<MDFX>();
            _prefabMap.Add((MDFX.FX_TYPE)i, fxList);
        }

        List<MDFX> fxPreCreate = new List<MDFX>();

        foreach (FXInfo info in fxPrefabInfos)
        { 
            _prefabMapFXInfo.Add(info.type, info);
            if ( info.preCreateCount > 0 )
            {
                for (int i = 0; i < info.preCreateCount; ++i)
                {
                    // All instances are created silently and then killed, so the pool starts with
                    // preCreateCount dead entries, or fewer if prefabMaxCount is lower.
                    MDFX fx = CreateFX(info.type, Vector3.zero, 1, string.Empty, 0, false);
                    if (fx != null)
                    {
                        fxPreCreate.Add(fx);
                    }
                }
                
                foreach (MDFX fx in fxPreCreate)
                {
                    KillFX(fx);
                }
                fxPreCreate.Clear();
            }
        }
    }

	// Use this for initialization
	void Start () 
    {
        // CreateFX calls made before Start return null, because no FXInfo is registered yet.
        PrepareFX();
	}

    List<MDFX> GetFXList(MDFX.FX_TYPE type)
    {
        return (List<MDFX>)_prefabMap[type];
    }

	// Update is called once per frame
	void Update () 
    {
	}

    IEnumerator ActiveFXAsyn(ActiveFxInfo info)
    {
        // Resumes on the next frame, so the effect appears one frame after ActiveFX and the
        // created instance is discarded.
        yield return null;
        CreateFX(info.type, info.position, info.direction, info.value, info.layer);
    }

	/// <summary>
	/// Defers creation by one frame and always plays the sound; callers get no instance back.
	/// </summary>
	public void ActiveFX(MDFX.FX_TYPE type, Vector3 position, int direction, string value = "", int layer = 0 )
    {
        ActiveFxInfo info = new ActiveFxInfo();
        info.type = type;
        info.position = position;
        info.direction = direction;
        info.value = value;
        info.layer = layer;
        StartCoroutine(ActiveFXAsyn(info));
    }

    public MDFX CreateFX(MDFX.FX_TYPE type, Vector3 position, int direction, string value, int layer, bool playSound = true)
    {
        // 控制z轴深度解决字符导致的卡顿问题
        position.z = -10f;

        MDFX fx = null;
        // Types without an FXInfo, including None, fall through and return null.
        FXInfo info = (FXInfo)_prefabMapFXInfo[type];
        if (info != null)
        {
            if (type >= 0 && type < MDFX.FX_TYPE.Count)
            {
                List<MDFX> fxList = GetFXList(type);

                int maxCount = info.prefabMaxCount;

                bool find = false;

                foreach (MDFX findfx in fxList)
                {
                    // The first dead instance wins; the instance's own fxType must also match the
                    // requested type.
                    if (findfx.State == MDFX.STATE.Dead && findfx.fxType == type)
                    {
                        // KillFX moved reused instances back under the manager, so UI effects are
                        // reparented to the UI root again; the others get the requested layer.
                        if (info.uiLayer)
                        {
                            findfx.transform.parent = MDHelper.GetUIManager().uiRoot.transform;
                        }
                        else
                        {
                            MDHelper.ChangeLayersRecursively(findfx.transform, layer);
                        }
                        findfx.Reset(position, direction, value, playSound);
                        fx = findfx;
                        find = true;
                        break;
                    }
                }

                if (!find)
                {
                    // When every pooled instance is alive and the list already holds
                    // prefabMaxCount entries, nothing is created and null is returned.
                    if (fxList.Count < maxCount)
                    {
                        GameObject pe = info.GetPrefab();
                        GameObject child = null;
                        if ( info.uiLayer )
                        {
                            child = NGUITools.AddChild(MDHelper.GetUIManager().uiRoot, pe);
                        }
                        else
                        {
                            child = (GameObject)Instantiate(pe, Vector3.zero, Quaternion.identity);
                            child.transform.parent = transform;
                            MDHelper.ChangeLayersRecursively(child.transform, layer);
                        }
                        MDFX newfx = child.GetComponent<MDFX>();
                        // Initialize runs before Reset, so the manager reference and trigger hook
                        // exist when the effect turns Alive.
                        newfx.Initialize(this);
                        fxList.Add(newfx);
                        newfx.Reset(position, direction, value, playSound);
                        fx = newfx;
                    }
                }
            }
        }
        return fx;
    }

	public void ClearFX()
	{
		// Walks backwards so RemoveAt does not shift unvisited entries. The first preCreateCount
		// instances are killed and kept, and the rest are destroyed; with preCreateCount 2 and
		// five instances, indices 4, 3 and 2 are destroyed and 1 and 0 are killed.
		for (int i=(int)MDFX.FX_TYPE.Count-1; i>=0; --i)
		{
			List<MDFX> fxList = (List<MDFX>)_prefabMap[(MDFX.FX_TYPE)i];
			FXInfo info = (FXInfo)_prefabMapFXInfo[(MDFX.FX_TYPE)i];
			for (int j=fxList.Count-1; j>=0; --j)
			{
				MDFX fx = fxList[j];
                if (j >= info.preCreateCount)
                {
                    Destroy(fx.gameObject);
                    fxList.RemoveAt(j);
                }
                else
                {
                    KillFX(fx);
                }
			}
		}
    }

    public void KillFX(MDFX fx)
    {
        fx.State = MDFX.STATE.Dead;
        // Parenting back under the manager undoes the move to the UI root made for UI-layer
        // effects.
        fx.transform.parent = transform;
    }

    /// <summary>
    /// Destroys every instance of every type but keeps the emptied lists, so later CreateFX calls
    /// rebuild the pools from scratch.
    /// </summary>
    void OnResetState()
    {
        for (int i = (int)MDFX.FX_TYPE.Count - 1; i >= 0; --i)
        {
            List<MDFX> fxList = (List<MDFX>)_prefabMap[(MDFX.FX_TYPE)i];
            if ( fxList != null )
            {
                foreach (MDFX fx in fxList)
                {
                    Destroy(fx.gameObject);
                }
                fxList.Clear();
            }
        }
    }

    /// <summary>
    /// Destroys, rather than pools, every instance currently attached to the actor; iterating
    /// backwards keeps RemoveAt from skipping entries.
    /// </summary>
    public void DetachActor(MDActor actor)
    {
        for (int i = (int)MDFX.FX_TYPE.Count - 1; i >= 0; --i)
        {
            List<MDFX> fxList = (List<MDFX>)_prefabMap[(MDFX.FX_TYPE)i];
            if (fxList != null)
            {
                for (int j = fxList.Count - 1; j >= 0; --j)
                {
                    MDFX fx = fxList[j];
                    if ( fx.GetAttachActor() == actor )
                    {
                        fxList.RemoveAt(j);
                        Destroy(fx.gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds the pool by the instance's own fxType, removes the instance and destroys its object;
    /// MDFX calls this when an autoDestory effect goes Dead.
    /// </summary>
    public void DestoryFX(MDFX fx)
    {
        List<MDFX> fxList = (List<MDFX>)_prefabMap[fx.fxType];
        fxList.Remove(fx);
        Destroy(fx.gameObject);
    }
}
