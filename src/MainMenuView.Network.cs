/*
 * Runs the main menu's multiplayer networking: LAN hosting and discovery through Unity's legacy
 * Network API and a broadcast service, and Game Center matches driven by string messages to peers.
 * StartLookingForServers starts search broadcasting and PollHostList, which redraws pooled host
 * buttons and expires stale hosts until StopLookingForServers clears mustPollHostList. ConnectToIP
 * sets notSet, and WaitForServerData waits for it to clear or time out. StartMatch resets the
 * handshake flags and starts DecideWhoIsServer, which then restarts PrepareToEnterLevelSelectGC.
 * Message handlers set the shared flags that these coroutines poll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Describes one discovered host. GetHostInfo fills it from an announcement, and PollHostList
/// expires it by messageReceivedTime.
/// </summary>
public struct HostInfo
{
	public DateTime messageReceivedTime;
	public string serverIP;
	public string maxLevelUnlockedName;
	public string serverName;
	public bool notSet;
	public bool prestigeMode;
	public int multiplayerVersionNumber;

	/// <summary>
	/// The version starts at -1 and stays there when an announcement carries no parsable version.
	/// </summary>
	public HostInfo(string aServerName, bool aPrestigeMode)
	{
		serverName = aServerName;
		prestigeMode = aPrestigeMode;
		serverIP = string.Empty;
		multiplayerVersionNumber = -1;
		messageReceivedTime = DateTime.MinValue;
		notSet = false;
		maxLevelUnlockedName = string.Empty;
	}

	public override string ToString()
	{
		return serverName;
	}
}

public partial class MainMenuView : MonoBehaviour
{
	#region Level Unlocked
	/// <summary>
	/// Sends nine flags, LevelUnlocked0 to LevelUnlocked8, each as 1 or 0. In demo mode only
	/// indices 0 to 2 can send 1, so an unlocked level 5 sends 0. The server sends to all other
	/// peers, and a client sends only to the server.
	/// </summary>
	void SendLevelStatusesToPeer()
	{
		if(Network.isServer)
		{
			for(int i = 0; i < 9; ++i)
				netView.RPC("UpdateRemoteLevelStatusRPC", RPCMode.Others, "LevelUnlocked" + i, (PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + i, false) && (GConst.DemoModeLevels == false || i < 3)) ? 1 : 0);
		}
		else
		{
			for(int i = 0; i < 9; ++i)
				netView.RPC("UpdateRemoteLevelStatusRPC", RPCMode.Server, "LevelUnlocked" + i, (PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + i, false) && (GConst.DemoModeLevels == false || i < 3)) ? 1 : 0);
		}
	}
	#endregion

	#region Levels Received
	/// <summary>
	/// This is the receiving side of SendLevelStatusesToPeer. It stores each flag in RemotePrefs
	/// under the key it arrived with.
	/// </summary>
	[RPC]
	public void UpdateRemoteLevelStatusRPC(string level, int value)
	{
		RemotePrefs.UpdateLevelStatus(level, value);
	}
	#endregion

	/// <summary>
	/// Splits "name^version". The name is the text before the first caret, and the version stays -1
	/// when the second part is missing or not an integer. Example: "Pad^8" gives Pad and 8, while
	/// "Pad" gives Pad and -1.
	/// </summary>
	private void ExtractNameAndVersionNumber(string originalString, out string deviceName, out int multiplayerVersionNumber)
	{
		multiplayerVersionNumber = -1;

		string[] nameAndVersion = originalString.Split('^');

		deviceName = nameAndVersion[0];

		int parsedVersion;
		if(nameAndVersion.Length > 1 && int.TryParse(nameAndVersion[1], out parsedVersion))
			multiplayerVersionNumber = parsedVersion;
	}

	#region Peer To Peer Related
	/// <summary>
	/// A peer whose version is not 8 is shown as incompatible and disconnected; this includes an
	/// unparsed -1. Otherwise the peer's index, name, prestige mode and version are stored, and the
	/// server refreshes its level list.
	/// </summary>
	[RPC]
	void TellEveryonePlayerInfoRPC(int aIndex, string aName, bool aPrestigeMode)
	{
		string deviceName;
		int multiplayerVersionNumber;

		ExtractNameAndVersionNumber(aName, out deviceName, out multiplayerVersionNumber);

		// The status shows the peer as connected before the version check runs.
		textMeshMultiplayerStatus.SetText(deviceName + "\n" + Language.Instance.GetText("CONNECTED"));

		if(multiplayerVersionNumber != 8)
		{
			ShowMultiplayerIncompatibleVersions(false, deviceName);
			MultiplayerDisconnect();
		}
		else
		{
			PrefsWriter.SetPlayerIDAndName(aIndex, deviceName, aPrestigeMode, multiplayerVersionNumber);

			if (Network.isServer)
				RefreshSliderElements(levelSelectScrollListWL, false);
		}
	}

	private void MultiplayerDisconnect()
	{
		MultiPlayerVersus.Disconnect();
	}

	#endregion

	/// <summary>
	/// This is the Game Center path into LoadLevelAllPlayersRPC. The data must yield at least two
	/// parameters with an integer second one, or the indexing or int.Parse throws.
	/// </summary>
	public void LoadLevelAllPlayersGC(string data)
	{
		string[] stringParams = StringUtils.GetStringParamsFromString(data);
		LoadLevelAllPlayersRPC(stringParams[0], int.Parse(stringParams[1]));
	}

	/// <summary>
	/// Stores the additive value for the next scene, then calls ShowLoadingScreen with that value
	/// minus 2, then loads the scene by name. Example: aLevelAdditive 5 passes 3.
	/// </summary>
	[RPC]
	public void LoadLevelAllPlayersRPC(string aLevel, int aLevelAdditive)
	{		
		PrefsWriter.SetValue<int>("LevelToLoad", aLevelAdditive);
		ShowLoadingScreen(aLevelAdditive - 2);
		Application.LoadLevel(aLevel);
	}

	#region Create Server
	/// <summary>
	/// Coroutine that disconnects any earlier session and starts a server for 32 connections. It
	/// then waits frame by frame for serverInitialized, for at most about 4 seconds of summed frame
	/// time.
	/// </summary>
	public IEnumerator CreateServer()
	{
		MultiplayerDisconnect();

		// Cleared first so a flag left from an earlier server cannot end the wait early.
		serverInitialized = false;
		Network.InitializeSecurity();
		Network.InitializeServer(32, LISTEN_PORT, USE_NAT);
		float serverCreationTimer = 0.0f;

		while (!serverInitialized)
		{
			serverCreationTimer += Time.deltaTime;
			if(serverCreationTimer > 4.0f)
				break;

			yield return null;
		}

		// The timer passes 4 only when the loop broke on timeout. If the flag was set instead, the
		// loop exited before adding more time.
		if(serverCreationTimer > 4.0f)
		{
			MultiplayerDisconnect();
			OnFailedToCreateServer(this, null);
		}
		else
		{
			// The announcement is name~maxLevelUnlocked~8, the three fields GetHostInfo splits on
			// the discovering side.
			lanBroadcastService.strToSend = ConditionalCompile.DeviceName + "~" + maxLevelUnlocked + "~" + 8;
			lanBroadcastService.StartAnnounceBroadCasting();

			OnServerCreated(true, null);
		}
	}
	#endregion

	#region Polling For Host

	/// <summary>
	/// Makes one pass every HOST_LIST_REFRESH_RATE seconds while mustPollHostList is true. Buttons
	/// are rebuilt only when the host count differs from the previous pass.
	/// </summary>
	public IEnumerator PollHostList(ObjectPool<HostButton> aHostArray, TextMesh aStatusTextMesh)
	{
		aStatusTextMesh.SetText("SEARCHING_FOR_HOSTS");

		int hostListCount = -1;
		while (mustPollHostList)
		{
			var refreshUI = false;
			if (hostListCount != hostInfoMessagesReceived.Count)
			{
				hostListCount = hostInfoMessagesReceived.Count;

				// Shows and fills the first min(hosts, buttons) entries after hiding the pool.
				// With 5 hosts and 3 buttons, 3 show and 2 hosts get no button.
				hostButtonsPool.gameObject.SetActiveRecursively(false);
				for (var i = 0; i < Mathf.Min(hostListCount, aHostArray.Items.Count); i++)
				{
					aHostArray.Items[i].gameObject.SetActiveRecursively(true);
					aHostArray.Items[i].HostInfoProperty = hostInfoMessagesReceived[i];

					aHostArray.Items[i].buttonText.SetText(hostInfoMessagesReceived[i].serverName + "\n" + Language.Instance.GetText("MAX_LEVEL_UNLOCKED") + ": " + hostInfoMessagesReceived[i].maxLevelUnlockedName);
				}
				
				// The searching text shows only while no host is listed.
				aStatusTextMesh.gameObject.SetActiveRecursively(hostListCount == 0);
			}
			// Each foreach run either removes one expired entry and breaks, because a List cannot
			// change while enumerated, or reaches the last entry and ends the loop. Expired
			// entries are removed one per restart, and an emptied list also ends the loop.
			while (!refreshUI && hostInfoMessagesReceived.Count > 0)
			{
				foreach (HostInfo aMessageReceived in hostInfoMessagesReceived)
				{
					var ts = DateTime.Now - aMessageReceived.messageReceivedTime;

					if (ts.TotalSeconds > SERVER_SLOT_TIMEOUT_LIMIT)
					{
						hostInfoMessagesReceived.Remove(aMessageReceived);
						break;
					}

					if (hostInfoMessagesReceived[hostInfoMessagesReceived.Count - 1].Equals(aMessageReceived))
					{
						refreshUI = true;
						break;
					}
				}
			}


			yield return new WaitForSeconds(HOST_LIST_REFRESH_RATE);
		}

		// After polling stops, the list is emptied and broadcasting stopped, so a later search
		// starts clean.
		hostInfoMessagesReceived.Clear();
		lanBroadcastService.StopBroadCasting();

		aStatusTextMesh.gameObject.active = false;
	}
	#endregion

	#region Polling for Server Data
	/// <summary>
	/// Only one wait runs at a time: a second call while the flag is set returns at once. It waits
	/// while notSet stays true, and after CONNECTION_TIMEOUT_LIMIT seconds it disconnects and
	/// reports a timeout.
	/// </summary>
	public IEnumerator WaitForServerData()
	{
		if (waitingUntilClientReceivesServerPlayerType == false)
		{
			waitingUntilClientReceivesServerPlayerType = true;

			float connectionTimedOutTimer = 0.0f;

			while (serverConnectedToInfo.notSet)
			{
				connectionTimedOutTimer += Time.deltaTime;
				if (connectionTimedOutTimer > CONNECTION_TIMEOUT_LIMIT)
				{
					MultiplayerDisconnect();
					break;
				}

				yield return null;
			}

			// A timer below the limit means notSet cleared before the timeout.
			if (connectionTimedOutTimer < CONNECTION_TIMEOUT_LIMIT)
			{
				OnSuccessfullyConnectedToServer();
			}
			else
			{
				OnConnectionToServerTimedOut(this, null);
			}

			waitingUntilClientReceivesServerPlayerType = false;
		}
	}
	#endregion

	/// <summary>
	/// Parses a "name~levelIndex~version" announcement. A missing or non-numeric index, or one out
	/// of range, leaves the level name empty, and a bad version leaves -1. Example: "Pad~2~8" gives
	/// Pad, the third entry of GConst.LEVEL_NAMES, and 8.
	/// </summary>
	private HostInfo GetHostInfo(string inputString, string serverIP)
	{
		string[] fields = inputString.Split('~');

		HostInfo returnValue = new HostInfo(string.Empty, false);
		
		returnValue.serverName = fields[0];
		int maxLevelIndex;
		if (fields.Length > 1 && int.TryParse(fields[1], out maxLevelIndex))
			returnValue.maxLevelUnlockedName = LevelNameAt(GConst.LEVEL_NAMES, maxLevelIndex);
		int versionNumber;
		if (fields.Length > 2 && int.TryParse(fields[2], out versionNumber))
			returnValue.multiplayerVersionNumber = versionNumber;

		returnValue.serverIP = serverIP;
		// Stamped with local time so PollHostList can expire the entry after
		// SERVER_SLOT_TIMEOUT_LIMIT seconds.
		returnValue.messageReceivedTime = DateTime.Now;

		return returnValue;
	}

	/// <summary>
	/// Returns an empty string rather than throwing, for a null list or an index outside 0 to
	/// Count-1.
	/// </summary>
	private static string LevelNameAt(IList<string> levelNames, int index)
	{
		if (levelNames == null || index < 0 || index >= levelNames.Count)
			return string.Empty;
		return levelNames[index];
	}

	/// <summary>
	/// Clears old results before search broadcasting starts, with OnServerFound passed as its
	/// callback.
	/// </summary>
	public void StartLookingForServers(ObjectPool<HostButton> aHostArray, TextMesh aStatusTextMesh)
	{
		hostInfoMessagesReceived.Clear();
		lanBroadcastService.StartSearchBroadCasting(OnServerFound);
		// Must be true before the coroutine starts, or PollHostList exits on its first check and
		// clears the list.
		mustPollHostList = true;

		StartCoroutine(PollHostList(aHostArray, aStatusTextMesh));
	}

	/// <summary>
	/// PollHostList sees this on its next pass, within one refresh interval, and then clears the
	/// list and stops broadcasting.
	/// </summary>
	public void StopLookingForServers()
	{
		mustPollHostList = false;
	}

	/// <summary>
	/// Disabled host buttons take no clicks.
	/// </summary>
	void SetHostButtonsEnabled(bool value)
	{
		foreach (HostButton b in hostArray.Items)
			b.enabled = value;
	}

	/// <summary>
	/// notSet is set before connecting so WaitForServerData waits until it is cleared or times out.
	/// </summary>
	public void ConnectToIP(string aIP)
	{
		serverConnectedToInfo.notSet = true;
		Network.Connect(aIP, LISTEN_PORT);

		StartCoroutine(WaitForServerData());
	}

	/// <summary>
	/// RPCMode.All runs LoadLevelAllPlayersRPC on this peer too, so the sender also loads the
	/// scene.
	/// </summary>
	public void LoadLevelAllPlayers(string aLevel, int aLevelAdditive)
	{
		netView.RPC("LoadLevelAllPlayersRPC", RPCMode.All, aLevel, aLevelAdditive);
	}

	/// <summary>
	/// Only stores the target; ScrollRemote eases the list toward it each frame.
	/// </summary>
	[RPC]
	public void ScrollListIndexChangedRPC(float scrollPosition)
	{
		receivedScrollPos = scrollPosition;
	}

	/// <summary>
	/// A client's level list follows the position the host sends while the list is shown.
	/// </summary>
	IEnumerator ScrollRemote()
	{
		// Each frame closes 15 times deltaTime of the remaining gap, which is 25 percent per frame
		// at 60 fps. Mathf.Lerp clamps above 1, so a very slow frame jumps straight to the target.
		while (levelSelectScrollListWL.gameObject.active)
		{
			levelSelectScrollListWL.ScrollPosition = Mathf.Lerp(levelSelectScrollListWL.ScrollPosition, receivedScrollPos, Time.deltaTime * 15);
			yield return null;
		}
	}

	/// <summary>
	/// The setter also saves the value in prefs under OnlineMultiplayerServer.
	/// </summary>
	public bool IsOnlineMultiPlayerServer
	{
		get { return isOnlineServer; }
		set { isOnlineServer = value; PrefsWriter.SetValue("OnlineMultiplayerServer", value); }
	}

	public bool InitiatedOnlineMultiplayer
	{
		get { return initiatedOnlineMultiplayer; }
		set { initiatedOnlineMultiplayer = value; }
	}

	#region Game Center

	#region Scores

	private void OnRetrieveMathesBestScoresFinished(List<GameCenterScore> scores)
	{
		DebugMuffin.Log("OnRetrieveMathesBestScoresFinished");
	}

	private void OnRetrieveMatchesBestScoresFailed(string error)
	{
		DebugMuffin.Log("OnRetrieveMatchesBestScoresFailed");
	}

	#endregion 

	/// <summary>
	/// If the Game Center level select is showing, judged by its back button being active, the
	/// player stays there with a disconnect notice and the play button hidden. Otherwise the level
	/// menus and status popup close and the main menu returns. Both paths reset the online state.
	/// </summary>
	private void OnPlayerDisconnectedGC(string data = null)
	{
		if (buttonBackLevelSelectGC.gameObject.active)
		{
			textMeshServerInfoGC.SetText("OTHER_PLAYER_HAS_DISCONNECTED");
			buttonPlayLevelSelectGC.gameObject.SetActiveRecursively(false);
			ResetOnlineMultiplayerVariables();
		}
		else
		{
			ShowLevelSelectMenu(false);
			ShowLevelSelectMenuWL(false);
			HideStatusMessage();
			ResetOnlineMultiplayerVariables();
			ShowMainMenu(true, false);
		}
	}

	private void OnPlayerConnectionFailed(string error)
	{
	}

	/// <summary>
	/// OnMatchmakerFoundMatch sets isGCInterface and already calls StartMatch, so the match is
	/// started here only when that did not happen. The flag is then cleared.
	/// </summary>
	[RPC]
	public void OnPlayerConnectedGC(string data = null)
	{
		DebugConsole.LogRenrania("OnPlayerConnectedGC");

		if (isGCInterface == false)
			StartMatch();

		isGCInterface = false;
	}

	/// <summary>
	/// Resends this device's performance rank each interval until the peer's rank has arrived and
	/// ours was acknowledged. It then resends the connection time until DecidedWhoIsServerGC
	/// arrives. The first send comes after one wait.
	/// </summary>
	private IEnumerator DecideWhoIsServer()
	{
		while (otherDevicePerformance == -1 || !sentDevicePerformance)
		{
			yield return new WaitForSeconds(HOST_LIST_REFRESH_RATE);
			TestGCWithRPC.Instance.SendMessageToAllPeersWithString("SendDevicePerformanceGC", ConditionalCompile.DevicePerformanceRank.ToString());
		}

		// Formatted with the invariant culture to match the parse in DecideWhoIsServerGC.
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("DecideWhoIsServerGC", connectionTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
		while (!serverDecided)
		{
			yield return new WaitForSeconds(HOST_LIST_REFRESH_RATE);
			TestGCWithRPC.Instance.SendMessageToAllPeersWithString("DecideWhoIsServerGC", connectionTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		// Stopping by name first keeps a single preparation running; StopCoroutine with a string
		// only stops coroutines started with a string.
		StopCoroutine("PrepareToEnterLevelSelectGC");
		StartCoroutine("PrepareToEnterLevelSelectGC");
	}

	/// <summary>
	/// Stores the peer's rank and acknowledges it so the peer's first loop can end.
	/// </summary>
	public void SendDevicePerformanceGC(string data)
	{
		otherDevicePerformance = int.Parse(data);
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("SentDevicePerformanceGC", string.Empty);
	}

	public void SentDevicePerformanceGC(string data)
	{
		sentDevicePerformance = true;
	}

	/// <summary>
	/// StartMatch makes each side server by default. A side gives that up if its rank is higher, or
	/// if the ranks are equal and it connected later. Example: ranks 2 and 1 make the rank-2 side
	/// client, and equal ranks with times 1000 and 900 make the 1000 side client.
	/// </summary>
	public void DecideWhoIsServerGC(string data)
	{
		double otherConnectionTime = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
		if (ConditionalCompile.DevicePerformanceRank > otherDevicePerformance)
			IsOnlineMultiPlayerServer = false;
		else if (ConditionalCompile.DevicePerformanceRank == otherDevicePerformance && connectionTime > otherConnectionTime)
			IsOnlineMultiPlayerServer = false;

		// Acknowledges so the peer's second loop in DecideWhoIsServer ends.
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("DecidedWhoIsServerGC", connectionTime.ToString());
	}

	public void DecidedWhoIsServerGC(string s)
	{
		serverDecided = true;
	}

	/// <summary>
	/// Replies with this device's play mode; OnMatchmakerFoundMatch sends this request from the
	/// invited side.
	/// </summary>
	public void GetOthersPlayModeGC(string s)
	{
		DebugConsole.LogRenrania("GetOthersPlayModeGC");
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("SendPlayModeGC", ((int)PrefsWriter.PlayMode).ToString());
	}

	/// <summary>
	/// Replaces the local play mode with the peer's, cast from its integer.
	/// </summary>
	public void SendPlayModeGC(string s)
	{
		DebugConsole.LogRenrania("SendPlayModeGC " + (PlayMode)int.Parse(s));
		PrefsWriter.PlayMode = (PlayMode)int.Parse(s);
	}

	/// <summary>
	/// An invited player asks the peer for its play mode. isGCInterface keeps OnPlayerConnectedGC
	/// from starting the match a second time.
	/// </summary>
	private void OnMatchmakerFoundMatch(int count)
	{
		DebugConsole.LogRenrania("OnMatchmakerFoundMatch");
		isGCInterface = true;

		if (invitedToPlay)
		{
			TestGCWithRPC.Instance.SendMessageToAllPeersWithString("GetOthersPlayModeGC", string.Empty);
			invitedToPlay = false;
		}

		if (isProgrammaticRequest)
		{
			PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPOnline;
		}

		StartMatch();
	}

	/// <summary>
	/// Four panels are hidden through the parents of their back buttons, the rest through their
	/// Show methods.
	/// </summary>
	private void HideAllMenus()
	{
		ShowOnlineModeMenu(false);
		ShowLocalMultiplayerMenu(false);
		ShowLevelSelectMenu(false);
		ShowWifiLobby(false);
		ShowOptionsMenu(false);

		ShowLevelSelectMenuWL(false);
		ShowLevelSelectMenuGC(false);

		buttonBackAwesomeGames.transform.parent.gameObject.SetActiveRecursively(false);
		buttonBackCharacterSlots.transform.parent.gameObject.SetActiveRecursively(false);
		buttonBackPlayerModes.transform.parent.gameObject.SetActiveRecursively(false);
		buttonBluetoothHelpBack.transform.parent.gameObject.SetActiveRecursively(false);

		ShowCreditsMenu(false);
		ShowMultiplayerHelpMenu(false);

		ShowCustomizeButtonsPositionsMenu(false);

		ShowMainMenu(false, false);
	}

	/// <summary>
	/// Clears every handshake flag from an earlier match and takes a fresh connection time in
	/// milliseconds since the Unix epoch for the server tie-break. It then assumes the server role
	/// until DecideWhoIsServerGC decides otherwise.
	/// </summary>
	private void StartMatch()
	{
		if (isProgrammaticRequest)
		{
			PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPOnline;
		}

		HideAllMenus();

		// Animations
		iTween.StopByName(knightRed, "knightRedTween");
		// Each tween is stopped by name before one of the same name starts, so repeated calls do
		// not stack.
		knightRed.MoveTo(knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");

		iTween.StopByName(knightRed, "knightRedScaleTween");
		knightRed.ScaleTo(knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		
		iTween.StopByName(muffinLarge, "muffinLargeTween");
		muffinLarge.MoveTo(muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
		
		iTween.StopByName(knightBlue, "knightBlueTween");
		knightBlue.MoveTo(knightBluePosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightBlueTween");

		ShowStatusMessage("Establishing Connection...");

		// Stops a preparation left from an earlier match before its flags are reset.
		StopCoroutine("PrepareToEnterLevelSelectGC");
		showLevelSelect = false;
		showLevelSelectAck = false;
		otherEnteredMainMenu = false;
		otherEnteredMainMenuAck = false;
		levelsReceivedFromPeer = false;
		levelsReceivedFromPeerAck = false;
		serverDecided = false;
		otherDevicePerformance = -1;
		sentDevicePerformance = false;
		connectionTime = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
		IsOnlineMultiPlayerServer = true;

		StartCoroutine(DecideWhoIsServer());
	}

	/// <summary>
	/// Acknowledging lets the peer's WaitToEnterInMainMenuCR finish. Each side passes only when it
	/// has the other's message and the ack of its own.
	/// </summary>
	public void EnteredMainMenuGC(string s)
	{
		otherEnteredMainMenu = true;
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("EnteredMainMenuAckGC", string.Empty, false);
	}

	public void EnteredMainMenuAckGC(string s)
	{
		otherEnteredMainMenuAck = true;
	}

	/// <summary>
	/// Runs three handshakes in order: main menu, level statuses and level select. Each waits for
	/// both the peer's message and the ack of ours, so neither device moves on until the step
	/// succeeded both ways.
	/// </summary>
	private IEnumerator PrepareToEnterLevelSelectGC()
	{
		yield return StartCoroutine(WaitToEnterInMainMenuCR());

		popupStatusMessage.SetMessage(Language.Instance.GetText("GATHERING_REMOTE_PLAYER_DATA"));
		
		// Sent once, unlike the handshake messages, which repeat until acknowledged.
		SendPlayerNameToOpponent();
		
		//Save Level Statuses in peer's memory, in preparation for Level Select
		yield return StartCoroutine(WaitToReceiveLevelsCR());
		
		popupStatusMessage.SetMessage(Language.Instance.GetText("GATHERING_UNLOCKED_LEVELS"));
		
		yield return StartCoroutine(WaitToShowLevelSelect());

		HideStatusMessage();

		ShowLevelSelectMenuGC(true, false);
	}

	/// <summary>
	/// Resends every 0.2 seconds until both flags are set; the first send comes after the first
	/// wait.
	/// </summary>
	private IEnumerator WaitToShowLevelSelect()
	{
		while (!showLevelSelect || !showLevelSelectAck)
		{
			yield return new WaitForSeconds(0.2f);
			TestGCWithRPC.Instance.SendMessageToAllPeersWithString("ShowLevelSelectGC", string.Empty, false);
		}
	}

    public void ShowLevelSelectGC(string s)
	{
		showLevelSelect = true;
        TestGCWithRPC.Instance.SendMessageToAllPeersWithString("ShowLevelSelectAckGC", string.Empty, false);
	}

	public void ShowLevelSelectAckGC(string s)
	{
		showLevelSelectAck = true;
	}

	public void OnButtonForceDisconnectPressed(object sender, EventArgs ea)
	{
	}

	private void ShowStatusMessage(string message)
	{
		popupStatusMessage.SetMessage(message);
		popupStatusMessage.SetForceDisconnectButtonAction(OnButtonForceDisconnectPressed);

		popupStatusMessage.SetActive(true);
	}

	public void HideStatusMessage()
	{
		popupStatusMessage.SetActive(false);
	}

	private void SendPlayerNameToOpponent()
	{
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("ReceiveOpponentNameGC", GameCenterBinding.playerAlias());
	}

	public void ReceiveOpponentNameGC(string data)
	{
		GeneralPurposeVariables.GCOpponentName = data;
	}

	/// <summary>
	/// Reads the statuses once and resends the same string every 0.2 seconds until both flags are
	/// set.
	/// </summary>
	private IEnumerator WaitToReceiveLevelsCR()
	{
		string levelStatusesString = GetLevelStatuses();
		
		while(!levelsReceivedFromPeer || !levelsReceivedFromPeerAck)
		{
			yield return new WaitForSeconds(0.2f);
			SendLevelStatusesToPeerGC(levelStatusesString);
		}
	}

	private IEnumerator WaitToEnterInMainMenuCR()
	{
		while (!otherEnteredMainMenu || !otherEnteredMainMenuAck)
		{
			yield return new WaitForSeconds(0.2f);
			TestGCWithRPC.Instance.SendMessageToAllPeersWithString("EnteredMainMenuGC", string.Empty, false);
		}
	}

	/// <summary>
	/// Going through the property also writes the false server flag to prefs.
	/// </summary>
	public void ResetOnlineMultiplayerVariables()
	{
		receivedScrollPos = 0;
		invitedToPlay = false;
		initiatedOnlineMultiplayer = false;
		IsOnlineMultiPlayerServer = false;
		isOnlineServer = false;
		isGCInterface = false;
		findMatchPressed = false;
	}

	/// <summary>
	/// Returns to the online mode menu with the online state reset.
	/// </summary>
	private void OnMatchmakerCancelled()
	{
		DebugConsole.LogRenrania("OnMatchmakerCancelled");
		ResetOnlineMultiplayerVariables();
		ShowOnlineModeMenu(true);
	}

	private void OnInviteRequestWasReceived()
	{
		DebugConsole.LogRenrania("OnInviteRequestWasReceived");
		invitedToPlay = true;
	}

	private void OnFriendRequestControllerFinished()
	{
	}

	/// <summary>
	/// Finishing and failing alike reset the online state.
	/// </summary>
	private void OnFindMatchFinished(int count)
	{
		DebugConsole.LogRenrania("OnFindMatchFinished");
		ResetOnlineMultiplayerVariables();
	}

	private void OnFindMatchFailed(string error)
	{
		DebugConsole.LogRenrania("OnFindMatchFailed");
		ResetOnlineMultiplayerVariables();
	}

	private void OnFindActivityForGroupFinished(int count)
	{
	}

	private void OnFindActivityForGroupFailed(string error)
	{
	}

	private void OnFindActivityFinished(int count)
	{
	}

	private void OnFindActivityFailed(string error)
	{
	}
	#endregion

	/// <summary>
	/// Removes this view's handlers from the static purchase and Game Center events and from its
	/// buttons, so those events do not call into a destroyed object. Google billing handlers are
	/// removed unless the build is Chinese-only or uses Amazon. Amazon handlers are removed only
	/// when UseAmazonIAP is set.
	/// </summary>
	public void OnDestroy()
	{
		#region Purchasing Cross-Platform
		if (!GConst.ChineseOnlyBuild && !GConst.UseAmazonIAP)
		{
			GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSuccessfullAndroid;
			GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailedAndroid;
			GoogleIABManager.queryInventorySucceededEvent -= OnQueryProductsSuccessfull;
			GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumeSuccessfull;
		}

		if (GConst.UseAmazonIAP)
		{
			AmazonIAPConnector.Instance.purchaseFailedEvent -= OnPurchaseFailed;
			AmazonIAPConnector.Instance.purchaseSucceededEvent -= OnPurchaseSuccessfullAmazon;
			AmazonIAPConnector.Instance.restoreTransactionsFailedEvent -= OnRestoreTransactionFailed;
			AmazonIAPConnector.Instance.onrestoreTransactionSuccessfulEvent -= OnRestoreTransactionFinishedSuccessfull;
		}
		#endregion

		lanBroadcastService.StopBroadCasting();
		lanBroadcastService.StopAllCoroutines();

		GameCenterMultiplayerManager.matchmakerFoundMatch -= OnMatchmakerFoundMatch;
		GameCenterMultiplayerManager.matchmakerWasCancelled -= OnMatchmakerCancelled;
		GameCenterMultiplayerManager.inviteRequestWasReceived -= OnInviteRequestWasReceived;
		GameCenterMultiplayerManager.playerConnected -= OnPlayerConnectedGC;
		GameCenterMultiplayerManager.playerDisconnected -= OnPlayerDisconnectedGC;
		GameCenterManager.playerAuthenticated -= OnPlayerAuthenticated;
		GameCenterManager.scoresLoaded -= OnScoresReceived;

		// Unity's bool test on an object skips buttons that are unassigned or already destroyed.
		if(buttonLocalVersus)
			buttonLocalVersus.clicked -= OnButtonLocalVersusClicked;
		
		if(buttonLocalCoop)
			buttonLocalCoop.clicked -= OnButtonLocalCoopClicked;
		
		if(buttonBackLocalModeMenu)
			buttonBackLocalModeMenu.clicked -= OnButtonBackLocalModeMenuClicked;
		
		if(buttonOnlineVersus)
			buttonOnlineVersus.clicked -= OnButtonOnlineVersusClicked;
		
		if(buttonOnlineCoop)
			buttonOnlineCoop.clicked -= OnButtonOnlineCoopClicked;
		
		if(buttonBackOnlineModeMenu)
			buttonBackOnlineModeMenu.clicked -= OnButtonBackOnlineModeMenuClicked;
	}

	#region Buttons OnClicked
	private void OnButtonBackOnlineModeMenuClicked(object sender, System.EventArgs e)
	{
		ShowOnlineModeMenu(false);
		ShowMainMenu(true);
	}
	
	private void OnButtonOnlineCoopClicked(object sender, System.EventArgs e)
	{
		CancelProgrammaticRequest();
		PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPOnline;
		OnButtonOnlineMultiplayerClicked(null, null);
	}
	
	private void OnButtonOnlineVersusClicked(object sender, System.EventArgs e)
	{
		CancelProgrammaticRequest();
		PrefsWriter.PlayMode = PlayMode.MultiplayerVSOnline;
		OnButtonOnlineMultiplayerClicked(null, null);
	}
	
	private void OnButtonBackLocalModeMenuClicked(object sender, System.EventArgs e)
	{
		ShowLocalModeMenu(false);
		ShowMainMenu(true);
	}
	
	/// <summary>
	/// The two local modes share one handler and differ only in the stored play mode.
	/// </summary>
	private void OnButtonLocalCoopClicked(object sender, System.EventArgs e)
	{
		PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPLocal;
		OnButtonLocalMultiplayerClicked(sender, e);
	}
	
	private void OnButtonLocalVersusClicked(object sender, System.EventArgs e)
	{
		PrefsWriter.PlayMode = PlayMode.MultiplayerVSLocal;
		OnButtonLocalMultiplayerClicked(sender, e);
	}
	
	private void OnButtonMoreGamesChinaMobilePressed(object sender, EventArgs eventArgs)
	{
		CmBillingAndroid.Instance.MoreGames();
	}

	#endregion
}
