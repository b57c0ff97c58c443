/*
 * Connects the game to the phone's game service for leaderboards and achievements, and keeps
 * achievement progress between runs. Awake fills the achievement-to-page map, and Start
 * initializes the service, signs in when a previous sign-in was saved, then disables the
 * component. Each score submit must beat an in-memory best and a stored best, and must wait until
 * no other send is pending; the result callbacks store the new best only on a "0" result.
 * Achievement checks walk one table whose rows track finished and confirmed-submitted flags, which
 * OnAchivementResult confirms and Serialize/Deserialize carry through XML. IDs are kept in a short
 * form and converted before and after native calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using UnityEngine;

public class MDGameCenter : MonoBehaviour {

	public MDUmengShare shareSDK;

	/// <summary>
	/// Set once in InitGameCenter from the availability the native layer reports.
	/// </summary>
	private bool 	m_bGameCenterEnable;
	/// <summary>
	/// Best score sent to the score leaderboard this session; it starts at 0 and rises before the
	/// send is confirmed.
	/// </summary>
	private int 	m_nScoreRecord;
	private int 	m_nChallengeRecord;
	private int 	m_nScoreVS;

	/// <summary>
	/// Game time of the pending leaderboard send, with 0 meaning none is pending. One value gates
	/// all three submit methods, so only one send is outstanding at a time.
	/// </summary>
	private float 	m_fSendRecordTime;

	/// <summary>
	/// Set when a show request finds the user signed out. OnUserLogin performs the stored action
	/// and then resets it to 0.
	/// </summary>
	private int 	loginDoEvent; //0:nothing 1:showAchivements 2:showScore 3:showChallengeScore 4:showVSScore
	/// <summary>
	/// Keeps InitGameCenter from registering callbacks twice when ShowBanner calls it again.
	/// </summary>
	private bool 	gameCenterInited;

	private bool	toDoFBShare;

	private int 			_nFBShareLevelScore;
	private int 			_nFBShareLevelRecord;
	private string 			_strFBShareLevelName = string.Empty;
	private string 			_strFacebookName = string.Empty;
	/// <summary>
	/// Maps each achievement ID to its page name. Awake fills it, and GetFacebookAchivementUrl
	/// reads it.
	/// </summary>
	private Hashtable		_mapFacebookAchievement= new Hashtable();

	/// <summary>
	/// Leaderboard IDs are stored in short form and go through TransformNormalIDtoDistributeID
	/// before every native call.
	/// </summary>
	static string strLeaderBoard_Score = "grp.MetalDefense.scoreHigh";
	static string strLeaderBoard_ChallengeScore = "grp.MetalDefense.ChallengeScoreHigh";
	static string strLeaderBoard_VS = "grp.MetalDefense.vs";

	/// <summary>
	/// Achievement IDs serve as table keys, page-map keys and XML ids. OnAchivementResult matches
	/// service replies against them after converting the reply back.
	/// </summary>
	static string strAchievement_totorial = "grp.MetalDefense.totorial";
	static string strAchievemen_Level1 = "grp.MetalDefense.Level1";
	static string strAchievemen_Level2 = "grp.MetalDefense.Level2";
	static string strAchievemen_Level3 = "grp.MetalDefense.Level3";

	static string strAchievemen_Rampage = "grp.MetalDefense.Rampage";

	static string strAchievemen_Combo200 = "grp.MetalDefense.Combo200";
	static string strAchievemen_Combo500 = "grp.MetalDefense.Combo500";
	static string strAchievemen_Combo1000 = "grp.MetalDefense.Combo1000";
	static string strAchievemen_Combo2000 = "grp.MetalDefense.Combo2000";
	static string strAchievemen_Combo5000 = "grp.MetalDefense.Combo5000";
	static string strAchievemen_Combo10000 = "grp.MetalDefense.Combo10000";

	static string strAchievemen_Star20 = "grp.MetalDefense.Star20";
	static string strAchievemen_Star50 = "grp.MetalDefense.Star50";
	static string strAchievemen_Star100 = "grp.MetalDefense.Star100";
	static string strAchievemen_Star150 = "grp.MetalDefense.Star150";
	static string strAchievemen_Star183 = "grp.MetalDefense.Star183";

	static string strAchievemen_Boss_Tank = "grp.MetalDefense.Boss_Tank";
	static string strAchievemen_Boss_Vehicle = "grp.MetalDefense.Boss_Tehicle";
	static string strAchievemen_Boss_Fat = "grp.MetalDefense.Boss_Fat";
	static string strAchievemen_Boss_Fist = "grp.MetalDefense.Boss_Fist";

	static string strAchievemen_Boss_Tank_Armor		= "grp.MetalDefense.Boss_Tank_Armor";
	static string strAchievemen_Boss_Tank_Rocket	= "grp.MetalDefense.Boss_Tank_Rocket";
	static string strAchievemen_Boss_Tank_Drill		= "grp.MetalDefense.Boss_Tank_Drill";

	static string strAchievemen_Boss_Robot_Sae		= "grp.MetalDefense.Boss_Robot_Sae";
	static string strAchievemen_Boss_Robot_Canon	= "grp.MetalDefense.Boss_Robot_Canon";
	static string strAchievemen_Boss_Robot_Dog		= "grp.MetalDefense.Boss_Robot_Dog";
	static string strAchievemen_Boss_Robot_Spider	= "grp.MetalDefense.Boss_Robot_Spider";
	static string strAchievemen_Boss_Robot_Dragon	= "grp.MetalDefense.Boss_Robot_Dragon";
	static string strAchievemen_Boss_Robot_Blade	= "grp.MetalDefense.Boss_Robot_Blade";
	static string strAchievemen_Boss_Robot_Shoot	= "grp.MetalDefense.Boss_Robot_Shoot";

	static string strAchievemen_Boss_AirCraft	= "grp.MetalDefense.Boss_AirCraft";
	static string strAchievemen_Boss_Turrent	= "grp.MetalDefense.Boss_Robot_Turrent";
	static string strAchievemen_Boss_Paw	= "grp.MetalDefense.Boss_Paw";
	static string strAchievemen_Boss_EVA	= "grp.MetalDefense.Boss_EVA";

	/// <summary>
	/// Row categories: CheckAchivement only looks at table rows whose strType equals the category
	/// it is given.
	/// </summary>
	public static string ACHIVEMENT_TYPE_STAR = "type_star";
	public static string ACHIVEMENT_TYPE_LEVEL = "type_level";
	public static string ACHIVEMENT_TYPE_COMBO = "type_combo";
	public static string ACHIVEMENT_TYPE_RAMPAGE = "type_rampage";
	public static string ACHIVEMENT_TYPE_BOSS = "type_boss";

	private static Dictionary<string, Texture> _friendImages = new Dictionary<string, Texture>();

	/// <summary>
	/// One achievement row. nScore is a threshold, or an exact actor type when valueEqual is true.
	/// bFinished means the condition was reached, and bSubmited means the service confirmed it.
	/// fbAchivement keeps the row out of native submission.
	/// </summary>
	class tagAchivementInfo{
		public	string			strType;
		public	int				nScore;
		public	string			strAchivement;
		public	bool			bFinished;
		public	bool			bSubmited;
		public	bool			fbAchivement;
		public	bool			valueEqual;
		public tagAchivementInfo(string type, int n, string str, bool fb = false, bool valueEqual = false){
			nScore = n;
			strAchivement = str;
			strType = type;
			bFinished = false;
			bSubmited = false;
			fbAchivement = fb;
			this.valueEqual = valueEqual;
		}
	}

	/// <summary>
	/// Rows within a category are checked independently, so thresholds need not be ordered. Boss
	/// rows use exact matching on the ACTOR_TYPE value and are never sent to the native service.
	/// </summary>
	tagAchivementInfo[] m_pAchivementTable = new tagAchivementInfo[]{
		new tagAchivementInfo(ACHIVEMENT_TYPE_LEVEL, 0, strAchievement_totorial, false, false),
		new tagAchivementInfo(ACHIVEMENT_TYPE_LEVEL, 20, strAchievemen_Level1, false, false),
		new tagAchivementInfo(ACHIVEMENT_TYPE_LEVEL, 40, strAchievemen_Level2, false, false),
		new tagAchivementInfo(ACHIVEMENT_TYPE_LEVEL, 60, strAchievemen_Level3, false, false),
		new tagAchivementInfo(ACHIVEMENT_TYPE_RAMPAGE, 1, strAchievemen_Rampage, false, false),
		new tagAchivementInfo(ACHIVEMENT_TYPE_COMBO, 200, strAchievemen_Combo200, false, false),
		new tagAchivementInfo(ACHIVEMENT_TYPE_COMBO, 500, strAchievemen_Combo500, false, false),
		new tagAchivementInfo(ACHIVEMENT_TYPE_COMBO, 1000, strAchievemen_Combo1000, false, false),
		new tagAchivementInfo(ACHIVEMENT_TYPE_COMBO, 2000, strAchievemen_Combo2000, false, false),
		new tagAchivementInfo(ACHIVEMENT_TYPE_COMBO, 5000, strAchievemen_Combo5000, false, false),
		new tagAchivementInfo(ACHIVEMENT_TYPE_COMBO, 10000, strAchievemen_Combo10000, false, false),
		new tagAchivementInfo(ACHIVEMENT_TYPE_STAR, 20, strAchievemen_Star20, false, false),
		new tagAchivementInfo(ACHIVEMENT_TYPE_STAR, 50, strAchievemen_Star50, false, false),
		new tagAchivementInfo(ACHIVEMENT_TYPE_STAR, 100, strAchievemen_Star100, false, false),
		new tagAchivementInfo(ACHIVEMENT_TYPE_STAR, 150, strAchievemen_Star150, false, false),
		new tagAchivementInfo(ACHIVEMENT_TYPE_STAR, 183, strAchievemen_Star183, false, false),
		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Tank, strAchievemen_Boss_Tank, true, true),
		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Vehicle_Assault, strAchievemen_Boss_Vehicle, true, true),
		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Fat, strAchievemen_Boss_Fat, true, true),
		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Robot_Fist, strAchievemen_Boss_Fist, true, true),

		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Tank_Armor, strAchievemen_Boss_Tank_Armor, true, true),
		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Tank_Rocket, strAchievemen_Boss_Tank_Rocket, true, true),
		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Tank_Drill, strAchievemen_Boss_Tank_Drill, true, true),

		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Robot_Sae, strAchievemen_Boss_Robot_Sae, true, true),
		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Robot_Cannon, strAchievemen_Boss_Robot_Canon, true, true),
		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Robot_Dog, strAchievemen_Boss_Robot_Dog, true, true),
		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Robot_Spider, strAchievemen_Boss_Robot_Spider, true, true),
		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Robot_Dragon, strAchievemen_Boss_Robot_Dragon, true, true),
		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Robot_Blade, strAchievemen_Boss_Robot_Blade, true, true),
		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Robot_Shooter, strAchievemen_Boss_Robot_Shoot, true, true),
		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.AirCraft, strAchievemen_Boss_AirCraft, true, true),
		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Boss_Turret, strAchievemen_Boss_Turrent, true, true),
		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Boss_Paw, strAchievemen_Boss_Paw, true, true),
		new tagAchivementInfo(ACHIVEMENT_TYPE_BOSS, (int)ACTOR_TYPE.Boss_EVA, strAchievemen_Boss_EVA, true, true),
	};

	/// <summary>
	/// Returns an empty string for IDs missing from the map; otherwise it appends the mapped page
	/// name to a fixed base address.
	/// </summary>
	private string GetFacebookAchivementUrl(string str){
		string url = string.Empty;

		if (_mapFacebookAchievement.ContainsKey(str)){
			url = "http://bbs.gamesite.example/metal_defense/achievements/" + (string)_mapFacebookAchievement[str];
		}

		return url;
	}

	private void InitFacebook(){
		// Hashtable.Add throws on a duplicate key, so this must run only once per instance, which
		// calling it from Awake ensures.
		_mapFacebookAchievement.Add(strAchievement_totorial, "tutorial.html");
		_mapFacebookAchievement.Add(strAchievemen_Level1, "Level1_Completed.html");
		_mapFacebookAchievement.Add(strAchievemen_Level2, "Level2_Completed.html");
		_mapFacebookAchievement.Add(strAchievemen_Level3, "Level3_Completed.html");

		_mapFacebookAchievement.Add(strAchievemen_Rampage, "Rampage.html");

		_mapFacebookAchievement.Add(strAchievemen_Combo200, "Combo200.html");
		_mapFacebookAchievement.Add(strAchievemen_Combo500, "Combo500.html");
		_mapFacebookAchievement.Add(strAchievemen_Combo1000, "Combo1000.html");
		_mapFacebookAchievement.Add(strAchievemen_Combo2000, "Combo2000.html");
		_mapFacebookAchievement.Add(strAchievemen_Combo5000, "Combo5000.html");
		_mapFacebookAchievement.Add(strAchievemen_Combo10000, "Combo10000.html");

		_mapFacebookAchievement.Add(strAchievemen_Star20, "Star20.html");
		_mapFacebookAchievement.Add(strAchievemen_Star50, "Star50.html");
		_mapFacebookAchievement.Add(strAchievemen_Star100, "Star100.html");
		_mapFacebookAchievement.Add(strAchievemen_Star150, "Star150.html");
		_mapFacebookAchievement.Add(strAchievemen_Star183, "Star183.html");

		_mapFacebookAchievement.Add(strAchievemen_Boss_Tank, "Boss_Tank.html");
		_mapFacebookAchievement.Add(strAchievemen_Boss_Vehicle, "Boss_Vehicle.html");
		_mapFacebookAchievement.Add(strAchievemen_Boss_Fat, "Boss_Fat.html");
		_mapFacebookAchievement.Add(strAchievemen_Boss_Fist, "Boss_Fist.html");

		_mapFacebookAchievement.Add(strAchievemen_Boss_Tank_Armor, "Boss_Tank_Armor.html");
		_mapFacebookAchievement.Add(strAchievemen_Boss_Tank_Rocket, "Boss_Tank_Rocket.html");
		_mapFacebookAchievement.Add(strAchievemen_Boss_Tank_Drill, "Boss_Tank_Drill.html");

		_mapFacebookAchievement.Add(strAchievemen_Boss_Robot_Sae, "Boss_Robot_Sae.html");
		_mapFacebookAchievement.Add(strAchievemen_Boss_Robot_Canon, "Boss_Robot_Canon.html");
		_mapFacebookAchievement.Add(strAchievemen_Boss_Robot_Dog, "Boss_Robot_Dog.html");
		_mapFacebookAchievement.Add(strAchievemen_Boss_Robot_Spider, "Boss_Robot_Spider.html");
		_mapFacebookAchievement.Add(strAchievemen_Boss_Robot_Dragon, "Boss_Robot_Dragon.html");
		_mapFacebookAchievement.Add(strAchievemen_Boss_Robot_Blade, "Boss_Robot_Blade.html");
		_mapFacebookAchievement.Add(strAchievemen_Boss_Robot_Shoot, "Boss_Robot_Shoot.html");
		_mapFacebookAchievement.Add(strAchievemen_Boss_AirCraft, "Boss_AirCraft.html");
		_mapFacebookAchievement.Add(strAchievemen_Boss_Turrent, "Boss_Turrent.html");
		_mapFacebookAchievement.Add(strAchievemen_Boss_Paw, "Boss_Paw.html");
		_mapFacebookAchievement.Add(strAchievemen_Boss_EVA, "Boss_EVA.html");
	}

	void Awake(){
		// Awake runs before Start, so the page map is ready before any sign-in or achievement
		// work.
		InitFacebook();
	}

	// Use this for initialization
	void Start () {
		InitGameCenter();
		
		// OnUserLogin saves this key after a successful sign-in, so a non-empty value means the
		// user signed in on an earlier run.
		string id = PreviewLabs.PlayerPrefs.GetString("GameCenter_User_Id");
		if (!string.IsNullOrEmpty(id)) {
			LoginGameCenter ();
		}

		string fbId = PreviewLabs.PlayerPrefs.GetString ("FB_User_Id");
		if (!string.IsNullOrEmpty (fbId)) {
			FBLogin();
		}

		// Disabling the component stops per-frame Update. The public methods and the named
		// callbacks still run.
		enabled = false;
	}

	private void InitGameCenter(){
		// Only a phone platform sets the flag, so on other platforms this stays a no-op and can be
		// called repeatedly.
		if (!gameCenterInited){
			if(MDHelper.IsPhonePlatform()){
				gameCenterInited = true;
				// Registers the object and method names that receive the sign-in result;
				// OnUserLogin handles it.
				IphoneNative.InitGameCenter("GameManager", "OnUserLogin");
				m_bGameCenterEnable = IphoneNative.isGameCenterAvailable();
				if ( Application.platform == RuntimePlatform.IPhonePlayer){
					// The invite callback is registered only on the iPhone player, not on other
					// phone platforms.
					IphoneNative.setInviteCallBack ("NetworkManager", "OnInvited");
				}

				LoginGameCenter();
			}
		}
	}

	private void LoginGameCenter(){
		if(MDHelper.IsPhonePlatform()){
			IphoneNative.authenticateLocalUser();
		}
	}
	// Update is called once per frame
	void Update () {
	
	}

	private void CheckScoreLeaderBoard(){
	}

	public void ShowLeaderboard(){
		if(MDHelper.IsPhonePlatform()){
			if(IphoneNative.isAuthenticated()){
				// The ID is converted to the service form before the native call.
				IphoneNative.showLeaderboard2(TransformNormalIDtoDistributeID(strLeaderBoard_Score));
			}
			else{
				// Of the four show methods, only this one shows a tip message before asking the
				// user to sign in.
				MDHelper.GetUIManager().ShowMessageBoxLocalize("Leaderboard_Tip_Title","Leaderboard_Tip_Content");
				IphoneNative.authenticateLocalUser();
				// Remembers to open the score leaderboard once OnUserLogin reports a successful
				// sign-in.
				loginDoEvent = 2;
			}
		}
	}

	public void ShowChallengeLeaderboard(){
		if(MDHelper.IsPhonePlatform()){
			if(IphoneNative.isAuthenticated()){
				IphoneNative.showLeaderboard2(TransformNormalIDtoDistributeID(strLeaderBoard_ChallengeScore));
			}
			else{
				IphoneNative.authenticateLocalUser();
				loginDoEvent = 3;
			}
		}
	}

	public void ShowVSLeaderboard(){
		if(MDHelper.IsPhonePlatform()){
			if(IphoneNative.isAuthenticated()){
				IphoneNative.showLeaderboard2(TransformNormalIDtoDistributeID(strLeaderBoard_VS));
			}
			else{
				IphoneNative.authenticateLocalUser();
				loginDoEvent = 4;
			}
		}
	}

	public void ShowAchivements(){
		if(MDHelper.IsPhonePlatform()){
			if(IphoneNative.isAuthenticated()){
				IphoneNative.showAchievements();
			}
			else{
				IphoneNative.authenticateLocalUser();
				loginDoEvent = 1;
			}
		}
	}

	public void SubmitScore(int nScore){
		// A send happens only if the score beats this session's best, the user is signed in and no
		// other send is pending.
		if(nScore > m_nScoreRecord && MDHelper.IsPhonePlatform() && IphoneNative.isAuthenticated() && m_fSendRecordTime == 0.0f){
			// The -1 default lets any score of 0 or more pass when none is stored yet. Example:
			// session best 0, stored 500, score 300: the first check passes, but 500 < 300 is
			// false, so nothing is sent.
			int record = PreviewLabs.PlayerPrefs.GetInt("RecordScore", -1);
			
			if(record < nScore){
				// The session best rises before confirmation, so an equal or lower score later in
				// the session is skipped even if this send fails.
				m_nScoreRecord = nScore;
				IphoneNative.submitScore(nScore, TransformNormalIDtoDistributeID(strLeaderBoard_Score), "GameCenterObject", "OnLeaderboardResult");
				// A non-zero time blocks every submit method until one of the result callbacks
				// clears it.
				m_fSendRecordTime = MDGameManager.timeGame;
				// The score leaderboard and the challenge leaderboard also forward the score here;
				// the VS leaderboard does not.
				DoFacebookSubmitScore(nScore);

			}
		}
	}

	private void DoFacebookSubmitScore(int nScore){
	}

	private void SubmitFacebookAchievement(string strAchievement){
	}

	private void FacebookQueryScores(){
	}
	
	public void SubmitChallengeScore(int nScore){
		// Same gate as SubmitScore, but it uses the challenge best and the RecordChallengeScore
		// key.
		if(nScore > m_nChallengeRecord && MDHelper.IsPhonePlatform() && IphoneNative.isAuthenticated() && m_fSendRecordTime == 0.0f){
			int record = PreviewLabs.PlayerPrefs.GetInt("RecordChallengeScore", -1);
			
			if(record < nScore){
				m_nChallengeRecord = nScore;
				IphoneNative.submitScore(nScore, TransformNormalIDtoDistributeID(strLeaderBoard_ChallengeScore), "GameCenterObject", "OnLeaderboardChallengeResult");
				m_fSendRecordTime = MDGameManager.timeGame;
				DoFacebookSubmitScore(nScore);
			}
		}
	}

	public void SubmitVSScore(int nScore){
		// Same gate as SubmitScore, but it uses the VS best and the RecordVSScore key, with no
		// forwarding.
		if(nScore > m_nScoreVS && MDHelper.IsPhonePlatform() && IphoneNative.isAuthenticated() && m_fSendRecordTime == 0.0f){
			int record = PreviewLabs.PlayerPrefs.GetInt("RecordVSScore", -1);
			
			if(record < nScore){
				m_nScoreVS = nScore;
				IphoneNative.submitScore(nScore, TransformNormalIDtoDistributeID(strLeaderBoard_VS), "GameCenterObject", "OnLeaderboardVSResult");
				m_fSendRecordTime = MDGameManager.timeGame;
			}
		}
	}

	public void OnLeaderboardResult(string result){
		Debug.Log("OnLeaderboardResult result =" + result);
		// "0" means success, and only success stores the session best as the lasting record.
		if(result == "0"){
			PreviewLabs.PlayerPrefs.SetInt("RecordScore", m_nScoreRecord);
		}
		
		// Cleared on every result, so a failed send frees the next submit without storing
		// anything.
		m_fSendRecordTime = 0.0f;
	}

	public void OnLeaderboardChallengeResult(string result){
		Debug.Log("OnLeaderboardChallengeResult result =" + result);
		if(result == "0"){
			PreviewLabs.PlayerPrefs.SetInt("RecordChallengeScore", m_nChallengeRecord);
		}
		
		m_fSendRecordTime = 0.0f;
	}

	public void OnLeaderboardVSResult(string result){
		Debug.Log("OnLeaderboardVSResult result =" + result);
		if(result == "0"){
			PreviewLabs.PlayerPrefs.SetInt("RecordVSScore", m_nScoreVS);
		}
		
		m_fSendRecordTime = 0.0f;
	}

	public void CheckAchivement(string strType, int nScore){
		// Signed out, nothing is marked; the condition is checked again on the next call.
		if(MDHelper.IsPhonePlatform() && IphoneNative.isAuthenticated()){
			for(int i = 0; i < m_pAchivementTable.Length; i++){
				tagAchivementInfo achivement = m_pAchivementTable[i];
				if(achivement.strType == strType){
					if (achivement.valueEqual){
						// Boss rows need an exact match, so defeating one actor type finishes only
						// its own row.
						if (nScore == achivement.nScore){					
							achivement.bFinished = true;
						}
					}
					else{
						// Example: a combo of 700 finishes Combo200 and Combo500, while Combo1000
						// and above stay open. bFinished never goes back to false here.
						if(nScore >= achivement.nScore){					
							achivement.bFinished = true;
						}
					}

					// An unconfirmed row is sent again on every matching call until
					// OnAchivementResult sets bSubmited.
					if(achivement.bFinished && !achivement.bSubmited){
						if (!achivement.fbAchivement){
							IphoneNative.submitAchivement(achivement.strAchivement, "GameCenterObject", "OnAchivementResult");
						}
						SubmitFacebookAchievement(achivement.strAchivement);
					}
				}
			}
		}
	}
	
	public void OnAchivementResult(string result){
		Debug.Log("OnAchivementResult nResult=" + result);
		
		// Everything after the first '#' is the code. For "grp.alnodex.MetalDefense.Star20#0" the
		// code is "0".
		int split = result.IndexOf('#');
		// A result without '#' is ignored.
		if(split != -1){
			string strID = result.Substring(0, split);
			// Converts the ID back to short form so it matches strAchivement in the table.
			strID = TransformDistributeIDtoNormalID(strID);
			string nResult = result.Substring(split + 1, result.Length - split - 1);
			if(nResult == "0"){
				for(int i = 0; i < m_pAchivementTable.Length; i++){
					tagAchivementInfo achivement = m_pAchivementTable[i];
					// Stops at the first match; each ID appears in the table once.
					if(achivement.strAchivement == strID){
						achivement.bFinished = true;
						achivement.bSubmited = true;
						break;
					}
				}
			}
		}
	}
	
	public void Serialize(XmlDocument xml, XmlNode nodeRoot){
		if(MDHelper.IsPhonePlatform()){
			// Stores the device ID so Deserialize can ignore progress saved on another device.
			XmlAttribute xmlAttribute = xml.CreateAttribute("Iphone_id");
			xmlAttribute.Value = IphoneNative.getIphoneUDID();
			nodeRoot.Attributes.Append(xmlAttribute);
		}
		// Writes one "Achivment" element per table row, in table order, carrying its id, type and
		// two flags.
		for(int i = 0; i < m_pAchivementTable.Length; i++){
			tagAchivementInfo achivement = m_pAchivementTable[i];
			XmlNode nodeAchivement = xml.CreateElement("Achivment");
			nodeRoot.AppendChild(nodeAchivement);
			
			XmlAttribute attId = xml.CreateAttribute("id");
			attId.Value = achivement.strAchivement;
			nodeAchivement.Attributes.Append(attId);
			
			XmlAttribute attType = xml.CreateAttribute("type");
			attType.Value = achivement.strType;
			nodeAchivement.Attributes.Append(attType);
			
			XmlAttribute attBFinished = xml.CreateAttribute("finished");
			// bool.ToString writes "True" or "False", which bool.Parse in Deserialize reads back.
			attBFinished.Value = achivement.bFinished.ToString();
			nodeAchivement.Attributes.Append(attBFinished);
			
			XmlAttribute attBSubmited = xml.CreateAttribute("submitted");
			attBSubmited.Value = achivement.bSubmited.ToString();
			nodeAchivement.Attributes.Append(attBSubmited);
		}
	}
	
	public void Deserialize(XmlDocument xml, XmlNode nodeRoot){
		if(MDHelper.IsPhonePlatform()){
			string id = nodeRoot.Attributes["Iphone_id"].Value;
			// A mismatched device ID skips loading entirely, so the current flags stay as they
			// are.
			if(id != IphoneNative.getIphoneUDID()){
				return;
			}
		}
		// Unknown element names and IDs are skipped, and rows with no saved element keep their
		// current state.
		for(int i = 0; i < nodeRoot.ChildNodes.Count; i++){
			XmlNode node = nodeRoot.ChildNodes[i];
			if(node.Name == "Achivment"){
				string id = node.Attributes["id"].Value;
				for(int j = 0; j < m_pAchivementTable.Length; j++){
					tagAchivementInfo achivement = m_pAchivementTable[j];
					if(achivement.strAchivement == id){
						// Flags are merged: only a false flag takes the loaded value, so progress
						// made before loading is never cleared.
						if(!achivement.bFinished){
							achivement.bFinished = bool.Parse(node.Attributes["finished"].Value);
						}
						if(!achivement.bSubmited){
							achivement.bSubmited = bool.Parse(node.Attributes["submitted"].Value);
						}
					}
				}
			}
		}
	}
	
	public void CheckStarAchivement(){
		// The player's total star count is compared against every star threshold at once.
		int nStars = MDHelper.GetPlayer().Stars;
		CheckAchivement(ACHIVEMENT_TYPE_STAR, nStars);
	}
	
	public void CheckComboArchivement(int nCombo){
		CheckAchivement(ACHIVEMENT_TYPE_COMBO, nCombo);
	}
	
	public void CheckBossArchivement(ACTOR_TYPE type){
		CheckAchivement(ACHIVEMENT_TYPE_BOSS, (int)type);
	}
	
	public void SubmitRampageArchivement(){
		// The rampage row's threshold is 1, so this call finishes it whenever the user is signed
		// in.
		CheckAchivement(ACHIVEMENT_TYPE_RAMPAGE, 1);
	}
	
	public void CheckLevelAchivement(int nLevel){
		CheckAchivement(ACHIVEMENT_TYPE_LEVEL, nLevel);
	}
	
	void OnUserLogin(string error){
		// An empty or null error means the sign-in succeeded; on failure, loginDoEvent stays set
		// for a later successful sign-in.
		if(string.IsNullOrEmpty(error))
		{
			if(MDHelper.IsPhonePlatform()){
				string nickname = IphoneNative.getPlayerName();
				string language = IphoneNative.getLocaleIdentifier();

				MDMTAHelper.MTATrackGameUser(nickname, language, MDHelper.GetPlayer().Stars.ToString());

				if(loginDoEvent == 1){
					IphoneNative.showAchievements();
				}
				else if (loginDoEvent == 2){
					IphoneNative.showLeaderboard2(TransformNormalIDtoDistributeID(strLeaderBoard_Score));
				}
				else if (loginDoEvent == 3){
					IphoneNative.showLeaderboard2(TransformNormalIDtoDistributeID(strLeaderBoard_ChallengeScore));
				}
				else if (loginDoEvent == 4){
					IphoneNative.showLeaderboard2(TransformNormalIDtoDistributeID(strLeaderBoard_VS));
				}

				// Reset whether or not an action ran, so each pending request fires at most once.
				loginDoEvent = 0;
				// Start reads this on the next launch to decide whether to sign in automatically.
				PreviewLabs.PlayerPrefs.SetString("GameCenter_User_Id", IphoneNative.getPlayerName());
			}
		}
	}

	public void ShowBanner(bool b){
		if (MDHelper.IsPhonePlatform()){
			// Goes through InitGameCenter's guard, so only the first call on a phone does
			// anything.
			InitGameCenter();
		}
	}

	public void FBLogin(){
	}

	void OnFacebookInitComplete()
	{
	}
	
	void OnFacebookHideUnity(bool isGameShown)
	{
		Debug.Log("Is game showing? " + isGameShown);
	}

	private void DoSendFacebookFee(){
	}
	
	public void SendFacebookFee(string levelName, int score, int record){
	}
	
	public string GetFacebookName(){
		string str = string.Empty;
		return str;
	}

	void OnRateResult(bool b){
		if (b){
			// On accept, stores -1 under Rate_Star, opens a page and grants 10 diamonds with an
			// on-screen notice. On decline, stores the current star count instead.
			PreviewLabs.PlayerPrefs.SetInt("Rate_Star", -1);
			string id = "YOUR_APP_STORE_ID";
			string url = "http://photo.example/rate.jpg"; 
			Application.OpenURL(url);
			MDHelper.GetPlayer().Diamonds += 10;
			MDHelper.GetUIManager().uiControlUnlockTipWnd.ShowUnlockDiamond(10);
		}
		else{
			PreviewLabs.PlayerPrefs.SetInt("Rate_Star", MDHelper.GetPlayer().Stars);
		}
	}

	public void CheckRateMe(){
	}

	public void RateMe(){
		string id = "YOUR_APP_STORE_ID";
		string url = "http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=" + id + "&pageNumber=0&sortOrdering=1&type=Purple+Software&mt=8"; 
	}

	public string GetPlayerName()
	{
		string name = string.Empty;
		
		// Precedence: the Facebook name first, then the signed-in service name, then the localized
		// "Guest" when both are empty.
		if (!string.IsNullOrEmpty(_strFacebookName))
		{
			name = _strFacebookName;
		}
		else if (MDHelper.IsPhonePlatform() && IphoneNative.isAuthenticated())
		{
			name = IphoneNative.getPlayerName();
		}
		
		if (string.IsNullOrEmpty(name))
		{
			name = MDHelper.LoadString("Guest");
		}
		
		return name;
	}

	public void SendWeChatShare(string levelName, int score, int record, int combo){
		string title = MDHelper.LoadString("Share_Title");
		string content = MDHelper.LoadString("Share_Conetent_Score");
		levelName = MDHelper.LoadString(levelName);
		// The loaded content string receives the localized level name, score, record and combo as
		// placeholders {0} to {3}.
		content = string.Format(content, levelName, score, record, combo);
		MDHelper.GetGameCenterManager().shareSDK.ShowShareView(title, content);
	}

	/// <summary>
	/// Turns a table ID into the form the phone's game service uses by inserting "alnodex." right
	/// after the first four characters. Example: "grp.MetalDefense.scoreHigh" becomes
	/// "grp.alnodex.MetalDefense.scoreHigh". An ID without "grp." is returned unchanged.
	/// </summary>
	private string TransformNormalIDtoDistributeID(string strIdentifier){
		string str = strIdentifier;
		int index = str.IndexOf("grp.");
		
		if(index >= 0){
			str = str.Insert(4, "alnodex.");
		}
		
		return str;
	}
	
	/// <summary>
	/// Reverses TransformNormalIDtoDistributeID, so that IDs returned by the service match the
	/// strAchivement values in the table. Example: "grp.alnodex.MetalDefense.Combo200" becomes
	/// "grp.MetalDefense.Combo200".
	/// </summary>
	private string TransformDistributeIDtoNormalID(string strIdentifier){
		string str = strIdentifier;
		int index = str.IndexOf(".alnodex.");
		
		if(index >= 0){
			str = str.Replace(".alnodex.", ".");
		}
		return str;
	}
}
