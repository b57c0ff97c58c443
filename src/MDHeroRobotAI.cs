using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Automates shooting for a robot-controlled hero during the running, unpaused game. Every
/// shootDuration seconds, or on every frame while the hero is rampaging, it checks robot
/// ammunition. With none it opens a shop and pauses once, and on later checks switches the robot
/// off. With ammunition and enough energy it shoots the first low enough live drop box, otherwise
/// the auto-aim target.
/// </summary>
public class MDHeroRobotAI : MonoBehaviour
{
	public float	runTimeScale = 0;
	public float	shootDelta = 0;

	float	shootTime = 0;

	float	lastTime = 0;

	MDHero	_hero;

	float	shootDuration;

	bool	_showSmallShop;

	// Use this for initialization
	void Awake()
	{
		_hero = GetComponent<MDHero>();
	}

	// Use this for initialization
	void Start()
	{
		float value1 = MDHelper.GetStrategyItemManager().GetStrategyItemInfo(MDStrategyItemManager.StrategyItemType.Robot).GetValue1();

		shootDuration = 0.2f;

		shootTime = MDGameManager.timeGame;
	}

	void OnEnable()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if(MDHelper.GetGameManager().GameState != MDGameManager.GAME_STATE.game) {
			return;
		}
		if(MDHelper.GetGameManager().IsPause()) {
			return;
		}

		if(_hero == null) {
			return;
		}

		bool shooting = false;

		// With shootDuration 0.2, a check made at timeGame 5.0 allows the next at 5.2.
		if(MDGameManager.timeGame >= lastTime + shootDuration) {
			shooting = true;
		}
		if(shooting == false) {
			if(_hero.IsRampage()) {
				shooting = true;
			}
		}

		if(shooting) {
			if(MDHelper.GetPlayer().robotBulletCount <= 0) {
				// The flag is never cleared here, so the shop opens once and later empty checks
				// call TransformHeroRobot(false).
				if(_showSmallShop == false) {
					_showSmallShop = true;
					string msg = MDHelper.LoadString("robot_no_ammunition_tip");
					// Android players get the bullet shop, others the general small shop.
					if (Application.platform == RuntimePlatform.Android) {
						MDHelper.GetUIManager().ShowSmallBulletShop (true, msg);
					}
					else {
						MDHelper.GetUIManager().ShowSmallShop (true, msg);
					}
					MDHelper.GetGameManager().Pause ();
				}
				else {
					MDHelper.GetGameManager().GetCurrentLevel().TransformHeroRobot(false);
				}
			} else {
				// The threshold is halfway between the heavy-shot energy share and full energy;
				// with maxEnergy 100 and energyPercentHeavy 0.6 the hero needs 80.
				if(_hero.heroActor.actorState._energy >= _hero.heroActor.actorProperty.maxEnergy * (_hero.weapon.energyPercentHeavy + 1.0f) / 2.0f) {
					bool shootOK = false;
					bool shootLay = false;
					
					MDActorSpawner spawner = MDHelper.GetBoxSpawner();
					List<MDActor> spawnActorList = spawner.GetActorList();
					if (spawnActorList.Count > 0)
					{
						for (int i = 0; i < spawnActorList.Count; i++)
						{
							MDActor actor = spawnActorList[i];
							if (actor.IsDead())
							{
								continue;
							}
							MDActorBoxAI boxActor = actor.GetComponent<MDActorBoxAI>();
							if(boxActor != null) {
								shootLay = false;

					// Rampage boxes are shot from height 10 or lower, and any box from height 3 or
					// lower.
					if(boxActor.dropBoxType == DROPBOX_TYPE.Rampage) {
						if(actor.gameObject.transform.position.y <= 10.0f) {
							shootLay = true;
						}
					}

					if(actor.gameObject.transform.position.y <= 3.0f) {
						shootLay = true;
					}

								if(shootLay == true) {
									_hero.ShootActor(actor);
									_hero.PressShoot(true);

									shootOK = true;

									// Only the first qualifying box in list order is shot per
									// check.
									break;
								}
							}
						}
					}
					
					if(shootOK == false) {
						_hero.AutoAim();
						
						if(_hero.GetAimTarget() != null) {
							_hero.PressShoot(true);
							// Pressing and releasing in the same frame fires a single tap at the
							// auto-aim target.
							_hero.PressShoot(false);
						}
					}
				
					shootTime = MDGameManager.timeGame;
				}

				// The interval restarts on every check that had ammunition, even when energy was
				// too low to shoot.
				lastTime = MDGameManager.timeGame;
			}
		}
	}
}
