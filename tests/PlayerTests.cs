// Jobs 9, 10, 12: movement, weapons, inventory and pickups, played in the match scene with the Player prefab.
using System.Linq;
using GameExample;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : GameTest
{
    PlayerController player;
    InventoryManager Inv => InventoryManager.instance;
    PlayerNetwork Net => player.playerNetwork;
    Vector3 Pos => player.transform.position;
    float spawnRing;   // the most of the usable hold ring seen from the spawn to the round start

    // Enters the match room as the main menu leaves it, waits for the local player and the round start
    // (deathmatch loadout: pistol with 12 loaded and 30 pistol_ammo), and looks along +z.
    PlayerController StartMatch(string mode = "Deathmatch")
    {
        PhotonNetwork.ConnectUsingSettings();
        Host.Step(2);
        GameManager.desiredGameMode = mode;
        GameManager.tournamentMode = false;
        GameManager.RoomName = "game_room_" + mode + "#1";
        SceneManager.LoadScene(Scenes.Match);
        Assert.True(Host.RunUntil(() =>
        {
            if (GameManager.localPlayer != null) spawnRing = Mathf.Max(spawnRing, Find<Image>("UsableSlotRing").fillAmount);
            return GameManager.localPlayer != null && GameManager.instance.StartTime > 0;
        }, 20));
        player = GameManager.localPlayer;
        CameraFollow.instance.x = 0;
        Assert.True(Host.RunUntil(() => Mathf.Abs(Mathf.DeltaAngle(player.transform.eulerAngles.y, 0)) < 0.5f, 3));
        return player;
    }

    static void Tap(KeyCode key) { Input.PressKey(key); Host.Step(); Input.ReleaseKey(key); Host.Step(); }
    static void Hold(KeyCode key, float seconds) { Input.PressKey(key); Host.RunFor(seconds); Input.ReleaseKey(key); Host.Step(); }
    static string Text(string name) => Find<TMP_Text>(name).text;
    static void NoErrors() => Assert.True(UnexpectedErrors().Length == 0, string.Join("\n", UnexpectedErrors()));
    void Teleport(Vector3 p) { player.Teleport(p); Host.RunFor(0.3f); }
    bool Landed() => Pos.y < 0.1f;

    // Drops loot in front of the player (as a death drop does), waits for the prompt and presses E.
    void Take(string loot, int count = 1)
    {
        GameManager.instance.SpawnCustomLoot(loot, Pos + Vector3.forward * 0.5f, count);
        Assert.True(Host.RunUntil(() => Text("PickupText") == "Press E to pickup " + Prefabs.Loot(loot).displayName, 1), loot);
        Tap(KeyCode.E);
        Host.RunFor(0.6f);   // the pickup animation holds the player still
    }

    // Another player standing at the given point, spawned by their own client.
    static PlayerNetwork Other(Vector3 at)
    {
        var go = PhotonServer.InstantiateRemote(PhotonServer.AddRemotePlayer("bob"), "Player", at, Quaternion.identity);
        Host.Step(2);
        return go.GetComponent<PlayerNetwork>();
    }

    [Fact]
    public void Movement_WalkSprintOnStamina_SlideFromASprint_CrouchAndJump()
    {
        StartMatch();
        Teleport(new Vector3(0, 0.05f, -30));   // room to run before the far wall
        Input.PressKey(KeyCode.W);
        Host.RunFor(1);
        float z = Pos.z;
        Host.RunFor(1);
        Assert.InRange(Pos.z - z, 5.8f, 6.1f);   // 6 m/s along the camera's yaw
        Input.PressKey(KeyCode.LeftShift);
        Host.RunFor(1);
        z = Pos.z;
        Host.RunFor(1);
        Assert.InRange(Pos.z - z, 8.5f, 9.1f);   // x1.5 while sprinting, 1 stamina a second
        Assert.Equal(13f, player.stamina, 1);
        Assert.Equal(player.stamina / 15, Find<Image>("StaminaBar").fillAmount, 3);

        Tap(KeyCode.C);   // crouching in a sprint slides, unarmed, for 2 s
        Host.RunFor(0.2f);
        Assert.True(player.crouched && player.anim.GetBool("sliding") && player.activeWeaponSlot == -1);
        Assert.Equal(1f, player.controller.height);
        Host.RunFor(2);
        Assert.False(player.crouched || player.anim.GetBool("sliding"));
        Assert.Equal(2, player.activeWeaponSlot);
        Assert.Equal(2f, player.controller.height);

        Input.ReleaseKey(KeyCode.LeftShift);
        Input.ReleaseKey(KeyCode.W);
        Host.Step();
        float stamina = player.stamina;
        Host.RunFor(1);
        Assert.InRange(player.stamina - stamina, 1.8f, 2.1f);   // regained at 2 a second

        Tap(KeyCode.C);
        Assert.True(player.crouched);
        Tap(KeyCode.Space);   // the first press only stands up
        Host.RunFor(0.3f);
        Assert.False(player.crouched);
        Assert.Equal(2f, player.controller.height);
        Assert.True(Landed(), "Y " + Pos.y + " h " + player.controller.height);
        Tap(KeyCode.Space);
        Assert.True(Host.RunUntil(() => Pos.y > 5, 2));
        Assert.True(Host.RunUntil(Landed, 3));

        Input.PressKey(KeyCode.W);   // a sprint-jump with the keys let go in the air: standing, the sprint's FOV goes
        Input.PressKey(KeyCode.LeftShift);
        Host.RunFor(0.5f);
        Tap(KeyCode.Space);
        Input.ReleaseKey(KeyCode.LeftShift);
        Input.ReleaseKey(KeyCode.W);
        Assert.True(Host.RunUntil(() => Pos.y > 5, 2) && Host.RunUntil(Landed, 3));
        Host.RunFor(1);
        Assert.Equal(60f, Camera.main.fieldOfView, 0);
        NoErrors();
    }

    [Fact]
    public void Movement_JumpPadLaunches_PlatformsCarry_LedgeClimbs_AndGlidingSinksUnarmed()
    {
        StartMatch();
        float Launch()   // walks onto the pad and returns the top of the flight
        {
            Teleport(new Vector3(10, 0.05f, -3));
            Input.PressKey(KeyCode.W);
            Assert.True(Host.RunUntil(() => Pos.y > 15, 4));
            Input.ReleaseKey(KeyCode.W);
            float top = 0;
            Assert.True(Host.RunUntil(() => (top = Mathf.Max(top, Pos.y)) > 0 && Landed(), 6));
            return top;
        }
        Assert.Equal(Launch(), Launch(), 1);

        var lift = Find("Elevator").transform;
        Teleport(lift.position + Vector3.up * 0.3f);
        Assert.Equal(lift, player.transform.parent);   // PlayerFX parents the player to a moving platform
        float above = Pos.y - lift.position.y, path = 0;
        for (int i = 0; i < 60; i++) { float ly = lift.position.y; Host.Step(); path += Mathf.Abs(lift.position.y - ly); }
        Assert.Equal(1.5f, path, 1);   // the elevator moves 1.5 m/s between its limits
        Assert.InRange(lift.position.y, 0.1f, 6.1f);
        Assert.Equal(above, Pos.y - lift.position.y, 1);
        var bob = Other(lift.position + Vector3.up);   // his client's platform change reaches his copy here, which relays nothing
        PhotonServer.DeliverRpc(bob.photonView, "RpcSetParent", bob.photonView.Owner, "Elevator");
        Host.Step(2);
        Assert.Equal(lift, bob.transform.parent);
        Assert.DoesNotContain(PhotonServer.Sent, m => m.Name == "RpcSetParent" && m.ViewID == bob.photonView.ViewID);

        var ramp = Find("MovingRamp").transform;
        Teleport(ramp.position + Vector3.up * 0.3f);
        Assert.Equal(ramp, player.transform.parent);
        Vector3 onRamp = Pos - ramp.position;
        path = 0;
        for (int i = 0; i < 300; i++) { float rx = ramp.position.x; Host.Step(); path += Mathf.Abs(ramp.position.x - rx); }
        Assert.True(path > 3 && (Pos - ramp.position - onRamp).magnitude < 0.05f);   // 5 s on it, carried once, no jolt
        Assert.InRange(ramp.position.x, -18f, -6f);

        Teleport(new Vector3(18, 0.05f, 14.4f));   // facing the 2 m high platform
        var ledge = player.GetComponentInChildren<LedgeDetector>();
        Assert.True(ledge.isClimbable);
        Tap(KeyCode.Space);
        Assert.True(Host.RunUntil(() => Pos.y > 1.9f && Pos.z > 15, 2));
        Host.RunFor(0.5f);
        Assert.InRange(Pos.y, 1.95f, 2.15f);
        Assert.Equal(2, player.activeWeaponSlot);

        Teleport(new Vector3(0, 40, 70));   // past the ground's edge: nothing below, so the fall turns into a glide
        Assert.True(Host.RunUntil(() => player.m_isGliding, 3));
        Host.Step();
        float y = Pos.y;
        Host.RunFor(1);
        Assert.Equal(2f, y - Pos.y, 1);
        Assert.Equal(-1, player.activeWeaponSlot);
        NoErrors();
    }

    [Fact]
    public void Weapons_FireSpendsARoundWithRecoil_ReloadFromStock_AimAndSwitchSlots()
    {
        StartMatch();
        Assert.Equal(2, player.activeWeaponSlot);
        Assert.Equal("12 / 30", Text("PistolSlotAmount"));
        Hold(KeyCode.Mouse0, 1);
        Assert.Equal("11 / 30", Text("PistolSlotAmount"));   // not automatic: one shot per click
        Assert.Equal(-0.05f, CameraFollow.instance.y, 3);   // the camera kicks up by the recoil

        Tap(KeyCode.R);
        Assert.True(player.reloading);
        Assert.True(Host.RunUntil(() => !player.reloading, 3));
        Host.Step(2);
        Assert.Equal("12 / 29", Text("PistolSlotAmount"));

        Input.PressKey(KeyCode.Mouse1);
        Host.Step(3);
        Assert.True(player.aiming && CameraFollow.instance.isAiming);
        Input.ReleaseKey(KeyCode.Mouse1);
        Host.Step(3);
        Assert.False(player.aiming || CameraFollow.instance.isAiming);

        Take("rifle");
        Take("shotgun");
        Assert.Equal(1, player.activeWeaponSlot);
        var shown = Net.weapons.Single(w => w.obj.activeSelf).data;
        Assert.Equal("shotgun", shown.spawnableName);
        foreach (var (key, slot) in new[] { (KeyCode.Alpha1, 0), (KeyCode.X, -1), (KeyCode.Alpha2, 1), (KeyCode.Alpha3, 2) })
        {
            Tap(key);
            Assert.Equal(slot, player.activeWeaponSlot);
        }
        Input.Scroll(-1);   // next: past the empty throwable and usable slots to the first
        Host.Step(2);
        Assert.Equal(0, player.activeWeaponSlot);
        Assert.Equal("rifle", Net.weapons.Single(w => w.obj.activeSelf).data.spawnableName);
        Input.Scroll(1);
        Host.Step(2);
        Assert.Equal(2, player.activeWeaponSlot);

        // Another player firing every 2 s: his compass marker stays on until 3 s after his last shot.
        var bob = Other(Pos + Vector3.forward * 5);
        PhotonServer.DeliverSerialize(bob.photonView, PhotonServer.LastSerialized[Net.photonView.ViewID]);   // he holds a pistol too
        var marker = bob.GetComponent<PlayerFX>().compassMarker.gameObject;
        for (int i = 0; i < 3; i++) { PhotonServer.DeliverRpc(bob.photonView, "RpcFireFX", bob.photonView.Owner, Pos, Vector3.zero, ""); Host.RunFor(2); }
        Assert.True(marker.activeSelf);
        Host.RunFor(1.2f);
        Assert.False(marker.activeSelf);
        NoErrors();
    }

    [Fact]
    public void Weapons_AutomaticFireRate_AutoReloadWhenEmpty_PartialReloads_ShotgunSlideAndCrosshairRecoil()
    {
        StartMatch();
        Take("rifle_ammo", 70);
        Take("rifle");   // a weapon taken with E comes empty and loads from the stock
        Assert.True(Host.RunUntil(() => !player.reloading, 3));
        Assert.Equal("30 / 40", Text("Slot1Amount"));
        Input.PressKey(KeyCode.Mouse0);
        Host.RunFor(0.3f);
        Assert.True(CrosshairDrawer.instance.recoil > 1);   // shots spread the crosshair
        Host.RunFor(0.7f);
        Assert.Equal("21 / 40", Text("Slot1Amount"));   // one round per 0.1 s (every 7th frame), the first after the aim snap
        Assert.True(Host.RunUntil(() => player.reloading, 4));   // emptied: the next shot reloads instead
        Input.ReleaseKey(KeyCode.Mouse0);
        Assert.True(Host.RunUntil(() => !player.reloading, 3));
        Host.Step(2);
        Assert.Equal("30 / 10", Text("Slot1Amount"));
        Assert.Equal(1f, CrosshairDrawer.instance.recoil);
        Tap(KeyCode.R);   // a full clip does not reload
        Assert.False(player.reloading);

        Take("shotgun_ammo", 8);
        Take("shotgun");
        Assert.True(Host.RunUntil(() => !player.reloading, 3));
        var slide = player.GetComponentInChildren<WeaponSliderMover>().transform;
        for (int i = 0; i < 4; i++) { Tap(KeyCode.Mouse0); Host.RunFor(0.9f); }
        Assert.Equal("2 / 2", Text("Slot2Amount"));
        Tap(KeyCode.Mouse0);
        Host.RunFor(0.45f);   // the slide racks back 0.3 s after the shot and returns
        Assert.True(slide.localPosition.z < 0.25f);
        Host.RunFor(0.5f);
        Assert.Equal(0.3f, slide.localPosition.z, 3);
        Tap(KeyCode.R);   // 5 missing, 2 in stock
        Assert.True(Host.RunUntil(() => !player.reloading, 3));
        Host.Step(2);
        Assert.Equal("3 / 0", Text("Slot2Amount"));
        for (int i = 0; i < 4; i++) { Tap(KeyCode.Mouse0); Host.RunFor(0.9f); }
        Tap(KeyCode.R);   // nothing in stock
        Assert.False(player.reloading);
        Assert.Equal("0 / 0", Text("Slot2Amount"));
        Take("shotgun_ammo", 10);   // ammo for an empty gun in hand reloads it
        Assert.True(Host.RunUntil(() => Text("Slot2Amount") == "6 / 4", 3));
        NoErrors();
    }

    [Fact]
    public void Punch_Unarmed_HitsTheOtherPlayersHitBoxes()
    {
        StartMatch();
        var bob = Other(Pos + Vector3.forward);
        Tap(KeyCode.X);
        Tap(KeyCode.Mouse0);
        Assert.True(Host.RunUntil(() => bob.shield < 100, 1));
        Host.RunFor(0.5f);
        // 10 for each hitbox the fist enters (one or two), by the distance curve at about 1 m of 100; shield first.
        Assert.InRange(100 - bob.shield, 9.8f, 20f);
        Assert.Equal(100f, bob.health);
        Assert.Equal(100f, Net.shield);
        NoErrors();
    }

    [Fact]
    public void Grenade_ChargedTrajectory_ThrowAndBlastDamageByDistance()
    {
        StartMatch();
        Take("grenade");
        Assert.Equal("1", Text("ThrowableSlotAmount"));
        Assert.Equal("Grenade", Text("ThrowableSlotTitle"));
        Tap(KeyCode.Alpha4);
        Assert.Equal(3, player.activeWeaponSlot);
        var line = player.NadeTrajectoryRenderer;
        Input.PressKey(KeyCode.Mouse0);   // put away unarmed before the release: no throw, the preview goes
        Host.Step();
        Tap(KeyCode.X);
        Input.ReleaseKey(KeyCode.Mouse0);
        Host.Step();
        Assert.False(line.enabled);
        Assert.Equal("1", Text("ThrowableSlotAmount"));
        Tap(KeyCode.Alpha4);
        Teleport(new Vector3(0, 0.05f, 36));   // facing the wall 3.5 m ahead: the grenade stops close by
        Input.PressKey(KeyCode.Mouse0);
        Host.RunFor(1);
        Assert.True(line.enabled && line.positionCount > 1);
        Assert.Equal(9.5f, player.throwingSpeed, 1);   // from 8, +1.5 a second
        Input.ReleaseKey(KeyCode.Mouse0);
        Host.Step();
        Assert.False(line.enabled);
        GameObject nade = null;
        Assert.True(Host.RunUntil(() => (nade = Object.FindObjectsOfType<Rigidbody>().Where(r => !r.isKinematic).Select(r => r.gameObject).FirstOrDefault(g => g.name.StartsWith("grenade"))) != null, 2));
        Assert.Equal(0, Inv.getStock(Prefabs.Loot("grenade")));
        Assert.Null(Inv.EquippedThrowable);
        Assert.Equal("", Text("ThrowableSlotAmount"));
        Vector3 blast = nade.transform.position;
        Assert.True(Host.RunUntil(() => { if (nade != null) blast = nade.transform.position; return nade == null; }, 4));
        Host.Step(2);
        Assert.NotNull(Find("GrenadeBlast"));
        float d = Vector3.Distance(Pos, blast);
        Assert.True(d < 10, "blast at " + d);
        Assert.InRange(Net.shield - (100 - (10 - d) * 10), -0.5f, 0.5f);   // (range - distance) * damage, shield first
        Host.RunFor(2.1f);
        Assert.Empty(ObjectsPool.instance.borrowed["GrenadeBlast"]);   // back in the pool once its sound is over

        var bob = Other(Pos + Vector3.forward * 3);   // killed now, the thrown grenade leaves no empty grenade to drop
        for (int i = 0; i < 2; i++) PhotonServer.DeliverRpc(Net.photonView, "RpcOnHit", bob.photonView.Owner, bob.photonView.ViewID, 200f, Pos, "Body");
        Host.Step(3);
        Assert.DoesNotContain(Object.FindObjectsOfType<PickupItem>(), i => i.type.spawnableName == "grenade" && Vector3.Distance(i.transform.position, Pos) < 3);
        NoErrors();
    }

    [Fact]
    public void Usables_HoldToUse_ShieldKitRefusedAtFull_HealthAndShieldBoosts()
    {
        StartMatch();
        Assert.Equal(0f, spawnRing);   // nothing held since the spawn
        var bob = Other(new Vector3(3, 0.05f, 0));
        Take("shield_kit");
        Assert.Equal("1", Text("UsableSlotAmount"));
        Assert.Equal("Shield Kit", Text("UsableSlotTitle"));
        Tap(KeyCode.Alpha5);
        Assert.Equal(4, player.activeWeaponSlot);
        Hold(KeyCode.Mouse0, 1.2f);   // full shield: refused and kept
        Assert.Equal(100f, Net.shield);
        Assert.Equal("1", Text("UsableSlotAmount"));
        foreach (var damage in new[] { 100f, 40f })
            PhotonServer.DeliverRpc(Net.photonView, "RpcOnHit", PhotonServer.Rooms[0].Players.Values.First(p => !p.IsLocal), bob.photonView.ViewID, damage, Pos, "Body");
        Host.Step();
        Assert.True(Net.shield == 0 && Net.health == 60);
        Input.PressKey(KeyCode.Mouse0);
        Host.RunFor(0.5f);
        Assert.True(Find<Image>("UsableSlotRing").fillAmount > 0.2f);   // the hold ring fills
        Host.RunFor(0.7f);
        Input.ReleaseKey(KeyCode.Mouse0);
        Host.Step();
        Assert.Equal(50f, Net.shield);
        Assert.Equal("", Text("UsableSlotAmount"));
        Assert.Equal(0.5f, Find<Image>("ShieldBar").fillAmount);
        Take("health_kit");
        Tap(KeyCode.Alpha5);
        Hold(KeyCode.Mouse0, 1.2f);
        Assert.Equal(100f, Net.health);   // capped at 100
        Assert.Equal(1f, Find<Image>("HealthBar").fillAmount, 3);
        NoErrors();
    }

    [Fact]
    public void Pickups_PromptAndE_FillHudSlotsStockAndTheInventoryGrid()
    {
        StartMatch();
        Assert.False(Find<Image>("Slot1Icon").enabled);
        GameManager.instance.SpawnPickup("rifle", Pos + Vector3.forward * 0.5f);
        Assert.True(Host.RunUntil(() => Text("PickupText") == "Press E to pickup Assault Rifle", 1));
        Tap(KeyCode.E);
        Host.RunFor(0.2f);
        Assert.DoesNotContain(Object.FindObjectsOfType<PickupItem>(), i => Vector3.Distance(i.transform.position, Pos) < 2);
        Assert.Equal("", Text("PickupText"));
        Assert.Equal("rifle", Inv.FirstWeapon.spawnableName);
        Assert.True(Find<Image>("Slot1Icon").enabled);
        Assert.Equal("0 / 0", Text("Slot1Amount"));   // it comes empty: ammo taken with it in hand loads it
        Take("rifle_ammo", 70);
        Assert.True(Host.RunUntil(() => !player.reloading, 3));
        Take("grenade");
        Take("health_kit");
        Assert.Equal("30 / 40", Text("Slot1Amount"));
        Assert.Equal("12 / 30", Text("PistolSlotAmount"));
        Assert.Equal(("1", "Grenade"), (Text("ThrowableSlotAmount"), Text("ThrowableSlotTitle")));
        Assert.Equal(("1", "Health Kit"), (Text("UsableSlotAmount"), Text("UsableSlotTitle")));

        Input.PressKey(KeyCode.I);   // held I shows the grid of everything in stock
        Host.Step(2);
        Assert.True(Find("InventoryPanel").activeSelf);
        var grid = Find("InventoryGrid").transform;
        var rows = Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i)).Select(r => r.GetChild(1).GetComponent<TMP_Text>().text + " " + r.GetChild(2).GetComponent<TMP_Text>().text);
        Assert.Equal(new[] { "Pistol Ammo 30", "Rifle Ammo 40", "Grenade 1", "Health Kit 1" }, rows);
        Assert.True(Find<Image>("Slot1Inventory").enabled && Find<Image>("ThrowableSlotInventory").enabled && !Find<Image>("Slot2Inventory").enabled);
        Input.ReleaseKey(KeyCode.I);
        Host.Step(2);
        Assert.Null(Find("InventoryPanel"));

        GameManager.instance.SpawnPickup("shotgun", Pos + Vector3.forward * 0.5f);
        Assert.True(Host.RunUntil(() => Text("PickupText") != "", 1));
        Teleport(Pos + Vector3.back * 3);   // walking away clears the prompt
        Host.Step(6);
        Assert.Equal("", Text("PickupText"));
        Host.RunFor(10);   // the rifle taken came from no spawner: nothing respawns it
        NoErrors();
    }

    [Fact]
    public void PickupSlots_FollowTheSelectedSlot_KeepOneOfAKind_AndReplaceThePistol()
    {
        StartMatch();
        Tap(KeyCode.Alpha2);   // the empty second slot selected: the rifle goes there
        Take("rifle");
        Assert.Null(Inv.FirstWeapon);
        Assert.Equal("rifle", Inv.SecondWeapon.spawnableName);
        Assert.Equal(1, player.activeWeaponSlot);
        Take("rifle");   // a second of the same is not taken, but the pickup is used up
        Assert.Null(Inv.FirstWeapon);
        Take("shotgun");   // the second slot selected and full: replaced, the rifle dropped in front
        Assert.Null(Inv.FirstWeapon);
        Assert.Equal("shotgun", Inv.SecondWeapon.spawnableName);
        bool Dropped(string loot) => Object.FindObjectsOfType<PickupItem>().Any(i => i.type.spawnableName == loot && Vector3.Distance(i.transform.position, Pos) < 2);
        Assert.True(Dropped("rifle"));
        Tap(KeyCode.Alpha1);
        Assert.True(Host.RunUntil(() => Text("PickupText") == "Press E to pickup Assault Rifle", 1));
        Tap(KeyCode.E);   // taken back into the empty first slot
        Host.RunFor(0.6f);
        Assert.Equal("rifle", Inv.FirstWeapon.spawnableName);
        Assert.Equal(0, player.activeWeaponSlot);
        Tap(KeyCode.Alpha3);
        Hold(KeyCode.Mouse0, 0.3f);
        Assert.Equal(11, Inv.loadedRoundsPrimary);
        Take("pistol");   // the pistol slot holds one: replaced, loaded from the stock, the old one dropped
        Assert.True(Host.RunUntil(() => !player.reloading, 3));
        Assert.Equal((2, 12), (player.activeWeaponSlot, Inv.loadedRoundsPrimary));
        Assert.True(Dropped("pistol"));
        NoErrors();
    }

    [Theory]
    [InlineData("Deathmatch", 100, 0, 2)]   // deathmatch keeps all; a death drops the ammo and the pistol
    [InlineData("BattleRoyale", 60, 1, 1)]  // elsewhere the stock is cut to the limit and the rest dropped; a death drops the ammo
    public void CarryingLimit_AppliesOutsideDeathmatch_AndADeathDropsEachItemOnce(string mode, int stock, int dropped, int deathDrops)
    {
        StartMatch(mode);
        var ammo = Prefabs.Loot("pistol_ammo");
        Take("pistol_ammo", 100 - Inv.getStock(ammo));
        Host.Step(3);
        Assert.Equal(stock, Inv.getStock(ammo));
        var drops = Object.FindObjectsOfType<PickupItem>().Where(i => i.type == ammo && Vector3.Distance(i.transform.position, Pos) < 3).ToList();
        Assert.Equal(dropped, drops.Count);
        Assert.All(drops, d => Assert.Equal(100 - stock, d.count));

        var bob = Other(Pos + Vector3.forward * 5);
        int pickups = Object.FindObjectsOfType<PickupItem>().Length;
        for (int i = 0; i < 2; i++) PhotonServer.DeliverRpc(Net.photonView, "RpcOnHit", bob.photonView.Owner, bob.photonView.ViewID, 200f, Pos, "Body");
        Host.Step(3);
        Assert.Equal(pickups + deathDrops, Object.FindObjectsOfType<PickupItem>().Length);
        NoErrors();
    }
}
