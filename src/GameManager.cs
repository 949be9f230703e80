/*
 * Runs the match lifecycle for a networked arena game on Photon. It joins or creates the room,
 * spawns the local player, and, on the master client, spawns loot and waits for enough players. It
 * then drives a two-event start handshake: a countdown event, followed by an event carrying the
 * shared start time and game mode. Late joiners read the start time from the room properties
 * instead. Once the round timer runs out, or the tournament window closes, it shows the finish
 * screens, posts results to the web API and leaves the room. Pickups are spawned and despawned
 * only on the master client; other clients forward their requests by RPC.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using Photon.Realtime;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class GameManager : MonoBehaviourPunCallbacks, IOnEventCallback
{
    public Transform SpawnPositionsParent;
    /// <summary>
    /// Filled in Awake from the direct children of SpawnPositionsParent, in hierarchy order;
    /// indexed by customPlayerId and by the spawn searches.
    /// </summary>
    Transform[] SpawnPositions;
    public LootItemScriptableObject[] loots;

    public Transform LootSpawnPointsParent;
    LootSpawner[] LootSpawnPoints;

    [Header("Default Loots")]
    public List<InventoryEntry> DeathmatchDefaultInventory;

    /// <summary>
    /// Indexes by customPlayerId, which KickstartGame sets to the number of players found before
    /// this client spawned.
    /// </summary>
    public Transform MySpawnPoint
    {
        get
        {
            return SpawnPositions[customPlayerId];
        }
    }
    /// <summary>
    /// Returns the first spawn point whose nearest player is more than 5 units away, or null if
    /// every point has someone closer. With no players, the 1000 seed is never lowered, so the
    /// first spawn point is returned.
    /// </summary>
    public Transform getFreeSpawnPoint()
    {
        PlayerNetwork[] _players = FindObjectsOfType<PlayerNetwork>();
        foreach (Transform t in SpawnPositions)
        {
            float closestDistance = 1000;
            foreach (PlayerNetwork _player in _players)
            {
                float dist = Vector3.Distance(_player.transform.position, t.position);
                if (dist < closestDistance)
                    closestDistance = dist;
                
            }
            if(closestDistance > 5)
            {
                return t;
            }
        }
        return null;
    }

    double m_startTime;
    /// <summary>
    /// Setting this also pushes the new start time and round length to the UI timer, so the
    /// BeginGameModeCode handler and ResumeAlreadyStartedMatch update the display just by assigning
    /// it.
    /// </summary>
    public double StartTime
    {
        get { return m_startTime; }
        set
        {
            m_startTime = value;
            UIManager.instance.SetTimer(value, DeathmatchRoundLength);
        }
    }

    public int DeathmatchRoundLength = 600;
    public int DeathmtachRoundCountdown = 5;
    public int TDM_MinPlayers = 4;

    bool testingMode;
    public static string partyId;
    public static List<string> partyMembers= new List<string>();
    public static string RoomName;
    public static GameManager instance;
    public static PlayerController localPlayer;

    /// <summary>
    /// Cleared while a tournament is still waiting to start and set again once play begins;
    /// ResetStatics restores it before a scene reload.
    /// </summary>
    public static bool isInit = true;
    List<GameObject> m_loots = new List<GameObject>();

    /// <summary>
    /// Static so it survives scene loads; the BeginGameModeCode event overwrites it with the master
    /// client's value.
    /// </summary>
    public static string desiredGameMode = GameModes.Deathmatch.ToString();
    public static bool tournamentMode = false;

    public float minPlayerSpawnBetweenDist = 2f;
    public int DeathmatchMinPlayerCount = 1;
    bool isFinished;

    bool waitingForTourneyToStart = false;
    bool tourneyEnded = false;


    private void Awake()
    {
        // Offline start: connect here, and OnConnectedToMaster joins the "tester" room instead of
        // RoomName.
        if (!PhotonNetwork.IsConnected)
        {
            testingMode = true;
            PhotonNetwork.ConnectUsingSettings();
        }

        instance = this;

        // lool spawn points
        LootSpawnPoints = LootSpawnPointsParent.GetComponentsInChildren<LootSpawner>();

        // player spawningpoints
        SpawnPositions = new Transform[SpawnPositionsParent.childCount];
        for (int i = 0; i < SpawnPositionsParent.childCount; i++)
        {
            SpawnPositions[i] = SpawnPositionsParent.GetChild(i);
        }
        
    }
    
    /// <summary>
    /// Statics outlive the scene, so these are cleared before reloading; otherwise instance and
    /// localPlayer would still point at destroyed objects.
    /// </summary>
    void ResetStatics()
    {
        isInit = true;
        instance = null;
        localPlayer = null;
        
    }

    // Start is called before the first frame update
    void Start()
    {
        if(tournamentMode)
            UIManager.instance.ToggleTimerPanel(true);

        // In testing mode the connection is still pending, so joining here would fail;
        // OnConnectedToMaster handles the join instead.
        if (testingMode)
            return;

        RoomOptions ro = new RoomOptions();
        ro.IsOpen = true;
        ro.IsVisible = true;
        ro.MaxPlayers = 8;

        PhotonNetwork.JoinOrCreateRoom(RoomName, ro, TypedLobby.Default);
    }

    /// <summary>
    /// Time left until tournamentEndTime, which this code treats as the moment play opens.
    /// </summary>
    TimeSpan tourneyWaitTime {
        get{
            return UserDataManager.instance.tournamentEndTime - UserDataManager.instance.GetAccurateTime;
        } }
    /// <summary>
    /// Play runs for ten minutes after tournamentEndTime. For example, three minutes past that time
    /// this gives 420 seconds.
    /// </summary>
    TimeSpan tourneyEndTime
    {
        get
        {
            return UserDataManager.instance.tournamentEndTime - UserDataManager.instance.GetAccurateTime + new TimeSpan(0,10,0);
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (tournamentMode)
        {
            // Before the opening time, the UI counts down to it and isInit stays false.
            if(UserDataManager.instance.GetAccurateTime < UserDataManager.instance.tournamentEndTime)
            {
                isInit = false;
                double waitTime = tourneyWaitTime.TotalSeconds;
                UIManager.instance.SetTimer(waitTime);

                UIManager.instance.tournamentWaitingText.SetActive(true);

                waitingForTourneyToStart = true;
            }
            else
            {
                isInit = true;
                // The flag makes OnTourneyStarted fire once, on the first frame after the opening
                // time, and only if this client saw the waiting phase.
                if(waitingForTourneyToStart)
                {
                    OnTourneyStarted();
                    waitingForTourneyToStart = false;
                }
                UIManager.instance.tournamentWaitingText.SetActive(false);
                UIManager.instance.SetTimer(tourneyEndTime.TotalSeconds);

                // tourneyEnded keeps OnTourneyEnded to a single call, but the cursor keeps being
                // unlocked every frame after that.
                if (tourneyEndTime.TotalSeconds <= 0)
                {
                    if (!tourneyEnded)
                    {
                        tourneyEnded = true;
                        OnTourneyEnded();
                    }
                    Cursor.lockState = CursorLockMode.None;
                    Cursor.visible = true;
                }
            }
        }
        else if (m_startTime > 0 && !isFinished)
        {
            // Runs only after StartTime has been set above zero. isFinished makes FinishRound fire
            // once when the clamped timer reaches zero.
            UIManager.instance.SetTimer(Mathf.Max(timer, 0));
            if (timer <= 0)
            {
                isFinished = true;
                FinishRound();
            }
        }

        
    }
    /// <summary>
    /// Only the master client starts orb spawning, because the spawned orbs are networked.
    /// </summary>
    void OnTourneyStarted()
    {
        isInit = true;
        UIManager.SetStatusText("");
        if (PhotonNetwork.IsMasterClient)
            OrbsManager.instance.StartSpawning();

        InventoryManager.ResetStocks(); // the spawn gave the default loadout already; Respawn gives it again
        PlayerNetwork.localPlayer.Respawn();

    }
    
    /// <summary>
    /// Shows the tournament results and then leaves the room through OnMatchEnd.
    /// </summary>
    void OnTourneyEnded()
    {
        TournamentEndScreen.Show();
        UIManager.instance.ToggleTimerPanel(false);
        OnMatchEnd();

    }

    public override void OnConnectedToMaster()
    {
        Debug.Log($"Connected! isTest:{testingMode}");
        base.OnConnectedToMaster();
        if (testingMode)
        {
            RoomOptions ro = new RoomOptions();
            ro.IsOpen = true;
            ro.IsVisible = true;

            PhotonNetwork.JoinOrCreateRoom("tester", ro, TypedLobby.Default);
        }
    }

    /// <summary>
    /// KickstartGame runs as a coroutine because it polls for players and waits across frames.
    /// </summary>
    public override void OnJoinedRoom()
    {
        base.OnJoinedRoom();

        StartCoroutine(KickstartGame());

        UIManager.instance.loadingPanel.SetActive(false);
    }

    

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        base.OnPlayerEnteredRoom(newPlayer);
        KillLogManager.instance.AddNewItem(newPlayer.NickName + " joined", Color.green);
        GameSounds.PlayNewPlayerSFX();
    }
    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        base.OnPlayerLeftRoom(otherPlayer);
        KillLogManager.instance.AddNewItem(otherPlayer.NickName + " left", Color.yellow);
    }


    /// <summary>
    /// Called from KickstartGame only on the master client. It replaces the tracking list, then
    /// rolls one loot group per spawn point.
    /// </summary>
    void SpawnLoots()
    {
        Debug.Log("Spawning Loots");
        m_loots = new List<GameObject>();

        foreach (LootSpawner l in LootSpawnPoints)
        {
            SpawnItem(l);
        }
    }

    /// <summary>
    /// The master instantiates the item directly. Other clients send the request to all clients,
    /// but only the master acts on it. Items made here are not added to m_loots, so DespawnPickup
    /// treats them as untracked.
    /// </summary>
    public void SpawnCustomLoot(string item, Vector3 point, int count)
    {
        if (PhotonNetwork.IsMasterClient)
        {
            var itemview = PhotonNetwork.Instantiate(item, point, Quaternion.identity, 0);
            itemview.GetComponent<PickupItem>().SetCount(count);
        } else
            photonView.RPC("RpcSpawnCustomLoot", RpcTarget.All, item, point, count);
    }
    [PunRPC]
    void RpcSpawnCustomLoot(string itemName, Vector3 point, int count)
    {
        // Names not found in the loots array are refused before instantiating.
        if (PhotonNetwork.IsMasterClient)
        {
            if (GetLootByName(itemName) == null)
            {
                Debug.LogWarning("Ignoring spawn request for unknown loot: " + itemName);
                return;
            }
            var itemview = PhotonNetwork.Instantiate(itemName, point, Quaternion.identity, 0);
            itemview.GetComponent<PickupItem>().SetCount(count);
        }
    }

    /// <summary>
    /// Picks one weighted group and spawns all of its items in a ring around the spawn point. For
    /// example, with chances 2 and 3, the map holds A→0 and B→2 and the total is 5. A roll of 3.4
    /// then selects B, since it falls between 2 and 5.
    /// </summary>
    public void SpawnItem(LootSpawner spawnPoint)
    {
        float totalW = 0;
        Dictionary<LootGroup, float> dic = new Dictionary<LootGroup, float>();
        foreach (LootGroup l in spawnPoint.groups)
        {
            dic.Add(l, totalW);
            totalW += l.chance;
        }

        float rng = Random.Range(0, totalW);
        float angleOffset = 0;
        
        foreach (var pair in dic)
        {
            // Both bounds are strict, so a roll landing exactly on a group's lower bound spawns
            // nothing.
            if (rng > pair.Value && rng < pair.Value + pair.Key.chance)
            {
                for (int i = 0; i < pair.Key.loots.Count; i++)
                {
                    // Items are spaced 36 degrees apart on a unit circle. The first sits at about
                    // (0.59, 0, 0.81) from the spawn point, and ten items close the ring.
                    angleOffset += Mathf.PI / 5;

                    float offsetX = Mathf.Sin(angleOffset);
                    float offsetZ = Mathf.Cos(angleOffset);

                    Vector3 point = spawnPoint.transform.position + new Vector3(offsetX, 0, offsetZ);
                    // Created as room objects, so they stay in the room when the master client
                    // leaves.
                    GameObject loot = PhotonNetwork.InstantiateRoomObject(pair.Key.loots[i].spawnableName, point, Quaternion.identity);
                    loot.GetComponent<PickupItem>().spawner = spawnPoint;

                    m_loots.Add(loot);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Master only. Tracked loot is destroyed and its spawner rolls again after 10 seconds.
    /// Untracked loot is destroyed without any respawn.
    /// </summary>
    public void DespawnPickup(GameObject loot, LootSpawner spawner)
    {
        if (!PhotonNetwork.IsMasterClient)
        {
            Debug.LogError("Despawn called from non master client. This should be avoided");
            return;
        }

        if (!m_loots.Contains(loot))
        {
            Debug.Log("Loot item not found, Deleting it anyways");
            PhotonNetwork.Destroy(loot);
            return;
        }

        PhotonNetwork.Destroy(loot);

        if (spawner != null)
            StartCoroutine(Coroutine_AutoSpawn(spawner));
    }

    IEnumerator Coroutine_AutoSpawn(LootSpawner spawner)
    {
        yield return new WaitForSeconds(10);
        
        SpawnItem(spawner);
    }
    IEnumerator Coroutine_AutoEnableLoot(PickupItem item)
    {
        yield return new WaitForSeconds(10);

        item.SetActive(true);
    }

    /// <summary>
    /// Non-master clients forward the request to the master client only, which checks the name
    /// against the loots array.
    /// </summary>
    public void SpawnPickup(string spawnableName, Vector3 point, int count = 1)
    {
        if (PhotonNetwork.IsMasterClient)
        {
            _spawnPickup(spawnableName, point, count);
        }
        else
        {
            photonView.RPC("RpcSpawnPickup", RpcTarget.MasterClient, spawnableName, point, count);
        }
    }
    
    [PunRPC]
    void RpcSpawnPickup(string spawnableName, Vector3 point, int count = 1)
    {
        if (PhotonNetwork.IsMasterClient)
        {
            if (GetLootByName(spawnableName) == null)
            {
                Debug.LogWarning("Ignoring spawn request for unknown loot: " + spawnableName);
                return;
            }
            _spawnPickup(spawnableName, point, count);
        }
    }

    /// <summary>
    /// Room objects created here are added to m_loots, so DespawnPickup respawns their spawner when
    /// they are picked up.
    /// </summary>
    void _spawnPickup(string spawnableName, Vector3 point, int count = 1)
    {
        GameObject loot = PhotonNetwork.InstantiateRoomObject(spawnableName, point, Quaternion.identity);
        loot.GetComponent<PickupItem>().SetCount(count);
        m_loots.Add(loot);
    }

    /// <summary>
    /// Seconds left in the round, using Photon's shared clock. For example, a 600-second round that
    /// started 250 seconds ago gives 350; the value goes negative once the round is over.
    /// </summary>
    float timer
    {
        get
        {
            return DeathmatchRoundLength - (float)(PhotonNetwork.Time - StartTime);
        }
    }

    /// <summary>
    /// Only the master client records the session, while every client submits its own kills, deaths
    /// and assists.
    /// </summary>
    public void FinishRound()
    {
        if (desiredGameMode == GameModes.Deathmatch.ToString())
            FinishDeathmatch();
        else if (desiredGameMode == GameModes.TeamDeathmatch.ToString())
            FinishTeamdeathmatch();

        if(PhotonNetwork.IsMasterClient)
            StartCoroutine(Coroutine_SubmitSession());

        StartCoroutine(Coroutine_SubmitLeaderboard());

        OnMatchEnd();

    }

    

    /// <summary>
    /// Frees the cursor and pauses the camera so the finish screen can be used, then leaves the
    /// Photon room.
    /// </summary>
    void OnMatchEnd()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        CameraFollow.Pause();

        PhotonNetwork.LeaveRoom();
    }

    IEnumerator Coroutine_SubmitLeaderboard()
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", UserDataManager.instance.UserID);
        form.AddField("game_mode", desiredGameMode);
        form.AddField("kills", PlayerNetwork.localPlayer.kills);
        form.AddField("deaths", PlayerNetwork.localPlayer.deaths);
        form.AddField("assists", PlayerNetwork.localPlayer.assists);

        using WWW req = new WWW(UserDataManager.GetApiUrl("set_user_leaderboard"), form);
        yield return req;
        Debug.Log("Leaderboard submission response: " + req.text);
    }

    /// <summary>
    /// rank is the local player's index in Leaderboard.list, or the list length if the player is
    /// not found. The winner is always taken from index 0.
    /// </summary>
    void FinishDeathmatch()
    {
        int rank = 0;
        for (rank = 0; rank < Leaderboard.list.Length; rank++)
            if (Leaderboard.list[rank] == localPlayer.playerNetwork)
                break;

        if (desiredGameMode == GameModes.Deathmatch.ToString())
            UIManager.ShowDeathmatchFinishScreen(rank, Leaderboard.list[0].username);
    }
    void FinishTeamdeathmatch()
    {
        // Strictly greater scores replace the current best, so ties keep the team seen first. If
        // no team scores above zero, the winner key stays an empty string.
        KeyValuePair<string, int> maxScore = new KeyValuePair<string, int>("", 0);

        foreach (var pair in LeaderboardTDM.unsortedTeamScores)
        {
            if (pair.Value > maxScore.Value)
                maxScore = pair;
        }

        if (desiredGameMode == GameModes.TeamDeathmatch.ToString())
            UIManager.ShowTDMFinishScreen(maxScore.Key);
    }
    /// <summary>
    /// Clears the statics before reloading the current scene; PlayAgain reloads immediately without
    /// clearing them.
    /// </summary>
    IEnumerator PlayAgainInTen()
    {
        yield return new WaitForSeconds(10);
        ResetStatics();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void PlayAgain()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }


    /// <summary>
    /// Runs only on the master client. It posts the champion, the master's name, the room's uuid
    /// and the player list, then increments the match count for the submitting user.
    /// </summary>
    IEnumerator Coroutine_SubmitSession()
    {
        WWWForm form = new WWWForm();
        form.AddField("champion", Leaderboard.list[0].username);
        form.AddField("master_client", localPlayer.playerNetwork.username);

        string code = PhotonNetwork.CurrentRoom.CustomProperties["uuid"].ToString();
        form.AddField("match_code", code);

        // Each name is followed by a comma, so two players give "a,b,".
        string players = "";
        foreach (PlayerNetwork p in Leaderboard.list)
        {
            players += p.username + ",";
        }
        form.AddField("players", players);

        using WWW req = new WWW(UserDataManager.GetApiUrl("add_session"), form);
        yield return req;

        Debug.Log("Session record add response: " + req.text);

        WWWForm form2 = new WWWForm();
        form2.AddField("username", UserDataManager.instance.Username);
        using WWW req2 = new WWW(UserDataManager.GetApiUrl("add_match_count"), form2);
        yield return req2;
    }

    /// <summary>
    /// Returns the first spawn point with no player within minPlayerSpawnBetweenDist. If every
    /// point is occupied, it falls back to a random spawn point.
    /// </summary>
    public Transform GetRandomSpawnPoint()
    {
        Transform nextSpawn = SpawnPositions[0];
        PlayerNetwork[] players = FindObjectsOfType<PlayerNetwork>();
        for (int i = 0; i < SpawnPositions.Length; i++)
        {
            bool isOccupied = false;
            for (int l = 0; l < players.Length; l++)
            {
                if(Vector3.Distance(SpawnPositions[i].position, players[l].transform.position) < minPlayerSpawnBetweenDist)
                {
                    isOccupied = true;
                    break;
                }
            }

            if (!isOccupied)
                return SpawnPositions[i];
        }
        return SpawnPositions[Random.Range(0, SpawnPositions.Length)];
    }
    /// <summary>
    /// Polls about every 0.1 seconds, up to six times, for replicated players to appear. It
    /// continues anyway if none are found.
    /// </summary>
    IEnumerator KickstartGame()
    {
        PlayerNetwork[] players = FindObjectsOfType<PlayerNetwork>();
        int iterations = 0;
        while (players.Length == 0)
        {
            players = FindObjectsOfType<PlayerNetwork>();
            yield return new WaitForSeconds(0.1f);
            iterations++;

            if (iterations > 5)
            {
                break;
            }
        }

        // The count of players already present picks this client's spawn index, so the first
        // player uses index 0 and the next uses index 1.
        customPlayerId = players.Length;

        // spawn player
        localPlayer = PhotonNetwork.Instantiate("Player", SpawnPositions[customPlayerId].position, Quaternion.identity).GetComponentInChildren<PlayerController>();
        UIManager.instance.RoundLength = DeathmatchRoundLength;

        localPlayer.GetComponent<PlayerNetwork>().AutoAssignParty();
        // A start_time room property means the match is already running, so this client resumes it
        // rather than waiting for the start events.
        if (PhotonNetwork.CurrentRoom.CustomProperties.ContainsKey("start_time"))
        {
            yield return null; // the spawned player's Start sets PlayerController.localPlayer first
            ResumeAlreadyStartedMatch((double)PhotonNetwork.CurrentRoom.CustomProperties["start_time"]);
        }
        else if(PhotonNetwork.IsMasterClient)
        {
            SpawnLoots();
            UIManager.WaitingForPlayers();
            // Team Deathmatch waits for TDM_MinPlayers; every other mode waits for
            // DeathmatchMinPlayerCount.
            while (PhotonNetwork.CurrentRoom.PlayerCount < (desiredGameMode == GameModes.TeamDeathmatch.ToString() ? TDM_MinPlayers : DeathmatchMinPlayerCount))
                yield return new WaitForSeconds(0.5f);

            // start game
            Hashtable ht = new Hashtable();
            // Stored in the room properties so that Coroutine_SubmitSession can send it as the
            // match code.
            ht.Add("uuid", Helpers.GetRandomCode(8));

            PhotonNetwork.CurrentRoom.SetCustomProperties(ht);
            // Tournament matches skip the countdown event and start through the tournament clock
            // in Update instead.
            if (!tournamentMode)
                PhotonNetwork.RaiseEvent(GameStartEventCode, null, new RaiseEventOptions { Receivers = ReceiverGroup.All }, SendOptions.SendReliable);
        }
    }

    /// <summary>
    /// Linear search by spawnableName over the instance's loots array; returns null when no entry
    /// matches.
    /// </summary>
    public static LootItemScriptableObject GetLootByName(string spawnableName)
    {
        foreach(LootItemScriptableObject loot in instance.loots)
        {
            if (loot.spawnableName == spawnableName)
                return loot;
        }

        return null;
    }
    Hashtable CustomData;
    int customPlayerId = 0;

    #region Photon

    public const byte GameStartEventCode = 1;
    public const byte BeginGameModeCode = 2;
    /// <summary>
    /// Registers for raised events so that OnEvent receives GameStartEventCode and
    /// BeginGameModeCode.
    /// </summary>
    private void OnEnable()
    {
        PhotonNetwork.AddCallbackTarget(this);
    }
    

    private void OnDisable()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
    }

    /// <summary>
    /// GameStartEventCode starts the local countdown. BeginGameModeCode carries [start time, mode]
    /// from the master client and starts the round on every client.
    /// </summary>
    public void OnEvent(EventData photonEvent)
    {
        byte eventCode = photonEvent.Code;
        if (eventCode == GameStartEventCode)
        {
            StartCoroutine(BeginStartTimer());
        }
        else if(eventCode == BeginGameModeCode)
        {
            isInit = true;

            object[] data = (object[])photonEvent.CustomData;

            StartTime = (double)data[0];
            desiredGameMode = data[1].ToString();

            Debug.Log("Starting game");

            if (PhotonNetwork.IsMasterClient)
            {
                // The room is closed to new joiners halfway through the round, for example after
                // 300 seconds of a 600-second round.
                StartCoroutine(HideRoomIn(DeathmatchRoundLength / 2f));
                OrbsManager.instance.StartSpawning();

                var customProps = PhotonNetwork.CurrentRoom.CustomProperties;
                // Saved so that clients joining later can take the ResumeAlreadyStartedMatch path
                // in KickstartGame.
                customProps.Add("start_time", StartTime);
                PhotonNetwork.CurrentRoom.SetCustomProperties(customProps);
            }

            // Stocks are cleared before the default loadout is handed out, so players start the
            // round with only that loadout.
            InventoryManager.ResetStocks();

            if(desiredGameMode == GameModes.Deathmatch.ToString() || desiredGameMode == GameModes.TeamDeathmatch.ToString())
                InventoryManager.instance.GiveDefaultLoots(DeathmatchDefaultInventory);

            localPlayer.transform.position = SpawnPositions[customPlayerId].position;
        }
    }
    /// <summary>
    /// Mirrors the BeginGameModeCode handler for a late joiner, but uses the start time read from
    /// the room properties.
    /// </summary>
    public void ResumeAlreadyStartedMatch(double startTime)
    {
        isInit = true;

        StartTime = startTime;

        InventoryManager.ResetStocks();

        if (desiredGameMode == GameModes.Deathmatch.ToString() || desiredGameMode == GameModes.TeamDeathmatch.ToString())
            InventoryManager.instance.GiveDefaultLoots(DeathmatchDefaultInventory);

        localPlayer.transform.position = SpawnPositions[customPlayerId].position;
    }

    IEnumerator HideRoomIn(float length)
    {
        yield return new WaitForSeconds(length);
        Debug.Log("Hiding this room");
        PhotonNetwork.CurrentRoom.IsOpen = false;
    }

    /// <summary>
    /// Counts down in real time, one second per step. Afterwards only the master client raises
    /// BeginGameModeCode, with its current Photon time as the shared start.
    /// </summary>
    IEnumerator BeginStartTimer()
    {
        for (int i = DeathmtachRoundCountdown; i > 0; i--)
        {
            UIManager.SetStatusText("Starting game in " + i.ToString());
            yield return new WaitForSecondsRealtime(1);
        }

        UIManager.SetStatusText("");

        if (PhotonNetwork.IsMasterClient)
        {
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonNetwork.RaiseEvent(BeginGameModeCode, new object[] { PhotonNetwork.Time ,desiredGameMode}, raiseEventOptions, SendOptions.SendReliable);

        }

    }

    #endregion
}
