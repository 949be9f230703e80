/*
 * Runs the pre-match lobby menu on Photon PUN. After connecting, it joins the lobby and then a
 * personal room named from the user's display name and ID, which is the party room that invited
 * friends join. Room list updates are cached in the static RoomList, and a coroutine scans that
 * list once a second for a room of the selected mode with enough free slots for the whole party.
 * Start, cancel, matched-room and mode-change actions are raised as events to every client,
 * including the sender, and OnEvent applies them. After a room is left, OnJoinedLobby uses
 * queuedRoomname to choose between joining another room and loading the match scene.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Security.Permissions;
using Photon.Pun;
using Photon.Realtime;
using System;
using Random = UnityEngine.Random;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using UnityEngine.UI;


public class MainMenu : MonoBehaviourPunCallbacks, IOnEventCallback
{
    /// <summary>
    /// These event codes are shared by every client in the room and OnEvent switches on them, so
    /// each value must stay distinct from the other codes this room raises.
    /// </summary>
    public const byte MatchmadeEventCode = 1;
    public const byte StartMatchmakeEventCode = 2;
    public const byte StopMatchmakeEventCode = 3;
    public const byte ChangeGameModeEventCode = 4;

    /// <summary>
    /// ReceiverGroup.All delivers an event to its sender too. The master's own click therefore
    /// reaches StartMatchmaking, CancelMatchmaking or LoadGame through OnEvent, exactly as it does
    /// on guests.
    /// </summary>
    private RaiseEventOptions EveryoneRaiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
    public GameObject[] panels;

    public TMP_Text usernameTxt;
    public TMP_Text xpTxt;
    public TMP_Text vcTxt;
    public TMP_Text phpTxt;

    public Button btnPlay;
    public Button btnCancel;

    public Transform InviteListParent;
    public GameObject InviteListItemPrefab;

    public GameObject[] LobbyPlayerObjects;
    public TMP_Text[] LobbyPlayerNameTexts;

    public ComboSelection GameModeSelector;

    /// <summary>
    /// Built in Start as DisplayName#UserID, for example "Player#42". isHost and UpdateLobbyPlayers
    /// compare CurrentRoom.Name against it to tell the personal room from a friend's room.
    /// </summary>
    public string myRoomname;
    public GameObject loadingPanel;
    /// <summary>
    /// Read by OnJoinedLobby after a leave. An empty string means join nothing, a room name means
    /// join or create that room, and GAME_READY means load the match scene instead.
    /// </summary>
    private string queuedRoomname;

    public GameObject newFriendNotification;

    /// <summary>
    /// Static so the matchmaking coroutine can read the latest list; it stays empty until the first
    /// room list update arrives.
    /// </summary>
    public static List<RoomInfo> RoomList = new List<RoomInfo>();



    #region Photon callbacks

    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        base.OnRoomListUpdate(roomList);


        // Photon reports only rooms that changed, so each entry replaces any cached room of the
        // same name, and entries flagged RemovedFromList are dropped without being re-added.
        // Example: a cache of {a, b} with the update {b removed, c} becomes {a, c}.
        foreach (RoomInfo room in roomList)
        {
            RoomList.RemoveAll(r => r.Name == room.Name);
            if (!room.RemovedFromList) RoomList.Add(room);
        }
        Debug.Log(string.Format("{0} rooms available", RoomList.Count));
    }



    public override void OnConnectedToMaster()
    {
        base.OnConnectedToMaster();
        Debug.Log("Connected to photon");
        // Joining the lobby makes OnJoinedLobby run next, and that callback joins the queued room.
        PhotonNetwork.JoinLobby();

        PhotonNetwork.LocalPlayer.NickName = UserDataManager.instance.DisplayName;
    }

    public override void OnJoinedLobby()
    {
        base.OnJoinedLobby();
        // Rooms cached before this lobby join are discarded, so matchmaking only sees rooms
        // reported by later OnRoomListUpdate calls.
        RoomList.Clear();
        PhotonNetwork.LocalPlayer.NickName = UserDataManager.instance.DisplayName;

        // LoadGame and LoadCustomGame set GAME_READY before leaving the party room. They store
        // GameManager.RoomName and desiredGameMode at that point, and only the log line reads them
        // here.
        if (queuedRoomname == "GAME_READY")
        {
            Debug.Log("Loading new match, roomname:" + GameManager.RoomName + ", mode:" + GameManager.desiredGameMode);
            LoadingScreen.LoadLevel("SampleScene");
        }
        else
            JoinQueuedRoom();
    }


    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        base.OnPlayerEnteredRoom(newPlayer);
        UpdateLobbyPlayers();
    }

    
    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        base.OnPlayerLeftRoom(otherPlayer);
        UpdateLobbyPlayers();
    }
    public override void OnJoinedRoom()
    {
        base.OnJoinedRoom();


        Debug.Log("Connected to new room : " + PhotonNetwork.CurrentRoom.Name);

        // A room that already holds four or more players, counting this client, sends it back
        // toward its own room through JoinAnotherRoom. The lines below still run for the room just
        // joined.
        if (PhotonNetwork.CurrentRoom.PlayerCount > 3)
        {
            Debug.Log("NO room for me!");
            JoinAnotherRoom(myRoomname);
        }



        // The loading panel shown by Start or JoinQueuedRoom stays up until a room has been
        // joined.
        loadingPanel.SetActive(false);
        UpdateLobbyPlayers();

        
    }
    #endregion


    private void Start()
    {
        loadingPanel.SetActive(true);
        DisableLobbyPlayers();

        // Every later step reads UserDataManager.instance, so without it the scene at build index
        // 0 is loaded and setup stops here.
        if (UserDataManager.instance == null)
        {
            SceneManager.LoadScene(0);
            return;
        }

        myRoomname = UserDataManager.instance.DisplayName + "#" + UserDataManager.instance.UserID;
        // Queuing the personal room makes the first OnJoinedLobby join or create it.
        queuedRoomname = myRoomname;


        if (!PhotonNetwork.IsConnected)
        {
            PhotonNetwork.ConnectUsingSettings();
        }
        else
        {
            // When already connected, the client leaves the lobby if it is in one and then joins
            // again, so OnJoinedLobby fires and the queued room gets joined.
            if(PhotonNetwork.InLobby)
                PhotonNetwork.LeaveLobby();
            Debug.Log("Already connected to photon, Joining lobby");
            PhotonNetwork.JoinLobby();

        }


        GameModeSelector.OnSelectedChanged.AddListener(OnSelectedGameModeChanged);

        RefreshUserdata();
        // The = assignment replaces whatever handler was set before, unlike the += used for
        // OnFriendsUpdated on the next line.
        UserDataManager.instance.OnInvitesUpdated = OnInvitesUpdated;
        UserDataManager.instance.OnFriendsUpdated += OnFriendsUpdated;


        btnPlay.onClick.AddListener(PlayClicked);
        btnEnterTournament.onClick.AddListener(PlayTournamentClicked);
        btnCancel.onClick.AddListener(CancelClicked);



        UpdateTournamentUI();
    }

    private void OnFriendsUpdated()
    {
        int notifCount = 0;

        // New Friend Request
        foreach (Friendship friendship in UserDataManager.instance.FriendRequests)
        {
            // Only requests whose receiver is this user are counted, so requests this user sent do
            // not raise the badge.
            if (friendship.receiver_id == UserDataManager.instance.UserID)
                notifCount++;
        }


        if(notifCount > 0)
        {
            newFriendNotification.SetActive(true);
            newFriendNotification.GetComponentInChildren<TMP_Text>().text = notifCount.ToString();
        }
        else
        {
            newFriendNotification.SetActive(false);
        }
    }

    float matchmakingTimer;

    private void Update()
    {
        // btnCancel is visible only between StartMatchmaking and CancelMatchmaking, so the timer
        // counts the seconds spent searching.
        if (btnCancel.gameObject.activeSelf)
        {
            matchmakingTimer += Time.deltaTime;
        }


        // The tournament panel is recomputed every frame, so the countdown and the switch between
        // phases need no other trigger.
        UpdateTournamentUI();
    }

    public string gameModeSelection
    {
        get
        {
            // The lowercased option text is both the mode keyword for UpdateGameMode and part of
            // the matchmaking room prefix. For example, "Team Deathmatch" becomes "team
            // deathmatch".
            return GameModeSelector.SelectedOption.ToLower();
        }
    }

    private void OnSelectedGameModeChanged()
    {
        UpdateGameMode(gameModeSelection);

        // Only the master broadcasts the change. OnEvent skips the master because this method has
        // already applied the change locally.
        if(PhotonNetwork.IsMasterClient)
            PhotonNetwork.RaiseEvent(ChangeGameModeEventCode, gameModeSelection, EveryoneRaiseEventOptions, default(SendOptions));
    }

    private void UpdateGameMode(string val)
    {
        // Text that matches none of the three names falls back to Deathmatch.
        GameModes mode = GameModes.Deathmatch;
        if (val.ToLower() == "deathmatch")
            mode = GameModes.Deathmatch;
        else if (val.ToLower() == "team deathmatch")
            mode = GameModes.TeamDeathmatch;
        else if (val.ToLower() == "battle royale")
            mode = GameModes.BattleRoyale;

        Debug.Log("Set game mode to : " + mode.ToString() + " (" + val + ")");

        // The mode is stored as the enum name, for example "TeamDeathmatch".
        // UpdatePlayBtnInteractability compares against this form.
        GameManager.desiredGameMode = mode.ToString();

        UpdatePlayBtnInteractability();
    }

    void OnInvitesUpdated()
    {

        // GetComponentsInChildren also returns the parent's own Transform, which is skipped here
        // so that only the invite rows are destroyed.
        foreach (Transform t in InviteListParent.GetComponentsInChildren<Transform>())
        {
            if (t != InviteListParent)
                Destroy(t.gameObject);
        }


        for (int i = 0; i < UserDataManager.instance.Invites.Count; i++)
        {
            Invite invite = UserDataManager.instance.Invites[i];
            GameObject listItem = Instantiate(InviteListItemPrefab, InviteListParent);
            // The prefab's children are read by position: child 0 is the label, child 1 is the
            // join button and child 2 is the delete button.
            listItem.transform.GetChild(0).GetComponent<TMP_Text>().text = "Lobby Invite from <color=green>" + invite.host;

            // JOIN BUTTON
            listItem.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => {
                // Because invite is declared inside the loop body, each lambda captures its own
                // invite and not the last one.
                JoinFriendsLobby(invite.host, invite.lobby, invite.id);
            });

            // DELETE BUTTON
            listItem.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() => {
                StartCoroutine(CoroutineDeleteInvite(invite.id));
            });
        }
    }

    void PlayClicked()
    {
        // Only the event is raised here. StartMatchmaking runs when the event reaches every
        // client, this one included.
        PhotonNetwork.RaiseEvent(StartMatchmakeEventCode, "", EveryoneRaiseEventOptions, default(SendOptions));

        GameManager.tournamentMode = false;
    }

    void CancelClicked()
    {
        PhotonNetwork.RaiseEvent(StopMatchmakeEventCode, "", EveryoneRaiseEventOptions, default(SendOptions));
    }

    void JoinFriendsLobby(string hostname, string lobby, int inviteid)
    {
        // The invite is removed locally and on the server before the client moves to the host's
        // room.
        StartCoroutine(CoroutineDeleteInvite(inviteid));
        JoinAnotherRoom(lobby);
    }


    public void JoinAnotherRoom(string roomname)
    {
        // Inside a room the join is deferred: the name is queued, and the leave leads back to
        // OnJoinedLobby, which joins it. Outside a room, JoinRoom is called directly, and unlike
        // JoinOrCreateRoom it does not create the room.
        if (PhotonNetwork.InRoom)
        {
            queuedRoomname = roomname;
            PhotonNetwork.LeaveRoom(true);
        }
        else
            PhotonNetwork.JoinRoom(roomname, null);
    }

    void JoinQueuedRoom()
    {
        loadingPanel.SetActive(true);


        // An empty queue joins nothing. Otherwise the room is joined, or created open and visible
        // with up to eight players. The queue is cleared in both cases, so a later lobby join does
        // not repeat it.
        if (queuedRoomname.Length > 0)
        {
            PhotonNetwork.JoinOrCreateRoom(queuedRoomname, new RoomOptions { IsOpen = true, IsVisible = true, MaxPlayers = 8 }, TypedLobby.Default);
        }

        queuedRoomname = "";
    }

    void DisableLobbyPlayers()
    {
        foreach (GameObject go in LobbyPlayerObjects)
        {
            go.SetActive(false);
        }

        foreach (TMP_Text t in LobbyPlayerNameTexts)
        {
            t.text = "";
        }
    }

    public bool isHost
    {
        get
        {
            return PhotonNetwork.CurrentRoom.Name == myRoomname;
        }
    }

    void UpdateLobbyPlayers()
    {

        // Being alone in someone else's room sends this client back home, unless a match is
        // already loading. Being alone in one's own room is normal and falls through to refresh
        // the slots.
        if (PhotonNetwork.CurrentRoom.PlayerCount <= 1 && PhotonNetwork.CurrentRoom.Name != myRoomname)
        {
            Debug.Log("everyone left, Im going back home");

            if (queuedRoomname == "GAME_READY")
            {
                Debug.Log("Holddd! We going to war!");
            }
            else
                JoinAnotherRoom(myRoomname);
            return;
        }

        // The list is rebuilt on every change. Only the host adds names, so on guests it stays
        // empty.
        GameManager.partyMembers = new List<string>();

        for (int i = 0; i < LobbyPlayerObjects.Length; i++)
        {
            // Slot i shows the i-th other player and hides once the others run out.
            // LobbyPlayerNameTexts must have at least as many entries as LobbyPlayerObjects.
            bool active = i < PhotonNetwork.PlayerListOthers.Length;


            LobbyPlayerObjects[i].SetActive(active);
            LobbyPlayerNameTexts[i].text = active ? PhotonNetwork.PlayerListOthers[i].NickName : "";

            if (active &&isHost)
            {
                GameManager.partyMembers.Add(PhotonNetwork.PlayerListOthers[i].NickName);
            }
        }

        UpdatePlayBtnInteractability();
        // Only the master client can change the mode, because only its changes are broadcast.
        GameModeSelector.SetInteractable(PhotonNetwork.IsMasterClient);


        FriendsManager.instance.OnPlayersChanged();

    }

    void UpdatePlayBtnInteractability()
    {
        // Play is enabled only for the master client, and only while the stored mode is
        // Deathmatch.
        Debug.Log(GameManager.desiredGameMode);

        // DEATHMATCH ONLY
        btnPlay.interactable = PhotonNetwork.IsMasterClient && GameManager.desiredGameMode == GameModes.Deathmatch.ToString();
    }









    IEnumerator CoroutineDeleteInvite(int inviteId)
    {

        // The loop breaks right after Remove, so the foreach never continues over the list it has
        // just modified.
        foreach (Invite invite in UserDataManager.instance.Invites)
        {
            if (invite.id == inviteId)
            {
                UserDataManager.instance.Invites.Remove(invite);
                break;
            }
        }
        // The list is redrawn from the trimmed local copy right away. RefreshInvites reloads it
        // from the server once the delete request completes.
        OnInvitesUpdated();



        WWWForm form = new WWWForm();
        form.AddField("id", inviteId);
        WWW req = new WWW(UserDataManager.GetApiUrl("delete_invite"), form);


        yield return req;
        Debug.Log(req.text);
        UserDataManager.instance.RefreshInvites();
    }
    void RefreshUserdata()
    {
        usernameTxt.text = UserDataManager.instance.DisplayName;
        // The "n0" format adds group separators and drops decimals, for example 12345 becomes
        // "12,345 XP". The separator character depends on the current culture.
        xpTxt.text = UserDataManager.instance.XP.ToString("n0") +" XP";


        StartCoroutine(CoroutineGetVault());
    }
        
    IEnumerator CoroutineGetVault()
    {
        string url = UserDataManager.GetApiUrl("get_vault");
        WWWForm form = new WWWForm();
        form.AddField("id", UserDataManager.instance.Username);


        WWW req = new WWW(url, form);

        yield return req;
        Debug.Log(UserDataManager.instance.Username+":"+req.text);

        // The response body is parsed as VaultData JSON, and its vc and prehp values fill the two
        // currency labels.
        VaultData data = JsonConvert.DeserializeObject<VaultData>(req.text);
        vcTxt.text = data.vc.ToString() + " VC";
        phpTxt.text = data.prehp.ToString() + " PHP";
    }





    public void ShowGameModes()
    {
        // Only the panel whose GameObject name matches exactly stays active. Every other entry in
        // panels is hidden, and the other Show methods below work the same way.
        foreach (GameObject go in panels)
        {
            go.SetActive(go.name == "GameModes");
        }
    }

    public void ShowMainMenu()
    {
        foreach (GameObject go in panels)
        {
            go.SetActive(go.name == "MainMenu");
        }
    }

    public void ShowOptions()
    {
        foreach (GameObject go in panels)
        {
            go.SetActive(go.name == "Options");
        }
    }

    public void ShowCrosshairOptions()
    {
        foreach (GameObject go in panels)
        {
            go.SetActive(go.name == "CrosshairOptions");
        }
    }






    





    // MAIN MENU FUNCTIONS
    public void StartMatchmaking()
    {
        // Swapping the buttons marks the searching state that Update uses to advance
        // matchmakingTimer.
        btnPlay.gameObject.SetActive(false);
        btnCancel.gameObject.SetActive(true);

        GameModeSelector.SetInteractable(false);

        matchmakingTimer = 0f;

        // The handle is kept so that CancelMatchmaking and LoadGame can stop this coroutine.
        MathcmakeOperation = StartCoroutine(CoroutineMatchmake());
    }

    IEnumerator CoroutineMatchmake()
    {
        // The party's identifier is the name of the room the party currently shares.
        GameManager.partyId = PhotonNetwork.CurrentRoom.Name;

        // Repeats every second until CancelMatchmaking or LoadGame stops it. Each pass re-reads
        // RoomList and the selected mode.
        while (true)
        {

            // The mode text is part of the prefix, for example "game_room_deathmatch", so only
            // rooms of the selected mode match.
            string roomPrefix = "game_room_" + gameModeSelection;


            bool foundRoom = false;

            List<string> foundRooms = new List<string>();

            foreach (RoomInfo room in RoomList)
            {

                Debug.Log(string.Format("roomname : {0}, players: {1}", room.Name, room.PlayerCount));


                // Every matching room is added to foundRooms, full or not, so the fallback below
                // never reuses its name.
                if (room.Name.Contains(roomPrefix))
                {
                    Debug.Log("Is suitable!");
                    foundRooms.Add(room.Name);


                    // Example: MaxPlayers 8 and PlayerCount 5 leave 3 free slots. A party of 3
                    // fits, while a party of 4 skips this room.
                    int remainingSlots = (room.MaxPlayers - room.PlayerCount);
                    int myPartySize = PhotonNetwork.CurrentRoom.PlayerCount;

                    Debug.Log(string.Format("This room has {0} slots left and my party is {1}. Do we fit in?", remainingSlots, myPartySize));

                    // The first fitting room in RoomList order wins.
                    if (remainingSlots >= myPartySize)
                    {
                        OnMatchmade(room.Name);
                        foundRoom = true;
                        break;
                    }
                }
            }



            if (!foundRoom)
            {
                string roomname = "";
                // This picks the lowest free suffix. For example, if game_room_deathmatch#0 and #1
                // are both listed, the name becomes #2. If all 100 suffixes are listed, the loop
                // ends on #99.
                for (int i = 0; i < 100; i++)
                {
                    roomname = roomPrefix + "#" + i.ToString();
                    if (!foundRooms.Contains(roomname))
                    {
                        break;
                    }
                }

                OnMatchmade(roomname);
            }


            // The loop rescans once per second until LoadGame or CancelMatchmaking stops it.
            yield return new WaitForSeconds(1);
        }
    }


    void OnMatchmade(string newRoomname)
    {
        // Every party member runs the search, but only the master announces the result, so the
        // whole party receives a single destination.
        if (!PhotonNetwork.IsMasterClient)
        {
            Debug.Log("Match found but im not the boss");
            return;
        }

        PhotonNetwork.RaiseEvent(MatchmadeEventCode, newRoomname, EveryoneRaiseEventOptions, default(SendOptions));
    }



    public void CancelMatchmaking()
    {
        btnCancel.gameObject.SetActive(false);
        btnPlay.gameObject.SetActive(true);

        GameModeSelector.SetInteractable(true);

        StopCoroutine(MathcmakeOperation);
    }

    void LoadGame(string newRoomname)
    {
        // The marker is set before LeaveRoom, and the leave completes asynchronously.
        // OnJoinedLobby therefore sees GAME_READY, and RoomName is already assigned by the time
        // that callback runs.
        queuedRoomname = "GAME_READY";
        StopCoroutine(MathcmakeOperation);
        PhotonNetwork.LeaveRoom(true);

        GameManager.RoomName = newRoomname;
        Debug.Log("Loading game with new room name " + newRoomname);
    }

    public void LoadCustomGame(string newRoomname, string gameMode)
    {
        // This follows the same marker-and-leave sequence as LoadGame, but it stops no coroutine
        // and sets the mode explicitly.
        queuedRoomname = "GAME_READY";
        PhotonNetwork.LeaveRoom(true);

        GameManager.desiredGameMode = gameMode;
        GameManager.RoomName = newRoomname;
    }

    Coroutine MathcmakeOperation;


    #region Events


    // Photon Events
    void OnEnable()
    {
        // Registration is needed for OnEvent to receive raised events, and OnDisable undoes it.
        PhotonNetwork.AddCallbackTarget(this);
    }

    void OnDisable()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
    }


    public void OnEvent(EventData photonEvent)
    {
        // 1 : Loading room!
        if (photonEvent.Code == MatchmadeEventCode)
        {
            // Every event this menu raises carries a string payload, so the cast matches what the
            // sender put in.
            string roomname = (string)photonEvent.CustomData;

            LoadGame(roomname);
        }

        // 2 : Start Matchmaking
        else if (photonEvent.Code == StartMatchmakeEventCode)
        {
            StartMatchmaking();
        }

        // 3 : Cancel Matchmaking
        else if (photonEvent.Code == StopMatchmakeEventCode)
        {
            CancelMatchmaking();
        }

        // 4 : Game mode changed
        else if (photonEvent.Code == ChangeGameModeEventCode)
        {
            // The master already applied the change in OnSelectedGameModeChanged, so only the
            // other clients update the selector and the stored mode.
            if (!PhotonNetwork.IsMasterClient)
            {
                GameModeSelector.SetValue((string)photonEvent.CustomData);

                UpdateGameMode((string)photonEvent.CustomData);
            }
        }
    }
    #endregion





    #region Tournament UI

    bool isJoinedTournament
    {
        get
        {
            // A ticket value of "-1" means the user holds no ticket for the current tournament.
            return UserDataManager.instance.tournamentData["my_ticket"] != "-1";
        }
    }

    /// <summary>
    /// The final 15 minutes before tournamentEndTime form the entry window, and the time before
    /// that is the signup phase.
    /// </summary>
    private TimeSpan tournamentGracePeriod = new TimeSpan(0, 15, 0);

    TimeSpan tournamentTimeLeft
    {
        get
        {
            // This is negative once tournamentEndTime has passed, and UpdateTournamentUI then
            // hides the panel.
            return UserDataManager.instance.tournamentEndTime - UserDataManager.instance.GetAccurateTime;
        }
    }





    [Header("TournamentUI")]
    public GameObject tournamentPanel;
    public TMP_Text tournamentStatusTxt;
    public TMP_Text tournamentTxt;
    public TMP_Text timeLeftTxt;
    public TMP_Text currentWinnerTxt;
    public Button btnEnterTournament;

    public TimeSpan dateTimeOffset;

    public void UpdateTournamentUI()
    {
        Debug.Log(UserDataManager.instance.GetAccurateTime);
        // The panel is hidden first, so a missing tournament or a finished one leaves it hidden.
        tournamentPanel.SetActive(false);

        if (UserDataManager.instance.tournamentData == null)
            return;

        if (tournamentTimeLeft.TotalSeconds <= 0)
            return;


        tournamentPanel.SetActive(true);
        btnEnterTournament.gameObject.SetActive(true);





        tournamentTxt.text = "'" + UserDataManager.instance.tournamentData["name"] + "'\n begins in";
        timeLeftTxt.text = TimeSpanToText(tournamentTimeLeft);

        // Example: with 40 minutes left, timeTillStart is 25 minutes and the panel shows signup.
        // With 10 minutes left, timeTillStart is -5 minutes and the entry-window branch runs.
        TimeSpan timeTillStart = tournamentTimeLeft - tournamentGracePeriod;

        // UPCOMING
        if (timeTillStart.TotalSeconds > 0)
        {
            tournamentStatusTxt.text = "UPCOMING TOURNAMENT!";

            if (isJoinedTournament)
            {
                btnEnterTournament.GetComponentInChildren<TMP_Text>().text = "You are joined!";
            }
            else
            {
                btnEnterTournament.GetComponentInChildren<TMP_Text>().text = "Take your seat!";
            }

            // A user who already holds a ticket cannot press the button again during signup.
            btnEnterTournament.interactable = !isJoinedTournament;

        }
        else
        {
            // A user without a ticket inside the entry window only sees the missed message, and
            // the button is hidden.
            if(!isJoinedTournament)
            {
                tournamentStatusTxt.text = "You Missed it!";

                tournamentTxt.text = "'" + UserDataManager.instance.tournamentData["name"] + "'\n is now ongoing";
                timeLeftTxt.text = "Better Luck Next Time";

                btnEnterTournament.gameObject.SetActive(false);
                return;
            }

            btnEnterTournament.GetComponentInChildren<TMP_Text>().text = "Enter now!";

            tournamentStatusTxt.text = "STARTING SOON!";
            btnEnterTournament.interactable = true;
        }
    }

    void PlayTournamentClicked()
    {
        if (UserDataManager.instance.tournamentData == null)
            return;

        // Under 15 minutes left, only ticket holders enter, by loading a room named after the
        // tournament with its game mode. Before that, only users without a ticket can request one.
        if (tournamentTimeLeft < tournamentGracePeriod)
        {

            // Must be ticket holder to join tournament
            if (!isJoinedTournament)
                return;

            GameManager.tournamentMode = true;
            UserDataManager.instance.RegisterPlayerOnTournamentLeaderboard();
            LoadCustomGame(UserDataManager.instance.tournamentData["name"], UserDataManager.instance.tournamentData["game_mode"]);
            
            
        }
        else
        {
            if (isJoinedTournament)
                return;

            StartCoroutine(Coroutine_JoinTourney());
        }
    }



    IEnumerator Coroutine_JoinTourney()
    {
        WWWForm form = new WWWForm();
        // The button stays disabled while the request runs, so the same request cannot be sent
        // twice.
        btnEnterTournament.interactable = false;
        
        form.AddField("username", UserDataManager.instance.Username);
        form.AddField("tournament_id", UserDataManager.instance.tournamentData["id"]);
        WWW req = new WWW(UserDataManager.GetApiUrl("join_tournament"), form);

        yield return req;

        // A response body of exactly "0" means success. Any other body is shown as the error text.
        if (req.text == "0")
            MessageBox.ShowMessage("See you in battle field!", "Successfully joined!");
        else
            MessageBox.ShowMessage(req.text, "Error Joining");

        
        // This waits for the tournament data to reload, so isJoinedTournament reflects the new
        // ticket before the UI is redrawn.
        yield return UserDataManager.instance.CoroutineTournamentsCheck();

        btnEnterTournament.interactable = true;
        UpdateTournamentUI();

    }
    
    /// <summary>
    /// Only the largest unit is shown, and seconds are dropped. For example, 2 days 5 hours gives
    /// "2 Days", 3h 20m gives "3 Hours 20 mins", and 45 seconds gives "0 Minutes".
    /// </summary>
    string TimeSpanToText(TimeSpan timeSpan)
    {
        if(timeSpan.Days > 0)
        {
            return timeSpan.Days.ToString() + " Days";
        }
        else if(timeSpan.Hours > 0)
        {
            return string.Format("{0} Hours {1} mins", timeSpan.Hours, timeSpan.Minutes);
        }

        return string.Format("{0} Minutes", timeSpan.Minutes);
    }


    #endregion

}
