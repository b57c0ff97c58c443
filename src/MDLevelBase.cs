using UnityEngine;

/// <summary>
/// 基本关卡
/// </summary>
public class MDLevelBase : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// 准备关卡
    /// </summary>
    public virtual void PrepareLevel()
    {
    }

    /// <summary>
    /// 关卡开始 / 重新开始
    /// </summary>
    public virtual void Restart()
    {
    }

    /// <summary>
    /// 关闭关卡
    /// </summary>
    public virtual void Clear()
    {
    }

}
