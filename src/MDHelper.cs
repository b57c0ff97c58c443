/*
 * Static helpers that other game code calls instead of reaching into the game manager directly.
 * Most getters read a field or method of the MDGameManager.gameManager singleton, so they need it
 * to exist; IsGameInited reports whether it does. Faction rules sit in one place: which spawner is
 * yours or the enemy's, which collision layers a weapon may hit, and which bitmasks to use for
 * enemies or friends. The rest covers flat distance and rotation math, mapping points between the
 * scene and UI cameras, platform checks, loading hero face prefabs into NGUI, localized strings
 * and date differences. Start and Update are empty, so the component adds no per-frame work.
 */
using UnityEngine;
using System;

public class MDHelper : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
   
   /// <summary>
   /// Equal to g_vecDirLeft and to the local axis that GetActorDirection turns into world space.
   /// These fields are static and not readonly, so a change made by any caller is seen everywhere.
   /// </summary>
   public static Vector3 g_vecDirBase = new Vector3(-1,0,0);
	
	
   public static Vector3 g_vecDirLeft = new Vector3(-1, 0, 0);
   public static Vector3 g_vecDirRight = new Vector3(1, 0, 0);

   public static Color g_clrActorMask = new Color(0.7f, 0.7f, 0.7f, 1.0f);
   

   /// <summary>
   /// The tolerance is exclusive on both sides. For example, 0.000005 gives true, while exactly
   /// 0.00001 or -0.00001 gives false.
   /// </summary>
   public static bool IsZero(float v)
   {
     bool bRet = false;
     if(v < 0.00001 && v > -0.00001)
     {
       bRet = true;
     }

     return bRet;
   }

   /// <summary>
   /// Vector3 is a struct, so zeroing y changes only the local copies and leaves the caller's
   /// vectors alone. Example: (0,5,0) and (3,0,4) flatten to (0,0,0) and (3,0,4), so the result is
   /// 5.
   /// </summary>
   public static float GetDistanceNoY(Vector3 v1, Vector3 v2)
   {
      v1.y = 0;
      v2.y = 0;
      return Vector3.Distance(v1, v2);
   }
   
   /// <summary>
   /// Same as GetDistanceNoY but measured in the XY plane. Example: (0,0,9) and (3,4,0) give 5.
   /// </summary>
   public static float GetDistanceNoZ(Vector3 v1, Vector3 v2)
   {
      v1.z = 0;
      v2.z = 0;
      return Vector3.Distance(v1, v2);
   }
   
   /// <summary>
   /// This getter and its siblings dereference MDGameManager.gameManager with no check. Calling
   /// them before it is set throws NullReferenceException, so callers that may run early should
   /// test IsGameInited first.
   /// </summary>
   public static MDFXManager GetFXManager()
   {
      return MDGameManager.gameManager.fxManager;
   }
   
   public static MDMissleManager GetMissleManager()
   {
      return MDGameManager.gameManager.missleManager;
   }
   
   public static MDSoundManager GetSoundManager()
   {
      return MDGameManager.gameManager.soundManager;
   }
   
   public static MDDeadObjectManager GetDeadObjectManager()
   {
      return MDGameManager.gameManager.deadObjectManager;
   }
   
   /// <summary>
   /// Unlike most siblings, this goes through a manager method rather than a field.
   /// </summary>
   public static MDActorInfoManager GetActorInfoManager()
   {
      return MDGameManager.gameManager.GetActorInfoManager();
   }
   
   public static MDUIManager GetUIManager()
   {
      return MDGameManager.gameManager.uiManager;
   }
   
   public static MDNetworkManager GetNetworkManager()
   {
      return MDGameManager.gameManager.networkManager;
   }
   
   public static MDHero GetHero()
   {
      return MDGameManager.gameManager.hero;
   }

   public static MDHeroBonus GetHeroBonus()
   {
      return MDGameManager.gameManager.heroBonus;
   }

   public static MDStrategyManager GetStrategyManager()
   {
      return MDGameManager.gameManager.strategyManager;
   }


   public static MDTalkManager GetTalkManager()
   {
      return MDGameManager.gameManager.talkManager;
   }

   public static MDTuneManager GetTuneManager()
   {
      return MDGameManager.gameManager.tuneManager;
   }

   public static MDSceneControl GetSceneControl()
   {
      return MDGameManager.gameManager.sceneControl;
   }

   public static Vector3 GetActorDirection(MDActor actor)
   {
      // Turns the bone animation's local -X axis into world space. A model that is flipped or
      // rotated therefore reports its real facing, for example +X when mirrored.
      Vector3 vecDir = actor.boneAnimation.transform.TransformDirection(new Vector3(-1, 0, 0));

      return vecDir;
   }
   
   /// <summary>
   /// Only two pairs return true: a black weapon on a red body, and a red weapon on a black body.
   /// Same-faction pairs, and any target layer that is not a body collider, return false.
   /// </summary>
   public static bool CanHit(OBJECT_LAYER weaponLayer, OBJECT_LAYER targetLayer)
   {
      bool bRet = false;
      if(weaponLayer == OBJECT_LAYER.Weapon_Black && targetLayer == OBJECT_LAYER.Collider_Body_Red)
      {
         bRet = true;
      }
      if(weaponLayer == OBJECT_LAYER.Weapon_red && targetLayer == OBJECT_LAYER.Collider_Body_Black)
      {
         bRet = true;
      }
      return bRet;
   }
   
   public static MDActorSpawner GetRedActorSpawner()
   {
      return MDGameManager.gameManager.redActorSpawner;
   }

   /// <summary>
   /// Takes the faction from GetMyFaction, which is the network faction or RED. The parameterless
   /// GetOpponentActorSpawner instead reads the hero actor's faction.
   /// </summary>
   public static MDActorSpawner GetMyActorSpawner()
   {
     return GetMyActorSpawner(GetMyFaction());
   }
   
   public static MDActorSpawner GetBlackActorSpawner()
   {
      return MDGameManager.gameManager.BlackActorSpawner;
   }

   public static MDActorSpawner GetOpponentActorSpawner()
   {
     return GetOpponentActorSpawner(MDGameManager.gameManager.hero.heroActor.GetFaction());
   }

  /// <summary>
  /// Only BLACK is tested. RED, and any other faction value, gets the black spawner.
  /// </summary>
  public static MDActorSpawner GetOpponentActorSpawner(FACTION myFaction)
  {
    MDActorSpawner spawner = null;
    if(myFaction == FACTION.BLACK)
    {
      spawner = MDGameManager.gameManager.redActorSpawner;
    }
    else
    {
      spawner = MDGameManager.gameManager.BlackActorSpawner;
    }
    return spawner;
  }

  /// <summary>
  /// The mirror of the opponent lookup: BLACK gets the black spawner, and everything else gets the
  /// red one.
  /// </summary>
  public static MDActorSpawner GetMyActorSpawner(FACTION myFaction)
  {
    MDActorSpawner spawner = null;
    if (myFaction == FACTION.BLACK)
    {
      spawner = MDGameManager.gameManager.BlackActorSpawner;
    }
    else
    {
      spawner = MDGameManager.gameManager.redActorSpawner;
    }
    return spawner;
  }

   public static MDActorSpawner GetBoxSpawner()
   {
      return MDGameManager.gameManager.BoxSpawner;
   }
   
   public static MDLevelManager GetLevelManager()
   {
      return MDGameManager.gameManager.GetLevelManager();
   }
   
   public static MDTaskManager GetTaskManager()
   {
      return MDGameManager.gameManager.taskManager;
   }
   
   public static MDBuffManager GetBuffManager()
   {
      return MDGameManager.gameManager.buffManager;
   }
   
   public static MDScoreHudManager GetScoreHudManager()
   {
      return MDGameManager.gameManager.scoreHudManager;
   }

   public static MDCoinBonusFXManager GetCoinBonusFXManager()
   {
      return MDGameManager.gameManager.coinBonusFXManager;
   }
   
   /// <summary>
   /// Takes a raw int so it can be compared directly against GameObject.layer.
   /// </summary>
   public static bool IsActorLayer(int layer)
   {
      bool bRet = false;
      if(layer == (int)OBJECT_LAYER.Collider_Body_Black || layer == (int)OBJECT_LAYER.Collider_Body_Red)
      {
         bRet = true;
      }
      return bRet;
   }
   
   public static bool IsWeaponLayer(int layer)
   {
      bool bRet = false;
      if(layer == (int)OBJECT_LAYER.Weapon_Black || layer == (int)OBJECT_LAYER.Weapon_red)
      {
         bRet = true;
      }
      return bRet;
   }
   
   /// <summary>
   /// Returns a single-bit mask in Unity layer-mask form for physics queries, covering the enemy
   /// faction's body layer. A faction that is neither RED nor BLACK gets 0, an empty mask that
   /// matches nothing.
   /// </summary>
   public static int GetActorHitLayer(FACTION faction)
   {
      int layer = 0;
      if(faction == FACTION.RED)
      {
         layer = 1 << (int)OBJECT_LAYER.Collider_Body_Black;
      }
      else if(faction == FACTION.BLACK)
      {
         layer = 1 << (int)OBJECT_LAYER.Collider_Body_Red;
      }
      return layer;
   }
   
   /// <summary>
   /// Same mask form as GetActorHitLayer, but covering the faction's own body layer.
   /// </summary>
   public static int GetActorFriendLayer(FACTION faction)
   {
      int layer = 0;
      if(faction == FACTION.RED)
      {
         layer = 1 << (int)OBJECT_LAYER.Collider_Body_Red;
      }
      else if(faction == FACTION.BLACK)
      {
         layer = 1 << (int)OBJECT_LAYER.Collider_Body_Black;
      }
      return layer;
   }

   public static MDGameManager GetGameManager()
   {
      return MDGameManager.gameManager;
   }

   public static MDPlayer GetPlayer()
   {
      return MDGameManager.gameManager.GetPlayer();
   }

   /// <summary>
   /// Friend-targeted skills need equal factions; every other cast target needs different factions.
   /// Example: Friend with RED and RED gives true, while any other target with RED and RED gives
   /// false.
   /// </summary>
   public static bool CastSkillRight(MDActorAI.SKILL_CAST_TARGET castType, FACTION a, FACTION b)
   {
     bool right = false;
     if (castType == MDActorAI.SKILL_CAST_TARGET.Friend)
     {
       if (a == b)
       {
         right = true;
       }
     }
     else
     {
       if (a != b)
       {
         right = true;
       }
     }
     return right;
   }

   
   /// <summary>
   /// Shows a native message box only on iPhone. On Android and every other platform the call does
   /// nothing.
   /// </summary>
   public static void ShowMessage(string title, string message)
   {
      if(MDHelper.IsPhonePlatform())
      {
         IphoneNative.showMessageBox(title, message);
      }
   }

   public static string GetWeaponName(MDWeapon.WEAPON_TYPE type)
   {
      string weaponName = string.Empty;
     return weaponName;
   }

   public static string GetStrategyName(MDStrategy.Strategy_Type type)
   {
     string name = string.Empty;
     return name;
   }

   public static string GetActorTypeName(ACTOR_TYPE type)
   {
     // The actor info's actorName is used as a localization key, so the result is the translated
     // text.
     string name = MDHelper.GetActorInfoManager().GetActorInfo(type).actorName;
     name = LoadString(name);
     return name;
   }

   /// <summary>
   /// Depth-first: sets the layer on trans, then on each direct child, and so on down the whole
   /// hierarchy.
   /// </summary>
   public static void ChangeLayersRecursively(Transform trans, int layer)
   {
      trans.gameObject.layer = layer;
      foreach (Transform child in trans) {
         ChangeLayersRecursively(child, layer);
      }
   }
   
   /// <summary>
   /// Only objects with a Rigidbody get the new layer. Recursion still visits every child, so a
   /// Rigidbody deep under a plain parent is updated too.
   /// </summary>
   public static void ChangeCollisionLayersRecursively(Transform trans, int layer)
   {
      if(trans.GetComponent<Rigidbody>() != null)
      {
         trans.gameObject.layer = layer;
      }
      foreach (Transform child in trans) {
         ChangeCollisionLayersRecursively(child, layer);
      }
   }
   
   public static bool IsGameInited()
   {
      return MDGameManager.gameManager != null;
   }
   
   public static bool IsPhonePlatform()
   {
      return Application.platform == RuntimePlatform.IPhonePlayer;
   }
   
   public static bool IsAndroidPlatform()
   {
      return Application.platform == RuntimePlatform.Android;
   }
   
   /// <summary>
   /// True on exactly the two platforms checked separately above.
   /// </summary>
   public static bool IsMobilePlatform()
   {
      return (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android);
   }
   
   /// <summary>
   /// Any string other than "Female", including "Male", other text or null, selects the male
   /// prefab.
   /// </summary>
   public static GameObject GetHeroPrefab(string type)
   {
      GameObject prefab = null;
      if(type == "Female")
      {
         prefab = MDGameManager.gameManager.actorInfoManager.heroFemalePrefab;
      }
      else
      {
         prefab = MDGameManager.gameManager.actorInfoManager.heroMalePrefab;
      }
      return prefab;
   }
   
   public static MDActorAvator GetHeroAvator(string heroType)
   {
      MDActorAvator actorAvator = null;
      GameObject heroPrefab = null;
      if(heroType == "Female")
      {
         heroPrefab = MDGameManager.gameManager.actorInfoManager.heroFemalePrefab;
      }
      else
      {
         heroPrefab = MDGameManager.gameManager.actorInfoManager.heroMalePrefab;
      }
      // Uses the same Female-or-male choice as GetHeroPrefab, then reads the avatar component
      // stored on the prefab asset itself.
      actorAvator = heroPrefab.GetComponent<MDActorAvator>();
      return actorAvator;
   }

   public static MDActorAvator.tagAvatorInfo GetHeroAvatorInfo(string heroType, string avatorType)
   {
      // Returns null when the chosen prefab has no MDActorAvator.
      MDActorAvator.tagAvatorInfo tagInfo = null;
      MDActorAvator avator = GetHeroAvator(heroType);
      if(avator != null)
      {
         tagInfo = avator.GetAvatorInfo(avatorType);
      }
     return tagInfo;
   }

   /// <summary>
   /// Every actor type other than HeroFemale maps to "Male".
   /// </summary>
   public static string GetHeroTypeName(ACTOR_TYPE type)
   {
      string name = "Male";
      if(type == ACTOR_TYPE.HeroFemale)
      {
        name = "Female";
      }
     return name;
   }

   /// <summary>
   /// The reverse mapping: any name other than "Female" gives ACTOR_TYPE.Hero. So Hero goes to
   /// "Male" and back to Hero.
   /// </summary>
   public static ACTOR_TYPE GetHeroTypeName(string name)
   {
     ACTOR_TYPE type = ACTOR_TYPE.Hero;
     if (name == "Female")
     {
       type = ACTOR_TYPE.HeroFemale;
     }
     return type;
   }

   public static bool IsActorDebugMode()
   {
     return MDHelper.GetGameManager().debugActorMode;
   }

   public static bool IsLevelDebugMode()
   {
     return MDHelper.GetGameManager().debugLevelMode;
   }

   public static string GetTuneEffectName(TUNE_EFFECT_TYPE type)
   {
     // Returns the enum member's name exactly as declared.
     string nameType = type.ToString();
     return nameType;
   }

   public static bool IsInPhotonRoom()
   {
     return PhotonNetwork.room != null;
   }
   
   /// <summary>
   /// Maps a scene type to a music key. SnowMountain and See share "Level2", and any scene not
   /// listed gets an empty string.
   /// </summary>
   public static string GetLevelMusic(MDSceneControl.SCENE_TYPE sceneType)
   {
     string music = string.Empty;
     switch(sceneType)
     {
        case MDSceneControl.SCENE_TYPE.Village:
        music = "Level1";
        break;
      case MDSceneControl.SCENE_TYPE.SnowMountain:
        music = "Level2";
        break;
      case MDSceneControl.SCENE_TYPE.Factory:
        music = "Level3";
        break;
      case MDSceneControl.SCENE_TYPE.Bonus:
        music = "Level_Bonus";
        break;
      case MDSceneControl.SCENE_TYPE.See:
        music = "Level2";
        break;
      default:
        break;
     }

     return music;
   }

  public static MDWeaponManager GetWeaponManager()
  {
    return MDHelper.GetGameManager().weaponManager;
  }

  public static MDStrategyItemManager GetStrategyItemManager()
  {
    return MDHelper.GetGameManager().strategyItemManager;
  }

   public static MDGameCenter GetGameCenterManager()
   {
      return MDHelper.GetGameManager().gameCenterManager;
   }

   /// <summary>
   /// Reads a stored boolean preference: 2.0 when "speed_two" is set, otherwise 1.0. This is
   /// separate from GetGameSpeedScale2, which reads the manager's gameTimeScale.
   /// </summary>
   public static float GetGameSpeedScale()
   {
      float speed = 1.0f;
      if (PreviewLabs.PlayerPrefs.GetBool("speed_two")) speed = 2.0f;
      return speed;
   }
   
   public static float GetGameSpeedScale2()
   {
      float gameScale = MDHelper.GetGameManager().gameTimeScale;
     return gameScale;
   }
   
   /// <summary>
   /// Game time and its delta are static on MDGameManager, so these two calls do not dereference
   /// the singleton instance.
   /// </summary>
   public static float GetGameTime()
   {
      return MDGameManager.timeGame;
   }
   
   public static float GetGameTimeDelta()
   {
      return MDGameManager.deltaTimeGame;
   }
   
   public static MDDropBoxManager GetDropBoxManager()
   {
     return MDHelper.GetGameManager().dropBoxManager;
   }

   public static GameObject GetSceneUIRoot()
   {
     GameObject go = null;
     go = MDHelper.GetUIManager().uiControlScene.gameObject;
     return go;
   }
   
   public static Camera GetSceneCamera()
   {
     return MDHelper.GetGameManager().sceneCamera;
   }

   public static Camera GetUICamera()
   {
     return MDHelper.GetGameManager().uiCamera;
   }

   /// <summary>
   /// The scene camera maps the world point to viewport coordinates: x and y in the 0–1 range, and
   /// z as the distance from that camera. The UI camera then places the result at that viewport
   /// spot, using z as its own distance.
   /// </summary>
   public static Vector3 Position_Scene2UI(Vector3 v)
   {
     Vector3 vRet = MDHelper.GetSceneCamera().WorldToViewportPoint(v);
     vRet = MDHelper.GetUICamera().ViewportToWorldPoint(vRet);
     return vRet;
   }

   /// <summary>
   /// Inverse of Position_Scene2UI: UI world point to viewport, then to a scene world point.
   /// </summary>
   public static Vector3 Position_UI2Scene(Vector3 v)
   {
     Vector3 vRet = MDHelper.GetUICamera().WorldToViewportPoint(v);
     vRet = MDHelper.GetSceneCamera().ViewportToWorldPoint(vRet);
     return vRet;
   }

   /// <summary>
   /// Calls spawner.UpdateActor before reading the edge positions. The returned Vector2 holds the
   /// left edge's x in x and the right edge's x in y; it is not a y coordinate.
   /// </summary>
   public static Vector2 GetActorPositionRange(FACTION faction)
   {
     MDActorSpawner spawner = MDHelper.GetMyActorSpawner(faction);
     spawner.UpdateActor();
    Vector3 v1 = spawner.GetLeftPosition();
    Vector3 v2 = spawner.GetRightPosition();
     Vector2 v = new Vector2(v1.x, v2.x);
    return v;
   }
   
   public static MDActivityManager GetActivityManager()
   {
      return MDGameManager.gameManager.activityManager;
   }
   
   /// <summary>
   /// True only when a current level exists and its levelName is exactly "VS".
   /// </summary>
   public static bool IsCurrentNetworkLevel()
   {
     bool bRet = false;
     MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
     if(level != null)
     {
        if(level.levelName == "VS")
        {
          bRet = true;
        }
     }
     return bRet;
   }

   /// <summary>
   /// Outside a network game the player is always RED. In a network game the network manager
   /// decides.
   /// </summary>
   public static FACTION GetMyFaction()
   {
     FACTION faction = FACTION.RED;
     if (MDHelper.GetGameManager().GameState == MDGameManager.GAME_STATE.network_game)
     {
       faction = MDHelper.GetNetworkManager().GetMyFaction();
     }
     return faction;
   }

   /// <summary>
   /// Moves the point into pivot-relative space, rotates it by Euler angles in degrees, and moves
   /// it back. Example: point (1,0,0), pivot (0,0,0) and angles (0,90,0) give (0,0,-1).
   /// </summary>
   public static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
   {
     Vector3 dir = point - pivot;
     dir = Quaternion.Euler(angles) * dir;
     point = dir + pivot;
     return point;
   }

   /// <summary>
   /// First looks for MDActor on the collider's grandparent. If that fails, it asks an
   /// MDActorCollision on the object itself. It returns null when neither yields an actor.
   /// </summary>
   public static MDActor GetCollisionActor(GameObject collisionObject)
   {
     MDActor actor = null;
     if(collisionObject.transform.parent != null)
     {
       if (collisionObject.transform.parent.parent != null)
       {
         actor = collisionObject.transform.parent.parent.GetComponent<MDActor>();
       }
     }

     if(actor == null)
     {
       MDActorCollision actorCollider = collisionObject.GetComponent<MDActorCollision>();
       if(actorCollider != null)
       {
         actor = actorCollider.GetActor();
       }
     }
     return actor;
   }

   public static bool IsBossActorType(ACTOR_TYPE type)
   {
     bool bRet = false;
     // Five types count as bosses, including AirCraft despite its name lacking the Boss_ prefix.
     if (type == ACTOR_TYPE.Boss_EVA || type == ACTOR_TYPE.Boss_Paw || type == ACTOR_TYPE.Boss_Turret || type == ACTOR_TYPE.AirCraft || type == ACTOR_TYPE.Boss_Hell)
     {
       bRet = true;
     }
     return bRet;
   }

   /// <summary>
   /// Loads the face prefab from Resources on every call and creates it under parent through
   /// NGUITools.AddChild. The avatar is equipped using the ACTOR_TYPE converted back from the
   /// string, and the object is activated last.
   /// </summary>
   public static MDUIAvatorControl CreateUIHeroAvator(GameObject parent, string heroType, string avatorType)
   {
     MDUIAvatorControl avator = null;
     GameObject actorPrefab = null;
     if (heroType == "Female")
     {
       actorPrefab = (GameObject)Resources.Load("Prefabs/UI_HeroFemaleFace", typeof(GameObject));
     }
     else
     {
       actorPrefab = (GameObject)Resources.Load("Prefabs/UI_HeroMaleFace", typeof(GameObject));
     }
     GameObject go = NGUITools.AddChild(parent, actorPrefab);
     avator = go.GetComponent<MDUIAvatorControl>();
     avator.EquitAvator(MDHelper.GetHeroTypeName(heroType), avatorType);
     go.SetActive(true);

     return avator;
   }

   /// <summary>
   /// The enum overload only converts the type to "Female" or "Male" and delegates. The Small and
   /// VS overloads below follow the same pattern.
   /// </summary>
   public static MDUIAvatorControl CreateUIHeroAvator(GameObject parent, ACTOR_TYPE heroType, string avatorType)
   {
     string name = "Male";
     if (heroType == ACTOR_TYPE.HeroFemale)
     {
       name = "Female";
     }
     return CreateUIHeroAvator(parent, name, avatorType);
   }



   /// <summary>
   /// Identical to CreateUIHeroAvator except for the _Small prefab paths.
   /// </summary>
   public static MDUIAvatorControl CreateUIHeroAvatorSmall(GameObject parent, string heroType, string avatorType)
   {
     MDUIAvatorControl avator = null;
     GameObject actorPrefab = null;
     if (heroType == "Female")
     {
       actorPrefab = (GameObject)Resources.Load("Prefabs/UI_HeroFemaleFace_Small", typeof(GameObject));
     }
     else
     {
       actorPrefab = (GameObject)Resources.Load("Prefabs/UI_HeroMaleFace_Small", typeof(GameObject));
     }
     GameObject go = NGUITools.AddChild(parent, actorPrefab);
     avator = go.GetComponent<MDUIAvatorControl>();
     avator.EquitAvator(MDHelper.GetHeroTypeName(heroType), avatorType);
     go.SetActive(true);

     return avator;
   }

   public static MDUIAvatorControl CreateUIHeroAvatorSmall(GameObject parent, ACTOR_TYPE heroType, string avatorType)
   {
     string name = "Male";
     if (heroType == ACTOR_TYPE.HeroFemale)
     {
       name = "Female";
     }
     return CreateUIHeroAvatorSmall(parent, name, avatorType);
   }

   public static MDUIAvatorControl CreateUIHeroAvatorVS(GameObject parent, string heroType, string avatorType, bool victory)
   {
     MDUIAvatorControl avator = null;
     GameObject actorPrefab = null;
     string prefabName = string.Empty;
     // The prefab name is chosen from both sex and outcome, giving four possibilities, and then
     // prefixed with "Prefabs/".
     if (heroType == "Female")
     {
       if (victory)
       {
         prefabName = "UI_HeroFemaleFace_Victory";
       }
       else
       {
         prefabName = "UI_HeroFemaleFace_Defeat";
       }
     }
     else
     {
       if (victory)
       {
         prefabName = "UI_HeroMaleFace_Victory";
       }
       else
       {
         prefabName = "UI_HeroMaleFace_Defeat";
       }
     }
     actorPrefab = (GameObject)Resources.Load("Prefabs/" + prefabName, typeof(GameObject));
     GameObject go = NGUITools.AddChild(parent, actorPrefab);
     avator = go.GetComponent<MDUIAvatorControl>();
     avator.EquitAvator(MDHelper.GetHeroTypeName(heroType), avatorType);
     go.SetActive(true);

     return avator;
   }

   public static MDUIAvatorControl CreateUIHeroAvatorVS(GameObject parent, ACTOR_TYPE heroType, string avatorType, bool victory)
   {
     string name = "Male";
     if (heroType == ACTOR_TYPE.HeroFemale)
     {
       name = "Female";
     }
     return CreateUIHeroAvatorVS(parent, name, avatorType, victory);
   }


  public static float GetActorHitAdd(MDActor target, MDActor caster)
  {
    return 0;
  }

   public static string LoadString(string key)
   {
     // Delegates to the MDUILocalization.instance singleton.
     return MDUILocalization.instance.LoadString(key);
   }

   /// <summary>
   /// play1 takes the red spawner's network spawn point shifted 0.1 toward -x. Otherwise it takes
   /// the black spawner's point shifted 0.1 toward +x, so the two heroes never start at the same x.
   /// </summary>
   public static Vector3 GetHeroSpawnPosition(bool play1)
   {
      Vector3 v = Vector3.zero;
   	if(play1)
   	{
         v = MDHelper.GetGameManager().redActorSpawner.GetNetworkSpawnPosition();
         v.x -= 0.1f;
   	}
   	else
   	{
         v = MDHelper.GetGameManager().BlackActorSpawner.GetNetworkSpawnPosition();
         v.x += 0.1f;
   	}
      return v;
   }

  public static MDConversationManager GetConversationManager()
  {
    return MDGameManager.gameManager.conversationManager;
  }

  public static MDShopManager GetShopManager()
  {
    return MDGameManager.gameManager.shopManager;
  }

/// <summary>
/// Measures Date2 minus Date1, so the result is positive when Date2 is later. Interval codes are
/// case-sensitive: "M" means months and "m" means minutes. An unknown code returns 0.
/// </summary>
public static int DateDiff(DateTime Date1, DateTime Date2,
 String Interval) {
int Num = 0;
double T_Year = 365;
double T_Month = 30;
TimeSpan dt = Date2.Subtract(Date1);
 //time span in days
switch (Interval) {
 case "y":
 // Whole days are divided by 365 (years) or 30 (months), and Convert.ToInt32 rounds half to even.
 // Example: 45 days in "M" is 1.5, which gives 2; 75 days is 2.5, which also gives 2.
 Num = Convert.ToInt32(dt.Days / T_Year);
 break;
 case "M":
 Num = Convert.ToInt32(dt.Days / T_Month);
 break;
 case "d":
 // The int casts for the remaining units truncate toward zero instead of rounding.
 Num = (int)dt.TotalDays;
 break;
 case "h":
 Num = (int)dt.TotalHours;
 break;
 case "m":
 Num = (int)dt.TotalMinutes;
 break;
 case "s":
 Num = (int)dt.TotalSeconds;
 break;
 case "ms":
 Num = (int)dt.TotalMilliseconds;
 break;
 default:
 break;
 }

 return Num;

}

/// <summary>
/// Drops the time of day before subtracting, so the result counts calendar-day boundaries. Example:
/// 23:59 to 00:01 the next day gives 1, where DateDiff with "d" gives 0.
/// </summary>
public static int DateDiffDay(DateTime Date1, DateTime Date2)
{
  int Num = 0;
  DateTime d1 = Date1.Date;
  DateTime d2 = Date2.Date;

  Num = (int)d2.Subtract(d1).TotalDays;
  return Num;
}

public static string GetChannel()
{
  string channel = string.Empty;
  channel = MDMMGarraRio.Instance.GetChannel();

  return channel;
}

public static string GetLevelMTAName(MDLevel level)
{
  string name = string.Empty;
  // The name prefix depends on whether the level has any recorded stars.
  if (level.recordStars > 0)
  {
    name = "V002_Z1_" + level.levelName;
  }
  else
  {
    name = "V002_" + level.levelName;
  }
  return name;
}

public static string GetGameVersion()
{
  string version = "0";
  // The version text comes from the localization table under the key "Version", not from the
  // build.
  version = MDHelper.LoadString("Version");

  return version;
}

public static string GetPhoneDeviceID()
{
  // "1" remains the result on platforms other than iPhone and Android.
  string deviceID = "1";
  if (Application.platform == RuntimePlatform.IPhonePlayer)
  {
    deviceID = IphoneNative.getIphoneUDID();
  }
  else if (Application.platform == RuntimePlatform.Android)
  {
    deviceID = AndroidNative.GetPhoneID();
  }

  return deviceID;
}
}
