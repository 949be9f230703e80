// Jobs 17 and 18: cameras and HUD pieces; and the rules they rest on.
using System.Linq;
using BrataVex;
using Cinemachine;
using GameExample;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class HudTests : GameTest
{
    static void Click(string name) => Assert.True(UIHost.Click(Find(name)), name + " not clickable");
    static string Text(string name) => Find<TMP_Text>(name)?.text;
    static void Type(string field, string s)
    {
        var f = Find<TMP_InputField>(field);
        f.text = "";
        Assert.True(UIHost.Click(f.gameObject) && UIHost.TypeText(f, s));
    }
    static void Tap(KeyCode key) { Input.PressKey(key); Host.Step(); Input.ReleaseKey(key); Host.Step(); }
    static void Hold(KeyCode key, float seconds) { Input.PressKey(key); Host.RunFor(seconds); Input.ReleaseKey(key); Host.Step(); }
    static void Axis(string axis, float v, int frames) { Input.SetAxis(axis, v); Host.Step(frames); Input.SetAxis(axis, 0); Host.Step(); }
    static void Near(Vector3 a, Vector3 b, float tol = 0.01f) => Assert.True(Vector3.Distance(a, b) < tol, a + " != " + b);
    static void NoErrors() => Assert.True(UnexpectedErrors().Length == 0, string.Join("\n", UnexpectedErrors()));

    // The local player standing in a fresh deathmatch room of the match scene.
    static PlayerController StartMatch()
    {
        PhotonNetwork.ConnectUsingSettings();
        Host.Step(2);
        GameManager.desiredGameMode = "Deathmatch";
        GameManager.tournamentMode = false;
        GameManager.RoomName = "game_room_Deathmatch#1";
        SceneManager.LoadScene(Scenes.Match);
        Assert.True(Host.RunUntil(() => GameManager.localPlayer != null && GameManager.instance.StartTime > 0, 20));
        Host.RunFor(1); // the player settles on the ground
        return GameManager.localPlayer;
    }

    static void StartLogin(string user, string password)
    {
        Assert.Equal("0", Api("register", ("username", "tester"), ("password", "secret")));
        Scenes.Start();
        Host.Step();
        Login(user, password);
    }
    static void Login(string user, string password) { Type("LoginUsername", user); Type("LoginPassword", password); Click("LoginButton"); }

    // ---- job 17: cameras ----

    [Fact]
    public void MatchCamera_OrbitsWithTheMouse_AimsCloser_PullsInFrontOfWalls_AndShakesOnDamage()
    {
        var player = StartMatch();
        var follow = CameraFollow.instance;
        Transform cam = follow.transform, target = player.camFollowTarget;
        // The player spawned on the +z side of the map centre, so the camera starts behind it looking toward -z.
        Assert.Equal(180f, cam.eulerAngles.y, 1);
        var rest = cam.position;
        float Flat() => Vector2.Distance(new Vector2(cam.position.x, cam.position.z), new Vector2(target.position.x, target.position.z));
        float orbit = Flat();

        // A wall between the player and the camera: the camera stands on its near face, and goes back once it is gone.
        var wall = Kit.Go("TestWall", target.position + new Vector3(0, 0, 1.5f));
        wall.AddComponent<BoxCollider>().size = new Vector3(6, 6, 0.2f);
        Host.Step(2);
        Assert.Equal(target.position.z + 1.4f, cam.position.z, 2);
        Object.Destroy(wall);
        Host.Step(2);
        Near(rest, cam.position);

        // Mouse X turns the orbit: 10 frames x 120 x 0.02 x sensitivity 1.5 = 36 degrees, same distance.
        Axis("Mouse X", 1, 10);
        Assert.Equal(216f, cam.eulerAngles.y, 1);
        Assert.Equal(orbit, Flat(), 2);

        // Holding the right button aims: distance eases from 3 to 1 and the view narrows by 20 degrees; release restores.
        Input.PressMouse(1);
        Host.RunFor(1);
        Assert.Equal(1f, follow.distance, 1);
        Assert.Equal(40f, Camera.main.fieldOfView, 1);
        Input.ReleaseMouse(1);
        Host.RunFor(1.5f);
        Assert.Equal(3f, follow.distance, 1);
        Assert.Equal(60f, Camera.main.fieldOfView, 1);

        // A hit shakes the camera off its spot for 25 frames (intensity clamped to 0.5), then it settles.
        rest = cam.position;
        CustomEffects.instance.DamageEffects(30);
        Host.Step();
        Assert.InRange(Vector3.Distance(rest, cam.position), 0.001f, 0.5f * 1.74f);
        Host.Step(25);
        Near(rest, cam.position);

        // Crouching lowers the camera by about 0.5, above the floor; sprinting, not walking, widens the view by the FOV setting (10).
        Tap(KeyCode.C);
        Host.RunFor(1);
        Assert.InRange(rest.y - cam.position.y, 0.45f, 0.55f);
        Tap(KeyCode.C);
        Input.PressKey(KeyCode.W);
        Host.RunFor(1);
        Assert.Equal(60f, Camera.main.fieldOfView, 1);
        Input.PressKey(KeyCode.LeftShift);
        Host.RunFor(1);
        Assert.Equal(70f, Camera.main.fieldOfView, 1);
        NoErrors();
    }

    [Fact]
    public void F11_HidesTheHud_FliesTheFreeCamera_AndSwitchesBack()
    {
        StartMatch();
        var groups = UIManager.instance.UI_Groups;
        Tap(KeyCode.F11);
        Assert.Equal("FreeCamera", Camera.main.name);
        Assert.All(groups, g => Assert.Equal(0f, g.alpha));
        Assert.False(Screen("HealthText"));
        Assert.True(Screen("ResumeButton/Text: Resume")); // F11 opens the pause menu to free the cursor

        var free = Find<FreeCam>("FreeCamera");
        var start = free.transform.position;
        Hold(KeyCode.W, 1); // 10 units per second along its forward (+z)
        Assert.Equal(start.z + 10, free.transform.position.z, 0);
        Input.PressKey(KeyCode.LeftShift);
        Hold(KeyCode.PageUp, 0.5f); // x5 with Shift, straight up
        Input.ReleaseKey(KeyCode.LeftShift);
        Assert.Equal(start.y + 25, free.transform.position.y, 0);
        Input.Scroll(2); // each notch adds 1 to the speed
        Host.Step();
        Assert.Equal(12f, free.movementSpeed, 3);

        Input.PressMouse(2); // the middle button looks around and locks the cursor
        Host.Step();
        Axis("Mouse X", 1, 10);
        Assert.Equal(30f, free.transform.eulerAngles.y, 0);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Input.ReleaseMouse(2);
        Host.Step();
        Assert.True(Cursor.visible);

        Tap(KeyCode.F11);
        Assert.Equal("MainCamera", Camera.main.name);
        Assert.All(groups, g => Assert.Equal(1f, g.alpha));
        Assert.True(UIManager.isPaused); // F11 never closes the pause menu
        NoErrors();
    }

    [Fact]
    public void FreeCamPathTool_RecordsWaypoints_StepsAndWrapsThroughThem_AndPlaysThePathBack()
    {
        FreeCamPathTool tool = null;
        Host.BuildDeferred(() =>
        {
            var canvas = Kit.Canvas("PathCanvas").transform;
            var cam = Kit.Go("FlyCam", new Vector3(0, 5, 0));
            cam.AddComponent<Camera>();
            cam.AddComponent<FreeCam>();
            tool = cam.AddComponent<FreeCamPathTool>();
            tool.canvasParent = canvas.gameObject;
            tool.status = Kit.Text("PathStatus", canvas);
            tool.waypointItemsUIParent = Kit.Panel("PathList", canvas).transform;
            tool.waypointPrefab = Host.BuildPrefab(() => Kit.Go("PathPoint"));
            tool.waypointUItemPrefab = Host.BuildPrefab(() => Kit.Button("PathItem", null, "").gameObject);
        });
        var cam = tool.transform;
        var list = Find("PathList").transform;
        string Labels() => string.Join(",", list.Cast<Transform>().Select(t => t.GetComponentInChildren<TMP_Text>().text + (t.GetComponent<Image>().color == Color.black ? "*" : "")));
        Host.Step();
        Assert.Equal("Camera Speed : 10\n", Text("PathStatus"));
        foreach (var key in new[] { KeyCode.LeftBracket, KeyCode.RightBracket, KeyCode.P }) Tap(key);   // no waypoints yet: nothing to step to or play
        Assert.Empty(Host.Errors);
        Assert.Equal(new Vector3(0, 5, 0), cam.position);
        for (int i = 0; i < 3; i++) { if (i > 0) Hold(KeyCode.W, 1); Tap(KeyCode.Space); } // waypoints at z 0, 10, 20
        Assert.Equal("1,2,3*", Labels());
        Tap(KeyCode.LeftBracket);
        Assert.Equal(10f, cam.position.z, 1);
        Tap(KeyCode.RightBracket);
        Tap(KeyCode.RightBracket); // past the last wraps to the first
        Assert.Equal("1*,2,3", Labels());
        Assert.Equal(0f, cam.position.z, 1);
        Assert.True(UIHost.Click(list.GetChild(1).gameObject));
        Assert.Equal(10f, cam.position.z, 1);

        Tap(KeyCode.P); // plays from the first waypoint at the fly speed, markers hidden
        Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("PathPoint"));
        Host.RunFor(1);
        Assert.Equal(10f, cam.position.z, 0);
        Host.RunFor(2); // stops at the last waypoint
        Assert.Equal(20f, cam.position.z, 0);

        Input.PressKey(KeyCode.LeftControl);
        Tap(KeyCode.Z); // Ctrl+Z drops the last
        Input.ReleaseKey(KeyCode.LeftControl);
        Assert.Equal("1,2*", Labels());
        Tap(KeyCode.Delete);
        Assert.Equal("", Labels());
        Tap(KeyCode.Home);
        Assert.Null(Find("PathCanvas"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CinemachineRig_LocksTheFreeLookHeight_MagnetsPullTheGroupByProximity_AndTheBossCameraKeepsItsPitch()
    {
        Transform hero = null, pit = null, boss = null, brain = null;
        CinemachineTargetGroup group = null;
        CameraManager manager = null;
        Host.BuildDeferred(() =>
        {
            hero = Kit.Go("Hero").transform;
            manager = Kit.Add<CameraManager>("CameraManager");
            manager.brain = Kit.Add<Camera>("MainCamera").gameObject.AddComponent<CinemachineBrain>();
            brain = manager.brain.transform;
            manager.vcam = Kit.Add<CinemachineFreeLook>("FreeLook");
            manager.vcam.Follow = manager.vcam.LookAt = hero;
            manager.vcam.gameObject.AddComponent<CustomLockCameraY>().m_YPosition = 10;
            var ctrl = Kit.Add<CameraMagnetTargetController>("CameraTarget");
            var magnet = Kit.Go("Magnet", new Vector3(3, 0, 0), ctrl.transform).AddComponent<CameraMagnetProperty>();
            magnet.MagnetStrength = 2; magnet.Proximity = 5;
            pit = magnet.transform;
            group = ctrl.targetGroup = Kit.Add<CinemachineTargetGroup>("TargetGroup");
            group.AddMember(hero, 1, 1);
            group.AddMember(pit, 0, 1);
            var look = Kit.Go("BossCamera", new Vector3(0, 5, -10)).AddComponent<BossLookAt>();
            look.m_LookAt = pit; look.m_RotationX = 20;
            boss = look.transform;
        });
        Host.Step(2);
        Assert.Same(manager, CameraManager.instance);
        // The middle rig would put the camera at (0, 2.5, -3); the lock keeps x and z and sets y to 10.
        Near(new Vector3(0, 10, -3), brain.position);
        hero.position = new Vector3(5, 0, 5);
        Host.Step();
        Near(new Vector3(5, 10, 2), brain.position);

        // 3 from the magnet with a proximity of 5: weight 2 x (1 - 3/5) = 0.8; beyond the proximity: 0.
        hero.position = Vector3.zero;
        Host.Step(2);
        Assert.Equal(0.8f, group.m_Targets[1].weight, 3);
        Near(pit.position * 0.8f / 1.8f, group.transform.position);
        hero.position = new Vector3(-3, 0, 0);
        Host.Step(2);
        Assert.Equal(0f, group.m_Targets[1].weight);

        // The boss camera turns toward the magnet as LookAt would, but its pitch and roll stay at 20 and 0.
        Near(new Vector3(20, Mathf.Atan2(3, 10) * Mathf.Rad2Deg, 0), boss.eulerAngles, 0.1f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CameraFollow_ClampsThePitch_MovesInLookingUp_IgnoresTheMouseWhilePaused_AndOverTheTopLeftCorner()
    {
        StartMatch();
        var follow = CameraFollow.instance;
        var cam = follow.transform;
        Axis("Mouse Y", -10, 5); // far past the 70 degree limit
        Assert.Equal(70f, cam.eulerAngles.x, 1);
        Axis("Mouse Y", 10, 10);
        Assert.Equal(-40f, Mathf.DeltaAngle(0, cam.eulerAngles.x), 1);
        // Pitched up past -25 the camera stands 1.5 further along its view than when level.
        float Ahead() => Vector3.Dot(follow.target.position - cam.position, cam.forward);
        Host.RunFor(1);
        float up = Ahead();
        follow.y = 0;
        Host.RunFor(1);
        Assert.Equal(1.5f, Ahead() - up, 2);

        CameraFollow.Pause();
        Input.SetAxis("Mouse X", 1); // held on through the rest
        Host.Step(5);
        Assert.Equal(180f, cam.eulerAngles.y, 1);
        CameraFollow.Resume();
        Input.SetMousePosition(new Vector3(100, UnityEngine.Screen.height - 100)); // over the top-left panel the camera holds still
        Host.Step(5);
        var held = cam.rotation;
        Host.Step(5);
        Assert.Equal(held, cam.rotation);
        Input.SetMousePosition(new Vector3(960, 540));
        Host.Step(5);
        Assert.NotEqual(held, cam.rotation);
        NoErrors();
    }

    // ---- job 18: HUD pieces ----

    [Fact]
    public void LoginToMenu_MessageBoxTypesItsText_LoadingScreenFadesThroughTheLoad_FaderClears_AndTheMenuShowsConnecting()
    {
        StartLogin("abc", "secret");
        var box = Find("MessageBox").GetComponent<CanvasGroup>();
        Host.Step(5);
        // Typed a character per 10 ms; OK appears only when the whole text is there.
        const string tooShort = "Username must contain at-least 4 characters";
        Assert.Equal(1f, box.alpha);
        Assert.Equal("Error", Text("MessageTitle"));
        Assert.InRange(Text("MessageText").Length, 1, 10);
        Assert.StartsWith(Text("MessageText"), tooShort);
        Assert.Null(Find("MessageClose"));
        Assert.True(Host.RunUntil(() => Find("MessageClose") != null, 2));
        Assert.Equal(tooShort, Text("MessageText"));
        Click("MessageClose"); // the box covers the login form until closed
        Login("tester", "nope1"); // a second message replaces text and title
        Assert.True(Host.RunUntil(() => Text("MessageTitle") == "Notice" && Find("MessageClose") != null, 5));
        Assert.Equal("Username or Password is incorrect", Text("MessageText"));
        Click("MessageClose");
        Assert.Equal(0f, box.alpha);
        MessageBox.ShowMessage("First, still typing");
        Host.Step(3);
        MessageBox.ShowMessage("Second"); // a newer message takes over the typing
        Assert.True(Host.RunUntil(() => Find("MessageClose") != null, 2));
        Host.RunFor(0.3f);
        Assert.Equal("Second", Text("MessageText"));
        Click("MessageClose");

        // Only Play Again fades the fader to black (the loading screen covers the other loads): a refused login leaves it clear.
        var fader = Find<LoadingScreenSmoother>("Fader");
        Host.RunFor(1.1f);
        Assert.Equal(0f, fader.img.color.a, 3);
        LoadingScreenSmoother.isShowing = true; // as after Play Again: a fader left at its default colours clears too
        var plain = Kit.Image("PlainFader", fader.transform.parent).gameObject.AddComponent<LoadingScreenSmoother>();
        Host.RunFor(1.1f);
        LoadingScreenSmoother.isShowing = false;
        Assert.Equal(0f, plain.img.color.a, 3);
        var loading = LoadingScreen.instance;
        var screen = Find("LoadingScreen").GetComponent<CanvasGroup>();
        var music = screen.GetComponent<AudioSource>();
        Login("tester", "secret");
        Assert.True(Host.RunUntil(() => screen.alpha >= 1, 5));
        Assert.True(screen.blocksRaycasts);
        Assert.Equal(1f, music.volume, 2);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.MainMenu, 10));
        Assert.False(UIHost.Click(Find("PlayButton"))); // the loading screen on top takes the click
        Assert.Matches(@"^\d+%$", Text("LoadingProgressText"));
        Host.Step();
        Assert.Equal("Connecting.", Text("ConnectingText")); // the menu's connecting panel counts dots until it is connected
        Assert.True(Host.RunUntil(() => screen.alpha < 1, 10));
        Assert.False(UIHost.Click(Find("PlayButton"))); // the fading screen still takes the click
        Assert.True(Host.RunUntil(() => !LoadingScreen.loading, 10));
        Assert.Equal("100%", Text("LoadingProgressText"));
        Assert.True(screen.alpha <= 0);
        Assert.Equal(0f, music.volume);
        Assert.Equal(0f, Find<Image>("Fader").color.a, 3);
        // The persistent ones from the login scene stay; the menu's own copies removed themselves.
        Assert.Same(loading, Object.FindObjectsOfType<LoadingScreen>().Single());
        Assert.Single(Object.FindObjectsOfType<MessageBox>());
        PhotonNetwork.LeaveRoom();
        Assert.True(Host.RunUntil(() => !PhotonNetwork.InRoom, 2));
        SceneManager.LoadScene(Scenes.MainMenu);   // the menu again while connected: the panel removes itself at once, its text with it
        Host.Step(2);
        Assert.DoesNotContain(Host.AllGameObjects, g => g.name == "ConnectingText");
        NoErrors();
    }

    [Fact]
    public void MenuButtons_GrowAndSoundOnHover_AndTheGameModeComboWrapsBothWays()
    {
        StartLogin("tester", "secret");
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.MainMenu && !LoadingScreen.loading && PhotonNetwork.InRoom, 20));
        var button = Find("FriendsButton");
        var rect = button.GetComponent<RectTransform>();
        bool Playing(string clip) => UIAudioManager.instance.source.playingClips.Any(c => c.name == clip);
        UIHost.Hover(button);
        Host.Step();
        Assert.True(Playing("ui_hover"));
        Host.RunFor(0.5f); // grows by 5% x sin(angle near 45 degrees)
        Assert.InRange(rect.sizeDelta.x, 102f, 104f);
        UIHost.Exit();
        Host.Step();
        Assert.True(Playing("ui_unhover"));
        Host.RunFor(0.5f);
        Assert.Equal(100f, rect.sizeDelta.x, 1);
        UIHost.PointerDown(button);
        Assert.True(Playing("ui_click"));

        Assert.Equal("Deathmatch", Text("GameModeText"));
        foreach (var expected in new[] { "Team Deathmatch", "Battle Royale", "Deathmatch" })
        {
            Click("GameModeNext");
            Assert.Equal(expected, Text("GameModeText"));
        }
        Click("GameModePrev"); // before the first wraps to the last
        Assert.Equal("Battle Royale", Text("GameModeText"));
        var combo = Find<ComboSelection>("GameModeSelector");
        combo.SetValue("team DEATHMATCH"); // matched ignoring case
        Assert.Equal("Team Deathmatch", combo.SelectedOption);
        combo.SetValue("Capture the Flag"); // unknown: logged, selection kept
        Assert.Equal("Team Deathmatch", Text("GameModeText"));
        Assert.Equal(1, Host.Errors.RemoveAll(e => e.Contains("non-existing option (Capture the Flag)")));
        NoErrors();
    }

    [Fact]
    public void MatchHud_KillLogListsJoinsAndExpires_DamageIndicatorPointsAtAnUnseenAttacker_AndFpsShows()
    {
        var player = StartMatch().transform;
        Assert.True(Screen("FpsText: 60.0 FPS"));
        PhotonServer.AddRemotePlayer("Bob");
        Assert.True(Host.RunUntil(() => Screen("Bob joined"), 2));
        var list = Find<KillLogManager>("KillLog").listParent;
        var item = list.GetChild(0);
        Assert.Equal(Color.green, item.GetComponentInChildren<TMP_Text>().color);
        Host.RunFor(5.5f); // shown 5 s, then fades over 1 s and goes
        Assert.InRange(item.GetComponent<Image>().color.a, 0.01f, 0.99f);
        Assert.True(Host.RunUntil(() => list.childCount == 0, 1));

        // Test attackers register within 0-7 s: one at the player's right (out of sight) gets an indicator, one in view does not.
        GameObject sniper = null;
        var cam = Camera.main.transform;
        Host.BuildDeferred(() =>
        {
            sniper = Kit.Go("Sniper", player.position + player.right * 10);
            sniper.AddComponent<m_TestDamageIndicator>();
            Kit.Go("Watcher", cam.position + cam.forward * 10).AddComponent<m_TestDamageIndicator>();
        });
        var parent = Find("DamageIndicators").transform;
        Host.RunFor(7.5f);
        var ind = parent.GetComponentsInChildren<m_DamageIndicator>().Single();
        Assert.Same(sniper.transform, ind.m_Target);
        Assert.Equal(1f, ind.m_CanvasGroup.alpha, 2);
        Assert.Equal(90f, ind.transform.localEulerAngles.z, 0);
        m_DamageIndicatorParent.m_CreateIndicator(sniper.transform); // a new hit from the same attacker holds it 8 s more
        Host.RunFor(7.5f);
        Assert.Single(parent.GetComponentsInChildren<m_DamageIndicator>());
        Assert.True(Host.RunUntil(() => parent.childCount == 0, 2));
        NoErrors();
    }

    [Fact]
    public void Crosshairs_PistolCircleOpensOnTheTrigger_RifleSidesTurnPerClick_AndFiringSpreadsTheRecoilingShapes()
    {
        StartMatch();
        Assert.Null(Find("RifleCrosshair"));
        var circle = Find<Image>("aimCircle");
        Assert.False(circle.enabled);
        Input.PressMouse(0);
        Host.Step(); // opens to 70, shrinking 200 per second
        Assert.True(circle.enabled);
        Assert.Equal(2 * (70 - 200f / 60), circle.rectTransform.sizeDelta.x, 1);
        Input.ReleaseMouse(0);
        Host.Step();
        Assert.False(circle.enabled);

        LootItemScriptableObject Loot(string name) => Prefabs.Loots.First(l => l.spawnableName == name);
        InventoryManager.instance.Pickup(Loot("rifle_ammo"), 60, false, true);
        InventoryManager.instance.Pickup(Loot("rifle"), 1, false, true);
        Tap(KeyCode.Alpha1);
        Assert.Null(Find("PistolCrosshair"));
        Tap(KeyCode.Mouse0);
        Tap(KeyCode.Mouse0); // a second click finishes the first turn at once, then turns 45 more
        Host.RunFor(0.3f);
        Assert.Equal(90f, Find("sidePolygons").transform.localEulerAngles.z, 1);

        var drawer = CrosshairDrawer.instance;
        var tick = (RectTransform)Find("Recoiled").transform.GetChild(0);
        var dot = (RectTransform)Find("Static").transform.GetChild(0);
        Assert.Equal(new Vector2(0, 12), tick.anchoredPosition);
        Input.PressMouse(0); // each shot adds to the spread of the recoiling shapes only
        Host.RunFor(1);
        float r = drawer.recoil;
        Assert.True(r > 2, "recoil " + r);
        Assert.Equal(12 * r, tick.anchoredPosition.y, 2);
        Assert.Equal(Vector2.zero, dot.anchoredPosition);
        Input.ReleaseMouse(0);
        Assert.True(Host.RunUntil(() => drawer.recoil == 1, 5)); // never below the resting size
        Host.Step();
        Assert.Equal(new Vector2(0, 12), tick.anchoredPosition);

        // A hidden shape gets no images; the shapes after it are still laid out each frame.
        var dot2 = new CrosshairShape { size = new Vector2(4, 4) };
        Host.BuildDeferred(() => Kit.Panel("TestDrawer", null).AddComponent<CrosshairDrawer>().shapes = new[] { new CrosshairShape { hide = true }, dot2 });
        dot2.size = new Vector2(6, 6);
        Host.Step();
        Assert.Equal(new Vector2(6, 6), dot2.GetRect(0).sizeDelta);
        NoErrors();
    }

    [Fact]
    public void HudWidgets_SliderValueText_FpsEveryHalfSecond_RectBarWidth_AndBrataVexPanelPaging()
    {
        Slider slider = null; RectBar bar = null; GameObject linked = null, other = null;
        Host.BuildDeferred(() =>
        {
            var c = Kit.Canvas("Canvas").transform;
            slider = Kit.Slider("Volume", c, 0, 1, 0.5f);
            Kit.Text("VolumeValue", c).gameObject.AddComponent<SliderValueIndicator>().Set("slider", slider).Set("format", "0.0");
            Kit.Add<TMP_FpsText>("Fps", c);
            bar = Kit.Panel("Bar", c).AddComponent<RectBar>();
            bar.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 20);
            var book = Kit.Panel("Book", c).transform;
            Kit.Text("Title", book);
            var pages = Kit.Panel("Pages", book).transform;
            foreach (var n in new[] { "Crafting_Menu", "Map", "Stats" }) Kit.Panel(n, pages);
            book.gameObject.AddComponent<PanelControlSciFiSurvival>().Set("panelTransform", pages)
                .Set("buttonPrev", Kit.Button("Prev", book)).Set("buttonNext", Kit.Button("Next", book));
            other = Kit.Panel("Inventory", c);
            linked = Kit.Panel("Crafting", c);
            linked.AddComponent<PanelSciFiSurvival>().Set("otherPanels", new[] { other });
        });
        Host.Step();
        Assert.Equal("0.5", Text("VolumeValue"));
        slider.value = 0.84f;
        Host.Step();
        Assert.Equal("0.8", Text("VolumeValue"));
        try
        {
            Host.DeltaTime = 0.02f; // one frame's rate, refreshed about every 0.5 s
            Host.RunFor(0.6f);
            Assert.Equal("50.0 FPS", Find<Text>("Fps").text);
        }
        finally { Host.DeltaTime = 1f / 60f; }

        foreach (var (v, w) in new[] { (0.25f, 50f), (1.5f, 200f), (-1f, 0f) })
        {
            bar.Set(v);
            Assert.Equal(new Vector2(w, 20), bar.GetComponent<RectTransform>().sizeDelta);
        }

        // One page at a time; the title is the page's name with spaces; the arrows hide at either end.
        string Page() => Find("Pages").transform.Cast<Transform>().Single(t => t.gameObject.activeSelf).name;
        Assert.Equal("Crafting Menu", Text("Title"));
        Assert.Null(Find("Prev"));
        Click("Next");
        Tap(KeyCode.RightArrow);
        Assert.Equal("Stats", Text("Title"));
        Assert.Null(Find("Next"));
        Tap(KeyCode.RightArrow);
        Assert.Equal("Stats", Page());
        Click("Prev");
        Assert.Equal("Map", Page());
        Assert.NotNull(Find("Next"));
        linked.SetActive(false); // linked panels hide and show together
        Assert.False(other.activeSelf);
        linked.SetActive(true);
        Assert.True(other.activeSelf);
        Assert.Empty(Host.Errors);
    }
}
