/*
 * Steps through a level's dialogue lines one at a time. Hero lines go in the left text box; other
 * lines go in the right box, with the speaker's portrait swapped to match. ShowConversation must
 * run first: it stores the info, resets the index and shows the first line. OnNext advances and,
 * past the last line, reports false to the callback and hides. OnClose hides and reports true.
 */
using UnityEngine;

public class MDUIControlConversation : MDUIControl
{
    public UISprite spriteCon1;
	public UISprite spriteCon2;
	public MDUITextDlg textDlg1;
    public MDUITextDlg textDlg2;
    public GameObject objLeft;
    public GameObject objRight;

	public MDConversationManager.ConversationResult eventConversationResult;

	MDConversationManager.tagConversationLevelInfo _conversationInfo;

	/// <summary>
	/// Starts at -1 because ShowNext increments before reading, so the first call shows entry 0.
	/// </summary>
	int _currentIndex = -1;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
	}

	public void ShowConversation(MDConversationManager.tagConversationLevelInfo info,
		MDConversationManager.ConversationResult callback)
	{
        _conversationInfo = info;
		// A null or empty conversation just hides the panel and never calls the callback.
		if (_conversationInfo != null && _conversationInfo.conversationInfos.Length > 0)
		{
			objLeft.SetActive(false);
			objRight.SetActive(false);
			eventConversationResult = callback;

			_currentIndex = -1;
			// The right portrait starts from the first line's speaker, so it is set before any
			// message shows.
			InitConSprite(_conversationInfo.conversationInfos[0].conType);
			Show(true);
			ShowNext();
		}
		else
		{
			Show(false);
		}
	}

	bool ShowNext()
	{
		bool r = false;
		_currentIndex++;
		// Returns false once the index passes the last entry; OnNext treats that as the end.
		if (_currentIndex >= 0 && _currentIndex < _conversationInfo.conversationInfos.Length)
		{
			MDConversationManager.tagConversationInfo info = _conversationInfo.conversationInfos[_currentIndex];
			string message = MDHelper.LoadString(info.message);
			ShowMessage(info.conType, message);
			r = true;
		}
		else
		{

		}
		return r;
	}

	void InitConSprite(MDConversationManager.CON_TYPE conType)
	{
		spriteCon1.gameObject.SetActive(true);
		spriteCon2.gameObject.SetActive(true);
		textDlg1.gameObject.SetActive(false);
		textDlg2.gameObject.SetActive(false);

		// Only the hero type "Female" gets the female portrait; every other type gets the male
		// one.
		if (MDHelper.GetPlayer().GetHeroType() == "Female")
		{
            spriteCon1.spriteName = "Conversation_Hero_Female";
		}
		else
		{
            spriteCon1.spriteName = "Conversation_Hero_Male";
		}

        if (conType == MDConversationManager.CON_TYPE.maden)
        {
            spriteCon2.spriteName = "Conversation_Madam";
        }
        else if (conType == MDConversationManager.CON_TYPE.boss)
        {
            spriteCon2.spriteName = "Conversation_Boss";
        }
	}

	void ShowMessage(MDConversationManager.CON_TYPE conType, string message)
	{
        // Hero lines leave objRight as it was, so the right side stays visible after a non-hero
        // line has shown it.
        if (conType == MDConversationManager.CON_TYPE.hero)
        {
            textDlg1.gameObject.SetActive(true);
            textDlg2.gameObject.SetActive(false);
            textDlg1.SetText(message);
            objLeft.SetActive(true);
        }
        else
        {
            textDlg1.gameObject.SetActive(false);
            textDlg2.gameObject.SetActive(true);
            textDlg2.SetText(message);
            objLeft.SetActive(true);
            objRight.SetActive(true);
            if (conType == MDConversationManager.CON_TYPE.maden)
            {
                spriteCon2.spriteName = "Conversation_Madam";
            }
            else if (conType == MDConversationManager.CON_TYPE.boss)
            {
                spriteCon2.spriteName = "Conversation_Boss";
            }
        }
	}

	/// <summary>
	/// Reaching the end reports false, which tells the caller the dialogue finished rather than
	/// being closed early.
	/// </summary>
	void OnNext()
	{
		bool r = ShowNext();
		if (!r)
		{
			if (eventConversationResult != null)
			{
				eventConversationResult(false);
			}

			Show(false);
		}
	}

    void OnClose()
    {
        Show(false);

        if (eventConversationResult != null)
        {
            eventConversationResult(true);
        }
    }
}
