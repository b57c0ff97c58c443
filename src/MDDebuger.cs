/*
 * Drives the hero automatically while the game state is game, and sets Time.timeScale from
 * runTimeScale on start and enable. Each frame the hero auto-aims. With full energy, it shoots the
 * first live box actor low enough on screen. If none is found, it re-presses shoot.
 */
using UnityEngine;

public class MDDebuger : MonoBehaviour {
	private float shootTime;
	public float shootDelta;
	public float runTimeScale;
	
	private float energyTime = -1;
	
	void Start() {
		// Applied in Start and OnEnable, so re-enabling the component restores the scale.
		Time.timeScale = runTimeScale;
	}
	
	void OnEnable() {
		Time.timeScale = runTimeScale;
	}
	
	void Update() 
	{
		if(MDHelper.GetGameManager().GameState != MDGameManager.GAME_STATE.game)return;
		var hero = MDHelper.GetHero();
		if(hero!=null)
		{
			hero.AutoAim();
			
			if(hero.heroActor.actorState._energy>=hero.heroActor.actorProperty.maxEnergy)
			{
				bool targeted = false;
				bool checkBoss = false;
				var boxSpawner = MDHelper.GetBoxSpawner();
				var lst = boxSpawner.GetActorList();
				if(lst.Count>0)
				{
					for(var i=0;i<lst.Count;i++)
					{
						var actor = lst[i];
						if(!actor.IsDead())
						{
							var boxActor = actor.GetComponent<MDActorBoxAI>();
							if(boxActor!=null)
							{
								// Rampage boxes qualify at y≤10 and any box at y≤3. Once checkBoss
								// is set, it is not cleared for later actors in the loop.
								if(boxActor.dropBoxType==DROPBOX_TYPE.Rampage)
								{
									if(actor.gameObject.transform.position.y<=10)
									{
										checkBoss = true;
									}
								}
								if(actor.gameObject.transform.position.y<=3)
								{
									checkBoss = true;
								}
								
								if(checkBoss)
								{
									hero.SetAimTarget(actor);
									hero.ShootActor(actor);
									hero.PressShoot(true);
									targeted = true;
									break;
								}	
							}
						}
					}
				}
				
				if(!targeted)
				{
					// Releasing and then pressing shoot again fires when no box was targeted.
					hero.PressShoot(false);
					hero.PressShoot(true);
				}
			}
		}
	}
}
