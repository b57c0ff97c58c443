/*
 * Keeps the configured table of weapons and the per-player state stored in it. Lookups scan
 * weaponInfos by type or name, and when several entries match, the last one wins. Serialize and
 * Deserialize save and restore only type, locked, grade and updateTipDone as XML attributes,
 * leaving the configured numbers alone. CheckAndUnlockWeapon unlocks weapons by the player's star
 * count, and GetGradeRequirStar reads a grade's star requirement.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System;

/// <summary>
/// 枪械管理器
/// </summary>
public class MDWeaponManager : MonoBehaviour
{
    #region member
    /// <summary>
    /// 枪等级信息
    /// </summary>
    public MDWeapon.tagWeaponInfo[] weaponInfos;
    /// <summary>
    /// 基础攻击力
    /// </summary>
    public float powerBase;
    #endregion

    void Start()
    {
        
    }

    void Update()
    {

    }
    
    /// <summary>
    /// Scans the full table without an early exit; returns null when no entry has the type.
    /// </summary>
    public MDWeapon.tagWeaponInfo GetWeaponInfo(MDWeapon.WEAPON_TYPE type)
    {
        MDWeapon.tagWeaponInfo info = null;
        foreach (MDWeapon.tagWeaponInfo w in weaponInfos)
        {
            if (w.weaponType == type)
            {
                info = w;
            }
        }
        return info;
    }
    public MDWeapon.tagWeaponInfo GetWeaponInfo(string name)
    {
        MDWeapon.tagWeaponInfo info = null;
        foreach (MDWeapon.tagWeaponInfo w in weaponInfos)
        {
            if (w.weaponName == name)
            {
                info = w;
            }
        }
        return info;
    }
    
    /// <summary>
    /// Writes one WeaponInfo element per table entry under node, storing values as enum names and
    /// .NET bool and int strings.
    /// </summary>
    public void Serialize(XmlDocument xml, XmlNode node)
    {
        foreach(MDWeapon.tagWeaponInfo w in weaponInfos)
        {
            XmlNode childNode = xml.CreateElement("WeaponInfo");
            node.AppendChild(childNode);
            
            XmlAttribute attr = xml.CreateAttribute("weaponType");
            attr.Value = w.weaponType.ToString();
            childNode.Attributes.Append(attr);
            attr = xml.CreateAttribute("locked");
            attr.Value = w.locked.ToString();
            childNode.Attributes.Append(attr);
            attr = xml.CreateAttribute("grade");
            attr.Value = w.grade.ToString();
            childNode.Attributes.Append(attr);
            attr = xml.CreateAttribute("updateTipDone");
            attr.Value = w.updateTipDone.ToString();
            childNode.Attributes.Append(attr);
        }
    }
    public void Deserialize(XmlDocument xml, XmlNode node)
    {
        for (int i = 0; i < node.ChildNodes.Count; i++)
        {
            XmlNode childNode = node.ChildNodes[i];
            if (childNode.Name == "WeaponInfo")
            {
                // Enum.Parse throws on a type name the enum does not contain, while a known type
                // with no table entry is skipped.
                string strValue = childNode.Attributes["weaponType"].Value;
                MDWeapon.WEAPON_TYPE type = (MDWeapon.WEAPON_TYPE)Enum.Parse(typeof(MDWeapon.WEAPON_TYPE), strValue);
                MDWeapon.tagWeaponInfo w = GetWeaponInfo(type);
                if (w != null)
                {
                    // locked and grade are required attributes; updateTipDone is optional and
                    // keeps its current value when absent.
                    strValue = childNode.Attributes["locked"].Value;
                    w.locked = bool.Parse(strValue);
                    strValue = childNode.Attributes["grade"].Value;
                    w.grade = int.Parse(strValue);

                    if (childNode.Attributes.GetNamedItem("updateTipDone") != null)
                    {
                        strValue = childNode.Attributes["updateTipDone"].Value;
                        w.updateTipDone = bool.Parse(strValue);
                    }
                }
            }
        }
    }
    /// <summary>
    /// With 12 stars, a locked weapon needing 10 is unlocked at grade 1 and listed, while one
    /// needing 15 stays locked; weapons that are already unlocked are never reset. The weapon
    /// unlock flag is raised once per newly unlocked weapon, and an empty list means nothing
    /// changed.
    /// </summary>
    public List<MDWeapon.WEAPON_TYPE> CheckAndUnlockWeapon()
    {
        int stars = MDHelper.GetPlayer().Stars;
        List<MDWeapon.WEAPON_TYPE> lstUnlockedWeapon = new List<MDWeapon.WEAPON_TYPE>();
        foreach (MDWeapon.tagWeaponInfo w in weaponInfos)
        {
            if (w.locked && w.unlockStars <= stars)
            {
                w.locked = false;
                w.grade = 1;
                lstUnlockedWeapon.Add(w.weaponType);
                MDHelper.GetPlayer().SetUnlockUpdateFlag(ITEM_TYPE.Waepon,true);
            }
        }

        return lstUnlockedWeapon;
    }

    /// <summary>
    /// 获取等级可以升级的星数
    /// </summary>
    /// <param name="type"></param>
    /// <param name="grade"></param>
    /// <returns></returns>
    public int GetGradeRequirStar(MDWeapon.WEAPON_TYPE type, int grade)
    {
        // Returns the requireStars of the upgrade entry whose grade field matches, the last one if
        // several do, and 0 when the weapon or grade is unknown.
        int iStar = 0;
        MDWeapon.tagWeaponInfo wInfo = GetWeaponInfo(type);
        if (wInfo != null)
        {
            foreach (MDWeapon.tagWeaponUpgradeInfo uInfo in wInfo.upgradeInfo)
            {
                if (uInfo.grade == grade)
                {
                    iStar = uInfo.requireStars;
                }
            }
        }
        return iStar;
    }
}
