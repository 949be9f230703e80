// The host's build of a scene: the objects and wiring the editor scene would hold.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace GameExample
{
    public static class MainMenuScene
    {
        public static void Build()
        {
            var cam = Kit.Add<Camera>("Main Camera");
            cam.tag = "MainCamera";
            var ui = Kit.Go("UIAudioManager").AddComponent<UIAudioManager>();
            ui.source = ui.gameObject.AddComponent<AudioSource>();
            var canvas = Kit.Canvas("MenuCanvas").transform;
            var home = Kit.Panel("MainMenu", canvas).transform;
            var loading = Kit.Panel("LobbyLoading", canvas);
            var connecting = Kit.Add<ConnectingPanel>("ConnectingPanel", loading.transform);
            connecting.txt = Kit.Text("ConnectingText", connecting.transform, "Connecting");

            var mm = Kit.Go("MainMenuManager").AddComponent<MainMenu>();
            mm.loadingPanel = loading;
            mm.usernameTxt = Kit.Text("Username", home);
            mm.xpTxt = Kit.Text("XP", home);
            mm.vcTxt = Kit.Text("VC", home);
            mm.phpTxt = Kit.Text("PHP", home);
            mm.btnPlay = Kit.Button("PlayButton", home, "Play");
            mm.btnCancel = Kit.Button("CancelButton", home, "Cancel");
            mm.btnCancel.gameObject.SetActive(false);
            mm.LobbyPlayerObjects = new GameObject[2];
            mm.LobbyPlayerNameTexts = new TMP_Text[2];
            for (int i = 0; i < 2; i++)
            {
                mm.LobbyPlayerObjects[i] = Kit.Panel("LobbySlot" + (i + 1), home);
                mm.LobbyPlayerNameTexts[i] = Kit.Text("LobbyName" + (i + 1), mm.LobbyPlayerObjects[i].transform);
            }

            var mode = Kit.Panel("GameModeSelector", home);
            Kit.Group(mode);
            mm.GameModeSelector = mode.AddComponent<ComboSelection>();
            mm.GameModeSelector.Options = new[] { "Deathmatch", "Team Deathmatch", "Battle Royale" };
            mm.GameModeSelector.OnSelectedChanged = new UnityEvent();
            mm.GameModeSelector.Set("selectedText", Kit.Text("GameModeText", mode.transform))
                .Set("btnPrev", Kit.Button("GameModePrev", mode.transform, "<"))
                .Set("btnNext", Kit.Button("GameModeNext", mode.transform, ">"));

            mm.InviteListParent = Kit.Panel("InviteList", home).transform;
            mm.InviteListItemPrefab = Host.BuildPrefab(() =>
            {
                var item = Kit.Panel("InviteItem", null);
                Kit.Text("InviteText", item.transform);
                Kit.Button("JoinInviteButton", item.transform, "Join");
                Kit.Button("DeleteInviteButton", item.transform, "Delete");
                return item;
            });

            // Outside the switched panels: MainMenu.Update reads its button label every frame.
            var tp = mm.tournamentPanel = Kit.Panel("TournamentPanel", canvas, false);
            mm.tournamentStatusTxt = Kit.Text("TournamentStatus", tp.transform);
            mm.tournamentTxt = Kit.Text("TournamentText", tp.transform);
            mm.timeLeftTxt = Kit.Text("TournamentTimeLeft", tp.transform);
            mm.btnEnterTournament = Kit.Button("EnterTournamentButton", tp.transform, "Take your seat!");
            var board = Kit.Panel("TournamentLeaderboard", canvas, false);
            Kit.Button("TournamentLeaderboardButton", tp.transform, "Leaderboard", () => board.SetActive(true));
            Kit.Button("TournamentLeaderboardClose", board.transform, "Close", () => board.SetActive(false));
            var slp = board.AddComponent<SpecialLeaderboardPopulator>();
            slp.tournamentNameTxt = Kit.Text("TournamentName", board.transform);
            slp.parent = Kit.Panel("TournamentRows", board.transform).transform;
            slp.itemPrefab = Host.BuildPrefab(() => Row("TournamentRow", "Username", "Kills", "Deaths", "Assists", "XP"));
            // The menu's TV plays its gif; while a tournament runs, its own canvas shows the standings on a blanked screen.
            var tv = Kit.Add<MeshRenderer>("TVScreen");
            tv.sharedMaterial = Kit.BlankMaterial("TVGif");
            var gif = tv.gameObject.AddComponent<GifPlayer>();
            gif.frames = new[] { new Texture2D(4, 4) { name = "tv0" }, new Texture2D(4, 4) { name = "tv1" } };
            var tvCanvas = Kit.Canvas("TVCanvas").gameObject;
            var tvBoard = tvCanvas.AddComponent<SpecialLeaderboardPopulator>();
            tvBoard.canvas = tvCanvas;
            tvBoard.TVdisplay = tv;
            tvBoard.black = Kit.BlankMaterial("Black");
            tvBoard.scriptsToDisable = new MonoBehaviour[] { gif };
            tvBoard.tournamentNameTxt = Kit.Text("TVTournamentName", tvCanvas.transform);
            tvBoard.parent = Kit.Panel("TVRows", tvCanvas.transform).transform;
            tvBoard.itemPrefab = slp.itemPrefab;

            var friends = BuildFriends(canvas);
            var settings = BuildSettings(canvas);
            mm.newFriendNotification = Kit.Panel("FriendNotification", home, false);
            Kit.Text("FriendRequestCount", mm.newFriendNotification.transform);
            var nav = new[]
            {
                mm.btnPlay,
                Kit.Button("FriendsButton", home, "Friends", friends.Show),
                Kit.Button("SettingsButton", home, "Settings", settings.Show),
                Kit.Button("OptionsButton", home, "Options", mm.ShowOptions),
                Kit.Button("GameModesButton", home, "Game Modes", mm.ShowGameModes),
            };
            var preset = ScriptableObject.CreateInstance<UISettingsPresetScriptable>();
            preset.hoverSFX = Sfx("ui_hover");
            preset.unhoverSFX = Sfx("ui_unhover");
            preset.btnClickSFX = Sfx("ui_click");
            foreach (var b in nav) b.gameObject.AddComponent<UIEffects>().preset = preset;

            var options = Kit.Panel("Options", canvas, false).transform;
            Kit.Button("CrosshairOptionsButton", options, "Crosshair", mm.ShowCrosshairOptions);
            Kit.Button("OpenSettingsButton", options, "Settings", settings.Show);
            Kit.Button("OptionsBack", options, "Back", mm.ShowMainMenu);
            var modes = Kit.Panel("GameModes", canvas, false);
            Kit.Button("GameModesBack", modes.transform, "Back", mm.ShowMainMenu);
            var crosshairOptions = Kit.Panel("CrosshairOptions", canvas, false);
            Kit.Button("CrosshairOptionsBack", crosshairOptions.transform, "Back", mm.ShowOptions);
            mm.panels = new[] { home.gameObject, modes, options.gameObject, crosshairOptions };

            // Started after MainMenu, so MainMenu's Start is the one that connects.
            var explorer = Kit.Panel("RoomExplorer", home).AddComponent<TestRoomExplorer>();
            explorer.roomListParent = Kit.Panel("RoomList", explorer.transform).transform;
            explorer.RoomInfoPanel = Kit.Panel("RoomInfoPanel", canvas, false);
            explorer.infoText = Kit.Text("RoomInfoText", explorer.RoomInfoPanel.transform);
            Kit.Button("RoomInfoClose", explorer.RoomInfoPanel.transform, "Close", () => explorer.RoomInfoPanel.SetActive(false));
            explorer.roomListItemPrefab = Host.BuildPrefab(() =>
            {
                var item = Row("RoomItem", "RoomName", "RoomPlayers");
                item.AddComponent<Image>().sprite = Kit.BlankSprite;
                item.AddComponent<Button>();
                return item;
            });

            var volume = Kit.Add<Volume>("PostProcess");
            volume.profile = ScriptableObject.CreateInstance<VolumeProfile>();
            volume.profile.Add<Bloom>().intensity.value = 1f;
            volume.profile.Add<Vignette>().intensity.value = 0.2f;
            volume.profile.Add<LiftGammaGain>();
            volume.profile.Add<ColorAdjustments>();
            var fx = volume.gameObject.AddComponent<CustomEffects>();
            fx.ppVolume = volume;
            fx.cam = cam;

            LoginScene.AddMessageBox();
            LoginScene.AddLoadingScreen();
            LoginScene.AddFader();
        }

        static AudioClipEntry Sfx(string name) => new AudioClipEntry { clip = Kit.Clip(name, 0.1f) };

        // A list row: one text child per column, in the order the populating code reads them.
        static GameObject Row(string name, params string[] columns)
        {
            var row = Kit.Panel(name, null);
            foreach (var c in columns) Kit.Text(c, row.transform);
            return row;
        }

        public static FriendsManager BuildFriends(Transform canvas)
        {
            var root = Kit.Panel("Friends", canvas);
            Kit.Group(root);
            var fm = root.AddComponent<FriendsManager>();
            // The list and its toggle stay active while the add-friend panel replaces the main one (refreshes read them).
            var main = Kit.Panel("FriendsMain", root.transform).transform;
            var add = Kit.Panel("AddFriendPanel", root.transform, false).transform;
            Kit.Button("AddFriendOpenButton", main, "Add Friend", fm.ShowAddFriendsPanel);
            Kit.Button("FriendsClose", main, "Close", fm.Hide);
            Kit.Button("AddFriendBack", add, "Back", fm.HideAddFriendsPanel);
            fm.Set("mainPanel", main.gameObject).Set("AddFriendPanel", add.gameObject)
                .Set("ToggleRequestsButton", Kit.Button("ToggleRequestsButton", root.transform, "Hide Requests"))
                .Set("FriendsListParent", Kit.Panel("FriendsList", root.transform).transform)
                .Set("AddFriendUsernameInput", Kit.Input("AddFriendUsername", add, "Username"))
                .Set("AddFriendErrorTxt", Kit.Text("AddFriendError", add))
                .Set("AddFriendBtn", Kit.Button("AddFriendButton", add, "Send Request"))
                .Set("SeperatorListItemPrefab", Host.BuildPrefab(() => Kit.Image("FriendsSeparator", null).gameObject))
                .Set("FriendReqListItemPrefab", Host.BuildPrefab(() =>
                {
                    var item = Row("FriendRequestItem", "RequestName");
                    Kit.Button("DeclineButton", item.transform, "Decline");
                    Kit.Button("AcceptButton", item.transform, "Accept");
                    return item;
                }))
                .Set("FriendListItemPrefab", Host.BuildPrefab(() =>
                {
                    var item = Kit.Image("FriendItem", null).gameObject;
                    Kit.Text("FriendName", item.transform);
                    Kit.Button("InviteFriendButton", item.transform, "Invite");
                    Kit.Text("LastSeen", item.transform);
                    return item;
                }));
            return fm;
        }

        // The settings screen: shared with the match scene, which holds its own copy.
        public static SettingsManager BuildSettings(Transform canvas)
        {
            var root = Kit.Panel("Settings", canvas);
            var group = Kit.Group(root);
            group.alpha = 0; group.interactable = false; group.blocksRaycasts = false;
            var sm = root.AddComponent<SettingsManager>();
            var options = Kit.Panel("Options", root.transform).transform;
            var crosshairs = Kit.Panel("Crosshairs", root.transform, false).transform;
            var dev = Kit.Panel("DevOptions", root.transform, false).transform;
            sm.panels = new[] { options.gameObject, crosshairs.gameObject, dev.gameObject };
            sm.previewCrosshair = Kit.Image("CrosshairPreview", options);
            Slider S(string name, Transform p, float min, float max, float value = 0) => Kit.Slider(name, p, min, max, value);
            sm.lookSenseSlider = S("LookSensSlider", options, 0.1f, 10f, 1.5f);
            sm.crosshairOpacitySlider = S("CrosshairOpacitySlider", options, 0f, 1f, 0.39f);
            Kit.Button("CrosshairsButton", options, "Crosshair", () => sm.TogglePanel("Crosshairs"));
            sm.devOptionsButton = Kit.Button("DevOptionsButton", options, "Dev Options", () => sm.TogglePanel("DevOptions")).gameObject;
            Kit.Button("SettingsClose", options, "Close", sm.Hide);
            Kit.Button("CrosshairsBack", crosshairs, "Back", () => sm.TogglePanel("Options"));
            Kit.Button("DevOptionsBack", dev, "Back", () => sm.TogglePanel("Options"));

            sm.crosshairs = ScriptableObject.CreateInstance<CrosshairsScriptable>();
            sm.crosshairs.crosshairs = new List<Sprite>();
            for (int i = 0; i < 4; i++)
                sm.crosshairs.crosshairs.Add(Sprite.Create(new Texture2D(16, 16) { name = "crosshair" + i }, new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f)));
            var item = Kit.Image("CrosshairItem", Kit.Panel("CrosshairList", crosshairs).transform).gameObject;
            item.AddComponent<Button>();
            Kit.Image("CrosshairIcon", item.transform);
            sm.crosshairListItem = item;

            sm.moveSpeedSlider = S("MoveSpeedSlider", dev, 0.5f, 3f, 1f);
            sm.ballBounceSlider = S("BallBounceSlider", dev, 0f, 5f, 1f);
            sm.cameraFovSlider = S("CameraFovSlider", dev, 0f, 30f, 10f);
            sm.cameraZoomSlider = S("CameraZoomSlider", dev, 0f, 10f, 0f);
            sm.cameraOffsetXSlider = S("CameraOffsetXSlider", dev, -1f, 1f);
            sm.cameraOffsetYSlider = S("CameraOffsetYSlider", dev, -1f, 1f);
            sm.cameraFovShakeSlider = S("CameraFovShakeSlider", dev, 1f, 1.2f, 1f);
            sm.bloomShakeSlider = S("BloomShakeSlider", dev, 1f, 5f, 1f);
            sm.vignetteSlider = S("VignetteSlider", dev, 0f, 1f);
            sm.SSAOSlider = S("SSAOSlider", dev, 0f, 4f);
            sm.armShakeSlider = S("ArmShakeSlider", dev, 0f, 0.5f);
            sm.tracerSpeedSlider = S("TracerSpeedSlider", dev, 10f, 500f, 200f);
            sm.GammaSlider = S("GammaSlider", dev, -1f, 1f);
            sm.GainSlider = S("GainSlider", dev, -1f, 1f);
            sm.ExposureSlider = S("ExposureSlider", dev, -3f, 3f);
            sm.ContrastSlider = S("ContrastSlider", dev, -100f, 100f);
            sm.SaturationSlider = S("SaturationSlider", dev, -100f, 100f);
            sm.HeadshotSlider = S("HeadshotSlider", dev, 0f, 100f, 50f);
            sm.BodySlider = S("BodySlider", dev, 0f, 100f, 25f);
            sm.ArmsSlider = S("ArmsSlider", dev, 0f, 100f, 15f);
            sm.LegsSlider = S("LegsSlider", dev, 0f, 100f, 20f);

            sm.urpAsset = ScriptableObject.CreateInstance<UniversalRendererData>();
            sm.urpAsset.rendererFeatures.Add(ScriptableObject.CreateInstance<ScreenSpaceAmbientOcclusion>());
            return sm;
        }
    }
}
