/*
 * Keeps exactly one instantiated level scene for the current scene type and answers per-scene
 * lookups from that type: preview sprite name, hero destroy effect and hero house material.
 * SetSeneType is the only place the type and the scene object change. The other methods read the
 * stored type, so they reflect the last type set. Ground2 visibility is reset to hidden on every
 * real scene change.
 */
using UnityEngine;

public class MDSceneControl : MonoBehaviour
{
	public enum SCENE_TYPE
	{
		None = 0,
		Village,
		SnowMountain,
		Factory,
		Bonus,
		See,
	}

	public GameObject profab_scene_village;
	public GameObject profab_scene_snowMountain;
	public GameObject profab_scene_factory;
	public GameObject profab_scene_Bonus;
	public GameObject profab_scene_See;

	public Material mat_village_house;
	public Material mat_snowMountain_house;
	public Material mat_factory_house;
	public Material mat_see_house;

	GameObject _currentSceneObject = null;
	Material _currentHeroMaterial = null;
	SCENE_TYPE 	_sceneType = SCENE_TYPE.None;

	// Use this for initialization
	void Start ()
	{	
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	public SCENE_TYPE GetSceneType()
	{
		return _sceneType;
	}
	
	/// <summary>
	/// None and Bonus have no preview entry, so they return an empty string.
	/// </summary>
	public string GetPreviewSceneSpriteName(SCENE_TYPE type)
	{
		string spriteName = string.Empty;
		if(type == SCENE_TYPE.Village )
		{
			spriteName = "Level_Preview_Village";
		}else if(type ==  SCENE_TYPE.SnowMountain)
		{
			spriteName = "Level_Preview_SnowMoutain";
		}else if(type == SCENE_TYPE.Factory)
		{
			spriteName = "Level_Preview_Factory";
		}else if(type == SCENE_TYPE.See)
		{
			spriteName = "Level_Preview_See";
		}
	
		return  spriteName;
	
	}
	
	
	public void SetSeneType(SCENE_TYPE type)
	{
		// Does nothing when the type is unchanged, so repeated calls keep the current instance and
		// leave Ground2 as it is. Example: going from Village to Factory destroys the village
		// instance, instantiates the factory prefab at the origin and hides its Ground2.
		if (_sceneType != type)
		{
			_sceneType = type;
			if(_currentSceneObject != null)
			{
				Destroy(_currentSceneObject);
				_currentSceneObject = null;
			}		
			
			// Choosing None leaves no scene object, so later Ground2 calls do nothing.
			if(type != SCENE_TYPE.None)
			{
				Vector3 pos = new Vector3(0,0,0);			
				if(type == SCENE_TYPE.Village)
				{
					_currentSceneObject = Instantiate(profab_scene_village, pos, Quaternion.identity) as GameObject;
				}else if(type ==  SCENE_TYPE.SnowMountain)
				{
					_currentSceneObject = Instantiate(profab_scene_snowMountain, pos, Quaternion.identity) as GameObject;
				}else if(type == SCENE_TYPE.Factory)
				{
					_currentSceneObject = Instantiate(profab_scene_factory, pos, Quaternion.identity) as GameObject;
				}else if(type == SCENE_TYPE.Bonus)
				{
					_currentSceneObject = Instantiate(profab_scene_Bonus, pos, Quaternion.identity) as GameObject;
				}else if(type == SCENE_TYPE.See)
				{
					_currentSceneObject = Instantiate(profab_scene_See, pos, Quaternion.identity) as GameObject;
				}
				
				_currentSceneObject.SetActive(true);
			}	
			
			// Runs after the new instance exists, so it hides Ground2 in the new scene rather than
			// in the destroyed one.
			ShowGround2Object(false);
			
		}
	}
	
	public void UpateHero()
	{
		MDHero hero = MDHelper.GetHero();
		if(hero != null)
		{
			UpdateHeroScene(hero);
		}	
	}

	/// <summary>
	/// For Snow Mountain, Factory and See, swaps the village house material for that scene's
	/// material on the hero's bone animation. For Village it only records the village material.
	/// </summary>
	public void UpdateHeroScene(MDHero hero)
	{
		if(_sceneType == SCENE_TYPE.Village)
		{
			_currentHeroMaterial = mat_village_house;						
		}else if(_sceneType == SCENE_TYPE.SnowMountain)
		{			
			hero.heroActor.boneAnimation.SwapMaterial(mat_village_house, mat_snowMountain_house);	
			_currentHeroMaterial = mat_village_house;		
		}else if(_sceneType == SCENE_TYPE.Factory)
		{
			hero.boneAnimation.SwapMaterial(mat_village_house, mat_factory_house);	
		}else if(_sceneType == SCENE_TYPE.See)
		{
			hero.boneAnimation.SwapMaterial(mat_village_house, mat_see_house);	
		}
	}
	
	/// <summary>
	/// Snow Mountain uses the second destroy effect, the other three named scenes use the first,
	/// and None or Bonus give None.
	/// </summary>
	public MDFX.FX_TYPE GetHeroDestoryFX()
	{
		MDFX.FX_TYPE desProd = MDFX.FX_TYPE.None;
		if(_sceneType == SCENE_TYPE.Village)
		{
			desProd =	MDFX.FX_TYPE.FX_Hero_Destory1 ;			
		}else if(_sceneType == SCENE_TYPE.SnowMountain)
		{			
			desProd =	MDFX.FX_TYPE.FX_Hero_Destory2 ;			
		}else if(_sceneType == SCENE_TYPE.Factory)
		{
			desProd =	MDFX.FX_TYPE.FX_Hero_Destory1 ;			
		}else if(_sceneType == SCENE_TYPE.See)
		{
			desProd =	MDFX.FX_TYPE.FX_Hero_Destory1;			
		}
		
		return 	desProd;
	}
	
	public void ShowGround2Object(bool b)
	{
		if(_currentSceneObject != null)
		{	
			// Looks for a child named Ground2 under the scene root and does nothing if there is
			// none.
			Transform t = _currentSceneObject.transform.FindChild("Ground2");	
			if(t != null && _currentSceneObject != null)
			{
				t.gameObject.SetActive(b);
			}
		}	
	}
}
