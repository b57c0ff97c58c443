/*
 * Owns the list of big levels, each holding its small levels, and indexes both by name in Awake so
 * saves and lookups can find them. It remembers the currently selected big level and level. It
 * writes each level's lock state and records into an XML node and reads them back. It applies
 * unlock rules: after init and load an unlocked big level opens its first level, star totals open
 * further big levels, and an open third big level opens the fourth. GetNextLevel walks the big
 * levels in array order to find what follows a level, and ObjectCopier deep-copies a serializable
 * object.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 关卡管理
/// </summary>
public class MDLevelManager : MonoBehaviour {

    /// <summary>
    /// 当前关卡
    /// </summary>
    private MDLevelBig currentLevelBig;

    /// <summary>
    /// Level picked through SelectLevel and returned by the parameterless GetLevel.
    /// </summary>
    MDLevel currentLevel;

    /// <summary>
    /// 关卡列表
    /// </summary>
    public MDUIControlLevelSelect levelSelectControl;

    /// <summary>
    /// 星星数量
    /// </summary>
    public int starCount;

    /// <summary>
    /// 关卡列表
    /// </summary>
    public MDLevelBig[] arrLevelBig;

    /// <summary>
    /// 双倍金币关卡logic
    /// </summary>
    public MDLevelBonus levelBonus;

    /// <summary>
    /// Name lookups filled by Init: big-level names to MDLevelBig, and small-level names from all
    /// big levels to MDLevel.
    /// </summary>
    private Hashtable levelBigMap = new Hashtable();
    private Hashtable levelMap = new Hashtable();

	// Use this for initialization
	void Awake () {
        // Deserialize reads levelBigMap without calling Init, so the maps have to be built here,
        // before any save is loaded.
        this.Init();
	}

    void Start()
    {
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    void Init()
    {
        // The empty-map check lets GetLevel(string) call Init freely. Hashtable.Add throws on a
        // repeated key, so level names must be unique across all big levels.
        if (levelBigMap.Count == 0)
        {
            for (int i = 0; i < arrLevelBig.Length; i++)
            {
                MDLevelBig levelBig = arrLevelBig[i];
                if (levelBig != null)
                {
                    levelBigMap.Add(levelBig.levelName, levelBig);
                    for (int j = 0; j < levelBig.levels.Length; j++)
                    {
                        MDLevel level = levelBig.levels[j];
                        if (level != null)
                        {
                            levelMap.Add(level.levelName, level);
                        }
                    }

                    // 关卡解锁
                    if (!levelBig.Locked)
                    {
                        // Requires each big level to have at least one level; the first level of
                        // an unlocked big level is opened so it can be played.
                        MDLevel level = levelBig.levels[0];
                        if (level.Locked)
                        {
                            level.Locked = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 选择大关卡
    /// </summary>
    public void SelectLevelBig(MDLevelBig levelBig)
    {
        currentLevelBig = levelBig;

        // The selection is also handed to the level select UI.
        this.levelSelectControl.SetLevelBig(levelBig);
    }

    /// <summary>
    /// 获取当前大关卡
    /// </summary>
    public MDLevelBig GetLevelBig()
    {
        return currentLevelBig;
    }

    public void SelectLevel(MDLevel level)
    {
        this.currentLevel = level;
        level.CheckActorElementForDebug();
    }

    public MDLevel GetLevel()
    {
        return this.currentLevel;
    }


    /// <summary>
    /// Returns null for a name not found among the levels of any big level.
    /// </summary>
    public MDLevel GetLevel(string levelName)
    {
        this.Init();
        MDLevel level = null;
        if (levelMap.ContainsKey(levelName))
        {
            level = (MDLevel)levelMap[levelName];
        }
        return level;
    }

    /// <summary>
    /// 存储关卡信息
    /// </summary>
    /// <param name="xml"></param>
    /// <param name="node"></param>
    public void Serialize(System.Xml.XmlDocument xml, System.Xml.XmlNode node)
    {
        // The star count goes on the given node itself. It is followed by one LevelBig child per
        // big level, each holding one Level child per level.
        System.Xml.XmlAttribute attributeSkill;
        attributeSkill = xml.CreateAttribute("starCount");
        attributeSkill.Value = this.starCount.ToString();
        node.Attributes.Append(attributeSkill);

        foreach (MDLevelBig levelBig in this.arrLevelBig)
        {
            System.Xml.XmlNode nodeLevel;
            nodeLevel = xml.CreateElement("LevelBig");
            node.AppendChild(nodeLevel);

            attributeSkill = xml.CreateAttribute("name");
            attributeSkill.Value = levelBig.levelName;
            nodeLevel.Attributes.Append(attributeSkill);

            attributeSkill = xml.CreateAttribute("Locked");
            attributeSkill.Value = levelBig.Locked.ToString();
            nodeLevel.Attributes.Append(attributeSkill);

            foreach (MDLevel level in levelBig.levels)
            {
                System.Xml.XmlNode nodeLevel2;
                nodeLevel2 = xml.CreateElement("Level");
                nodeLevel.AppendChild(nodeLevel2);

                attributeSkill = xml.CreateAttribute("name");
                attributeSkill.Value = level.levelName;
                nodeLevel2.Attributes.Append(attributeSkill);

                attributeSkill = xml.CreateAttribute("recordStars");
                attributeSkill.Value = level.recordStars.ToString();
                nodeLevel2.Attributes.Append(attributeSkill);

                // Attribute names here must match Deserialize exactly, including "Locked" on big
                // levels against "locked" on levels, and "recordCoin" for the recordCoins field.
                attributeSkill = xml.CreateAttribute("locked");
                attributeSkill.Value = level.Locked.ToString();
                nodeLevel2.Attributes.Append(attributeSkill);

                // 记录分数
                attributeSkill = xml.CreateAttribute("recordScore");
                attributeSkill.Value = level.recordScore.ToString();
                nodeLevel2.Attributes.Append(attributeSkill);

                // 记录金币
                attributeSkill = xml.CreateAttribute("recordCoin");
                attributeSkill.Value = level.recordCoins.ToString();
                nodeLevel2.Attributes.Append(attributeSkill);

                // 记录连击
                attributeSkill = xml.CreateAttribute("recordCombos");
                attributeSkill.Value = level.recordCombos.ToString();
                nodeLevel2.Attributes.Append(attributeSkill);
            }
        }
    }

    /// <summary>
    /// 读取关卡信息
    /// </summary>
    /// <param name="xml"></param>
    /// <param name="node"></param>
    public void Deserialize(System.Xml.XmlDocument xml, System.Xml.XmlNode node)
    {
        string strValue;
        // starCount is required: a missing attribute makes the indexer return null and .Value
        // throw, while each level attribute below is optional.
        strValue = node.Attributes["starCount"].Value;
        this.starCount = int.Parse(strValue);

        for (int i = 0; i < node.ChildNodes.Count; i++)
        {
            System.Xml.XmlNode node2 = node.ChildNodes[i];
            if (node2.Name == "LevelBig")
            {
                strValue = node2.Attributes["name"].Value;
                // A name absent from the map reads back as null from the Hashtable, so entries for
                // unknown big levels are skipped.
                MDLevelBig levelBig = (MDLevelBig) levelBigMap[strValue];

                if (levelBig != null)
                {
                    // 解锁记录
                    strValue = node2.Attributes["Locked"].Value;
                    levelBig.Locked = bool.Parse(strValue);

                    for (int j = 0; j < node2.ChildNodes.Count; j++)
                    {
                        System.Xml.XmlNode levelNode = node2.ChildNodes[j];
                        strValue = levelNode.Attributes["name"].Value;
                        // Levels are looked up in the shared map, so a level is matched by name
                        // whatever LevelBig element it sits under; every child node must carry a
                        // name attribute.
                        MDLevel level = (MDLevel) levelMap[strValue];
                        // Each record attribute is applied only when present, so a save without
                        // one leaves the level's current value.
                        if (level != null)
                        {
                            // 看是否有其他属性
                            if (levelNode.Attributes.GetNamedItem("locked") != null)
                            {
                                // 解锁记录
                                strValue = levelNode.Attributes["locked"].Value;
                                level.Locked = bool.Parse(strValue);
                            }
                            if (levelNode.Attributes.GetNamedItem("recordStars") != null)
                            {
                                // 星星记录
                                strValue = levelNode.Attributes["recordStars"].Value;
                                level.recordStars = int.Parse(strValue);
                            }

                            if (levelNode.Attributes.GetNamedItem("recordScore") != null)
                            {
                                // 记录分数
                                strValue = levelNode.Attributes["recordScore"].Value;
                                level.recordScore = int.Parse(strValue);
                            }
                            if (levelNode.Attributes.GetNamedItem("recordCoin") != null)
                            {
                                // 记录金币
                                strValue = levelNode.Attributes["recordCoin"].Value;
                                level.recordCoins = int.Parse(strValue);
                            }
                            if (levelNode.Attributes.GetNamedItem("recordCombos") != null)
                            {
                                // 记录连击
                                strValue = levelNode.Attributes["recordCombos"].Value;
                                level.recordCombos = int.Parse(strValue);
                            }
                        }
                    }
                }
            }
        }

        // 查看解锁
        for (int i = 0; i < this.arrLevelBig.Length; i++)
        {
            MDLevelBig levelBig = this.arrLevelBig[i];
            if (levelBig != null)
            {
                // 关卡解锁
                if (!levelBig.Locked)
                {
                    // After loading, the Init rule is applied again so any unlocked big level has
                    // its first level open, and then CheckLoadUnlock runs.
                    MDLevel level = levelBig.levels[0];
                    if (level.Locked)
                    {
                        level.Locked = false;
                    }
                }
            }
        }

        // 查看是否需要解锁
        CheckLoadUnlock();
    }

    /// <summary>
    /// 重置信息
    /// </summary>
    public void ResetData()
    {
        // 解锁
        foreach (MDLevelBig bigLevel in this.arrLevelBig)
        {
            // Everything is locked and each level's data is reset before the two starting entries
            // are reopened by name. "level1" and "Teach" must be in the maps, or the cast yields
            // null and the assignment throws.
            bigLevel.Locked = true;
            foreach (MDLevel levelData in bigLevel.levels)
            {
                levelData.ResetData();
            }
        }
        ((MDLevelBig)levelBigMap["level1"]).Locked = false;
        ((MDLevel)levelMap["Teach"]).Locked = false;
    }

    /// <summary>
    /// 获取得到的星星数量
    /// </summary>
    /// <returns></returns>
    public int GetStarCount()
    {
        // Sums recordStars over all levels, e.g. three levels with 3, 2 and 0 give 5; the
        // starCount field is neither read nor updated.
        int starSum = 0;
        for (int i = 0; i < this.arrLevelBig.Length; i++)
        {
            MDLevelBig levelBig = this.arrLevelBig[i];
            if (levelBig != null)
            {
                for (int j = 0; j < levelBig.levels.Length; j++)
                {
                    MDLevel level = levelBig.levels[j];
                    starSum += level.recordStars;
                }
            }
        }
        return starSum;
    }

    /// <summary>
    /// 检查所有的关卡是否需要解锁
    /// </summary>
    public void CheckAndUnlockLevel()
    {
        // Uses the player's Stars rather than GetStarCount.
        int starSum = MDHelper.GetPlayer().Stars;
        bool levelFinished = true;
        foreach (MDLevelBig levelBig in arrLevelBig)
        {
            // 关卡解锁
            if (levelBig.Locked && levelBig.unlockStars <= starSum)
            {
                levelBig.UnlockLevel();

                // 解锁的大关卡，需要记录
                MDHelper.GetPlayer().SetUnlockLevelFlag(levelBig.levelName);
            }

            // The loop stops after the first big level that is not fully finished, so later big
            // levels are not checked however many stars are held. E.g. with 20 stars, a finished
            // first, an unfinished second needing 15 and a third needing 10: the second opens and
            // the third stays locked.
            levelFinished = levelBig.IsAllFinished();

            // 必须要前面的都过了才行
            if (!levelFinished)
            {
                break;
            }
        }
    }

    /// <summary>
    /// 获取下一关卡,可能跨大关卡
    /// </summary>
    public MDLevel GetNextLevel(MDLevel level)
    {
        MDLevel nextLevel = null;
        int index = -1;
        bool bNextLevelBig = false;
        bool bFindNext = false;
        // Random levels return themselves as the next level.
        if (level.IsLevelRandom())       // 主题关卡，合同关卡
        {
            nextLevel = level;
        }
        else
        {
            foreach (MDLevelBig levelBig in arrLevelBig)
            {
                if (bFindNext)
                {
                    break;
                }

                for (int i = 0; i < levelBig.levels.Length; i++)
                {
                    // Set once the given level was last in its big level, so the first level of
                    // the next non-empty big level is taken; a big level with an empty array is
                    // passed over because its inner loop never runs.
                    if (bNextLevelBig)
                    {
                        nextLevel = levelBig.levels[0];
                        bFindNext = true;
                        break;
                    }

                    if (level == levelBig.levels[i])
                    {
                        index = i;
                        if (index >= 0)
                        {
                            if (index < levelBig.levels.Length - 1)
                            {
                                nextLevel = levelBig.levels[index + 1];
                                bFindNext = true;
                                break;
                            }
                            else
                            {
                                bNextLevelBig = true;
                            }
                        }
                    }
                }
            }
        }
        // Null when the level is the last of the last big level or is in no big level; lock state
        // is not checked.
        return nextLevel;
    }

    /// <summary>
    /// 检查解锁的关卡
    /// </summary>
    private void CheckLoadUnlock()
    {
        // Fix : 原始没有大关卡读取的
        if (!arrLevelBig[2].Locked && arrLevelBig[3].Locked)
        {
            // When the third big level is open but the fourth is still locked, the fourth and its
            // first level are opened; this needs at least four big levels.
            arrLevelBig[3].Locked = false;
            arrLevelBig[3].levels[0].Locked = false;
        }
    }
}


/// <summary>
/// 克隆对象
/// </summary>
public static class ObjectCopier
{
    /// <summary>
    /// Perform a deep Copy of the object.
    /// </summary>
    /// <typeparam name="T">The type of object being copied.</typeparam>
    /// <param name="source">The object instance to copy.</param>
    /// <returns>The copied object.</returns>
    public static T Clone<T>(T source)
    {
        // Only the static type T is checked for the serializable flag; a non-serializable type or
        // a null source gives default(T) instead of an exception.
        if (!typeof(T).IsSerializable)
        {
            return default(T);
        }

        // Don't serialize a null object, simply return the default for that object
        if (System.Object.ReferenceEquals(source, null))
        {
            return default(T);
        }

        System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        System.IO.Stream stream = new System.IO.MemoryStream();
        using (stream)
        {
            // BinaryFormatter writes the whole reachable object graph, so the result is a deep
            // copy; any reachable non-serializable member makes Serialize throw
            // SerializationException.
            formatter.Serialize(stream, source);
            // Writing leaves the stream at its end, so it is rewound before the copy is read back.
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            return (T)formatter.Deserialize(stream);
        }
    }
}
