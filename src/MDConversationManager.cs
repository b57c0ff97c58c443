/*
 * Holds named conversations, authored as lists of speaker and message pairs. It hands a matching
 * conversation to the UI conversation control with a callback that reports whether it was skipped.
 */
using UnityEngine;

public class MDConversationManager : MonoBehaviour {
	
	public enum CON_TYPE
	{
		hero,
		maden,
		boss,
	}
	
	public tagConversationLevelInfo[] conversationLevelInfos;

	[System.Serializable]
	public class tagConversationInfo
	{
		public CON_TYPE conType;
		public string message;
	}

	[System.Serializable]
	public class tagConversationLevelInfo
	{
		public int levelIndex;
		public string conversationName;
		public tagConversationInfo[] conversationInfos;
	}
	
    public delegate void ConversationResult( bool bSkip );
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public bool ShowLevelConversation(int levelIndex, ConversationResult callback)
	{
		bool b = false;
		return b;
	}

	/// <summary>
	/// Does not stop at the first match. Every entry with this name is passed to the UI. The return
	/// value is true if at least one matched.
	/// </summary>
	public bool ShowConversation(string str, ConversationResult callback)
	{
		bool b = false;
		foreach(var info in conversationLevelInfos)
		{
			if(str==info.conversationName)
			{
				MDHelper.GetUIManager().uiControlConversation.ShowConversation(info, callback);
				b = true;
			}
		}
		return b;
	}
}
