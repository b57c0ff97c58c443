/*
 * Applies named colour sets to the attached actor's bones. Awake caches the MDActor. Start equips
 * defaultAvator only if nothing has been equipped before then. Name lookups take the first
 * matching entry and ignore unknown names.
 */
using UnityEngine;

public class MDActorAvator : MonoBehaviour
{
	[System.Serializable]
	public class tagAvatorBoneInfo
	{
		public string boneName;
		public Color color;
	}
	[System.Serializable]
	public class tagAvatorInfo
	{
		public string avatorName;
		public tagAvatorBoneInfo[]	avatorBoneInfo;
		public bool locked;
		public int costDiamand;
	}
	
	public string defaultAvator;
	public tagAvatorInfo[] avatorInfos;
	protected MDActor _attachActor;
	protected string _currentAvator;
	
	void Awake ()
	{
		_attachActor = GetComponent<MDActor> ();
	}
	
	void Start ()
	{
		// Skipped when EquitAvator already ran before Start, so the earlier choice is kept.
		if (string.IsNullOrEmpty (_currentAvator) && !string.IsNullOrEmpty (defaultAvator)) {
			EquitAvator (defaultAvator);
		}
	}
	
	void Update ()
	{
	
	}
	
	public void EquitAvator (string name)
	{		
		for (int i = 0; i < avatorInfos.Length; i++) {
			tagAvatorInfo info = avatorInfos [i];
			if (info.avatorName == name) {				
				EquitAvator (i);
				break;		
			}		
		}
	}
	
	/// <summary>
	/// An out-of-range index is ignored; otherwise each listed bone is tinted with its colour at
	/// weight 1.
	/// </summary>
	public void EquitAvator (int index)
	{		
		if (index >= 0 && index < avatorInfos.Length) {
			tagAvatorInfo info = avatorInfos [index];			
			_currentAvator = info.avatorName;		
			foreach (tagAvatorBoneInfo boneInfo in info.avatorBoneInfo) {				
				_attachActor.boneAnimation.SetBoneColor (boneInfo.boneName, boneInfo.color, 1.0f);
			}
		}
	}
	
	/// <summary>
	/// Returns null when no entry has that name.
	/// </summary>
	public tagAvatorInfo GetAvatorInfo (string name)
	{
		tagAvatorInfo ret = null;
		for (int i = 0; i < avatorInfos.Length; i++) {
			tagAvatorInfo info = avatorInfos [i];
			if (info.avatorName == name) {				
				ret = info;
				break;		
			}		
		}	
		return ret;
	}
	
}
