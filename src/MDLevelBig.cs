using UnityEngine;

/// <summary>
/// 关卡大类，里面包括多个小关卡。主关卡
/// </summary>
public class MDLevelBig : MonoBehaviour {

    public string levelName;

    // 关卡是否被锁定
    public bool Locked;

    // 小关卡
    public MDLevel[] levels;

    // 解锁需要的星星
    public int unlockStars;

    // 依赖的大关卡，用于显示的时候
    public string dependLevelBigName;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// 获取小关卡
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private MDLevel GetLevel(int index)
    {
        MDLevel level = null;
        // Out-of-range indexes, negative ones included, yield null rather than throwing, so
        // callers must null-check.
        if (index >= 0 && index < levels.Length)
        {
            level = this.levels[index];
        }
        return level;
    }

    /// <summary>
    /// 解锁大关卡和对应的小关卡
    /// </summary>
    public void UnlockLevel()
    {
        if (Locked)
        {
            Locked = false;
            // A big level with an empty levels array is unlocked with no stage opened.
            if (levels.Length > 0)
            {
                levels[0].Locked = false;
            }
        }
    }

    /// <summary>
    /// 解锁查看所有关卡
    /// </summary>
    /// <returns></returns>
    public bool IsUnlockAllLevel()
    {
        bool unlockAll = true;
        foreach (MDLevel l in levels)
        {
            if (l.Locked)
            {
                unlockAll = false;
                break;
            }
        }
        return unlockAll;
    }

    /// <summary>
    /// 是否都已经完成了
    /// </summary>
    /// <returns></returns>
    public bool IsAllFinished()
    {
        bool finished = true;
        foreach (MDLevel l in levels)
        {
            // A stage counts as finished only once it holds at least one recorded star; an empty
            // levels array counts as all finished.
            if (l.recordStars <= 0)
            {
                finished = false;
                break;
            }
        }
        return finished;
    }
}
