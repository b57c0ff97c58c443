// The start's scenes: actor, hero and missile prefabs laid out as the game's prefabs are, built through the engine stand-in.
using System;
using System.Linq;
using SmoothMoves;
using UnityEngine;

/// <summary>
/// Actor prefabs as the code reads them. The root holds MDActor, MDActorProperty, MDActorState, a PhotonView,
/// the AI (if any) and, per skill, an MDSkill with its MDDamage. The child "Actor" holds the BoneAnimation
/// (clips "Stand", "Walk" and "Dead"; the last fires the user trigger "Dead" at its end), the bone "HeroPrivot"
/// and a "CollisionObject" box that damage rays, spheres and missiles hit (MDHelper.GetCollisionActor takes the
/// MDActor two levels up). "Hud" and "Score" are the anchors of the health bar and of the score text.
/// </summary>
public static partial class Scenes
{
    /// <summary>An actor prefab registered as "Prefabs/prefabName" and listed by both actor info managers.
    /// buildCost is what building one costs and the score its kill gives; the kill pays half of it.</summary>
    public static MDActor AddActorPrefab(ACTOR_TYPE type, ITEM_TYPE item, Type ai = null, float health = 100f,
        float power = 10f, float speed = 4f, float attackDistance = 2f, int buildCost = 0, string prefabName = null)
    {
        prefabName = prefabName ?? type.ToString();
        MDActor actor = ActorObject(prefabName, type, item, ai, health, power, speed, attackDistance, buildCost);
        AddPrefab(prefabName, actor.gameObject);
        AddActor(type, item, prefabName);
        return actor;
    }

    static MDActor ActorObject(string name, ACTOR_TYPE type, ITEM_TYPE item, Type ai, float health, float power, float speed,
        float attackDistance, int buildCost)
    {
        using (Engine.Defer())
        {
            var go = new GameObject(name);
            prefabs.Add(go);
            MDActor actor = (MDActor)Comp(go, typeof(MDActor));
            MDActorProperty p = actor.actorProperty = (MDActorProperty)Comp(go, typeof(MDActorProperty));
            actor.actorState = (MDActorState)Comp(go, typeof(MDActorState));
            p.actorType = type; p.itemType = item; p.faction = FACTION.None;
            p.maxHealthBase = health; p.attackPowerBase = power; p.moveSpeedBase = speed; p.attackDistance = attackDistance;
            p.attackRateBase = 1f; p.maxEnergy = 100f;
            p.buildCostList = new[] { new MDActorProperty.tagMoneyGradeInfo { grade = 0, money = buildCost } };
            actor.bodyWidth = 0.5f;
            actor.corePosition = new Vector2(0f, 1f);
            actor.deadDuration = 1f;

            GameObject body = Child(go.transform, "Actor");
            actor.boneAnimation = (BoneAnimation)Comp(body, typeof(BoneAnimation));
            actor.boneAnimation.AddClip("Stand", 1f, true);
            actor.boneAnimation.AddClip("Walk", 0.8f, true);
            actor.boneAnimation.AddClip("Dead", 0.5f).AddUserTrigger(0.5f, "Dead");
            Child(body.transform, "HeroPrivot").transform.localPosition = new Vector3(0f, 2f, 0f);
            GameObject box = Child(body.transform, "CollisionObject");
            box.transform.localPosition = new Vector3(0f, 1f, 0f);
            ((BoxCollider)Comp(box, typeof(BoxCollider))).size = new Vector3(1f, 2f, 1f);
            actor.targetHudHealthy = Child(go.transform, "Hud").transform;
            actor.targetScore = Child(go.transform, "Score").transform;
            if (ai != null)
            {
                actor.actorAI = (MDActorAI)Comp(go, ai);
                actor.actorAI.attackDistance = attackDistance;
            }
            return actor;
        }
    }

    /// <summary>The god-mode buff the buff manager gives units built from a slot, for duration seconds
    /// (hits leave their health as it is; their power doubles).</summary>
    public static void AddGodModeBuff(float duration)
    {
        var buff = (MDBuffComponent)Comp(Add("GameManager/buffManager/GodMode"), typeof(MDBuffComponent));
        buff.buffInfo = new MDBuff { buffType = MDBuff.BUFF_TYPE.GodMode, duration = duration };
        Get<MDBuffManager>().godModeBuff = buff;
    }

    /// <summary>A skill of the hero (Fire, Ice, Thunder, Protecter...) listed by the strategy manager: its prefab
    /// casts a sphere of damage (radius) round the hero at once. count charges are stored; without one it costs
    /// costDiamond diamonds.</summary>
    public static MDStrategyManager.StrategyInfo AddStrategy(MDStrategy.Strategy_Type type, int count, int costDiamond,
        float power = 50f, float radius = 50f)
    {
        MDActor actor = ActorObject("Strategy_" + type, ACTOR_TYPE.None, ITEM_TYPE.Strategy, null, 1f, power, 0f, radius, 0);
        MDSkill skill = AddSkill(actor, type.ToString(), 0.2f, MDDamage.DAMAGE_TYPE.sphere, (0.05f, "LineOne"));
        skill.damageObject.radius = radius;
        using (Engine.Defer())
        {
            MDStrategy strategy = (MDStrategy)Comp(actor.gameObject, typeof(MDStrategy));
            strategy.strategyType = type;
            strategy.targetType = MDStrategy.Strategy_TargetType.None;
            strategy.skill = skill;
        }
        AddPrefab(actor.name, actor.gameObject);
        var info = new MDStrategyManager.StrategyInfo { strategyType = type, strategyName = type.ToString(), prefab = actor.gameObject,
            level = 1, levelMax = 1, cd = 1f, currentCount = count, costDiamond = costDiamond, powerBase = power, spriteName = "", description = "" };
        foreach (MDStrategyManager m in held.OfType<MDStrategyManager>()) m.stragegyList.Add(info);
        return info;
    }

    /// <summary>An item of the strategy item manager at grade 1 (Town: the hero's armour and health; Rampage: its
    /// rampage seconds; SoldierLimit: the units a side may have; CoolDown, MoneyEarn...), with its two values and
    /// its diamond price.</summary>
    public static MDStrategyItemManager.tagStrategyItemInfo AddStrategyItem(MDStrategyItemManager.StrategyItemType type,
        float value1, float value2, float costDiamond = 0f)
    {
        var info = new MDStrategyItemManager.tagStrategyItemInfo { type = type, grade = 1, value1Base = value1, value2Base = value2,
            DiamondBase = costDiamond, itemName = type.ToString() };
        MDStrategyItemManager m = Get<MDStrategyItemManager>();
        m.strategyItemInfos = Append(m.strategyItemInfos, info);
        return info;
    }

    /// <summary>A skill of the actor: an MDSkill playing clip (length seconds) whose user triggers (time, tag)
    /// fire its events ("Point", "LineOne", "Missle"...), with an MDDamage of the given shape.</summary>
    public static MDSkill AddSkill(MDActor actor, string name, float length, MDDamage.DAMAGE_TYPE damage,
        params (float time, string tag)[] triggers)
    {
        using (Engine.Defer())
        {
            GameObject go = actor.gameObject;
            MDSkill skill = Another<MDSkill>(go);
            skill.skillName = skill.animationName = name;
            skill.attackType = MDSkill.ATTACK_TYPE.All;
            skill.attackDistance = actor.actorProperty.attackDistance;
            skill.skillTriggerType = MDSkill.SKILL_TRIGGER.timeTrigger;
            skill.damageObject = Another<MDDamage>(go);
            skill.damageObject.damageType = damage;
            skill.damageObject.damagePower = 1f;
            skill.damageObject.attackType = MDSkill.ATTACK_TYPE.All;
            AnimationClipSM clip = actor.boneAnimation.AddClip(name, length);
            foreach (var (time, tag) in triggers) clip.AddUserTrigger(time, tag);
            actor.skills = Append(actor.skills, skill);
            return skill;
        }
    }

    /// <summary>The hero prefab (ACTOR_TYPE.Hero, or its robot form Hero_Robot): an actor with MDHero, MDActorAvator
    /// and one weapon of the given type and name, whose heavy and rampage skill is a shot ("Shoot", firing the
    /// missile prefab missle at 0.05 s). The weapon manager gets the weapon's info (energy to full in energyTime
    /// seconds) unless it lists that weapon already; the hero prop gets the aim line the hero shows while aiming.</summary>
    public static MDHero AddHeroPrefab(string missle, float health = 100f, float power = 30f, float energyTime = 0.5f,
        MDWeapon.WEAPON_TYPE weaponType = MDWeapon.WEAPON_TYPE.Gun, string weaponName = "Gun", ACTOR_TYPE type = ACTOR_TYPE.Hero)
    {
        MDActor actor = AddActorPrefab(type, ITEM_TYPE.None, null, health, power, 0f, 30f);
        using (Engine.Defer())
        {
            GameObject go = actor.gameObject;
            MDSkill shot = AddSkill(actor, "Shoot", 0.2f, MDDamage.DAMAGE_TYPE.point, (0.05f, "Missle"));
            shot.missleInfo = new[] { new MDSkill.MissleInfo { prefabMissleName = missle, missleCount = 2 } };
            shot.damageObject.heroDamage = true;
            actor.skills = new MDSkill[0];                  // the hero shoots through its weapon, not the AI
            actor.boneAnimation.AddClip("Victory", 1f);
            MDHero hero = (MDHero)Comp(go, typeof(MDHero));
            hero.heroActor = actor;
            hero.boneAnimation = actor.boneAnimation;
            Comp(go, typeof(MDActorAvator));
            MDWeapon weapon = (MDWeapon)Comp(go, typeof(MDWeapon));
            weapon.WeaponType = weaponType; weapon.weaponName = weaponName;
            weapon.skillHeavy = weapon.skillRampage = shot;
            weapon.standAnimation = weapon.reviveAnimation = weapon.freezeAnimation = "Stand";
            hero.weapons = new[] { weapon };
            hero.weapon = weapon;
            MDWeaponManager wm = Get<MDWeaponManager>();
            wm.powerBase = power;
            if (wm.weaponInfos == null || !wm.weaponInfos.Any(i => i.weaponType == weaponType))
                wm.weaponInfos = Append(wm.weaponInfos, new MDWeapon.tagWeaponInfo {
                    weaponType = weaponType, weaponName = weaponName, grade = 1, energyPercentHeavy = 1f, energyTime = energyTime,
                    cd = 0.1f, powerPercent1Base = 1f, victoryAnimation = "Victory", deadAnimation = "Dead", reviveAnimation = "Stand",
                    upgradeInfo = new MDWeapon.tagWeaponUpgradeInfo[0], icon = "", description = "" });
            GameObject aim = Add("GameScene/HeroProp/aimLine", typeof(MeshRenderer));
            aim.GetComponent<MeshRenderer>().material = new Material();
            Get<MDHeroProp>().aimLine = aim;
            return hero;
        }
    }

    /// <summary>A missile prefab "Prefabs/name": flies speed units a second and damages the first actor
    /// whose collision object its ray meets.</summary>
    public static MDMissle AddMisslePrefab(string name, float speed = 40f)
    {
        using (Engine.Defer())
        {
            var go = new GameObject(name);
            prefabs.Add(go);
            MDMissle m = (MDMissle)Comp(go, typeof(MDMissle));
            m.missleName = name; m.speed = speed; m.hitBody = true;
            AddPrefab(name, go);
            if (pending.Remove(m)) Fill(m, 0);
            m.subMissle = null;                            // no second missile (the fill gives every GameObject field one)
            return m;
        }
    }

    // a further component, though the object may hold one of its type (a skill and its damage come in pairs)
    static T Another<T>(GameObject go) where T : Component
    {
        T c = go.AddComponent<T>();
        pending.Add(c);
        return c;
    }
}
