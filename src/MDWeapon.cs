/*
 * Holds one actor's weapon setup: its heavy and rampage skills, animation names and cooldown, plus
 * the serializable tables that describe each weapon's grades. PlaySkill picks a skill from the
 * rampage flag or the charge percent and plays it on the MDActor found on the same GameObject in
 * Start. It then puts that actor into the attack state and, for the locally owned actor in a
 * Photon room, sends the shot to the other players. The Evaluate methods of tagWeaponInfo turn a
 * grade into price, power and hit limits. They read the upgrade table when the grade has an entry
 * and use a linear formula otherwise.
 */
using UnityEngine;

/// <summary>
/// 武器的相关信息和操作
/// </summary>
public class MDWeapon : MonoBehaviour
{
    #region member
    /// <summary>
    /// 武器种类
    /// </summary>
    public enum WEAPON_TYPE
    {
        None,
        Gun,
        Gun2,
        Gun3,
    }
    
    public WEAPON_TYPE WeaponType;
    /// <summary>
    /// 持枪名称
    /// </summary>
    public string weaponName;
    /// <summary>
    /// 重射击
    /// </summary>
    public MDSkill skillHeavy;
    /// <summary>
    /// 暴走
    /// </summary>
    public MDSkill skillRampage;
    /// <summary>
    /// 站立动作
    /// </summary>
    public string standAnimation;
    /// <summary>
    /// 挂机动作
    /// </summary>
    public string handupAnimation;
    /// <summary>
    /// 冻结动作
    /// </summary>
    public string freezeAnimation;
    /// <summary>
    /// 随机idle动作
    /// </summary>
    public string[] idleAnimation;
    /// <summary>
    /// 复活
    /// </summary>
    public string reviveAnimation;
    //------------------------------------
    /// <summary>
    /// 只有重射击才会进入此能量百分比
    /// </summary>
    public float energyPercentHeavy;
    /// <summary>
    /// 蓄力时间
    /// </summary>
    public float energyTime;
    /// <summary>
    /// 当前能量
    /// </summary>
    public float currentEnergy;
    /// <summary>
    /// cd时间,防止频繁射击
    /// </summary>
    public float cd;
    /// <summary>
    /// Game time of the last successful PlaySkill; together with cd it gates the next shot.
    /// </summary>
    private float _playTime;
    /// <summary>
    /// The MDActor on this GameObject, fetched in Start; CanPlaySkill and PlaySkill read it, so
    /// they need Start to have run.
    /// </summary>
    private MDActor _attachActor;
    //---------------------------------
    [System.Serializable]
    public class tagWeaponUpgradeInfo
    {
        /// <summary>
        /// 等级
        /// </summary>
        public int grade;
        /// <summary>
        /// 解锁需要星数
        /// </summary>
        public int requireStars;
        /// <summary>
        /// 攻击力百分比1
        /// </summary>
        public float powerPercent1;
        /// <summary>
        /// 攻击力百分比2
        /// </summary>
        public float powerPercent2;
        /// <summary>
        /// 最大强化次数
        /// </summary>
        public int hitCountMax;
        /// <summary>
        /// Second hit limit, read by EvaluateHitCountMax2 for grades that have a table entry.
        /// </summary>
        public int hitCountMax2;
        /// <summary>
        /// 衰减开始次数
        /// </summary>
        public float dampStart1;
        public float dampStart2;
        /// <summary>
        /// 需要金额
        /// </summary>
        public float money;
        /// <summary>
        /// 需要钻石
        /// </summary>
        public float daimond;
    }
    [System.Serializable]
    public class tagWeaponInfo
    {
        /// <summary>
        /// 武器类型
        /// </summary>
        public WEAPON_TYPE weaponType;
        /// <summary>
        /// 名称
        /// </summary>
        public string weaponName;
        /// <summary>
        /// 能量射击百分比
        /// </summary>
        public float energyPercentHeavy;
        public float energyTime;
        public float cd;
        /// <summary>
        /// 等级
        /// </summary>
        public int grade;
        /// <summary>
        /// 锁定
        /// </summary>
        public bool locked;
        /// <summary>
        /// 解锁需要星数
        /// </summary>
        public int unlockStars;
        /// <summary>
        /// 图片
        /// </summary>
        public string icon;        
        /// <summary>
        /// 升级信息
        /// </summary>
        public tagWeaponUpgradeInfo[] upgradeInfo;
        /// <summary>
        /// 基础攻击力加成百分比1
        /// </summary>
        public float powerPercent1Base;
        /// <summary>
        /// 攻击力增加角度
        /// </summary>
        public float powerPercent1Add;
        /// <summary>
        ///  基础攻击力加成百分比2
        /// </summary>
        public float powerPercent2Base;
        /// <summary>
        /// 基础攻击力增加角度
        /// </summary>
        public float powerPercent2Add;
        /// <summary>
        /// 升级花费金额
        /// </summary>
        public float moneyBase;
        /// <summary>
        /// EvaluateMoney adds this once per grade step for grades outside upgradeInfo.
        /// </summary>
        public float moneyAdd;
        /// <summary>
        /// 升级花费钻石
        /// </summary>
        public float daimondBase;
        public float daimondAdd;
        //------------------------------------
        /// <summary>
        /// 解锁需要金额
        /// </summary>
        public float unlockMoney;
        /// <summary>
        /// 解锁需要钻石
        /// </summary>
        public float unlockDaimond;
        /// <summary>
        /// 说明
        /// </summary>
        public string description;        
        /// <summary>
        /// 升级信息已显示
        /// </summary>
        public bool updateTipDone;
        /// <summary>
        /// Base and per-grade step for both hit limits when a grade has no upgradeInfo entry; the
        /// result is truncated to int.
        /// </summary>
        public float hitCountMaxBase;
        public float hitCountMaxAdd;
        /// <summary>
        /// 胜利
        /// </summary>
        public string victoryAnimation;
        /// <summary>
        /// 死亡
        /// </summary>
        public string deadAnimation;
        /// <summary>
        /// 复活
        /// </summary>
        public string reviveAnimation;
        
        /// <summary>
        /// Grade g maps to upgradeInfo[g - 1] when 1 ≤ g ≤ length; otherwise the result is
        /// moneyBase + moneyAdd * (g - 1). With three entries, g = 2 reads entry 1, g = 5 gives
        /// moneyBase + 4 * moneyAdd, and g = 0 gives moneyBase - moneyAdd.
        /// </summary>
        public float EvaluateMoney(int g)
        {
            float money = 0;
            if (g > 0 && g <= upgradeInfo.Length)
            {
                money = upgradeInfo[g - 1].money;
            }
            else
            {
                money = moneyBase + moneyAdd * (g - 1);
            }

            return money;
        }
        /// <summary>
        /// Same table-or-formula rule as EvaluateMoney, using the daimond fields.
        /// </summary>
        public float EvaluateDaimond(int g)
        {
            float daimond = 0;
            if (g > 0 && g <= upgradeInfo.Length)
            {
                daimond = upgradeInfo[g - 1].daimond;
            }
            else
            {
                daimond = daimondBase + daimondAdd * (g - 1);
            }

            return daimond;
        }
        /// <summary>
        /// In-range grades read powerPercent1 from upgradeInfo; other grades extend linearly from
        /// powerPercent1Base by powerPercent1Add per grade.
        /// </summary>
        public float EvaluatePowerPercent1(int g)
        {
            float p = 0;
            if (g > 0 && g <= upgradeInfo.Length)
            {
                p = upgradeInfo[g - 1].powerPercent1;
            }
            else
            {
                p = powerPercent1Base + powerPercent1Add * (g - 1);
            }

            return p;
        }
        public float EvaluatePowerPercent2(int g)
        {
            float p = 0;
            if (g > 0 && g <= upgradeInfo.Length)
            {
                p = upgradeInfo[g - 1].powerPercent2;
            }
            else
            {
                p = powerPercent2Base + powerPercent2Add * (g - 1);
            }

            return p;
        }
        /// <summary>
        /// Formula results are cast to int, which drops the fraction: base 3, add 1.5 and g = 4
        /// give 7.5, returned as 7.
        /// </summary>
        public int EvaluateHitCountMax(int g)
        {
            int max = 0;
            if (g > 0 && g <= upgradeInfo.Length)
            {
                max = upgradeInfo[g - 1].hitCountMax;
            }
            else
            {
                max = (int)(hitCountMaxBase + hitCountMaxAdd * (g - 1));
            }

            return max;
        }
        /// <summary>
        /// In-range grades read hitCountMax2; other grades use the same hitCountMax base and step
        /// as EvaluateHitCountMax.
        /// </summary>
        public int EvaluateHitCountMax2(int g)
        {
            int max = 0;
            if (g > 0 && g <= upgradeInfo.Length)
            {
                max = upgradeInfo[g - 1].hitCountMax2;
            }
            else
            {
                max = (int)(hitCountMaxBase + hitCountMaxAdd * (g - 1));
            }

            return max;
        }
        /// <summary>
        /// There is no formula here: a grade outside upgradeInfo yields 0.
        /// </summary>
        public float EvaluateDampStart1(int g)
        {
            float p = 0;
            if (g > 0 && g <= upgradeInfo.Length)
            {
                p = upgradeInfo[g - 1].dampStart1;
            }
            
            return p;
        }
        public float EvaluateDampStart2(int g)
        {
            float p = 0;
            if (g > 0 && g <= upgradeInfo.Length)
            {

                p = upgradeInfo[g - 1].dampStart2;
            }

            return p;
        }
    }
    #endregion
    
	/// <summary>
	/// Starting _playTime at the current game time means the first shot waits a full cd after
	/// Start.
	/// </summary>
	void Start () {
        _playTime = MDGameManager.timeGame;
        _attachActor = gameObject.GetComponent<MDActor>();
	}
	
	void Update () {
	}
    /// <summary>
    /// Applies the same checks as PlaySkill without firing. With _playTime 10, cd 0.5 and game time
    /// 10.3, 10.5 &gt; 10.3, so it returns false. It also returns false while the actor's current
    /// skill is playing.
    /// </summary>
    public bool CanPlaySkill()
    {
        // CD冷却时间判定
        if (_playTime + cd > MDGameManager.timeGame) return false;
        //正处于射击中，不执行射击
        if (_attachActor.CurrentSkill != null && _attachActor.CurrentSkill.IsPlaying()) return false;

        return true;
    }
    public bool PlaySkill(Vector3 vecFrom, Vector3 vecTo, float percent, MDSkill.INPUT_TYPE inputType, bool rampage)
    {
        bool result = false;
        //重置时间判定
        if (_playTime + cd > MDGameManager.timeGame) return false;
        //正处于射击中，不执行射击
        if (_attachActor.CurrentSkill != null && _attachActor.CurrentSkill.IsPlaying()) return false;
        
        string keyMTAEvent = string.Empty;

        MDSkill skill = null;
        // Rampage ignores the charge percent and falls back to skillHeavy when no rampage skill is
        // set.
        if (rampage)
        {
            skill = skillRampage;
            if (skill == null)
            {
                skill = skillHeavy;
            }
            // The input type is rewritten to its storage form, Hit_Button to Storage_Button and
            // anything else to Storage_Actor; rampage records no tracking event.
            if(inputType == MDSkill.INPUT_TYPE.Hit_Button)
            {
                inputType = MDSkill.INPUT_TYPE.Storage_Button;
            }
            else
            {
                inputType = MDSkill.INPUT_TYPE.Storage_Actor;
            }
        }
        else if (percent >= energyPercentHeavy)
        {
            // Below energyPercentHeavy no skill is chosen. With a threshold of 0.8, a percent of
            // 0.5 leaves skill null, so the method returns false and the cooldown is not
            // restarted.
            skill = skillHeavy;
            
            if (inputType == MDSkill.INPUT_TYPE.Hit_Button)
            {
                inputType = MDSkill.INPUT_TYPE.Storage_Button;
				keyMTAEvent = MDMTAHelper.KEY_SHOOT_HARD_BUTTON;
            }
            else
            {
                inputType = MDSkill.INPUT_TYPE.Storage_Actor;
                keyMTAEvent = MDMTAHelper.KEY_SHOOT_HARD;
            }
        }

        if (skill != null)
        {
            // A skill that is still playing is stopped before it restarts with the new endpoints.
            if (skill.IsPlaying())
            {
                skill.Stop();
            }
            skill.PlaySkill(vecFrom, vecTo);
            skill.SetInputType(inputType);            
            // Recording the current skill is what makes the IsPlaying guards above block the next
            // shot until this one finishes.
            _attachActor.CurrentSkill = skill;
            
            _attachActor.actorState.State = ACTOR_STATE.ATTACK;
            _playTime = MDGameManager.timeGame;

            if (!string.IsNullOrEmpty(keyMTAEvent))
            {
                MDMTAHelper.MTATrackCustomEvent(keyMTAEvent);
            }

            // Only the owning client sends, and only inside a Photon room; the RPC to the other
            // players carries the skill name, start point and target point.
            if (_attachActor.photonView.isMine)
            {
                object[] parameters = new object[3];
                parameters[0] = skill.skillName;
                parameters[1] = vecFrom;
                parameters[2] = vecTo;

                if (MDHelper.IsInPhotonRoom())
                {
                    PhotonNetwork.RPC(_attachActor.photonView, "OnNetworkHeroSkill", PhotonTargets.Others, parameters);

                    MDHelper.GetNetworkManager().ShowVSPlayShootTip();
                }
            }
            result = true;
        }
        return result;
    }
}
