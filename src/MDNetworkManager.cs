/*
 * Runs two-player online versus matches over Photon: it connects to a chosen region, finds or
 * creates a two-seat room by auto-match or invitation, and then syncs hero choice, readiness,
 * scene choice, unit spawning and results through RPCs. Progress is held in a NETWORK_STATE value
 * that Photon callbacks (OnJoinedLobby, OnJoinedRoom, OnPhotonRandomJoinFailed,
 * OnPhotonPlayerConnected) move forward one step at a time, each acting only when the mode and
 * state are what it expects. A second value, _otherPlayerState, mirrors the opponent as learned
 * from RPCs, and a match starts or restarts only when both sides reach Ready or Retry. ResetState
 * disconnects and cancels pending coroutines, and every flow uses it as its common exit.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml;
using PreviewLabs;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MDNetworkManager : Photon.MonoBehaviour
{
	/// <summary>
	/// Chooses which lobby and room path the Photon callbacks follow once connected.
	/// </summary>
	public enum NETWORK_MODE{
		None,
		AutoMatch,
		Invite,
		BeInvited,
		FacebookInvite,
		FacebookBeInvited,
		Test,
	}
	/// <summary>
	/// Local progress through matchmaking and play. The InviteAutoMatch states cover two inviting
	/// players being matched with each other, where one must drop its own room and join the
	/// other's.
	/// </summary>
	public enum NETWORK_STATE{
		None,
		Connect,
		TryJoinRandomRoom,
		CreateRoom,
		InvitePlayer,
		RandomNumber,
		WaitPlayer,
		JoinRoom,
		AcceptInvite,
		InviteWaitStart,
		InviteAutoMatchDisconnect,
		InviteAutoMatchReconnect,
		InviteAutoMatchStart,
		InRoom,
		Ready,
		Started,
		Result,
		Retry,
		Rematch,
	}
	/// <summary>
	/// China connects to the fixed serverIP and serverPort, Auto uses the Photon settings file, and
	/// the rest force a cloud region by name in UpdateRegion. EU, US, Asia and Japan must therefore
	/// parse as CloudServerRegion members.
	/// </summary>
	public enum REGION_TYPE{
		Auto,
		EU,
		US,
		Asia,
		Japan,
		China,
	}
	/// <summary>
	/// Used only when the region is China.
	/// </summary>
	public string serverIP = "203.0.113.10";
	public int serverPort = 5055;
	
	public string appID = "YOUR_PHOTON_APP_ID";
	
	/// <summary>
	/// Level handed to the level and game managers on actor select. It receives the scene type, the
	/// result, escapes and build money from the other side.
	/// </summary>
	public MDNetworkLevel networkLevel;
	private FACTION myFaction;
	private bool startNetwork;
	
	//Room infos
	private string roomName = "myRoom";
	private Vector2 scrollPos = Vector2.zero;
	
	/// <summary>
	/// The opponent. DoPlayerEscape compares it by reference to tell the opponent leaving apart
	/// from this player leaving.
	/// </summary>
	private PhotonPlayer otherPlayer;
	private string otherHeroType;
	private string otherHeroAvator;
	private string otherPlayerName;
	private MDWeapon.WEAPON_TYPE otherWeaponType;
	
	private NETWORK_MODE networkMode;
	/// <summary>
	/// Rooms are named "&lt;playerName&gt; room", so joining _inviterID + " room" reaches the
	/// inviter's room.
	/// </summary>
	private string _inviterID;
	/// <summary>
	/// True only between StartVSGame and a result. It gates the honor reward and penalty in
	/// DoPlayerEscape.
	/// </summary>
	private bool levelStart;
	
	private MDSceneControl.SCENE_TYPE _sceneType;
	
	private NETWORK_STATE _networkState;
	/// <summary>
	/// The setter goes through SetNetworkState, so assigning Ready or Retry also notifies the
	/// opponent. Code that must not trigger this writes _networkState directly.
	/// </summary>
	public NETWORK_STATE NetworkState{
		get {
			return _networkState;
		}
		set{
			SetNetworkState(value);
		}
	}
	/// <summary>
	/// The opponent's state, set only from callbacks and RPCs. It is compared with _networkState to
	/// decide start and retry.
	/// </summary>
	private NETWORK_STATE _otherPlayerState;
	
	private REGION_TYPE _RegionType = REGION_TYPE.China;
	
	void Start()
	{
		_networkState = NETWORK_STATE.None;
		// Photon offline mode lets PhotonNetwork calls run with no server until StartNetwork turns
		// it off.
		PhotonNetwork.offlineMode = true;
	}
	
	void Update()
	{
		// Finishes the invite hand-off begun in OnInviteResult. Disconnect completes
		// asynchronously, so this polls each frame until the client is disconnected, then
		// reconnects with the same region rules as StartNetwork.
		if(networkMode == NETWORK_MODE.Invite 
			&& NetworkState == NETWORK_STATE.InviteAutoMatchDisconnect 
			&& PhotonNetwork.connectionState == ConnectionState.Disconnected){
			
			UpdateRegion();
			PhotonNetwork.SwitchToProtocol(ConnectionProtocol.Tcp);
			string ver = MDHelper.GetGameManager().GetGameVersion();
			if(_RegionType == REGION_TYPE.China){
				PhotonNetwork.ConnectToMaster(serverIP,serverPort,appID,ver);
			}
			else if (_RegionType == REGION_TYPE.Auto){
				PhotonNetwork.ConnectUsingSettings(ver);
			}else {
				PhotonNetwork.ConnectToBestCloudServer(ver);
			}
			// Moving out of InviteAutoMatchDisconnect makes the reconnect happen once.
			// OnJoinedLobby then joins the other player's room.
			NetworkState = NETWORK_STATE.InviteAutoMatchReconnect;
		}
	}
	
	public void SetNetworkState(NETWORK_STATE state){
		// The state is stored before the side effects, so CheckStartGame and CheckRetryGame see
		// the new value.
		_networkState = state;
		if(state == NETWORK_STATE.Ready){
			SetGameReady();
		}else if (state == NETWORK_STATE.Retry) {
			SetGameRetry();
		}
	}
	
	private void OnLoadingCancel(bool retry){
		// The retry flag is ignored, so a cancel always resets and disconnects.
		ResetState();
	}

	public void StartNetwork(NETWORK_MODE mode)
	{
		// A player below 10 honors, for example 9, gets only the message, and no state changes.
		if(MDHelper.GetPlayer().Honors < 10){
			MDHelper.GetUIManager().ShowMessageBoxLocalize("VS Play","VS_Play_Honor_Tip");
			return;
		}

		// Resetting before the mode is set keeps stale state from matching the callbacks of the
		// new flow.
		ResetState();
		networkMode = mode;
		PhotonNetwork.offlineMode = false;
		// Connection work runs only when not already connected. The callbacks then drive the flow
		// onward from the Connect state.
		if(!PhotonNetwork.connected) 
		{
			startNetwork = true;
			NetworkState = NETWORK_STATE.Connect;
			if(networkMode == NETWORK_MODE.AutoMatch){
				MDHelper.GetUIManager().uiControlLoading.SetTitle(false);
				MDHelper.GetUIManager().uiControlLoading.Show(MDHelper.LoadString("Looking_for_players"), OnLoadingCancel);
			}else if(networkMode == NETWORK_MODE.Invite){
				MDHelper.GetUIManager().uiControlLoading.SetTitle(true);
				MDHelper.GetUIManager().uiControlLoading.Show(MDHelper.LoadString("Inviting_players"), OnLoadingCancel);
			}else if(networkMode == NETWORK_MODE.BeInvited){
				MDHelper.GetUIManager().uiControlLoading.SetTitle(true);
				MDHelper.GetUIManager().uiControlLoading.Show(MDHelper.LoadString("Accepting_players"), OnLoadingCancel);
			}
			// A connect exception is shown as a message box, and the state stays at Connect.
			try {
				UpdateRegion();
					PhotonNetwork.SwitchToProtocol(ConnectionProtocol.Tcp);
					string ver = MDHelper.GetGameManager().GetGameVersion();
					if(_RegionType == REGION_TYPE.China){
						PhotonNetwork.ConnectToMaster(serverIP,serverPort,appID,ver);
					}
					else if(_RegionType == REGION_TYPE.Auto){
						PhotonNetwork.ConnectUsingSettings(ver);
					}else {
						PhotonNetwork.ConnectToBestCloudServer(ver);
					}
				MDHelper.GetUIManager().uiControlLoading.SetLoadingMessage(MDHelper.LoadString("Connecting_"));
			}
			catch (Exception ex)
			{
				MDHelper.GetUIManager().ShowMessageBox(MDHelper.LoadString("connect_failed"),ex.Message);
			}
			
			// On phones the native player ID becomes the Photon name, and an inviter keeps it as
			// _inviterID. Elsewhere the name is "G" plus a number from 1 to 999998, because the
			// int Range upper bound is exclusive, for example "G48213". The name also forms the
			// room name and is compared in OnInviteResult.
			string deviceID = string.Empty;
				if(MDHelper.IsPhonePlatform()){
					deviceID = IphoneNative.getPlayerID();
					if(networkMode == NETWORK_MODE.Invite){
						_inviterID = deviceID;
					}
				}

			if(!string.IsNullOrEmpty(deviceID)){
				PhotonNetwork.playerName = deviceID;
			}else{
				PhotonNetwork.playerName = "G"+UnityEngine.Random.Range(1,999999);
			}
		}
	}	
	
	void OnGUI()
	{
	}
	
	void ShowConnectingGUI()
	{
		// Centres a 400 by 300 area. On a 1280 by 720 screen it starts at (440, 210).
		GUILayout.BeginArea(new Rect((Screen.width-400)/2 , (Screen.height-300)/2, 400, 300));
		GUILayout.Label("Connecting to Photon server.");
		GUILayout.Label("Hint: This demo uses a settings file and logs the server address to the console."); 
		GUILayout.EndArea();
	}
	
	// We have two options here: we either joined(by title, list or random) or created a room.
	void OnJoinedRoom()
	{
		//NetwrokMode 为AutMatch
		//NetwrokState 为CreateRoom
		if(networkMode == NETWORK_MODE.AutoMatch){
			// An auto-match player who created the room waits for OnPhotonPlayerConnected.
			if(NetworkState == NETWORK_STATE.CreateRoom){
				NetworkState = NETWORK_STATE.WaitPlayer;
				MDHelper.GetUIManager().uiControlLoading.SetLoadingMessage(MDHelper.LoadString("Looking_for_players"));
			}
			//NetwrokMode 为AutMatch
			//NetwrokState 为TryJoinRandomRoom
			else if(NetworkState == NETWORK_STATE.TryJoinRandomRoom){
				// A player who joined a random room treats its master as the opponent. The name is
				// read from the MasterName room property that the creator set in
				// GetRoomPropertyHash.
				SetOtherPlayer(PhotonNetwork.masterClient);
				if(PhotonNetwork.room != null && PhotonNetwork.room.customProperties != null
				&& PhotonNetwork.room.customProperties.ContainsKey("MasterName")){
					otherPlayerName = (string)PhotonNetwork.room.customProperties["MasterName"];
				}
				_otherPlayerState = NETWORK_STATE.InRoom;
				NetworkState = NETWORK_STATE.InRoom;
				StartCoroutine(DoSelectActor());
			}
		}
		else if(networkMode == NETWORK_MODE.Invite || networkMode == NETWORK_MODE.FacebookInvite){
			// The inviter, now in its own room, starts native matchmaking. The reply arrives in
			// OnInviteResult.
			if(NetworkState == NETWORK_STATE.CreateRoom){
				InvitePlayer();
				NetworkState = NETWORK_STATE.InvitePlayer;
				MDHelper.GetUIManager().uiControlLoading.SetLoadingMessage(MDHelper.LoadString("Inviting_players"));
			}
			// Reached after the invite hand-off has joined the other inviter's room.
			if(NetworkState == NETWORK_STATE.InviteAutoMatchStart){
				_otherPlayerState = NETWORK_STATE.InRoom;
				NetworkState = NETWORK_STATE.InRoom;
				StartCoroutine(DoSelectActor());
			}
		}
		else if(networkMode == NETWORK_MODE.BeInvited && NetworkState == NETWORK_STATE.JoinRoom){
			// The invitee is in the inviter's room and tells the inviter at once that it accepts.
			NetworkState = NETWORK_STATE.AcceptInvite;
			AcceptInvite(true);
			MDHelper.GetUIManager().uiControlLoading.SetLoadingMessage(MDHelper.LoadString("Accepting_invite"));
		}
	}
	
	void OnLeftRoom(){
		// Rematch leaves and then joins a random room with the same filters. Any other leave goes
		// to DoPlayerEscape as this player's own departure, which costs honors only during a
		// started match.
		if(NetworkState == NETWORK_STATE.Rematch){
			Hashtable expectedCustomRoomProperties = GetRoomPropertyHash();
			PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties,2);
			NetworkState = NETWORK_STATE.TryJoinRandomRoom;
			MDHelper.GetUIManager().uiControlLoading.SetLoadingMessage(MDHelper.LoadString("Looking_for_room"));
		}else{
			DoPlayerEscape(PhotonNetwork.player);
		}
	}
	
	void OnConnectedToMaster() {
	}
	void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
		// Every newcomer is recorded as the opponent. Only an auto-match creator in WaitPlayer
		// moves on to actor selection.
		otherPlayer = newPlayer;
		otherPlayerName = otherPlayer.name;
		if(networkMode == NETWORK_MODE.AutoMatch){
			if(NetworkState == NETWORK_STATE.WaitPlayer){
				_otherPlayerState = NETWORK_STATE.InRoom;
				NetworkState = NETWORK_STATE.InRoom;
				StartCoroutine(DoSelectActor());
			}
		}
		// If this side was already Ready, the ready RPC is sent again so the newcomer learns it.
		if(_networkState == NETWORK_STATE.Ready){
			SetGameReady();
		}
	}
	void OnDisconnectedFromPhoton(){
	}
	void OnPhotonPlayerDisconnected(PhotonPlayer newPlayer) {
		// DoPlayerEscape runs before otherPlayer is cleared, because it needs the old reference to
		// recognise the opponent.
		DoPlayerEscape(newPlayer);
		if((object) otherPlayer == (object) newPlayer){
			SetOtherPlayer(null);
			_otherPlayerState = NETWORK_STATE.None;
		}
	}
	
	void OnJoinedLobby() {
		if(networkMode == NETWORK_MODE.AutoMatch){
			if(NetworkState == NETWORK_STATE.Connect){
				// The random join is filtered on Version_Stars with at most 2 players, so only the
				// same game version and star tier meet.
				Hashtable expectedCustomRoomProperties = GetRoomPropertyHash();
				PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties,2);
				NetworkState = NETWORK_STATE.TryJoinRandomRoom;
				MDHelper.GetUIManager().uiControlLoading.SetLoadingMessage(MDHelper.LoadString("Looking_for_room"));
			}
			
		}
		else if(networkMode == NETWORK_MODE.Invite || networkMode == NETWORK_MODE.FacebookInvite){
			if(NetworkState == NETWORK_STATE.Connect) {
				
				// Creates a visible, open, two-player room named after this player so an invitee
				// can join by ID. Version_Stars and MasterName are listed for the lobby so
				// random-join filters and joiners can see them.
				Hashtable roomProperties = GetRoomPropertyHash(true);
				string[] roomPropsInLobby = {"Version_Stars","MasterName"};
				PhotonNetwork.CreateRoom(PhotonNetwork.playerName + " room", true, true, 2,roomProperties,roomPropsInLobby);
				NetworkState = NETWORK_STATE.CreateRoom;
				MDHelper.GetUIManager().uiControlLoading.SetLoadingMessage(MDHelper.LoadString("Creating_room"));
			}else if(NetworkState == NETWORK_STATE.InviteAutoMatchReconnect){
				PhotonNetwork.JoinRoom(_inviterID + " room");
				NetworkState = NETWORK_STATE.InviteAutoMatchStart;
				MDHelper.GetUIManager().uiControlLoading.SetLoadingMessage(MDHelper.LoadString("Joining_room"));
			}
		}
		else if(networkMode == NETWORK_MODE.BeInvited || networkMode == NETWORK_MODE.FacebookBeInvited){
			if(NetworkState == NETWORK_STATE.Connect){
				
				PhotonNetwork.JoinRoom(_inviterID + " room");
				NetworkState = NETWORK_STATE.JoinRoom;
				MDHelper.GetUIManager().uiControlLoading.SetLoadingMessage(MDHelper.LoadString("Joining_room"));
			}
		}
		// Runs in every mode, including when no branch above acted.
		MDHelper.GetUIManager().uiControlLoading.UpdateRegionInfo();
		MDHelper.GetUIManager().uiControlLoading.UpdateOnlineCount();
	}
	
	void OnPhotonMaxCccuReached(){
	}
	
	void OnPhotonCreateRoomFailed(){
	}
	
	void OnPhotonJoinRoomFailed(){
	}
	
	void OnPhotonRandomJoinFailed(){
		// When no matching room exists, this player creates one. OnJoinedRoom then moves
		// CreateRoom to WaitPlayer.
		if(NetworkState == NETWORK_STATE.TryJoinRandomRoom){
			Hashtable roomProperties = GetRoomPropertyHash(true);
			string[] roomPropsInLobby = {"Version_Stars","MasterName"};
			PhotonNetwork.CreateRoom(PhotonNetwork.playerName + " room", true, true, 2,roomProperties,roomPropsInLobby);
			NetworkState = NETWORK_STATE.CreateRoom;
			MDHelper.GetUIManager().uiControlLoading.SetLoadingMessage(MDHelper.LoadString("Creating_room"));
		}
	}
	
	void OnLeftLobby(){
		Debug.Log("OnLeftLobby");
	}
	
	/*all RPC*/
	[RPC]
	void OnNetworkAcceptInvite(string playerID, bool accept, PhotonMessageInfo info){
		// Runs on the inviter. It reports the answer to the native layer and then waits for
		// OnInviteResult to confirm the match.
		if(NetworkState == NETWORK_STATE.InvitePlayer){
			IphoneNative.setInviteeAccepted(playerID, accept);
			NetworkState = NETWORK_STATE.InviteWaitStart;
			MDHelper.GetUIManager().uiControlLoading.SetLoadingMessage(MDHelper.LoadString("Invitee_accepted"));
		}
	}
	
	[RPC]
	void OnNetworkIniviteFinish(bool succ, PhotonMessageInfo info){
		// Runs on the invitee once the inviter confirms. It ends the native match and starts actor
		// selection.
		if(networkMode == NETWORK_MODE.BeInvited 
			&& NetworkState == NETWORK_STATE.InviteWaitStart && succ){
			_otherPlayerState = NETWORK_STATE.InRoom;
			NetworkState = NETWORK_STATE.InRoom;
			IphoneNative.DoEndMatch(true);
			StartCoroutine(DoSelectActor());
		}
	}
	
	[RPC]
	void Network_GetReady(PhotonPlayer player, int sceneIndex, PhotonMessageInfo info){
		// Echoes of this player's own ready message are ignored.
		if((object) player == (object) PhotonNetwork.player){
			return;
		}
		
		SetOtherPlayer(player);
		_otherPlayerState = NETWORK_STATE.Ready;
		// Only the master picks the scene, so the other side adopts the sent index and the master
		// ignores the one sent to it.
		if(!IsPlayer1()){
			_sceneType = (MDSceneControl.SCENE_TYPE) sceneIndex;
			networkLevel.sceneType = _sceneType;
		}
		MDHelper.GetUIManager().uiControlActorSelect.SetReady(false,true);
		
		// If this side is already Ready, the match starts now. Otherwise it starts when this
		// side's own SetGameReady runs.
		CheckStartGame();
	}
	
	[RPC]
	void Network_Retry(PhotonPlayer player, PhotonMessageInfo info){
		if((object) player == (object) PhotonNetwork.player){
			return;
		}
		SetOtherPlayer(player);
		_otherPlayerState = NETWORK_STATE.Retry;	
		CheckRetryGame();
	}
	
	[RPC]
	void Network_BuildActor(int nActorType, int nFaction, int grade, int nTuneType, PhotonMessageInfo info){
		// Sent only to the master client by BuildActor, so all networked units are created there.
		// Integers are cast back to the enums, and the unit spawns at the faction's spawner.
		ACTOR_TYPE atype = (ACTOR_TYPE) nActorType;
		FACTION faction = (FACTION) nFaction;
		TUNE_TYPE tuneType = (TUNE_TYPE) nTuneType;
		MDActorSpawner spawner = MDHelper.GetMyActorSpawner(faction);
		MDActor newActor = MDHelper.GetActorInfoManager().CreateActor(atype,spawner.GetNetworkSpawnPosition(),spawner.spawnDirection,spawner.faction,true);
		
		if(newActor){
			newActor.SetGrade(grade);
			if(tuneType != TUNE_TYPE.None){
				newActor.actorProperty.SetTune(tuneType);
			}
		}
		MDHelper.GetGameManager().GetCurrentLevel().UpdateActorCount();
	}
	
	[RPC]
	void OnNetworkShowResult(int faction, PhotonMessageInfo info){
		// Written directly to skip SetNetworkState side effects. The faction shown is the one the
		// sender chose.
		_networkState = NETWORK_STATE.Result;
		levelStart = false;
		networkLevel.ShowResult((FACTION)faction);
	}
	
	[RPC]
	void Network_SetHeroAvator(string type, string avatorName, int weaponType, PhotonMessageInfo info){
		otherHeroType = type;
		otherHeroAvator = avatorName;
		otherWeaponType = (MDWeapon.WEAPON_TYPE) weaponType;
		if(type == null){
			type = string.Empty;
		}
		if(otherHeroAvator == null){
			otherHeroAvator = string.Empty;
		}
		// Persists the opponent's look under fixed keys so later code can read it outside this
		// object.
		PreviewLabs.PlayerPrefs.SetString("OtherHeroType",type);
		PreviewLabs.PlayerPrefs.SetString("OtherHeroAvator",avatorName);
		PreviewLabs.PlayerPrefs.SetInt("OtherHeroWeapon",weaponType);
		// The selection UI is updated only once the opponent is known to be in the room or ready.
		if(_otherPlayerState == NETWORK_STATE.InRoom || _otherPlayerState == NETWORK_STATE.Ready){
			MDHelper.GetUIManager().uiControlActorSelect.SetOtherPlayer(type,avatorName);
		}
	}

	[RPC]
	void Network_SetHeroWeapon(int weaponType, PhotonMessageInfo info){
		otherWeaponType = (MDWeapon.WEAPON_TYPE) weaponType;
		PreviewLabs.PlayerPrefs.SetInt("OtherHeroWeapon",weaponType);
	}
	
	
	public void OnInviteResult(string strResult){
		// The first character is the result code: "0" means native matching succeeded, "2" means
		// the other side is inviting too, and "1" means failure. An empty string throws here.
		string res = strResult.Substring(0,1);
		if(res == "0"){
			if(networkMode == NETWORK_MODE.Invite && NetworkState == NETWORK_STATE.InviteWaitStart){
				DoNetworkInviteFinish(true);
			}
		}else if (res == "2"){
			if(NetworkState == NETWORK_STATE.InvitePlayer){
				// The other ID starts at the fourth character. The side whose name sorts lower
				// keeps its room: with own "A1" and other "B2", "B2".CompareTo("A1") > 0, so this
				// side disconnects and later joins "B2 room", while the "B2" side keeps waiting.
				string id = strResult.Substring(3);
				if(id.CompareTo(PhotonNetwork.playerName) > 0){
					_inviterID = id;
					PhotonNetwork.Disconnect();
					NetworkState = NETWORK_STATE.InviteAutoMatchDisconnect;
				}
			}
		}else if (res == "1"){
			ResetState();
		}
	}
	
	public void OnInvited(string inviter){
		// Must be set before StartNetwork, because OnJoinedLobby joins _inviterID + " room".
		_inviterID = inviter;
		StartNetwork(NETWORK_MODE.BeInvited);
	}
	
	
	
	
	/*network Public Method*/
	public void SetHeroAvator(string type, string avatorName, MDWeapon.WEAPON_TYPE weaponType){
		// Enums go over the network as ints and are cast back in the RPC.
		photonView.RPC("Network_SetHeroAvator", PhotonTargets.Others, type, avatorName, (int) weaponType);
	}

	public void SetHeroWeapon(MDWeapon.WEAPON_TYPE weaponType){
		photonView.RPC("Network_SetHeroWeapon", PhotonTargets.Others, (int) weaponType);
	}

	public void BuildActor(ACTOR_TYPE actorType, FACTION faction, int grade, TUNE_TYPE tuneType){
		// PhotonTargets.MasterClient includes the sender when it is the master, so creation always
		// runs on the master.
		photonView.RPC("Network_BuildActor", PhotonTargets.MasterClient, (int) actorType, (int)faction, grade, (int)tuneType);
	}

	public void FacebookInvitePlayer(){
	}
	
	public void InvitePlayer(){
		if(networkMode == NETWORK_MODE.FacebookInvite){
			FacebookInvitePlayer();
		}else if(MDHelper.IsPhonePlatform()){
			// Asks native matchmaking for exactly two players. It replies through OnInviteResult.
			IphoneNative.findMatchWithMinPlayers(2,2,"NetworkManager","OnInviteResult");
		}
	}
	
	
	void SelectActor() {
		// The master plays RED and the other player plays BLACK.
		if((object) PhotonNetwork.player == (object) PhotonNetwork.masterClient){
			myFaction = FACTION.RED;
		}else {
			myFaction = FACTION.BLACK;
		}
		// Coming back from a finished match, as on retry, hides the previous VS result.
		if(MDHelper.GetGameManager().GameState == MDGameManager.GAME_STATE.network_game){
			MDHelper.GetUIManager().ShowVSResult(false,false);
		}

		MDHelper.GetLevelManager().SelectLevel(networkLevel);
		MDHelper.GetGameManager().SetLevel(networkLevel);
		MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.network_Actor_Select;
		// The loading screen is hidden only now, after the 3.5 second delay in DoSelectActor.
		MDHelper.GetUIManager().uiControlLoading.Hide();
	}
	
	void StartVSGame(){
			// Sets the state directly so no RPC is sent.
			levelStart = true;
			_networkState = NETWORK_STATE.Started;
			MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.network_game;
	}
	
	void SetGameReady(){
		// The master picks scene 1, 2 or 3, since the Range upper bound of 4 is exclusive. The
		// non-master sends 1, which the master ignores in Network_GetReady.
		int sceneIndex = 1;
		if(IsPlayer1()){
			//other random 1-3
			sceneIndex = UnityEngine.Random.Range(1,4);
			networkLevel.sceneType = (MDSceneControl.SCENE_TYPE) sceneIndex;
		}
		photonView.RPC ("Network_GetReady", PhotonTargets.Others,PhotonNetwork.player, sceneIndex);
		CheckStartGame();
	}
	
	void SetGameRetry(){
		photonView.RPC ("Network_Retry", PhotonTargets.Others, PhotonNetwork.player);
		CheckRetryGame();
	}
	
	void CheckRetryGame(){
		// Both sides asked to retry. The state becomes InRoom rather than Retry, which ends the
		// retry handshake, and then actor selection starts again.
		if(_networkState == NETWORK_STATE.Retry && _otherPlayerState == NETWORK_STATE.Retry){
			NetworkState = NETWORK_STATE.InRoom;
			StartCoroutine(DoSelectActor());
		}
	}
	
	void CheckStartGame(){
		if( _networkState == NETWORK_STATE.Ready && _otherPlayerState == NETWORK_STATE.Ready){
			StartVSGame();
		}
	}
	
	public FACTION GetMyFaction(){
		return myFaction;
	}
	
	public bool IsMasterClient(){
		return PhotonNetwork.isMasterClient;
	}
	
	public bool IsPlayer1(){
		return PhotonNetwork.isMasterClient;
	}
	
	public void ShowResult(FACTION faction){
		// The local side already knows the result. The others receive the faction and show it in
		// OnNetworkShowResult.
		_networkState = NETWORK_STATE.Result;
		levelStart = false;
		photonView.RPC ("OnNetworkShowResult", PhotonTargets.Others, (int)faction);
	}
	
	public void LeaveRoom(){
		// States are cleared directly, so OnLeftRoom finds neither Rematch nor Started and no
		// escape penalty applies.
		startNetwork = false;
		_otherPlayerState = NETWORK_STATE.None;
		_networkState = NETWORK_STATE.None;
		PhotonNetwork.LeaveRoom();
	}
	
	public void AcceptInvite(bool accept){
		if(networkMode == NETWORK_MODE.BeInvited && NetworkState == NETWORK_STATE.AcceptInvite){
			// Sends this player's name and answer to the inviter, then waits for
			// OnNetworkIniviteFinish.
			photonView.RPC ("OnNetworkAcceptInvite", PhotonTargets.Others, PhotonNetwork.playerName,accept);
			NetworkState = NETWORK_STATE.InviteWaitStart;
		}
	}
	
	public void DoNetworkInviteFinish(bool succ){
		if(networkMode == NETWORK_MODE.Invite && NetworkState == NETWORK_STATE.InviteWaitStart){
			// Tells the invitee the match is on, then starts selection locally as well.
			photonView.RPC ("OnNetworkIniviteFinish", PhotonTargets.Others,succ);
			NetworkState = NETWORK_STATE.InRoom;
			_otherPlayerState = NETWORK_STATE.InRoom;
			StartCoroutine(DoSelectActor());
		}
	}
	
	public void OnNetworkShowResult(){
		levelStart = false;
		DoShowResult();
	}
	
	public void ResetState(){
		// StopAllCoroutines also cancels a pending DoSelectActor, so a reset during the countdown
		// never reaches actor selection.
		NetworkState = NETWORK_STATE.None;
		PhotonNetwork.Disconnect();
		StopAllCoroutines();
	}
	
	public string GetPlayerName(bool me){
		string pName = string.Empty;
		if(me){
			pName = PhotonNetwork.playerName;
		}else{
			// May still be empty or null if no opponent has been seen.
			pName = otherPlayerName;
		}
		return pName;
	}
	
	public void ShowResult(){
		if(IsMasterClient())
		{
			DoShowResult();
			levelStart = false;
			photonView.RPC ("OnNetworkShowResult", PhotonTargets.Others);
		}
	}
	
	void DoShowResult(){
	}
	
	public string GetOtherHeroType(){
		return otherHeroType;
	}

	public string GetOtherHeroAvator(){
		return otherHeroAvator;
	}
	public void Serialize(XmlDocument xml, XmlNode nodeRoot){
		// Stores the region's enum name as the Regiontype attribute of the root node.
		XmlAttribute attr = xml.CreateAttribute("Regiontype");
		attr.Value = _RegionType.ToString ();
		nodeRoot.Attributes.Append (attr);
	}
	
	public void Deserialize(XmlDocument xml, XmlNode nodeRoot){
		string region = nodeRoot.Attributes["Regiontype"] != null ? nodeRoot.Attributes["Regiontype"].Value : string.Empty;
		if (!string.IsNullOrEmpty (region)) {
			_RegionType = (REGION_TYPE) Enum.Parse(typeof(REGION_TYPE),region,true);
		}
		_RegionType = REGION_TYPE.China;
	}
	
	void UpdateRegion(){
		// For a named region, pinging stops and the region is forced by the same enum name,
		// compared without case. For example, EU becomes CloudServerRegion EU. This runs before
		// ConnectToBestCloudServer so the override takes effect.
		if(_RegionType != REGION_TYPE.Auto
			&& _RegionType != REGION_TYPE.China){
			PingCloudRegions.StopAllPing ();
			CloudServerRegion region = (CloudServerRegion)Enum.Parse(typeof(CloudServerRegion),_RegionType.ToString(),true);
			PingCloudRegions.OverrideRegion(region);
		}
	}
	
	public REGION_TYPE GetRegionType(){
		return _RegionType;
	}
	
	public void SetRegionType(REGION_TYPE type){
		_RegionType = type;
	}
	
	//Other Player force quits or can't be found (breaks the game).
	void DoPlayerEscape(PhotonPlayer player){
		// Only a non-null opponent leaving lands here. During a started match, this player gains 8
		// honors and wins. During actor select, it returns to the menu.
		if((object) player == (object) otherPlayer && otherPlayer != null){
			if(MDHelper.GetGameManager().GameState == MDGameManager.GAME_STATE.network_game){
				if(levelStart && _networkState == NETWORK_STATE.Started){
					MDHelper.GetPlayer().Honors += 8;
					networkLevel.ShowResult(MDHelper.GetMyFaction());
					MDHelper.GetUIManager().ShowMessageBoxLocalize("player disconnected","disconnect_win");
				}
			}
			else if(MDHelper.GetGameManager().GameState == MDGameManager.GAME_STATE.network_Actor_Select) {
				MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.menu;
				MDHelper.GetUIManager().ShowMessageBoxLocalize("message_tip","disconnect_out");
			}
		}else{
			// Any other player leaving, this one included, counts as this player escaping a
			// started match: 10 honors are taken, so 25 becomes 15, and the level handles the
			// escape.
			if(MDHelper.GetGameManager().GameState == MDGameManager.GAME_STATE.network_game){
				if(levelStart && _networkState == NETWORK_STATE.Started){
					MDHelper.GetPlayer().Honors -= 10;
					networkLevel.DoEscape(MDHelper.GetMyFaction());
					MDHelper.GetUIManager().ShowMessageBoxLocalize("Network error","Network_error_connect");
				}
			}
		}
	}
	
	void SetOtherPlayer(PhotonPlayer p){
		otherPlayer = p;
		if(p != null){
			// A null clears the opponent but keeps the last name for GetPlayerName.
			otherPlayerName = p.name;
		}
	}
	
	
	public void Rematch(){
		// Disconnects first so the new auto-match begins from the Connect state.
		ResetState();
		StartNetwork(NETWORK_MODE.AutoMatch);
	}
	
	public void FinishLevel(){
		// Only auto-match sessions are torn down at level end.
		if(networkMode == NETWORK_MODE.AutoMatch){
			ResetState();
		}
	}
	
	public int GetOnlineCount(){
		return PhotonNetwork.countOfPlayers;
	}
	
	void OnUpdatedFriendList() {
		MDHelper.GetUIManager().uiControlLoading.UpdateOnlineCount();
	}
	
	IEnumerator DoSelectActor(){
		// Plays the start screen, then waits 3.5 seconds before actor selection. ResetState can
		// cancel the wait.
		MDHelper.GetUIManager().uiControlLoading.StartGame();
		yield return new WaitForSeconds(3.5f);
		SelectActor();
	}
	

	
	public void ShowVSPlayFirstTip()
	{
		string strText = MDHelper.LoadString("VSTipFirst_Tip");
		// The tip appears until VSPlayTipFristCallBack stores true for the key, whichever button
		// was pressed.
		if(!PreviewLabs.PlayerPrefs.HasKey("guide_VSPlayer_Frist_Tip") || 
			!PreviewLabs.PlayerPrefs.GetBool("guide_VSPlayer_Frist_Tip"))
		{
			MDHelper.GetUIManager().GetSceneUI().ShowTipContentComfirm(strText, 200, VSPlayTipFristCallBack, false);
		}
	}
	
	public void ShowVSPlayShootTip()
	{
		string strText = MDHelper.LoadString("VSPlay_Shoot_Tip");
		if(!PreviewLabs.PlayerPrefs.HasKey("guide_VSPlayer_Shoot_Tip") || 
			!PreviewLabs.PlayerPrefs.GetBool("guide_VSPlayer_Shoot_Tip"))
		{
			if(PreviewLabs.PlayerPrefs.HasKey("guide_VSPlayer_Shoot_Tip"))
			{
				MDHelper.GetUIManager().GetSceneUI().ShowTipContentComfirm(strText, 200, VSPlayTipShootCallBack, false);
			}
		}
	}
	
	public void VSPlayTipFristCallBack(bool bOK)
	{
		PreviewLabs.PlayerPrefs.SetBool("guide_VSPlayer_Frist_Tip", true);
	}
	
	public void VSPlayTipShootCallBack(bool bOK)
	{
		PreviewLabs.PlayerPrefs.SetBool("guide_VSPlayer_Shoot_Tip", true);
	}
	
	public NETWORK_MODE GetMode(){
		return networkMode;
	}
	
	public void AddBuildMoney(int m){
		// Only the non-master applies the amount, so money sent by the master reaches the other
		// player.
		photonView.RPC ("OnNetworkAddBuildMoney", PhotonTargets.Others, m);
	}
	
	[RPC]
	void OnNetworkAddBuildMoney(int m, PhotonMessageInfo info){
		if(!IsPlayer1()){
			networkLevel.DoAddBuildMoney(m);
		}
	}
	
	public void AddBullet(int m){
		photonView.RPC ("OnNetworkAddBullet", PhotonTargets.Others, m);
	}
	private string GetStarsLevel(){
		// Picks the matchmaking tier: "s2" when stars exceed the level-50 requirement, otherwise
		// "s1". With a requirement of 300, 301 stars gives "s2" and 300 gives "s1".
		string starsLevel = string.Empty;
		int myStars = MDHelper.GetPlayer().Stars;
		int s1_limit = MDHelper.GetActorInfoManager().GetLevelRequirStar(30);
		int s2_limit = MDHelper.GetActorInfoManager().GetLevelRequirStar(50);
		if(myStars > s2_limit){
			starsLevel="s2";
		}else{
			starsLevel="s1";
		}
		return starsLevel;
	}
	private Hashtable GetRoomPropertyHash(bool bCreateRoom=false){
		string gameKey = "Version_Stars";
		// The value is "<version>_<tier>", so rooms match only on the same version and star tier.
		string gameValue = MDHelper.GetGameManager().GetGameVersion() + "_" + GetStarsLevel();
		Hashtable _hash = new Hashtable();
		_hash.Add(gameKey,gameValue);
		if(bCreateRoom){
			// Added only when creating a room, so players who join can read the creator's name.
			_hash.Add ("MasterName",MDHelper.GetPlayer().GetPlayerName());
		}
		return _hash;
	}
	
	[RPC]
	void OnNetworkAddBullet(int m, PhotonMessageInfo info){
		// Only the non-master applies the bullets to its own hero.
		if(!IsPlayer1()){
			MDHelper.GetHero().AddBullet(m);
		}
	}
	
}
