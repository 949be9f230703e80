// The host's build of a scene: the objects and wiring the editor scene would hold.
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using TallaNix.UWI;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace GameExample
{
    // "SampleScene": the arena with its spawn, loot and orb points, the match managers, the cameras and the HUD.
    public static class MatchScene
    {
        public static void Build()
        {
            Kit.Add<UserDataManager>("UserDataManager"); // for direct loads; the logged-in one from Login wins
            LoginScene.AddMessageBox();
            LoginScene.AddLoadingScreen();
            Kit.Add<ObjectsPool>("ObjectsPool");
            var cam = Cameras(World(), out var freeCam);

            var gm = View<GameManager>(Kit.Go("GameManager"), 1);
            gm.SpawnPositionsParent = Kit.Go("SpawnPoints").transform;
            for (int i = 0; i < 8; i++) Kit.Go("Spawn" + i, Ring(i, 8, 6, 0.2f), gm.SpawnPositionsParent);
            gm.loots = Prefabs.Loots;
            gm.LootSpawnPointsParent = Kit.Go("LootSpawners").transform;
            var groups = LootGroups();
            for (int i = 0; i < groups.Count; i++)
                Kit.Go("LootSpawner" + i, Ring(i, groups.Count, 14, 0.7f), gm.LootSpawnPointsParent).AddComponent<LootSpawner>().groups =
                    new List<LootGroup> { Group(2, groups[i]), Group(1, groups[(i + 1) % groups.Count]) };
            gm.DeathmatchDefaultInventory = new List<InventoryEntry>();
            var pistol = Prefabs.Loots.FirstOrDefault(l => l.isWeapon && l.isPrimary);
            if (pistol != null) gm.DeathmatchDefaultInventory.Add(new InventoryEntry { loot = pistol, count = 1 });
            if (pistol?.ammo != null) gm.DeathmatchDefaultInventory.Add(new InventoryEntry { loot = pistol.ammo, count = 30 });

            var orbs = View<OrbsManager>(Kit.Go("OrbsManager"), 2).transform;
            for (int i = 0; i < 4; i++) Kit.Go("orb", Ring(i, 4, 10, 1f, 45), orbs).AddComponent<LocationAnchor>().id = "orb";

            var sounds = Kit.Add<GameSounds>("GameSounds");
            sounds.battleAudioSource = sounds.gameObject.AddComponent<AudioSource>();
            sounds.battleAudioSource.loop = true;
            sounds.battleClips = new[] { Kit.Clip("battle_music_1", 60), Kit.Clip("battle_music_2", 60) };
            sounds.newPlayerSFX = Kit.Clip("new_player");

            var settings = MainMenuScene.BuildSettings(Kit.Canvas("SettingsCanvas").transform);
            Hud(gm, settings, cam.gameObject, freeCam);
        }

        static T View<T>(GameObject go, int viewId) where T : Component
        {
            go.AddComponent<PhotonView>().ViewID = viewId;
            return go.AddComponent<T>();
        }

        static GameObject Box(string name, Vector3 pos, Vector3 size, Transform parent, bool trigger = false)
        {
            var go = Kit.Go(name, pos, parent);
            var c = go.AddComponent<BoxCollider>();
            c.size = size; c.isTrigger = trigger;
            return go;
        }

        static Vector3 Ring(int i, int n, float radius, float y, float startDeg = 0)
        {
            float a = (startDeg + 360f * i / n) * Mathf.Deg2Rad;
            return new Vector3(Mathf.Sin(a) * radius, y, Mathf.Cos(a) * radius);
        }

        static LootGroup Group(float chance, List<LootItemScriptableObject> loots) => new LootGroup { chance = chance, loots = loots };

        // One group per weapon (with its ammo) and per other item that is not some weapon's ammo.
        static List<List<LootItemScriptableObject>> LootGroups()
        {
            var ammo = Prefabs.Loots.Where(l => l.isWeapon && l.ammo != null).Select(l => l.ammo).ToList();
            return Prefabs.Loots.Where(l => !ammo.Contains(l))
                .Select(l => l.isWeapon && l.ammo != null ? new List<LootItemScriptableObject> { l, l.ammo } : new List<LootItemScriptableObject> { l }).ToList();
        }

        // Ground, walls, a platform, the jump pad, moving platforms, the light switch and a pool ball; returns the map centre.
        static Transform World()
        {
            var w = Kit.Go("World").transform;
            Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(120, 1, 120), w);
            for (int i = 0; i < 4; i++)
                Box("Wall" + i, Ring(i, 4, 40, 2), i % 2 == 0 ? new Vector3(80, 4, 1) : new Vector3(1, 4, 80), w);
            Box("Platform", new Vector3(18, 1, 18), new Vector3(6, 2, 6), w);
            Box("Crate", new Vector3(-8, 0.75f, 5), new Vector3(1.5f, 1.5f, 1.5f), w);
            Box("JumpPad", new Vector3(10, 0.1f, 0), new Vector3(2, 0.2f, 2), w, true).AddComponent<JumpBooster>().boost = 20;
            var lift = Box("Elevator", new Vector3(-18, 0.15f, 18), new Vector3(3, 0.3f, 3), w).AddComponent<SimpleElevator>();
            lift.tag = "MovingPlatform"; lift.on = true; lift.minY = 0.15f; lift.maxY = 6; lift.speed = 1.5f;
            var ramp = View<Move_ramp>(Box("MovingRamp", new Vector3(-18, 0.5f, -18), new Vector3(3, 0.3f, 3), w), 3);
            ramp.tag = "MovingPlatform"; ramp.pointA = new Vector3(-18, 0.5f, -18); ramp.pointB = new Vector3(-6, 0.5f, -18); ramp.speed = 30;
            var sw = View<LightSwitch>(Box("LightSwitch", new Vector3(0, 1.2f, 39), new Vector3(0.3f, 0.5f, 0.2f), w), 4);
            sw.onObject = Kit.Go("LightsOn", w); sw.offObject = Kit.Go("LightsOff", w, false);
            sw.sfx = Kit.Clip("switch_click");
            var ball = Kit.Go("PoolBall", new Vector3(-5, 0.5f, -5), w);
            ball.AddComponent<SphereCollider>();
            ball.AddComponent<Rigidbody>().isKinematic = true;
            View<BulletImpactReceiver>(ball, 5).impactMultiplier = -50; // the hit normal faces the shooter: negative pushes the ball away
            return Kit.Go("MapCenter", Vector3.zero, w).transform;
        }

        // Main camera (orbit follow, post effects) and the F11 free camera, both tagged MainCamera (the free one is inactive until F11).
        static Camera Cameras(Transform center, out GameObject free)
        {
            free = Kit.Go("FreeCamera", new Vector3(0, 10, -20));
            free.tag = "MainCamera";
            free.AddComponent<Camera>();
            free.AddComponent<FreeCam>();
            free.SetActive(false);
            var cam = Kit.Add<Camera>("MainCamera");
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 3, -8);
            var follow = cam.gameObject.AddComponent<CameraFollow>();
            follow.UpdateType = UpdateFrameType.Late;
            follow.offset = new Vector2(0.6f, 0.5f); follow.gliding_offset = new Vector2(0, -1);
            follow.crouchOffset = 0.5f; follow.movingEffectsThershold = 0.15f; // per fixed step: walking moves 0.12, sprinting 0.18
            follow.yMinLimit = -40; follow.yMaxLimit = 70; follow.xSpeed = 120; follow.ySpeed = 120;
            follow.obstacleLayerMask = 1;
            follow.LookAtTargetOnBegin = center;
            var profile = ScriptableObject.CreateInstance<VolumeProfile>();
            profile.Add<Bloom>().intensity.value = 1;
            profile.Add<Vignette>().intensity.value = 0.2f;
            profile.Add<LiftGammaGain>();
            profile.Add<ColorAdjustments>();
            var fx = Kit.Add<CustomEffects>("PostProcessing");
            fx.ppVolume = fx.gameObject.AddComponent<Volume>();
            fx.ppVolume.profile = profile;
            fx.cam = cam;
            return cam;
        }

        // Waypoint indicator: the screen panel at the screen centre (center-track arrows sit there) and compass styles 600 wide (the first shown).
        public static UltimateWaypointIndicator WaypointIndicator(int compassStyles)
        {
            var wp = Kit.Go("WaypointIndicator");
            wp.AddComponent<Canvas>();
            var uwi = wp.AddComponent<UltimateWaypointIndicator>();
            uwi.DoNotDestroyOnLoad = false;
            var panel = Kit.Panel("WaypointPanel", wp.transform);
            panel.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            uwi.waypointPanelManager = panel.AddComponent<WaypointPanelManager>();
            uwi.compassPanelManager = Enumerable.Range(0, compassStyles).Select(i =>
            {
                var p = Kit.Panel("CompassPanel" + i, wp.transform);
                p.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 40);
                return p.AddComponent<CompassPanelManager>();
            }).ToArray();
            uwi.Set("_defaultState_CompassPanel", true);
            return uwi;
        }

        static TMP_Text T(string name, Transform parent, string text = "") => Kit.Text(name, parent, text);
        static Image Bar(string name, Transform parent, float fill = 1) { var i = Kit.Image(name, parent); i.fillAmount = fill; return i; }

        // A HUD slot: a frame image whose child is the item icon (UIManager sizes and dims the frame).
        static Image Slot(string name, Transform parent, out TMP_Text amount, bool ring = false)
        {
            var frame = Kit.Image(name, parent).transform;
            if (ring) Bar(name + "Ring", frame, 0); // child 0: the hold-to-use progress ring
            amount = T(name + "Amount", frame);
            return Kit.Image(name + "Icon", frame);
        }

        // A scoreboard row: name, kills, deaths, assists.
        static Transform Row(string name, Transform parent)
        {
            var row = Kit.Panel(name, parent).transform;
            foreach (var n in new[] { "Name", "Kills", "Deaths", "Assists" }) T(n, row);
            return row;
        }

        // A list item asset: an image root with a text child.
        static GameObject Item(string name) => Host.BuildPrefab(() => { var i = Kit.Image(name, null); T("Text", i.transform); return i.gameObject; });

        static void Hud(GameManager gm, SettingsManager settings, GameObject mainCam, GameObject freeCam)
        {
            var hudGo = Kit.Go("HUD");
            hudGo.AddComponent<Canvas>();
            var hud = hudGo.transform;
            var ui = hudGo.AddComponent<UIManager>();
            ui.loadingPanel = Kit.Panel("LoadingPanel", hud);
            T("LoadingTitle", ui.loadingPanel.transform, "Loading");
            ui.loadingText = T("StatusText", hud); // the countdown shows here after the loading panel hides
            ui.TimerTxt = T("TimerText", Kit.Panel("TimerPanel", hud).transform);
            ui.LastChampTxt = T("LastChampText", hud);
            ui.tournamentWaitingText = T("TournamentWaitingText", hud, "Waiting for the tournament to start").gameObject;
            ui.tournamentWaitingText.SetActive(false);
            ui.UsernameTxt = Kit.Add<Text>("UsernameText", hud);
            ui.PickupText = T("PickupText", hud);
            ui.InteractionText = T("InteractionText", hud);
            ui.EnemyPopupText = T("EnemyPopupText", hud);
            ui.OnScreenDamageFx = Kit.Image("DamageFlash", hud);
            ui.OnScreenDamageFx.color = new Color(1, 1, 1, 0);
            ui.Healthbar = Bar("HealthBar", hud);
            ui.ShieldBar = Bar("ShieldBar", hud, 0);
            ui.HealthTxt = Kit.Add<Text>("HealthText", hud);
            ui.StaminaBar = Bar("StaminaBar", hud);
            var dir = Kit.Panel("DamageDirection", hud);
            ui.DamageDirectionIndicator = Kit.Group(dir);
            ui.DamageDirectionIndicator.alpha = 0;
            Kit.Image("DamageDirectionArrow", dir.transform);
            var slots = Kit.Panel("WeaponSlots", hud).transform;
            ui.weaponSlot1 = Slot("Slot1", slots, out ui.weaponSlot1Ammo);
            ui.weaponSlot2 = Slot("Slot2", slots, out ui.weaponSlot2Ammo);
            ui.pistolSlot = Slot("PistolSlot", slots, out ui.pistolSlotAmmo);
            ui.throwableSlot = Slot("ThrowableSlot", slots, out ui.throwableSlotAmount);
            ui.throwableSlotTitle = T("ThrowableSlotTitle", ui.throwableSlot.transform.parent);
            ui.usableSlot = Slot("UsableSlot", slots, out ui.usableSlotAmount, true);
            ui.usableSlotTitle = T("UsableSlotTitle", ui.usableSlot.transform.parent);
            ui.xpText = T("XpText", hud);
            ui.lvlText = T("LevelText", hud);
            ui.lvlFillbar = Bar("LevelBar", hud, 0);
            ui.txtpopupPanel = Kit.Image("KillPopup", hud);
            ui.txtpopupPanel.color = new Color(1, 1, 1, 0);
            ui.doubleKillPanel = ui.tripleKillPanel = ui.killingSpreePanel = ui.headshotPanel = ui.levelupPanel = ui.huntPanel = ui.xpGainPanel = Kit.BlankSprite;
            Kit.Add<TMP_FpsText>("FpsText", hud);

            var inv = Kit.Panel("InventoryPanel", hud, false).transform;
            ui.inventoryPanel = inv.gameObject;
            ui.inventoryGridParent = Kit.Panel("InventoryGrid", inv).transform;
            ui.inventoryGridItemPrefab = Host.BuildPrefab(() =>
            {
                var item = Kit.Panel("InventoryItem", null).transform;
                Kit.Image("Icon", item); T("Name", item); T("Count", item);
                return item.gameObject;
            });
            ui.weaponSlot1Inventory = Kit.Image("Slot1Inventory", inv);
            ui.weaponSlot2Inventory = Kit.Image("Slot2Inventory", inv);
            ui.pistolSlotInventory = Kit.Image("PistolSlotInventory", inv);
            ui.throwableSlotInventory = Kit.Image("ThrowableSlotInventory", inv);

            // Crosshairs: the recoiling drawer with E7's spinning side polygons for rifles, H3's aim circle for pistols.
            var rifle = Kit.Panel("RifleCrosshair", hud);
            rifle.AddComponent<CrosshairCustomAction_Advanced_E7>();
            Kit.Panel("CrosshairDrawer", rifle.transform).AddComponent<CrosshairDrawer>().shapes = new[]
            {
                new CrosshairShape { sprite = Kit.BlankSprite, size = new Vector2(2, 10), isEffectedByRecoil = true, count = 4, offset_mult = 12 },
                new CrosshairShape { sprite = Kit.BlankSprite, size = new Vector2(3, 3) },
            };
            var polygons = Kit.Panel("sidePolygons", rifle.transform).AddComponent<CLSurroundPolygons>();
            for (int i = 0; i < 4; i++) { var v = Ring(i, 4, 30, 0, 45); Kit.Image("Polygon" + i, polygons.transform).rectTransform.anchoredPosition = new Vector2(v.x, v.z); }
            var pistol = Kit.Panel("PistolCrosshair", hud);
            pistol.AddComponent<CrosshairCustomAction_Advanced_H3>();
            Kit.Image("aimCircle", pistol.transform).gameObject.AddComponent<CLCenterCircle>();
            Kit.Image("PistolDot", pistol.transform).rectTransform.sizeDelta = new Vector2(3, 3);
            ui.weaponCrosshairs = new List<WeaponCrosshairEntry>
            {
                new WeaponCrosshairEntry { crosshair = rifle, weapons = Prefabs.Loots.Where(l => l.isWeapon && !l.isPrimary).ToList() },
                new WeaponCrosshairEntry { crosshair = pistol, weapons = Prefabs.Loots.Where(l => l.isWeapon && l.isPrimary).ToList() },
            };

            var kill = Kit.Panel("KillLog", hud).AddComponent<KillLogManager>();
            kill.listParent = Kit.Panel("KillLogList", kill.transform).transform;
            kill.listItemPrefab = Item("KillLogItem");
            var xp = Kit.Panel("XpPopups", hud).AddComponent<XPopupManager>();
            xp.listParent = xp.transform;
            xp.popupPrefab = Item("XpPopup");
            Kit.Panel("DamageIndicators", hud).AddComponent<m_DamageIndicatorParent>().m_IndicatorPrefab = Host.BuildPrefab(() =>
            {
                var go = Kit.Panel("DamageIndicator", null);
                var ind = go.AddComponent<m_DamageIndicator>();
                ind.m_CanvasGroup = Kit.Group(go); ind.m_CanvasGroup.alpha = 0;
                ind.m_RectTransform = go.GetComponent<RectTransform>();
                Kit.Image("Arrow", go.transform).rectTransform.anchoredPosition = new Vector2(0, -120);
                return go;
            }).GetComponent<m_DamageIndicator>();

            var chatGo = Kit.Panel("Chat", hud);
            var chat = chatGo.AddComponent<ChatManager>();
            chat.newMessageInput = Kit.Input("ChatInput", chatGo.transform, "Press Enter to chat");
            chat.inputPlaceholderTxt = (TMP_Text)chat.newMessageInput.placeholder;
            chat.btnSendMessage = Kit.Button("ChatSendButton", chatGo.transform, "Send");
            chat.scrollView = Kit.Panel("ChatScroll", chatGo.transform).AddComponent<ScrollRect>();
            chat.scrollView.viewport = Kit.Panel("ChatViewport", chat.scrollView.transform).GetComponent<RectTransform>();
            chat.scrollView.content = Kit.Panel("ChatMessages", chat.scrollView.viewport).GetComponent<RectTransform>();
            chat.messageListParent = chat.scrollView.content;
            chat.messageItemPrefab = Item("ChatMessage");

            var boardGo = Kit.Panel("Leaderboard", hud);
            var board = boardGo.AddComponent<Leaderboard>();
            board.canvasGroup = Kit.Group(boardGo);
            board.GlobalLeaderboard = new List<PlayerStat>();
            board.DMLeaderboard = Kit.Panel("DeathmatchBoard", boardGo.transform).AddComponent<LeaderboardDeathmatch>();
            board.DMLeaderboard.ListParent = Kit.Panel("DeathmatchRows", board.DMLeaderboard.transform).transform;
            for (int i = 0; i < 10; i++) Row("Row" + i, board.DMLeaderboard.ListParent);
            board.TDMLeaderboard = Kit.Panel("TeamBoard", boardGo.transform).AddComponent<LeaderboardTDM>();
            board.TDMLeaderboard.TeamParents = Enumerable.Range(0, 2).Select(t =>
            {
                var team = Kit.Panel("Team" + t, board.TDMLeaderboard.transform).transform;
                T("TeamName", team); T("TeamScore", team);
                var rows = Kit.Panel("TeamRows", team).transform;
                for (int i = 0; i < 4; i++) Row("Row" + i, rows);
                return team;
            }).ToArray();

            // Menus live outside the HUD's CanvasGroup, so F11's hidden UI can still show the pause menu.
            var menu = Kit.Go("Menus");
            menu.AddComponent<Canvas>();
            var pause = Kit.Panel("PauseMenu", menu.transform, false);
            ui.pauseMenuPanel = pause;
            Kit.Button("ResumeButton", pause.transform, "Resume", ui.TogglePauseMenu);
            Kit.Button("SettingsButton", pause.transform, "Settings", settings.Show);
            Kit.Button("PauseMainMenuButton", pause.transform, "Main Menu", ui.LoadMainMenu);
            var finish = Kit.Panel("FinishPanel", menu.transform, false);
            ui.DeathmatchPanel = finish;
            ui.DeathmatchPositionTxt = T("FinishPositionText", finish.transform);
            ui.DeathmatchWinnerTxt = T("FinishWinnerText", finish.transform);
            Kit.Button("PlayAgainButton", finish.transform, "Play Again", gm.PlayAgain).onClick.AddListener(LoginScene.AddFader().Activate);
            Kit.Button("FinishMainMenuButton", finish.transform, "Main Menu", ui.LoadMainMenu);
            var tourney = Kit.Panel("TournamentEndScreen", menu.transform);
            Kit.Group(tourney);
            var end = tourney.AddComponent<TournamentEndScreen>();
            end.WonStatusTxt = T("WonStatusText", tourney.transform);
            end.coinsEarnedTxt = T("CoinsEarnedText", tourney.transform);
            Kit.Button("TourneyMainMenuButton", tourney.transform, "Main Menu", ui.LoadMainMenu);
            ui.tourneyEndScreen = tourney;

            var wp = WaypointIndicator(2).gameObject;

            ui.UI_Groups = new[] { Kit.Group(hudGo), Kit.Group(wp) };
            ui.mainCamera = mainCam;
            ui.freeCamera = freeCam;
        }
    }
}
