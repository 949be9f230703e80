// Jobs 1-7 and 19 (login, main menu profile, party lobby and matchmaking, invites, friends, tournaments,
// settings, room explorer) and the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using GameExample;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// The text is emptied first so typing replaces any earlier entry; clicking selects the field
    /// as a user would, and both steps must succeed.
    /// </summary>
    static void Type(string field, string s)
    {
        var f = Find<TMP_InputField>(field);
        f.text = "";
        Assert.True(UIHost.Click(f.gameObject));
        Assert.True(UIHost.TypeText(f, s));
    }

    static void NoErrors() => Assert.Empty(UnexpectedErrors());
    static void Click(string name) => Assert.True(UIHost.Click(Find(name)), name + " not clickable");
    /// <summary>
    /// Null when no active object has that name or it carries no TMP_Text.
    /// </summary>
    static string Text(string name) => Find<TMP_Text>(name)?.text;
    /// <summary>
    /// The label is the first TMP_Text under the button, inactive children excluded.
    /// </summary>
    static string Label(string button) => Find(button).GetComponentInChildren<TMP_Text>().text;
    // The scene is up, its loading screen gone, and the client in a room.
    static bool In(string scene) => SceneManager.GetActiveScene().name == scene && !LoadingScreen.loading && PhotonNetwork.InRoom;

    // What the message box shows once its typing coroutine has finished; then OK closes it, as it covers the screen.
    static void ExpectMessage(string title, string message)
    {
        // Exact matching means a part-typed message doesn't count, and the failure text shows what
        // was on screen; the extra 0.1 s passes before OK is clicked.
        Assert.True(Host.RunUntil(() => Text("MessageText") == message, 10), "message: " + Text("MessageText"));
        Assert.Equal(title, Text("MessageTitle"));
        Host.RunFor(0.1f);
        Click("MessageClose");
    }

    // What a fresh start of the program holds in the game's statics that outlive a scene.
    public MenuTests()
    {
        // These are statics, so without resetting them a mode, tournament flag, party or local
        // player left by an earlier test would carry into this one.
        GameManager.desiredGameMode = nameof(GameModes.Deathmatch);
        GameManager.tournamentMode = false;
        GameManager.partyMembers = new List<string>();
        PlayerNetwork.localPlayer = null;
    }

    // Accounts get ids 1, 2, ... in the order registered (before anything else is created on the API).
    readonly List<string> users = new List<string>();
    void Register(params string[] names)
    {
        // Each registration must answer "0"; every account shares the password secret.
        foreach (var n in names) Assert.Equal("0", Api("register", ("username", n), ("password", "secret")));
        users.AddRange(names);
    }
    /// <summary>
    /// Gives "0" for a name never registered here.
    /// </summary>
    string Id(string name) => (users.IndexOf(name) + 1).ToString();

    // A friend request sent through the API (0: sent; 1: the other had asked first, so now friends).
    void Ask(string from, string to, string code = "0") => Assert.Equal(code, Api("friend_request", ("uid", Id(from)), ("friend_username", to)));
    void Befriend(string a, string b) { Ask(a, b); Ask(b, a, "1"); }

    // Logs "tester" in as a user would; returns when the main menu stands in its party room.
    void LoginToMenu(bool register = true)
    {
        if (register) Register("tester");
        StartLogin();
        Type("LoginUsername", "tester");
        Type("LoginPassword", "secret");
        Click("LoginButton");
        // Allows 20 simulated seconds for login, scene load and joining the party room.
        Assert.True(Host.RunUntil(() => In(Scenes.MainMenu), 20), "main menu not reached");
    }

    static void StartLogin()
    {
        Scenes.Start();
        // One frame is run after starting, so the login scene is in place before tests look up its
        // objects.
        Host.Step();
    }

    /// <summary>
    /// Null while the client is in no room.
    /// </summary>
    static string InRoom => PhotonNetwork.CurrentRoom?.Name;

    // The child of a list whose texts contain the given text.
    static GameObject Row(string list, string text) => Find(list).transform.Cast<Transform>().Select(t => t.gameObject)
        .FirstOrDefault(g => g.GetComponentsInChildren<TMP_Text>().Any(t => t.text.Contains(text)));
    /// <summary>
    /// Counts direct children whose names start with the prefix; a transform's enumeration includes
    /// inactive children, so hidden rows count too.
    /// </summary>
    static int Rows(string list, string name) => Find(list).transform.Cast<Transform>().Count(t => t.name.StartsWith(name));
    static void ClickIn(GameObject row, string button) => Assert.True(UIHost.Click(row.transform.Find(button).gameObject), button);

    [Fact]
    public void Register_CreatesTheAccountAndLogsInToTheMainMenu()
    {
        StartLogin();
        Type("RegUsername", "alice");
        Type("RegPassword", "secret");
        Click("RegisterButton");
        Assert.True(Host.RunUntil(() => In(Scenes.MainMenu), 20));
        Assert.Equal("alice", Text("Username"));
        // The username is saved to prefs on success, and the account now exists on the API, as a
        // login there shows.
        Assert.Equal("alice", PlayerPrefs.GetString("username"));
        Assert.Contains("\"username\":\"alice\"", Api("login", ("username", "alice"), ("password", "secret")));
        NoErrors();
    }

    [Fact]
    public void Login_RefusesShortFieldsAndAWrongPassword_AndRegisterATakenName()
    {
        Register("tester");
        StartLogin();
        Type("LoginUsername", "abc");
        Type("LoginPassword", "secret");
        Click("LoginButton");
        // A 3-letter name or password gets an Error title, while the server's refusals for a wrong
        // password or a taken name come as a Notice.
        ExpectMessage("Error", "Username must contain at-least 4 characters");
        Type("LoginUsername", "tester");
        Type("LoginPassword", "abc");
        Click("LoginButton");
        ExpectMessage("Error", "Password must contain at-least 4 characters");
        Type("LoginPassword", "wrong1");
        Click("LoginButton");
        ExpectMessage("Notice", "Username or Password is incorrect");
        Type("RegUsername", "tester");
        Type("RegPassword", "other1");
        Click("RegisterButton");
        ExpectMessage("Notice", "Username is already taken");
        Host.RunFor(1);
        Assert.Equal(Scenes.Login, SceneManager.GetActiveScene().name);
        // No attempt logged in, so nothing was saved and the login scene stays.
        Assert.False(PlayerPrefs.HasKey("username"));
        NoErrors();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Login_WithTheSavedAccount_OrAWalletAddress(bool wallet)
    {
        const string address = "0x52908400098527886E0F7030069857D2E4169EE7";
        string name = wallet ? address : "tester";
        // A wallet account uses the address as both name and password.
        Assert.Equal("0", Api("register", ("username", name), ("password", wallet ? address : "secret")));
        // Saved credentials alone must carry the plain case into the menu without any typing.
        if (!wallet) { PlayerPrefs.SetString("username", "tester"); PlayerPrefs.SetString("password", "secret"); }
        StartLogin();
        // The wallet bridge sends its 25-character prefix followed by the address.
        if (wallet) Find("LoginManager").SendMessage("OnWalletLogin", "wallet_connected:address:" + address);
        Assert.True(Host.RunUntil(() => In(Scenes.MainMenu), 20));
        Assert.Equal(name, Text("Username"));
        NoErrors();
    }

    [Fact]
    public void MainMenu_ShowsNameXpAndTheVault()
    {
        Register("tester");
        Api("add_user_stats", ("uid", Id("tester")), ("xp", "1234"));
        Api("admin/set_vault", ("username", "tester"), ("vc", "250"), ("prehp", "7"));
        LoginToMenu(false);
        // The vault is fetched after the menu is up, so its text is waited for, up to 5 s.
        Assert.True(Host.RunUntil(() => Text("VC") == "250 VC", 5));
        Assert.Equal("7 PHP", Text("PHP"));
        Assert.Equal("tester", Text("Username"));
        // n0 formats with group separators of the current culture, for example 1,234 in en-US, so
        // the expected text follows the test machine's culture.
        Assert.Equal(1234.ToString("n0") + " XP", Text("XP"));
        NoErrors();
    }

    [Fact]
    public void PartyLobby_ShowsMembers_SharesTheMode_AndPlayMatchmakesIntoAGameRoom()
    {
        LoginToMenu();
        // The party room is named after the user and account id: tester is account 1.
        Assert.Equal("tester#1", InRoom);
        PhotonServer.AddRemotePlayer("bobby");
        Assert.True(Host.RunUntil(() => Text("LobbyName1") == "bobby", 2));
        // Only active objects are found, so a two-member party shows no second guest slot.
        Assert.Null(Find("LobbySlot2"));
        Click("GameModeNext");
        // Two frames give the mode change time to go out as an event to the party.
        Host.Step(2);
        Assert.Contains(PhotonServer.Sent, m => m.Kind == "Event" && m.Code == MainMenu.ChangeGameModeEventCode && (string)m.Args[0] == "team deathmatch");
        // Play is off while the mode is team deathmatch; GameModePrev goes back to deathmatch
        // before Play is clicked.
        Assert.False(Find<Button>("PlayButton").interactable);
        Click("GameModePrev");
        Click("PlayButton");
        // While matchmaking, Cancel takes the place of Play.
        Assert.True(Host.RunUntil(() => Find("CancelButton") != null && Find("PlayButton") == null, 2));
        Assert.True(Host.RunUntil(() => In(Scenes.Match), 30));
        Assert.Equal("game_room_deathmatch#0", InRoom);
        // partyMembers lists the other members only, not tester.
        Assert.Equal(new[] { "bobby" }, GameManager.partyMembers);
        NoErrors();
    }

    [Theory]
    [InlineData(6, "game_room_deathmatch#0")] // two free slots: the party of two fits
    [InlineData(7, "game_room_deathmatch#1")] // one free slot: a new room with the lowest free number
    public void Matchmaking_JoinsAGameRoomThePartyFits_OrCreatesTheNextNumber(int players, string expected)
    {
        // The room holds 8; the players p0 up to p(players-1) already fill 6 or 7 of its slots.
        PhotonServer.CreateRemoteRoom("game_room_deathmatch#0", 8, null, Enumerable.Range(0, players).Select(i => "p" + i).ToArray());
        LoginToMenu();
        PhotonServer.AddRemotePlayer("bobby");
        Assert.True(Host.RunUntil(() => Text("LobbyName1") == "bobby", 2));
        Click("PlayButton");
        Assert.True(Host.RunUntil(() => In(Scenes.Match), 30));
        Assert.Equal(expected, InRoom);
        // The first matchmade event sent carries the chosen room name for the rest of the party.
        Assert.Equal(expected, (string)PhotonServer.Sent.First(m => m.Kind == "Event" && m.Code == MainMenu.MatchmadeEventCode).Args[0]);
        NoErrors();
    }

    // bob and carol, tester's friends, invite him to their party rooms; bob's room is up.
    void InvitedToLobbies()
    {
        // Accounts 1, 2 and 3, so the party rooms bobby#2 and carol#3 follow the same name#id
        // pattern as tester#1; only bobby's room is created.
        Register("tester", "bobby", "carol");
        Befriend("bobby", "tester");
        Befriend("carol", "tester");
        Assert.Equal("0", Api("invite_lobby", ("uid", Id("bobby")), ("fid", Id("tester")), ("lobby", "bobby#2")));
        Assert.Equal("0", Api("invite_lobby", ("uid", Id("carol")), ("fid", Id("tester")), ("lobby", "carol#3")));
        PhotonServer.CreateRemoteRoom("bobby#2", 8, null, "bobby");
        LoginToMenu(false);
        // Both invites, bobby's and carol's, must be listed within 5 s.
        Assert.True(Host.RunUntil(() => Rows("InviteList", "InviteItem") == 2, 5));
    }

    [Fact]
    public void Invites_AreListed_DeleteRemovesOne_JoinEntersTheFriendsLobby()
    {
        InvitedToLobbies();
        Assert.NotNull(Row("InviteList", "Lobby Invite from <color=green>bobby"));
        Assert.NotNull(Row("InviteList", "Lobby Invite from <color=green>carol"));
        ClickIn(Row("InviteList", "carol"), "DeleteInviteButton");
        // Delete must clear the invite both from the list and on the server.
        Assert.True(Host.RunUntil(() => Rows("InviteList", "InviteItem") == 1 && !Api("get_invites", ("uid", Id("tester"))).Contains("carol"), 5));
        ClickIn(Row("InviteList", "bobby"), "JoinInviteButton");
        Assert.True(Host.RunUntil(() => InRoom == "bobby#2" && Text("LobbyName1") == "bobby", 5));
        // Joining also clears the remaining invite, so none is left on screen or on the server.
        Assert.True(Host.RunUntil(() => Rows("InviteList", "InviteItem") == 0, 5));
        Assert.Equal("[]", Api("get_invites", ("uid", Id("tester"))));
        NoErrors();
    }

    [Fact]
    public void PartyGuest_FollowsTheHostsModeAndMatchmaking_AndCancelStopsIt()
    {
        InvitedToLobbies();
        // A game room with one player waits, so matchmaking has somewhere to go.
        PhotonServer.CreateRemoteRoom("game_room_deathmatch#0", 8, null, "p1");
        ClickIn(Row("InviteList", "bobby"), "JoinInviteButton");
        Assert.True(Host.RunUntil(() => InRoom == "bobby#2", 5));
        // In bobby#2 the only other player is bobby, the party host, who sends each event below.
        var bob = PhotonNetwork.PlayerListOthers[0];
        PhotonServer.DeliverEvent(MainMenu.ChangeGameModeEventCode, "team deathmatch", bob);
        Assert.Equal("Team Deathmatch", Text("GameModeText"));
        Assert.Equal("TeamDeathmatch", GameManager.desiredGameMode);
        // A guest can't change the mode; the selector is locked.
        Assert.False(Find<CanvasGroup>("GameModeSelector").interactable);
        PhotonServer.DeliverEvent(MainMenu.ChangeGameModeEventCode, "deathmatch", bob); // Play is for deathmatch only
        PhotonServer.DeliverEvent(MainMenu.StartMatchmakeEventCode, "", bob);
        Host.RunFor(1.5f);
        // The host's start event alone puts the guest into search, with Play gone.
        Assert.Null(Find("PlayButton"));
        Click("CancelButton");
        Assert.True(Host.RunUntil(() => Find("PlayButton") != null && Find("CancelButton") == null, 2));
        Host.RunFor(1.5f);
        // After cancel the guest never reports a match of its own, even 1.5 s on.
        Assert.DoesNotContain(PhotonServer.Sent, m => m.Kind == "Event" && m.Code == MainMenu.MatchmadeEventCode);
        PhotonServer.DeliverEvent(MainMenu.StartMatchmakeEventCode, "", bob);   // bob's match is found while ours still searches
        Host.RunFor(0.5f);
        // The host's room wins: the guest goes to #4, not the #0 its own search could reach.
        PhotonServer.DeliverEvent(MainMenu.MatchmadeEventCode, "game_room_deathmatch#4", bob);
        Assert.True(Host.RunUntil(() => In(Scenes.Match), 30));
        Assert.Equal("game_room_deathmatch#4", InRoom);
        NoErrors();
    }

    [Fact]
    public void Friends_ListOnlineAndLastSeen_ToggleAcceptDeclineRequests_AndInviteToTheLobby()
    {
        // Accounts 1 to 6, in this order.
        Register("tester", "bobby", "carol", "dave", "evelyn", "frank");
        Befriend("carol", "tester");
        Befriend("dave", "tester");
        Ask("bobby", "tester");
        Ask("evelyn", "tester");
        // tester's own outgoing request to frank must not show in tester's list.
        Ask("tester", "frank");
        Api("admin/clock", ("shift", "7300")); // dave was last seen 2 hours ago; carol is seen now
        Api("get_friends", ("uid", Id("carol")));
        LoginToMenu(false);
        // The two pending requests, from bobby and evelyn, drive the badge count.
        Assert.True(Host.RunUntil(() => Text("FriendRequestCount") == "2", 8));
        Click("FriendsButton");
        Assert.True(Host.RunUntil(() => Rows("FriendsList", "FriendRequestItem") == 2 && Rows("FriendsList", "FriendItem") == 2, 5));
        Assert.Null(Row("FriendsList", "frank"));
        var carol = Row("FriendsList", "carol");
        // Online friends are green with no last-seen line; offline ones are gray with no invite
        // button.
        Assert.Equal(Color.green, carol.GetComponent<Image>().color);
        Assert.False(carol.transform.Find("LastSeen").gameObject.activeSelf);
        var dave = Row("FriendsList", "dave");
        Assert.Equal(Color.gray, dave.GetComponent<Image>().color);
        Assert.False(dave.transform.Find("InviteFriendButton").gameObject.activeSelf);
        // 7300 s is 2 h 1 min 40 s, shown as whole hours.
        Assert.Equal("Last seen 2 hours Ago", dave.transform.Find("LastSeen").GetComponent<TMP_Text>().text);

        Click("ToggleRequestsButton");
        Assert.True(Host.RunUntil(() => Rows("FriendsList", "FriendRequestItem") == 0, 2));
        // While hidden, the toggle's label offers to show them again.
        Assert.Equal("Show Requests", Label("ToggleRequestsButton"));
        Click("ToggleRequestsButton");
        Assert.True(Host.RunUntil(() => Rows("FriendsList", "FriendRequestItem") == 2, 2));

        ClickIn(Row("FriendsList", "bobby"), "AcceptButton");
        ClickIn(Row("FriendsList", "evelyn"), "DeclineButton");
        // Accepting bobby makes three friends; declining evelyn leaves her with none on the
        // server.
        Assert.True(Host.RunUntil(() => Rows("FriendsList", "FriendRequestItem") == 0 && Rows("FriendsList", "FriendItem") == 3, 5));
        Assert.Equal("[]", Api("get_friends", ("uid", Id("evelyn"))));

        ClickIn(Row("FriendsList", "carol"), "InviteFriendButton");
        // The invite names tester's party room, tester#1.
        Assert.True(Host.RunUntil(() => Api("get_invites", ("uid", Id("carol"))).Contains("\"lobby\":\"tester#1\""), 5));
        PhotonNetwork.Disconnect();   // the 5 s refresh between rooms: no invites
        Assert.True(Host.RunUntil(() => !Row("FriendsList", "carol").transform.Find("InviteFriendButton").GetComponent<Button>().interactable, 6));
        NoErrors();
    }

    [Fact]
    public void AddFriend_ShowsEachServerCodesMessage()
    {
        Register("tester", "bobby", "carol", "dave");
        Befriend("carol", "tester");
        Ask("bobby", "tester");
        LoginToMenu(false);
        Click("FriendsButton");
        Click("AddFriendOpenButton");
        // A null message means success: the panel closes and is reopened for the next name;
        // otherwise the error text must match.
        void Send(string name, string message)
        {
            if (name.Length > 0) Type("AddFriendUsername", name);
            Click("AddFriendButton");
            if (message == null) Assert.True(Host.RunUntil(() => Find("AddFriendPanel") == null, 5), "panel stays: " + Text("AddFriendError"));
            else Assert.True(Host.RunUntil(() => Text("AddFriendError") == message, 5), message + " != " + Text("AddFriendError"));
            Host.Step();
            if (message == null) Click("AddFriendOpenButton");
        }
        Send("", "Please enter a valid username");
        Send("nobody", "Invalid username");
        Send("carol", "You guys are already friends!");
        Send("dave", null);    // 0: sent
        Send("dave", "You've already sent a friend request to this user");
        Send("bobby", null);     // 1: bob had asked first, now friends
        // The accepted request shows on bobby's side as status 1.
        Assert.Contains("\"status\":1", Api("get_friends", ("uid", Id("bobby"))));
        NoErrors();
    }

    [Fact]
    public void Tournament_UpcomingPanel_TakesASeat_AndShowsItsLeaderboard()
    {
        Register("tester");
        Api("admin/set_vault", ("username", "tester"), ("vc", "100"));
        // The API answers with the new tournament's id, used later for its leaderboard; the fee is
        // 30 VC.
        string id = Api("admin/create_tournament", ("name", "Friday Cup"), ("fee", "30"), ("starts_in", "7300"));
        LoginToMenu(false);
        Assert.True(Find("TVCanvas") == null && Find<GifPlayer>("TVScreen").enabled);   // until the start the menu's TV plays its gif
        Assert.Equal("UPCOMING TOURNAMENT!", Text("TournamentStatus"));
        Assert.Equal("'Friday Cup'\n begins in", Text("TournamentText"));
        // 7300 s to go is 2 h 1 min 40 s; the seconds are dropped.
        Assert.Equal("2 Hours 1 mins", Text("TournamentTimeLeft"));
        Assert.Equal("Take your seat!", Label("EnterTournamentButton"));
        Click("EnterTournamentButton");
        ExpectMessage("Successfully joined!", "See you in battle field!");
        Assert.True(Host.RunUntil(() => Label("EnterTournamentButton") == "You are joined!" && !Find<Button>("EnterTournamentButton").interactable, 5));
        // The seat cost the fee: 100 - 30 = 70 VC.
        Assert.Contains("\"vc\":70", Api("get_vault", ("id", "tester")));

        Api("register_tournament_leaderboard", ("username", "tester"), ("tournament_id", id));
        // The time of opening is kept so the run below stops half a second before the panel's
        // one-minute refresh.
        float shown = Time.time;
        Click("TournamentLeaderboardButton");
        Assert.True(Host.RunUntil(() => Row("TournamentRows", "tester") != null, 5));
        Assert.Equal("Friday Cup", Text("TournamentName"));
        Assert.Equal("0", Row("TournamentRows", "tester").transform.Find("Kills").GetComponent<TMP_Text>().text);
        Host.RunFor(59.5f - (Time.time - shown));
        System.Environment.SetEnvironmentVariable("GAME_API_URL", "http://127.0.0.1:1/");   // the refresh a minute on finds the API out of reach
        // This one second spans that refresh, which fails against port 1; the address is put back
        // right after.
        Host.RunFor(1);
        System.Environment.SetEnvironmentVariable("GAME_API_URL", ApiServerFixture.Url);
        Assert.NotNull(Row("TournamentRows", "tester"));   // the last rows stay
        // A failed refresh must log no error.
        NoErrors();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Tournament_InTheLast15Minutes_TicketHoldersEnter_OthersMissedIt(bool ticket)
    {
        Register("tester");
        string id = Api("admin/create_tournament", ("name", "Friday Cup"), ("starts_in", "3600"));
        // Joining ahead is the ticket.
        if (ticket) Assert.Equal("0", Api("join_tournament", ("username", "tester"), ("tournament_id", id)));
        // After the 3000 s shift, 600 s or 10 minutes remain of the hour, inside the last 15
        // minutes.
        Api("admin/clock", ("shift", "3000"));
        LoginToMenu(false);
        if (!ticket)
        {
            Assert.Equal("You Missed it!", Text("TournamentStatus"));
            Assert.Equal("Better Luck Next Time", Text("TournamentTimeLeft"));
            Assert.Null(Find("EnterTournamentButton"));
        }
        else
        {
            Assert.Equal("STARTING SOON!", Text("TournamentStatus"));
            Assert.Equal("Enter now!", Label("EnterTournamentButton"));
            Click("EnterTournamentButton");
            Assert.True(Host.RunUntil(() => In(Scenes.Match), 30));
            // The match room is named after the tournament.
            Assert.Equal("Friday Cup", InRoom);
            Assert.True(GameManager.tournamentMode);
            // Entering also puts tester on the tournament's leaderboard.
            Assert.Contains("tester", Api("get_leaderboard_custom", ("mode", "Friday Cup")));
        }
        NoErrors();
    }

    [Fact]
    public void Settings_SaveSliders_ChooseACrosshair_CloseOnEscape_AndEffectsApplyThem()
    {
        Register("tester");
        // set_vip without a level is enough for the dev options used below, which level 2 doesn't
        // get.
        Api("admin/set_vip", ("username", "tester"));
        LoginToMenu(false);
        var sm = SettingsManager.instance;
        int changed = 0;
        // Counts each OnSettingsChanged event, so every change below must fire exactly one.
        sm.OnSettingsChanged.AddListener(() => changed++);
        Click("SettingsButton");
        Assert.True(SettingsManager.isShowing);
        Find<Slider>("LookSensSlider").value = 3f;
        Find<Slider>("CrosshairOpacitySlider").value = 0.8f;
        // Slider changes are saved to prefs at once, with no save button.
        Assert.Equal(3f, PlayerPrefs.GetFloat(SettingsManager.LOOKSENS_PREF_KEY));
        Assert.Equal(0.8f, PlayerPrefs.GetFloat(SettingsManager.CROSSHAIR_OPACITY_PREF_KEY));
        Assert.Equal(0.8f, sm.previewCrosshair.color.a);
        Assert.Equal(2, changed);

        Click("CrosshairsButton");
        // The third crosshair in the list is index 2, which becomes both the saved pref and the
        // preview's sprite.
        Assert.True(UIHost.Click(Find("CrosshairList").transform.GetChild(2).gameObject));
        Assert.Equal(2, PlayerPrefs.GetInt(SettingsManager.CROSSHAIR_PREF_KEY));
        Assert.Same(sm.crosshairs.crosshairs[2], sm.previewCrosshair.sprite);
        Assert.Equal(3, changed);
        // The key is pressed and released on separate frames, so the settings code sees one Escape
        // press.
        void Escape() { Input.PressKey(KeyCode.Escape); Host.Step(); Input.ReleaseKey(KeyCode.Escape); Host.Step(); }
        Escape();
        // The first Escape leaves the crosshair list and returns to the settings page, whose
        // CrosshairsButton is active again.
        Assert.NotNull(Find("CrosshairsButton"));
        Assert.True(SettingsManager.isShowing);
        Escape();
        Assert.False(SettingsManager.isShowing);

        Click("SettingsButton");
        Click("DevOptionsButton");
        Find<Slider>("ExposureSlider").value = 1.5f;
        Find<Slider>("GammaSlider").value = 0.25f;
        Find<Slider>("SSAOSlider").value = 2f;
        // One frame passes before the profile and renderer feature are read back.
        Host.Step();
        var profile = Find<UnityEngine.Rendering.Volume>("PostProcess").profile;
        profile.TryGet<ColorAdjustments>(out var color);
        profile.TryGet<LiftGammaGain>(out var lgg);
        Assert.Equal(1.5f, color.postExposure.value);
        // Gamma lives in the w component of the lift-gamma-gain vector.
        Assert.Equal(0.25f, lgg.gamma.value.w);
        var ssao = (ScreenSpaceAmbientOcclusion)sm.urpAsset.rendererFeatures[0];
        // The SSAO feature's material is private, so reflection reads m_Material to check the
        // intensity.
        var mat = (Material)typeof(ScreenSpaceAmbientOcclusion).GetField("m_Material", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ssao);
        Assert.Equal(2f, mat.GetFloat("Intensity"));
        Find<Slider>("BloomShakeSlider").value = 3.5f;
        // Errors are checked here, before the scene change below.
        NoErrors();
        SceneManager.LoadScene(Scenes.Match);   // the match's settings screen keeps what the menu saved
        Host.Step(2);
        // The match scene's settings slider shows the 3.5 saved from the menu.
        Assert.Equal(3.5f, SettingsManager.instance.bloomShakeSlider.value);
        Assert.Equal(3.5f, PlayerPrefs.GetFloat(SettingsManager.BLOOM_SHAKE_KEY));
    }

    [Fact]
    public void Settings_DefaultsFillMissingPrefs_AndKeepSavedOnes()
    {
        // Two prefs saved before the first start must survive; every other setting gets its
        // default.
        PlayerPrefs.SetFloat(SettingsManager.LOOKSENS_PREF_KEY, 4f);
        PlayerPrefs.SetFloat(SettingsManager.TRACER_SPEED_KEY, 350f);
        LoginToMenu();
        Assert.Equal(4f, Find<Slider>("LookSensSlider").value);
        Assert.Equal(4f, PlayerPrefs.GetFloat(SettingsManager.LOOKSENS_PREF_KEY));
        // A -1 fallback proves the crosshair pref was written with 0, not just left missing.
        Assert.Equal(0, PlayerPrefs.GetInt(SettingsManager.CROSSHAIR_PREF_KEY, -1));
        var sm = SettingsManager.instance;
        Assert.Equal(350f, sm.tracerSpeedSlider.value);
        // Each default is written to prefs and shown on its slider.
        foreach (var (slider, key, value) in new[] { (sm.crosshairOpacitySlider, SettingsManager.CROSSHAIR_OPACITY_PREF_KEY, 0.39f),
            (sm.cameraOffsetXSlider, SettingsManager.CAMERA_OFFSET_X_KEY, -0.17692f), (sm.cameraOffsetYSlider, SettingsManager.CAMERA_OFFSET_Y_KEY, -0.13076f),
            (sm.cameraFovShakeSlider, SettingsManager.CAMEAR_FOV_SHAKE_KEY, 1.015f), (sm.bloomShakeSlider, SettingsManager.BLOOM_SHAKE_KEY, 1.5f),
            (sm.vignetteSlider, SettingsManager.VIGNETTE_KEY, 0.279f), (sm.armShakeSlider, SettingsManager.ARM_SHAKE_KEY, 0.0615f) })
        {
            Assert.Equal(value, PlayerPrefs.GetFloat(key));
            Assert.Equal(value, slider.value);
        }
        // The crosshair preview takes its alpha from the default opacity, 0.39.
        Assert.Equal(0.39f, sm.previewCrosshair.color.a);
        NoErrors();
    }

    [Fact]
    public void DevOptions_AreForVipOneOnly()
    {
        Register("tester");
        // VIP level 2 still gets the crosshair settings but no dev options.
        Api("admin/set_vip", ("username", "tester"), ("vip", "2"));
        LoginToMenu(false);
        Click("SettingsButton");
        Assert.NotNull(Find("CrosshairsButton"));
        Assert.Null(Find("DevOptionsButton"));
        NoErrors();
    }

    [Fact]
    public void RoomExplorer_ListsTheRooms_AndShowsOneAsJson()
    {
        var room = PhotonServer.CreateRemoteRoom("game_room_deathmatch#0", 8, null, "p1", "p2", "p3");
        var bobby = PhotonServer.CreateRemoteRoom("bobby#2", 8, null, "bobby");
        PhotonServer.CreateRemoteRoom("carol#3", 8, null, "carol");
        LoginToMenu();
        // All three rooms are listed, including the two party rooms.
        Assert.True(3 == Rows("RoomList", "RoomItem"));
        var row = Row("RoomList", "game_room_deathmatch#0");
        // RoomPlayers shows the three players of the game room.
        Assert.Equal("3", row.transform.Find("RoomPlayers").GetComponent<TMP_Text>().text);
        Assert.True(UIHost.Click(row));
        // Clicking a row shows that room as JSON, with its name and player count.
        Assert.Contains("\"Name\":\"game_room_deathmatch#0\"", Text("RoomInfoText"));
        Assert.Contains("\"PlayerCount\":3", Text("RoomInfoText"));
        // Back in the lobby on the way to a match, an update for the room another player joins still lists all three,
        // and one for a room its last player left takes that room off.
        Click("PlayButton");
        // Play takes the client back to the lobby, where room list updates arrive.
        Assert.True(Host.RunUntil(() => PhotonNetwork.InLobby, 5));
        PhotonServer.AddRemotePlayer("p4", room);
        Host.Step();
        // The count stays 3 both on screen and in MainMenu.RoomList.
        Assert.True(3 == Rows("RoomList", "RoomItem") && MainMenu.RoomList.Count == 3);
        PhotonServer.RemoveRemotePlayer(bobby.Players.Values.First());
        Host.Step();
        Assert.True(2 == Rows("RoomList", "RoomItem") && MainMenu.RoomList.Count == 2 && Row("RoomList", "bobby#2") == null);
        Assert.True(Host.RunUntil(() => In(Scenes.Match), 30));
        NoErrors();
    }
}
