/*
 * Builds a balance estimate for the current level and writes it into UI labels each time the panel
 * is shown. For every enemy entry of the level, plus the boss when there is one, it evaluates the
 * actor prefab's properties at the level's grade. It sums health, armor-adjusted health,
 * square-root attack-times-health terms and build cost. It then estimates the hero's heavy-skill
 * damage over the level's latest spawn time. From that it derives what share of enemy health, and
 * of enemy cost, would remain. Results are kept in fields and shown as text; nothing is fed back
 * into play.
 */
using UnityEngine;


/// <summary>
/// 关卡调试信息
/// </summary>
public class MDLevelDebugInfo : MonoBehaviour {

    public UILabel labelEnemeyCost;
    public UILabel labelMyCost;

    public UILabel label_attack0;
    public UILabel label_time;
    public UILabel label_damage0;
    public UILabel label_health2;
    public UILabel label_damage1;
    public UILabel label_p1;
    public UILabel label_health_m_attack;
    public UILabel label_health_m_attack_r;
    public UILabel label_health_m_attack2_total;
    public UILabel label_HA_d_cost_averageB;
    public UILabel label_HA_d_cost_average;
    public UILabel label_health_m_attack1_total;
    public UILabel label_cost_total;
    public UILabel label_cost_totalB;

    // 我
    float _attack0;
    float _time;
    float _health2;
    float _damage0;
    float _damage1;
    float _p1;
    float _health_m_attack;
    float _health_m_attack_r;
    float _health_m_attack2_total;
    float _HA_d_cost;
    float _HA_d_cost_average;
    float _HA_d_cost_averageB;
    float _health_m_attack1_total;
    float _cost_total;
    float _cost_totalB;

    /// <summary>
    /// EnemyCost sums the build cost of every enemy entry and the boss; MyCost holds the level's
    /// own build cost.
    /// </summary>
    float EnemyCost;
    float MyCost;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Recalculates only when the panel is being shown; hiding leaves the labels as they were.
    /// </summary>
    public void Show(bool show)
    {
        this.gameObject.SetActive(show);
        if (show)
        {
            UpdateLevelDebugInfo();
        }
    }


    void UpdateLevelDebugInfo()
    {
        // 时间
        float time = 0;
        float HealthSum = 0;
        float HealthSum_k_a = 0;
        float fSum = 0;
        float fSum_k_a1 = 0;
        float fSum_k_cost_a1 = 0;
        float fSum_k_cost_a2 = 0;

        // EnemyCost is a field, so it is reset here; the other sums are locals that start at zero
        // on each call.
        EnemyCost = 0;

        MDHero my = MDHelper.GetHero();
        
        MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
        // With no current level or no hero, nothing is computed and the labels keep their previous
        // text.
        if (level != null && my != null)
        {
            // 怪数量
            for (int i = 0; i < level._lstLevelAI.Count; i++)
            {
                MDLevel.tagLevelAI levelAI = level._lstLevelAI[i];
                // time ends up as the latest spawn time of all entries, boss included, and serves
                // as the length of the fight.
                time = Mathf.Max(time, levelAI.time);

                MDActorInfoManager.ActorInfo info = MDHelper.GetActorInfoManager().GetActorInfo(levelAI.actorType);
                
                MDLevel.tagActorElement actorElement = level.GetActorElement(levelAI.actorType);
                if (actorElement != null)
                {
                    MDActorProperty property = info.GetPrefab().GetComponent<MDActorProperty>();
                    // Each stat is evaluated at the grade stored in the level's actor element for
                    // this actor type.
                    float health = property.EvaluateHealthy(actorElement.grade);
                    float attack = property.EvaluateAttackPower(actorElement.grade);
                    float dps = attack / property.EvaluateAttackRate(actorElement.grade);
                    float armor = property.EvaluateArmor(actorElement.grade);
                    int cost = property.EvaluateBuildCost(actorElement.grade);
                    float attackDistance = property.attackDistance;
                    float moveSpeed = property.EvaluateMoveSpeed(actorElement.grade);
                    if (levelAI.bigMode)
                    {
                        // Big-mode entries count four times the build cost; the boss entry below
                        // has no such multiplier.
                        cost *= 4;
                    }

                    // Armor raises effective health by armor percent, e.g. 500 health with 20
                    // armor gives 600.
                    float health_r_armor = health * ((100 + armor) / 100f);
                    float attackRate = attack / dps;
                    float t1 = attackRate * ((attackDistance - 1) / moveSpeed);
                    float t2 = attackRate * (moveSpeed - 1) / 2;
                    float t = attackRate + t2;

                    float health_m_attack = health + t1;

                    HealthSum += health;
                    HealthSum_k_a += health_r_armor;
                    // Each entry adds the square root of attack times health, e.g. attack 20 and
                    // health 500 adds 100. The cost-scaled sums below divide that by cost or by
                    // its square root, so a zero cost makes those terms non-finite.
                    fSum += Mathf.Sqrt(attack * health);
                    fSum_k_a1 += Mathf.Sqrt(attack * health_r_armor);
                    fSum_k_cost_a1 += Mathf.Sqrt(attack * health_r_armor) / cost;
                    fSum_k_cost_a2 += Mathf.Sqrt(attack * health_r_armor) / Mathf.Sqrt(cost);

                    EnemyCost += cost;
                }
                else
                {
                    // 走到这里不太正常
                    Debug.Log("UpdateLevelDebugInfo Error:" + i);
                }
            }

            /// Boss关卡
            if (level.bossLevel)
            {
                // The boss is a single entry kept apart from the list and is added with the same
                // formulas.
                MDLevel.tagLevelAI levelAI = level.bossAI;
                time = Mathf.Max(time, levelAI.time);

                MDActorInfoManager.ActorInfo info = MDHelper.GetActorInfoManager().GetActorInfo(levelAI.actorType);

                MDLevel.tagActorElement actorElement = level.GetActorElement(levelAI.actorType);
                if (actorElement != null)
                {
                    MDActorProperty property = info.GetPrefab().GetComponent<MDActorProperty>();
                    float health = property.EvaluateHealthy(actorElement.grade);
                    float attack = property.EvaluateAttackPower(actorElement.grade);
                    float dps = attack / property.EvaluateAttackRate(actorElement.grade);
                    float armor = property.EvaluateArmor(actorElement.grade);
                    int cost = property.EvaluateBuildCost(actorElement.grade);
                    float attackDistance = property.attackDistance;
                    float moveSpeed = property.EvaluateMoveSpeed(actorElement.grade);

                    float health_r_armor = health * ((100 + armor) / 100f);
                    float attackRate = attack / dps;
                    float t1 = attackRate * ((attackDistance - 1) / moveSpeed);
                    float t2 = attackRate * (moveSpeed - 1) / 2;
                    float t = attackRate + t2;

                    float health_m_attack = health + t1;

                    HealthSum += health;
                    HealthSum_k_a += health_r_armor;
                    fSum += Mathf.Sqrt(attack * health);
                    fSum_k_a1 += Mathf.Sqrt(attack * health_r_armor);
                    fSum_k_cost_a1 += Mathf.Sqrt(attack * health_r_armor) / cost;
                    fSum_k_cost_a2 += Mathf.Sqrt(attack * health_r_armor) / Mathf.Sqrt(cost);

                    EnemyCost += cost;

                }
                else
                {
                    // 走到这里不太正常
                }
            }

            // 我
            _attack0 = my.heroActor.actorProperty.attackPower * my.weapon.skillHeavy.damageObject.damagePower * (1 + 0.5f * my.weapon.skillHeavy.damageObject.additionDamagePercent);
            // _attack0 above is hero attack power times heavy damage power times one plus half the
            // addition percent, e.g. 10 × 2 × (1 + 0.5 × 0.4) = 24. The interval between heavy
            // hits is the longer of the weapon cooldown and its energy time.
            float dCD = Mathf.Max(my.GetComponent<MDWeapon>().cd, my.GetComponent<MDWeapon>().energyTime);
            // Hero damage over the fight is per-hit damage times 2.5 times the number of
            // intervals, e.g. 24 × 2.5 × 60 / 5 = 720.
            _damage0 = _attack0 * 2.5f * time / dCD;
            _time = time;
            _health2 = HealthSum_k_a;
            // _damage1 is the armor-adjusted enemy health left over and _p1 its share, e.g. 1000
            // total leaves 280 and 0.28; both go negative when the estimated damage exceeds the
            // level's health.
            _damage1 = _health2 - _damage0;
            _p1 = _damage1 / _health2;

            // 怪
            float percentEnemy = (HealthSum - _damage0) / HealthSum;

            // Step1:
            float health_m_attack2 = fSum_k_a1;

            // These steps reduce to _cost_total = _p1 × EnemyCost, e.g. 0.28 × 400 = 112. That
            // holds because _HA_d_cost divides the square-root sum by EnemyCost and _cost_total
            // divides _p1 times that sum back by it. _cost_totalB does the same with percentEnemy,
            // which uses raw rather than armor-adjusted health.
            _health_m_attack2_total = health_m_attack2;
            _HA_d_cost = _health_m_attack2_total / EnemyCost;
            _HA_d_cost_average = _HA_d_cost;
            _health_m_attack1_total = _p1 * _health_m_attack2_total;
            _cost_total = _health_m_attack1_total / _HA_d_cost_average;
            _cost_totalB = percentEnemy * EnemyCost;
            // MyCost comes from the level itself and is shown beside EnemyCost for comparison.
            MyCost = level.GetBuildCost();


            label_attack0.text = _attack0.ToString();
            label_time.text = _time.ToString();
            label_damage0.text = _damage0.ToString();
            label_health2.text = _health2.ToString();
            label_damage1.text = _damage1.ToString();
            label_p1.text = _p1.ToString();
            label_health_m_attack2_total.text = this._health_m_attack2_total.ToString();
            label_health_m_attack1_total.text = this._health_m_attack1_total.ToString();
            label_HA_d_cost_averageB.text = this._HA_d_cost_averageB.ToString();
            label_HA_d_cost_average.text = this._HA_d_cost_average.ToString();
            label_cost_total.text = this._cost_total.ToString();
            label_cost_totalB.text = this._cost_totalB.ToString();

            labelEnemeyCost.text = this.EnemyCost.ToString();
            labelMyCost.text = this.MyCost.ToString();

        }
    }

    /// <summary>
    /// 关闭
    /// </summary>
    void OnClose()
    {
        // Closing goes through Show(false), which only deactivates the panel.
        Show(false);
    }

    
}
