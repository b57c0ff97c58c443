using UnityEngine;

/// <summary>
/// This is a pretty simple example script that demonstrates how a UIPopupList can be used to initialize the localization dictionary.
/// </summary>
[AddComponentMenu("NGUI/Interaction/Language Selection")]
[RequireComponent(typeof(UIPopupList))]
public class MDUILanguageSelection : MonoBehaviour
{
	UIPopupList mList;
	
	void Start()
	{
		mList = GetComponent<UIPopupList>();
		UpdateList();
		// The receiver is wired after the initial selection is set, so filling the list does not
		// call OnLanguageSelection.
		mList.eventReceiver = gameObject;
		mList.functionName = "OnLanguageSelection";
	}
	
	void UpdateList()
	{
		// Without a localization instance, the list keeps its authored items.
		if (MDUILocalization.instance != null && MDUILocalization.instance.languages != null)
		{
			mList.items.Clear();
			
			for (int i = 0, imax = MDUILocalization.instance.languageInfos.Length; i < imax; ++i)
			{
				TextAsset ta = MDUILocalization.instance.languageInfos[i].language;
				// Entries with no text asset are skipped, so list positions can differ from
				// languageInfos indices.
				if (ta != null) mList.items.Add(ta.name);
			}
			mList.selection = MDUILocalization.instance.currentLanguage;
		}
	}
	
	void OnLanguageSelection (string language)
	{
		// Does nothing when no localization instance exists.
		if (MDUILocalization.instance != null) MDUILocalization.instance.currentLanguage = language;
	}
}
