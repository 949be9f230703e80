// Jobs 8, 11, 13-16: match lifecycle, damage and rewards, orbs, chat, scoreboard, light switch; and the rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using GameExample;
using Newtonsoft.Json.Linq;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class MatchTests : GameTest
{
    // What a fresh start of the program holds in the game's statics that outlive a scene.
    public MatchTests()
    {
        GameManager.desiredGameMode = nameof(GameModes.Deathmatch);
        GameManager.tournamentMode = false;
        GameManager.isInit = true;
        GameManager.partyId = "";
        GameManager.partyMembers = new List<string>();
        GameManager.localPlayer = null;
        PlayerNetwork.localPlayer = null;
        GameSounds.isBattling = false;
        ChatManager.isTyping = false;
    }

    static string Text(string name) => Find<TMP_Text>(name)?.text;
    static string[] Texts(string list) => Find(list).GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();
    static void NoErrors() { var e = UnexpectedErrors(); Assert.True(e.Length == 0, string.Join("\n", e)); }
    static void Tap(KeyCode key) { Input.PressKey(key); Host.Step(); Input.ReleaseKey(key); Host.Step(); }

    // Logs "tester" (with the given account stats) in through UserDataManager, connects and enters the match as
    // matchmaking does (room name and mode set, SampleScene loaded); returns the status texts shown until the round started.
    List<string> StartMatch(string mode = nameof(GameModes.Deathmatch), int roundLength = 600, int xp = 0, int kills = 0, string[] others = null)
    {
        Api("register", ("username", "tester"), ("password", "secret"));   // id 1, unless the test registered it first
        if (xp + kills > 0) Api("add_user_stats", ("uid", "1"), ("xp", xp.ToString()), ("kills", kills.ToString()), ("deaths", "0"), ("assists", "0"));
        bool ok = false;
        new GameObject("UserDataManager").AddComponent<UserDataManager>().Login("tester", "secret", () => ok = true, e => { });
        PhotonNetwork.ConnectUsingSettings();
        Assert.True(Host.RunUntil(() => ok, 10), "login");
        PhotonNetwork.JoinLobby();
        Assert.True(Host.RunUntil(() => PhotonNetwork.InLobby, 5));
        GameManager.desiredGameMode = mode;
        GameManager.RoomName = "game_room_" + mode + "#1";
        SceneManager.LoadScene(Scenes.Match);
        Host.Step();
        GameManager.instance.DeathmatchRoundLength = roundLength;
        Assert.True(Host.RunUntil(() => PhotonNetwork.InRoom, 5));
        var statuses = new List<string>();
        var joining = new Queue<string>(others ?? new string[0]);
        Assert.True(Host.RunUntil(() =>
        {
            var s = Text("StatusText");
            if (s != statuses.LastOrDefault()) statuses.Add(s);
            // the others join one by one while the match waits for players
            if (s == "Waiting For Players" && joining.Count > 0 && Time.frameCount % 30 == 0) PhotonServer.AddRemotePlayer(joining.Dequeue());
            return GameManager.instance.StartTime > 0 || GameManager.tournamentMode && GameManager.localPlayer != null;   // a tournament starts at its own time
        }, 15), "round start: " + Text("StatusText"));
        Host.Step();
        return statuses;
    }

    // Another player joins; their client instantiates their character at pos and syncs their name.
    static PlayerNetwork Remote(string name, Vector3 pos)
    {
        var player = PhotonServer.AddRemotePlayer(name);
        var pn = PhotonServer.InstantiateRemote(player, "Player", pos, Quaternion.identity).GetComponent<PlayerNetwork>();
        PhotonServer.DeliverRpc(pn.photonView, "RpcSyncName", player, name);
        return pn;
    }

    // What the copy's owner streams: the local player's stream layout with the copy's own kills (and party).
    static void Stream(PlayerNetwork copy, int kills, string party = null)
    {
        var v = (object[])PhotonServer.LastSerialized[PlayerNetwork.localPlayer.photonView.ViewID].Clone();
        v[10] = kills; v[11] = 0; v[12] = 0;
        if (party != null) v[13] = v[14] = party;
        PhotonServer.DeliverSerialize(copy.photonView, v);
    }

    // The shooter's client tells the victim's view that it was hit.
    static void Hit(PlayerNetwork shooter, PlayerNetwork victim, float damage, string part = "Body") =>
        PhotonServer.DeliverRpc(victim.photonView, "RpcOnHit", shooter.photonView.Owner, shooter.photonView.ViewID, damage, victim.transform.position, part);

    static void Teleport(Component c, Vector3 pos) { c.transform.position = pos; Host.RunFor(0.1f); }

    [Fact]
    public void Match_JoinsTheRoom_SpawnsPlayerAndLoot_CountsDown_LogsJoins_FinishesAndSubmitsScores()
    {
        var statuses = StartMatch(roundLength: 8, kills: 2);
        Assert.Equal(new[] { "Connecting", "Waiting For Players", "Starting game in 5", "Starting game in 4", "Starting game in 3", "Starting game in 2", "Starting game in 1", "" }, statuses);
        var room = PhotonNetwork.CurrentRoom;
        Assert.Equal(("game_room_Deathmatch#1", 8), (room.Name, room.MaxPlayers));
        Assert.Equal(8, room.CustomProperties["uuid"].ToString().Length);
        Assert.True(room.CustomProperties.ContainsKey("start_time"));
        Assert.False(Find("LoadingPanel") != null);
        var me = PlayerNetwork.localPlayer;
        Assert.Equal("tester", me.username);
        Assert.True(Vector3.Distance(Find("Spawn0").transform.position, me.transform.position) < 0.5f);
        Assert.Equal("12 / 30", Text("PistolSlotAmount"));
        // Every spawner put down the loots of one of its groups, around it.
        foreach (var spawner in UnityEngine.Object.FindObjectsOfType<LootSpawner>())
        {
            var items = UnityEngine.Object.FindObjectsOfType<PickupItem>().Where(p => p.spawner == spawner).ToList();
            Assert.Contains(spawner.groups, g => g.loots.SequenceEqual(items.Select(p => p.type)));
            Assert.All(items, p => Assert.InRange(Vector3.Distance(p.transform.position, spawner.transform.position), 0.9f, 1.1f));
        }
        Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<OrbPickup>().Length);
        Assert.Equal("00:07", Text("TimerText"));

        var bob = PhotonServer.AddRemotePlayer("Bob");
        Host.Step(2);
        PhotonServer.RemoveRemotePlayer(bob);
        Host.Step(2);
        Assert.Equal(new[] { "Bob joined", "Bob left" }, Texts("KillLogList"));
        Host.RunFor(3);
        Assert.Equal("00:04", Text("TimerText"));

        Assert.True(Host.RunUntil(() => Find("FinishPanel") != null, 6));
        Assert.Equal(("You finished 1st", "Well Played!", "00:00"), (Text("FinishPositionText"), Text("FinishWinnerText"), Text("TimerText")));
        Assert.False(PhotonNetwork.InRoom);
        Assert.True(Host.RunUntil(() => Api("get_last_champ") == "tester", 5));
        Assert.Contains("{\"username\":\"tester\",\"xp\":0,\"kills\":2,\"deaths\":0,\"assists\":0}", Api("get_leaderboard_ingame"));

        Assert.True(UIHost.Click(Find("PlayAgainButton")));
        Host.Step(2);
        Assert.True(Find<UnityEngine.UI.Image>("Fader").color.a > 0.9f);   // the reloaded match fades in from dark
        Assert.True(Host.RunUntil(() => Text("LastChampText") == "Last session Champion: tester", 5));
        Host.RunFor(1.1f);
        Assert.Equal(0f, Find<UnityEngine.UI.Image>("Fader").color.a, 3);
        Assert.Equal("2", Api("add_match_count", ("username", "tester")));   // the session counted one match
        NoErrors();
    }

    [Fact]
    public void Damage_ShotsHitTheShieldFirst_DeathDropsLootAndCreditsTheKiller_RespawnAndKillsEarnXpAndPopups()
    {
        StartMatch(xp: 90);
        var me = PlayerNetwork.localPlayer;
        var cam = Camera.main.transform;
        // Bob stands on the crosshair's line, 10 m past the local player; the pistol (3) fires one body shot at him.
        var ray = Camera.main.ScreenPointToRay(new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f));
        var bob = Remote("Bob", ray.GetPoint(Vector3.Distance(cam.position, me.transform.position) + 10) - new Vector3(0, 1.25f, 0));
        Host.Step(2);
        Tap(KeyCode.Alpha3);
        Input.PressMouse(0); Host.Step(); Input.ReleaseMouse(0);
        Host.RunFor(0.5f);
        Assert.Equal(100, bob.health);
        Assert.InRange(bob.shield, 75, 77);   // 25 for the body, times the pistol's curve at ~10 of 100 m
        Assert.Equal(100 - bob.shield, UnityEngine.Object.FindObjectOfType<DamageNumbersPro.DamageNumber>().number, 3);

        // Bob's client reports his hits on the local player: shield, then health; the last one kills.
        Hit(bob, me, 100);
        Assert.Equal((100f, 0f, "100 / 100"), (me.health, me.shield, Find<UnityEngine.UI.Text>("HealthText").text));
        Assert.Equal(1f, Find<CanvasGroup>("DamageDirection").alpha);
        Hit(bob, me, 60);
        Assert.Equal("40 / 100", Find<UnityEngine.UI.Text>("HealthText").text);
        Host.RunFor(0.5f);
        Assert.True(GameSounds.isBattling);   // shot and got shot within 20 s
        Assert.Contains(Find<AudioSource>("GameSounds").clip.name, new[] { "battle_music_1", "battle_music_2" });
        int pickups = UnityEngine.Object.FindObjectsOfType<PickupItem>().Length;
        Hit(bob, me, 60, "Head");
        Assert.Equal(1, me.deaths);
        Assert.Contains("Bob killed tester", Texts("KillLogList"));
        Host.Step(2);
        Assert.Equal(pickups + 2, UnityEngine.Object.FindObjectsOfType<PickupItem>().Length);   // the pistol and its ammo dropped
        Assert.True(Host.RunUntil(() => me.health == 100, 5));
        Assert.Equal((100f, "12 / 30"), (me.shield, Text("PistolSlotAmount")));

        // Bob's client credits the local player with two kills and an assist: XP popups, level 2, the double-kill popup.
        PhotonServer.DeliverRpc(me.photonView, "RpcGainKill", bob.photonView.Owner, false);
        Host.RunFor(1.5f);
        Assert.Equal(("Level 2", "100"), (Text("LevelText"), Text("XpText")));
        PhotonServer.DeliverRpc(me.photonView, "RpcGainKill", bob.photonView.Owner, true);
        PhotonServer.DeliverRpc(me.photonView, "RpcGainAssist", bob.photonView.Owner);
        Host.RunFor(0.5f);
        Assert.Equal(new[] { "+10 Kill", "+50 Headshot", "+10 Killstreak x2", "+5 Assist" }, Texts("XpPopups"));
        Assert.True(Find<UnityEngine.UI.Image>("KillPopup").color.a > 0);
        Host.RunFor(1.2f);
        Assert.True(Find<UnityEngine.UI.Image>("KillPopup").color.a >= 1);   // the level-up popup's fade-out leaves the double kill's hold alone
        Assert.Equal((2, 1, 165), (me.kills, me.assists, UserDataManager.instance.XP));
        Assert.True(Host.RunUntil(() => Api("login", ("username", "tester"), ("password", "secret")).Contains("\"xp\":165,\"kills\":2,\"deaths\":1,\"assists\":1"), 5));

        // Lethal shots on Bob's copy show here too.
        Hit(me, bob, 200);
        Hit(me, bob, 200);
        Assert.Contains("tester killed Bob", Texts("KillLogList"));
        NoErrors();
    }

    [Fact]
    public void DamageRules_ZoneTimesDistanceCurve_ShieldAbsorbsTheWholeHit_NoneBeforeTheRoundAndPunchesDealTen()
    {
        StartMatch();
        var me = PlayerNetwork.localPlayer;
        var bob = Remote("Bob", new Vector3(0, 0, 20));
        var shooter = new GameObject("Shooter").transform;
        void Shoot(string zone, float dist, bool punch = false)
        {
            var box = bob.transform.Find(zone);
            shooter.position = box.position + new Vector3(0, 0, -dist);
            if (punch) box.GetComponent<HitBox>().OnPunched(me.photonView.ViewID, box.position, shooter);
            else box.GetComponent<HitBox>().OnHit(me.photonView.ViewID, box.position, shooter);
        }
        // Head 50 at 50 of 100 m: the pistol's curve (1 at 0 m, 0.5 at 100 m) gives 0.75.
        Shoot("Head", 50);
        Assert.Equal((100f, 62.5f), (bob.health, bob.shield));
        Shoot("Torso", 0);   // 25
        Shoot("LeftArm", 100);   // 15 * 0.5
        Shoot("Legs", 200);   // 20, the distance clamped at the range: 0.5
        Assert.Equal((100f, 20f), (bob.health, bob.shield));
        Shoot("Head", 0);   // 50 on 20 shield: the rest is lost
        Assert.Equal((100f, 0f), (bob.health, bob.shield));
        Shoot("Torso", 20, punch: true);   // 10 * 0.9
        Assert.Equal(91f, bob.health, 3);
        GameManager.isInit = false;   // a tournament's waiting time
        Shoot("Head", 0);
        Assert.Equal(91f, bob.health, 3);
        NoErrors();
    }

    [Fact]
    public void KillCredit_GoesToTheKiller_WithTheHeadshotFlag_AssistsToOthersWhoDealtMoreThan50()
    {
        StartMatch();
        var me = PlayerNetwork.localPlayer;
        PlayerNetwork bob = Remote("Bob", new Vector3(5, 0, 5)), carl = Remote("Carl", new Vector3(-5, 0, 5)), dave = Remote("Dave", new Vector3(0, 0, 9));
        Hit(carl, me, 51);
        Hit(dave, me, 50);
        Hit(bob, me, 60);
        Hit(bob, me, 200, "Head");
        var credits = PhotonServer.Sent.Where(m => m.Name == "RpcGainKill" || m.Name == "RpcGainAssist").Select(m => m.Name + " " + m.ViewID + " " + string.Join(",", m.Args)).ToArray();
        Assert.Equal(new[] { "RpcGainKill " + bob.photonView.ViewID + " True", "RpcGainAssist " + carl.photonView.ViewID + " " }, credits);
        // The damage book starts over: the next death credits only its killer.
        Host.RunUntil(() => me.health == 100, 6);
        PhotonServer.Sent.Clear();
        Hit(carl, me, 300);
        Hit(carl, me, 300);
        Assert.Equal(new[] { "RpcGainKill" }, PhotonServer.Sent.Where(m => m.Name.StartsWith("RpcGain")).Select(m => m.Name));
        Assert.False((bool)PhotonServer.Sent.Single(m => m.Name == "RpcGainKill").Args[0]);
        NoErrors();
    }

    [Fact]
    public void Orbs_SpawnAtTheAnchors_RefuseAFullPlayer_HealOrShield_AndHideFor5Seconds()
    {
        StartMatch();
        var me = PlayerNetwork.localPlayer;
        var anchors = LocationAnchor.GetLocations("orb").Select(t => t.position).ToList();
        var orbs = UnityEngine.Object.FindObjectsOfType<OrbPickup>();
        Assert.Equal(anchors.OrderBy(p => p.x).ThenBy(p => p.z), orbs.Select(o => o.transform.position).OrderBy(p => p.x).ThenBy(p => p.z));
        var orb = orbs[0];
        Teleport(me, orb.transform.position - Vector3.up);
        Assert.True(orb.gameObject.activeSelf);   // full health and shield
        Teleport(me, Vector3.zero);
        var bob = Remote("Bob", new Vector3(0, 0, 20));
        Hit(bob, me, 100);
        Hit(bob, me, 50);
        Teleport(me, orb.transform.position - Vector3.up);
        Assert.False(orb.gameObject.activeSelf);
        Assert.Equal(orb.orbType == OrbType.Health ? (100f, 0f) : (50f, 50f), (me.health, me.shield));
        Teleport(me, Vector3.zero);
        Host.RunFor(4.5f);
        Assert.False(orb.gameObject.activeSelf);
        Host.RunFor(0.6f);
        Assert.True(orb.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void Chat_EnterTypesToTheParty_ShiftEnterToAll_SendsAndShows_EscapeDiscards_AndACooldownFollows()
    {
        StartMatch();
        var input = Find<TMP_InputField>("ChatInput");
        Tap(KeyCode.Return);
        Assert.True(ChatManager.isTyping && input.interactable);
        Assert.Equal("Party", ((TMP_Text)input.placeholder).text);
        UIHost.TypeText(input, "draft");
        Tap(KeyCode.Escape);
        Assert.False(ChatManager.isTyping);
        Assert.Equal(("", "Press Enter to chat"), (input.text, ((TMP_Text)input.placeholder).text));
        Tap(KeyCode.Escape);   // closes the pause menu the first Escape opened
        Input.PressKey(KeyCode.LeftShift);
        Tap(KeyCode.Return);
        Input.ReleaseKey(KeyCode.LeftShift);
        Assert.Equal("Global", ((TMP_Text)input.placeholder).text);
        UIHost.TypeText(input, "hi <b>all");
        UIHost.PressEnter(input);
        Host.RunFor(0.3f);
        Assert.Equal(new[] { "[Global] <color=green>tester</color>: hi <noparse><</noparse>b>all" }, Texts("ChatMessages"));
        Assert.False(ChatManager.isTyping);
        Tap(KeyCode.Return);
        Assert.False(ChatManager.isTyping);   // 50 frames after a send
        Host.Step(50);
        Tap(KeyCode.Return);
        Assert.True(ChatManager.isTyping);
        Assert.True(UIHost.Click(Find("ChatSendButton")));   // empty: nothing sent
        Host.RunFor(0.3f);
        Assert.Single(Texts("ChatMessages"));
        NoErrors();
    }

    [Theory]
    [InlineData(nameof(GameModes.Deathmatch))]
    [InlineData(nameof(GameModes.TeamDeathmatch))]
    public void ChatRules_PartyMessagesStayInTheParty_ColoursAndTagsBySender(string mode)
    {
        bool team = mode == nameof(GameModes.TeamDeathmatch);
        StartMatch(mode, others: team ? new[] { "A", "B", "C" } : new string[0]);
        var me = PlayerNetwork.localPlayer;
        var bob = Remote("Bob", new Vector3(0, 0, 20));
        // 0.1 s apart, so messages arrive while ChatManager's layout hack has the list switched off.
        void Say(string text, string party, bool isPublic)
        {
            PhotonServer.DeliverRpc(bob.photonView, "RpcSendChat", bob.photonView.Owner, text, "Bob", party, isPublic);
            Host.RunFor(0.1f);
        }
        string other = Helpers.battleTeamNames.First(n => n != me.partyname);
        Say("to my party", me.partyname, false);
        Say("to all", other, true);
        Say("to their party", other, false);
        Say("to all from a mate", me.partyname, true);
        Host.RunFor(0.3f);
        Assert.Equal(team
            ? new[] { " <color=blue>Bob</color>: to my party", "[" + other + "] <color=red>Bob</color>: to all", " <color=blue>Bob</color>: to all from a mate" }
            : new[] { " <color=red>Bob</color>: to all", " <color=blue>Bob</color>: to all from a mate" }, Texts("ChatMessages"));
        NoErrors();
    }

    [Fact]
    public void Scoreboard_ShowsOnTab_GlobalRanksWithLiveStatsOfPlayersInTheMatch()
    {
        foreach (var n in new[] { "tester", "alice", "Robin" }) Assert.Equal("0", Api("register", ("username", n), ("password", "secret")));
        StartMatch();
        Environment.SetEnvironmentVariable("GAME_API_URL", "http://127.0.0.1:1/");   // a fetch of the still empty ranking finds the API out of reach
        Host.RunFor(1.1f);
        Environment.SetEnvironmentVariable("GAME_API_URL", ApiServerFixture.Url);
        Api("set_user_leaderboard", ("uid", "1"), ("game_mode", "Deathmatch"), ("kills", "1"), ("deaths", "1"), ("assists", "1"));
        Api("set_user_leaderboard", ("uid", "2"), ("game_mode", "Deathmatch"), ("kills", "9"), ("deaths", "1"), ("assists", "2"));
        Api("set_user_leaderboard", ("uid", "3"), ("game_mode", "Deathmatch"), ("kills", "5"), ("deaths", "5"), ("assists", "5"));
        var robin = Remote("Robin", new Vector3(0, 0, 20));
        Stream(robin, 7);
        Host.RunFor(1.5f);   // the global ranking is fetched every second until it has rows
        var board = Find<CanvasGroup>("Leaderboard");
        Assert.Equal(0, board.alpha);
        Input.PressKey(KeyCode.Tab);
        Host.RunFor(0.25f);
        Assert.Equal(1, board.alpha, 2);
        string[] Row(int i) => Find("DeathmatchRows").transform.GetChild(i).GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();
        Assert.Equal(new[] { "alice", "9", "1", "2" }, Row(0));
        Assert.Equal(new[] { "Robin", "7", "0", "0" }, Row(1));   // live from the match, not the ranking's 5 1 1
        Assert.Equal(new[] { "tester", "0", "0", "0" }, Row(2));
        Assert.False(Find("DeathmatchRows").transform.GetChild(3).gameObject.activeSelf);
        Assert.False(Find("TeamBoard") != null);
        Input.ReleaseKey(KeyCode.Tab);
        Host.RunFor(0.25f);
        Assert.Equal(0, board.alpha, 2);
        NoErrors();
    }

    [Fact]
    public void Scoreboard_SortsByMostKills_AndTheFinishScreenPlacesTheLocalPlayer()
    {
        StartMatch(roundLength: 12, kills: 2);
        PlayerNetwork bob = Remote("Bob", new Vector3(5, 0, 5)), carl = Remote("Carl", new Vector3(-5, 0, 5));
        Stream(carl, 1);
        Stream(bob, 5);
        Host.RunFor(1);
        Assert.Equal(new[] { "Bob", "tester", "Carl" }, Leaderboard.list.Select(p => p.username));
        Assert.True(Host.RunUntil(() => Find("FinishPanel") != null, 12));
        Assert.Equal(("You finished 2nd", "The Winner is Bob"), (Text("FinishPositionText"), Text("FinishWinnerText")));
        Assert.True(Host.RunUntil(() => Api("get_last_champ") == "Bob", 5));
        NoErrors();
    }

    [Fact]
    public void TeamMatch_WaitsForFourPlayers_ShowsTeamPanelsWithScores_AndFinishesWithTheWinningTeam()
    {
        StartMatch(nameof(GameModes.TeamDeathmatch), roundLength: 12, kills: 3, others: new[] { "A", "B", "C" });
        Assert.Equal(4, PhotonNetwork.CurrentRoom.PlayerCount);   // all three joined before the countdown
        var me = PlayerNetwork.localPlayer;
        var bob = Remote("Bob", new Vector3(5, 0, 5));
        Host.RunFor(4.5f);   // the copies' own party guesses are done; then their owner's stream decides
        string other = Helpers.battleTeamNames.First(n => n != me.partyname);
        Stream(bob, 2, other);
        Host.RunFor(1);
        Assert.True(Find("TeamBoard") != null && Find("DeathmatchBoard") == null);
        var teams = new[] { "Team0", "Team1" }.Select(t => Find(t).transform).ToDictionary(t => t.GetChild(0).GetComponent<TMP_Text>().text);
        Assert.Equal("30", teams[me.partyname].GetChild(1).GetComponent<TMP_Text>().text);
        Assert.Equal("20", teams[other].GetChild(1).GetComponent<TMP_Text>().text);
        Assert.Equal(new[] { "Bob", "2", "0", "0" }, teams[other].GetChild(2).GetChild(0).GetComponentsInChildren<TMP_Text>().Select(t => t.text));
        Assert.False(teams[other].GetChild(2).GetChild(1).gameObject.activeSelf);
        Assert.True(Host.RunUntil(() => Find("FinishPanel") != null, 12));
        Assert.Equal(("", "The Winner is " + me.partyname), (Text("FinishPositionText"), Text("FinishWinnerText")));
        NoErrors();
    }

    [Fact]
    public void Tournament_WaitsForItsStart_TimesItsTenMinutes_AndTheEndScreenRewardsTheWinner()
    {
        Api("register", ("username", "tester"), ("password", "secret"));
        string id = Api("admin/create_tournament", ("name", "Friday Cup"), ("reward", "250"), ("starts_in", "3600"));
        Api("admin/create_tournament", ("name", "Saturday Cup"), ("starts_in", "90000"));
        Assert.Equal("0", Api("join_tournament", ("username", "tester"), ("tournament_id", id)));
        GameManager.tournamentMode = true;
        StartMatch(roundLength: 10);   // a started deathmatch round would close its room at half of it
        var user = UserDataManager.instance;
        Assert.Equal(id, user.tournamentData["id"]);
        // The clock is moved through the server time offset: 8 minutes, 90.95 s, then 80.95 s before the tournament's start.
        void At(double secondsFromStart) { user.serverTimeOffset = user.tournamentEndTime.AddSeconds(secondsFromStart) - DateTime.UtcNow; Host.Step(); }
        At(-480);
        Host.RunFor(11);   // the room stays open for ticket holders who enter later
        Assert.True(PhotonNetwork.CurrentRoom.IsOpen);
        At(-90.95);
        Assert.True(Find("TournamentWaitingText") != null && Find("TimerPanel") != null);
        Assert.Equal("01:30", Text("TimerText"));
        Assert.False(GameManager.isInit);   // no damage while waiting
        At(-80.95);
        Assert.Equal("01:20", Text("TimerText"));

        At(59.05);   // started a minute ago: nine of the ten minutes left
        Assert.Null(Find("TournamentWaitingText"));
        Assert.Equal("09:00", Text("TimerText"));
        Assert.Equal(("", 4), (Text("StatusText"), UnityEngine.Object.FindObjectsOfType<OrbPickup>().Length));
        Assert.True(GameManager.isInit);
        Assert.Equal("12 / 30", Text("PistolSlotAmount"));   // the default loadout, given once
        Host.RunFor(1.5f);   // the scoreboard's list is refreshed

        int vc = JObject.Parse(Api("get_vault", ("id", "tester")))["vc"].Value<int>();
        Api("admin/clock", ("shift", "4300"));   // the server's clock past the end too, for the reward
        At(601);
        var end = Find<CanvasGroup>("TournamentEndScreen");
        Assert.Equal(1, end.alpha);
        Assert.Equal(("#YOU WON!", "You earned <color=green>250</color> VC"), (Text("WonStatusText"), Text("CoinsEarnedText")));
        Assert.Null(Find("TimerPanel"));
        Assert.True(Host.RunUntil(() => JObject.Parse(Api("get_vault", ("id", "tester")))["vc"].Value<int>() == vc + 250, 5));
        Assert.False(PhotonNetwork.InRoom);
        // Back in the main menu, its tournament panel shows the server's next one.
        Assert.True(UIHost.Click(Find("TourneyMainMenuButton")));
        Assert.True(Host.RunUntil(() => !LoadingScreen.loading && Text("TournamentText") == "'Saturday Cup'\n begins in", 15), "tournament panel: " + Text("TournamentText"));
        Assert.True(Find("TVCanvas") == null && Find<GifPlayer>("TVScreen").enabled);   // the ended cup no longer takes the TV
        NoErrors();
    }

    [Fact]
    public void JoiningAStartedRoom_ResumesTheRoundAtItsTimeWithTheDefaultLoadout()
    {
        Api("register", ("username", "tester"), ("password", "secret"));
        bool ok = false;
        new GameObject("UserDataManager").AddComponent<UserDataManager>().Login("tester", "secret", () => ok = true, e => { });
        PhotonNetwork.ConnectUsingSettings();
        Assert.True(Host.RunUntil(() => ok, 10), "login");
        Host.RunFor(31);
        // Bob's match in this room began 30 s ago.
        PhotonServer.CreateRemoteRoom("game_room_Deathmatch#1", 8, new ExitGames.Client.Photon.Hashtable { { "uuid", "abcdefgh" }, { "start_time", PhotonNetwork.Time - 30 } }, "Bob");
        GameManager.RoomName = "game_room_Deathmatch#1";
        SceneManager.LoadScene(Scenes.Match);
        Assert.True(Host.RunUntil(() => GameManager.instance != null && GameManager.instance.StartTime > 0, 10));
        Host.Step();
        Assert.False(PhotonNetwork.IsMasterClient);
        Assert.Equal("09:29", Text("TimerText"));
        Assert.Equal("12 / 30", Text("PistolSlotAmount"));
        // Bob's orbs arrive with their anchor index: the one taken here is hidden by that index, the others stay.
        var orbs = LocationAnchor.GetLocations("orb").Select((t, i) => PhotonServer.InstantiateRemote(PhotonNetwork.CurrentRoom.Players.Values.First(p => !p.IsLocal), "health_orb", t.position, Quaternion.identity, new object[] { i })).ToList();
        OrbsManager.instance.OnPickup(orbs[2].GetComponent<OrbPickup>());
        Assert.Equal(new[] { true, true, false, true }, orbs.Select(o => o.activeSelf));
        NoErrors();
    }

    [Fact]
    public void LightSwitch_PromptsNearby_FFlipsTheRoomPropertyForAll_LightsAndExposureFollow()
    {
        StartMatch();
        var me = PlayerNetwork.localPlayer;
        var exposure = SettingsManager.instance.ExposureSlider;
        float normal = exposure.value = 0.5f;   // the player's own setting stays while the lights do not change
        Host.RunFor(1.1f);
        Assert.Equal(normal, exposure.value);
        Teleport(me, new Vector3(0, 0, 36));
        Host.RunFor(0.7f);
        Assert.Equal("Press F to flip the switch", Text("InteractionText"));
        Tap(KeyCode.F);
        Assert.Equal(false, PhotonNetwork.CurrentRoom.CustomProperties["lights"]);
        Assert.True(Find("LightsOff") != null && Find("LightsOn") == null);
        Assert.Equal(-1.6f, exposure.value);
        Tap(KeyCode.F);
        Assert.True(Find("LightsOn") != null && Find("LightsOff") == null);
        Assert.Equal(normal, exposure.value);
        // Another client's flip reaches this one through the room property within a second.
        PhotonNetwork.CurrentRoom.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { ["lights"] = false });
        Host.RunFor(1.1f);
        Assert.Equal(-1.6f, exposure.value);
        Teleport(me, Vector3.zero);
        Host.RunFor(0.7f);
        Assert.Equal("", Text("InteractionText"));
        NoErrors();
    }
}
