/*
 * A selection button for a soldier, machine, weapon, strategy or strategy item. UpdateUI reads the
 * manager info that matches itemType and sets the lock icon, grey disabled colours, upgrade tip
 * and caption (the build cost when selected, the level otherwise). OnClick ignores locked or
 * disabled buttons unless clickIgnoreLocked is set, then sends OnSelectActor to receiveObject. It
 * plays the TweenTransform only if the receiver called SetCanPlay(true) during that message;
 * OnTweenFinish clears the playing flag.
 */
using UnityEngine;

public class MDUIButtonActorSelect : MonoBehaviour 
{
	public GameObject receiveObject;
	public ACTOR_TYPE actorType;
	public MDWeapon.WEAPON_TYPE waeponType;
	public MDStrategy.Strategy_Type strategyType;
	public MDStrategyItemManager.StrategyItemType strategyItemType;
	public ITEM_TYPE itemType;
	public bool selected;
	/// <summary>
	/// When set, clicks may play the TweenTransform, and SetCaption rescales the caption for big or
	/// small text.
	/// </summary>
	public bool playTween = false;
	/// <summary>
	/// Lets clicks through even when the button is locked or disabled.
	/// </summary>
	public bool clickIgnoreLocked = false;
	
	public static bool isPlayingTween = false;

	/// <summary>
	/// True while the click tween runs; further clicks are ignored until OnTweenFinish.
	/// </summary>
	private bool _playing = false;
	/// <summary>
	/// Either _locked or _disable blocks clicks; _locked also shows the Lock child, and _disable
	/// greys the button.
	/// </summary>
	private bool _locked = false;
	private bool _disable = false;	
	/// <summary>
	/// Set true on every click before the receiver is notified; the receiver may change it through
	/// SetTweenSucc.
	/// </summary>
	private bool _tweenSucc = false;

	/// <summary>
	/// SetDisable uses the locked pair for disabled buttons and the unlocked pair for enabled ones.
	/// </summary>
	public static Color g_lockedBackgroundColor = new Color(    0.23137255f, 0.23137255f, 0.23137255f, 1);
	public static Color g_unlockedBackgroundColor = new Color(   0.80784315f, 0.7764706f, 0.6666667f, 1);
	public static Color g_lockedIconColor = new Color(0, 0, 0, 0.5921569f);
	public static Color g_unlockedIconColor = new Color(1, 1, 1, 1);

	/// <summary>
	/// Cleared before each OnSelectActor message, which SendMessage delivers synchronously, so a
	/// tween plays only if the receiver re-enables it within that call.
	/// </summary>
	private bool _canPlayTween;
	/// <summary>
	/// Tween direction, which the receiver sets through SetPlayForward.
	/// </summary>
	private bool _playForward = true;
			
	// Use this for initialization
	void Start () 
	{
		if (actorType != ACTOR_TYPE.None) {
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	private void OnClick()
	{
		// clickIgnoreLocked skips only the lock and disable check; a running tween still blocks
		// the click.
		if ( ! clickIgnoreLocked) {
			if (_locked || _disable) {		
				return;
			}
		}

		if (_playing) {
			return;
		}
		
		_tweenSucc = true;
		if (receiveObject != null) {
			_canPlayTween = false;
			
			// The receiver gets this button as the argument and may call SetCanPlay,
			// SetPlayForward or SetTweenSucc before the tween check below.
			receiveObject.SendMessage("OnSelectActor", this);
		}

		if (playTween && _canPlayTween) {
			if ( ! _playing) {
				TweenTransform tween = this.GetComponent<TweenTransform>();
				tween.Play(_playForward);
				tween.Reset();
				_playing = true;
			} else {
				return;
			}
		}
	}

	public void OnTweenFinish()
	{
		if (_tweenSucc) {
		}
		
		_playing = false;
		this.enabled = true;
	}
		
	public void UpdateUI()
	{
		if (itemType == ITEM_TYPE.Soldier ||
			itemType == ITEM_TYPE.Machine) {
			
			MDActorInfoManager.ActorInfo actorInfo = MDHelper.GetActorInfoManager().GetActorInfo(this.actorType);
			
			Transform icon = this.transform.FindChild("Icon");
			icon.GetComponent<UISprite>().spriteName = actorInfo.spriteName;
			
			// A locked actor is also disabled through SetLock. An unlocked actor at level 0 or
			// below is disabled but not locked, so it shows greyed without the lock icon.
			if (actorInfo.locked) {
				SetLock (actorInfo.locked);
				
			} else {
				if (actorInfo.level <= 0) {					
					SetLock (false);
					SetDisable(true);
				} else {					
					SetLock (false);
					SetDisable (false);
				}
			}
						
			Transform tune = this.transform.FindChild("Tune");
			// The Tune child is hidden for locked actors. Otherwise it shows only when the actor
			// has a tune, with Icon2 set to that tune's icon.
			if (actorInfo.locked) {
				tune.gameObject.SetActive(false);
			} else {
				tune.gameObject.SetActive(true);
				
				if (tune != null) {
					tune.gameObject.SetActive(actorInfo.tuneType != TUNE_TYPE.None);
					if (actorInfo.tuneType != TUNE_TYPE.None) {
						Transform icon2 = tune.transform.FindChild("Icon2");
						icon2.GetComponent<UISprite>().spriteName = MDHelper.GetTuneManager().GetTuneInfo(actorInfo.tuneType).icon;
					} 
				}
			}
			
			Transform updateTip = this.transform.FindChild("UpdateTip");
			if (updateTip != null) {
				// The upgrade tip shows for unlocked actors at level 1 or below whose tip is not
				// yet marked done.
				if ( ! actorInfo.locked && actorInfo.level <= 1 && ! actorInfo.updateTipDone) {
					updateTip.gameObject.SetActive(true);
				} else {
					updateTip.gameObject.SetActive(false);
				}
			} 
			
			// A selected button shows the build cost at the current level in the small font.
			// Otherwise level 3 gives "[E0E000]Lv. [-]3" in the big font (NGUI colour markup), and
			// level 0 gives an empty caption.
			if (selected) {
				int money = actorInfo.GetPrefab().GetComponent<MDActorProperty>().EvaluateBuildCost(actorInfo.level);
				SetCaption(money.ToString(), false);
			} else {
				if (actorInfo.level > 0) {				
					string levNum = "[E0E000]Lv. [-]" +  actorInfo.level.ToString();
					SetCaption(levNum, true);
				} else {				
					SetCaption(string.Empty, true);
				}
			}
			
		} else if (itemType == ITEM_TYPE.Waepon) {
			MDWeapon.tagWeaponInfo weaponInfo = MDHelper.GetWeaponManager().GetWeaponInfo(this.waeponType);
			
			if (weaponInfo != null) {
				if (weaponInfo.locked) {					
					SetLock(weaponInfo.locked);
				} else {
					if (weaponInfo.grade <= 0) {					
						SetLock (false);
						SetDisable (true);
					} else {					
						SetLock (false);
						SetDisable (false);	
					}
				}
				
				Transform updateTip = this.transform.FindChild("UpdateTip");
				if (updateTip != null) {
					// Weapons show the tip only at grade exactly 0, while actors show it at level
					// 1 or below.
					if ( ! weaponInfo.locked && weaponInfo.grade == 0 && ! weaponInfo.updateTipDone) {
						updateTip.gameObject.SetActive(true);
					} else {
						updateTip.gameObject.SetActive(false);
					}
				} 
				
				UISprite bk = this.transform.Find("Background").GetComponent<UISprite>();
				// The background colour marks selection, white or the normal unlocked colour,
				// replacing the background colour SetDisable just set.
				if (selected) {
					bk.color = Color.white;
				} else {
					bk.color = new Color(0.80784315f, 0.7764706f, 0.6666667f, 1);
				}
				
				if (weaponInfo.grade > 0) {				
					string levNum = "[E0E000]Lv. [-]" + weaponInfo.grade.ToString();
					SetCaption(levNum, true);
				} else {				
					SetCaption(string.Empty, true);
				}
			}
		} else if (itemType == ITEM_TYPE.Strategy) {
			MDStrategyManager.StrategyInfo strategyInfo = MDHelper.GetStrategyManager().GetStrategyInfo(this.strategyType);
			if (strategyInfo != null) {
				Color color = Color.white;
				if (strategyInfo.locked) {
					SetLock(true);
					// Locked strategies get a grey icon, the others white.
					color = new Color(0.5882353f, 0.5882353f, 0.5882353f, 1.0f);
				} else {
					if (strategyInfo.level <= 0) {					
						SetLock (false);
						SetDisable (true);
					} else {					
						SetLock (false);
						SetDisable (false);
					}
				}

				Transform bkTf = this.transform.FindChild("Background");
				Transform icTf = this.transform.FindChild("Icon");
				UISlicedSprite bk = bkTf.GetComponent<UISlicedSprite>();
				UISprite ic = icTf.GetComponent<UISprite>();
				// These colours overwrite what SetLock or SetDisable set above, so a strategy's
				// background and icon end up the same whether or not it is disabled.
				bk.color = g_unlockedBackgroundColor;
				ic.color = color;
				
				Transform updateTip = this.transform.FindChild("UpdateTip");
				if (updateTip != null) {
					if ( ! strategyInfo.locked && strategyInfo.level == 0 && ! strategyInfo.updateTipDone) {
						updateTip.gameObject.SetActive(true);
					} else {
						updateTip.gameObject.SetActive(false);
					}
				} 				
				
				if (selected) {					
					// The build cost is truncated to an int for display.
					int money = (int)strategyInfo.EvaluateBuildCost(strategyInfo.level);
					SetCaption(money.ToString(), false);
				} else {				
					if (strategyInfo.level > 0) {				
						string levNum = "[E0E000]Lv. [-]" + strategyInfo.level.ToString();
						SetCaption(levNum, true);
					} else {				
						SetCaption(string.Empty, true);
					}
				}
			}
			
		} else if (itemType == ITEM_TYPE.Misc || itemType == ITEM_TYPE.Robot_Bullet) {
			MDStrategyItemManager.tagStrategyItemInfo info = MDHelper.GetStrategyItemManager().GetStrategyItemInfo(this.strategyItemType);
			
			if (info != null) {
				// Strategy items have no lock state: grade 0 or below only disables them, and
				// their upgrade tip is always hidden.
				if (info.grade <= 0) {					
					SetLock (false);
					SetDisable (true);
				} else {					
					SetLock (false);
					SetDisable (false);
				}
				
				Transform updateTip = this.transform.FindChild("UpdateTip");
				if (updateTip != null) {
					updateTip.gameObject.SetActive(false);
				} 
				
				if (info.grade > 0) {				
					string levNum = "[E0E000]Lv. [-]" + info.grade.ToString();
					SetCaption(levNum, true);
				} else {				
					SetCaption(string.Empty, true);
				}
			}
		}
	}
	
	public void SetDisable(bool b)
	{
		_disable = b;
		
		Transform bkTf = transform.FindChild("Background");
		Transform iconTf = transform.FindChild("Icon");
		
		// The flag is stored either way, but the colours change only when both Background and Icon
		// children exist.
		if (bkTf != null && iconTf != null) {
			UISlicedSprite bk = bkTf.GetComponent<UISlicedSprite>();
			UISprite icon = iconTf.GetComponent<UISprite>();
			
			if (_disable) {
				bk.color = g_lockedBackgroundColor;
				icon.color = g_lockedIconColor;
			} else {
				bk.color = g_unlockedBackgroundColor;
				icon.color = g_unlockedIconColor;
			}
		}
	}
	
	public void SetCaption(string str, bool BigFont)
	{
		Transform tf = transform.FindChild("Caption");
		if (tf != null) {
			UILabel l = tf.GetComponent<UILabel>();
			l.text = str;

			// Caption scale changes only on tween buttons: 34 for level captions, 28 for cost
			// text.
			if(playTween)
			{
				if(BigFont)
					tf.localScale = new Vector3(34, 34, 1);
				else
					tf.localScale = new Vector3(28, 28, 1);
			}
		}
	}
	
	public void SetLock(bool locked)
	{
		_locked = locked;
		
		Transform tf = transform.FindChild("Lock");
		if (tf != null) {
			tf.gameObject.SetActive(locked);
		}
		
		// Unlocking does not clear the disabled state, so UpdateUI always follows SetLock(false)
		// with SetDisable.
		if (_locked) {
			SetDisable(true);
		}
	}
	
	public void SetTweenSucc(bool b)
	{
		_tweenSucc = b;
	}

	public bool IsPlayingTween()
	{
		return _playing;
	}

	public void SetCanPlay(bool b)
	{
		_canPlayTween = b;
	}

	public void SetPlayForward(bool b)
	{
		_playForward = b;
	}
}
