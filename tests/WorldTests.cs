// Jobs 20-24: waypoint indicators, health and mana bars, shader demos, small world components, helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using GameExample;
using Improved_Health_Bars.Scripts;
using Photon.Pun;
using TallaNix.UWI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class WorldTests : GameTest
{
    static Camera MainCam(Vector3 pos)
    {
        var cam = Kit.Add<Camera>("MainCamera");
        cam.tag = "MainCamera";
        cam.transform.position = pos;
        return cam;
    }

    static Vector3 Centre => new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);

    static void Tap(KeyCode key) { Input.PressKey(key); Host.Step(); Input.ReleaseKey(key); Host.Step(); }

    [Fact]
    public void Waypoints_ShowTitleDistanceAndColour_HideBeyondMaxDistance_AndCompassMarksTheBearing()
    {
        WaypointWorldMarker home = null;
        CompassWorldMarker east = null;
        Host.BuildDeferred(() =>
        {
            MainCam(Vector3.zero);
            MatchScene.WaypointIndicator(3);
            Kit.Go("Flag", new Vector3(0, 0, 10)).AddComponent<ExampleWaypoint>();
            home = Kit.Go("Base", new Vector3(0, 0, 15)).AddComponent<WaypointWorldMarker>();
            home.WaypointProperties = new WaypointMarkerProperties { Title = "Base", onScreenImageColor = Color.red, UnlimitedDistance = false, MaxDistance = 20 };
            east = Kit.Go("East", new Vector3(10, 0, 10)).AddComponent<CompassWorldMarker>();
            east.compassProperties = new CompassWorldMarker.CompassProperties { ShowDistance = true };
        });
        Host.Step(3);
        Assert.True(Screen("Waypoint UI/Text:  | 10m"));   // ExampleWaypoint's untitled waypoint
        var text = Object.FindObjectsOfType<TMP_Text>().Single(t => t.text.StartsWith("Base"));
        Assert.Equal("Base\n15m", text.text);
        Assert.Equal(Color.red, text.color);
        var ui = text.transform.parent;
        Assert.True(Vector3.Distance(Centre, ui.position) < 1);
        // The compass icon sits right of the bar's centre by 45/180 of its half width.
        var icon = Find("CompassPanel0").transform.GetChild(0);
        Assert.Equal(75f, icon.localPosition.x, 1);
        Assert.Equal("14m", icon.GetChild(1).GetComponent<TMP_Text>().text);

        foreach (var z in new[] { 30f, -5f })   // past MaxDistance 20, then behind the camera
        {
            home.transform.position = new Vector3(0, 0, z);
            Host.Step(2);
            Assert.False(ui.gameObject.activeSelf);
        }
        home.transform.position = new Vector3(0, 0, 18);
        Host.Step(2);
        Assert.True(ui.gameObject.activeSelf);
        Assert.Equal("Base\n18m", text.text);

        Object.Destroy(home.gameObject);
        Object.Destroy(east.gameObject);
        Host.Step(2);
        Assert.True(ui == null);
        Assert.Equal(0, Find("CompassPanel0").transform.childCount);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CenterTrackArrows_PointAtTheTarget_FadePastMaxDistance_AndDisableOrDestroyTheirMarker()
    {
        CenterTrackWorldMarker fading = null, hidden = null, gone = null;
        CenterTrackWorldMarker Track(string name, Vector3 pos, CenterTrackMarkerProperties p)
        {
            var m = Kit.Go(name, pos).AddComponent<CenterTrackWorldMarker>();
            m.centerTrackProperties = p;
            return m;
        }
        Host.BuildDeferred(() =>
        {
            MainCam(Vector3.zero);
            MatchScene.WaypointIndicator(0);   // no compass styles: the arrows need none
            fading = Track("Right", new Vector3(10, 0, 10), new CenterTrackMarkerProperties { UnlimitedDistance = false, MaxDistance = 20, maxDisFadingTime = 10 });
            hidden = Track("Left", new Vector3(-10, 0, 10), new CenterTrackMarkerProperties { _disableType = CenterTrackMarkerProperties.DisableType.Disable, destroyTime = 1 });
            gone = Track("Above", new Vector3(0, 10, 10), new CenterTrackMarkerProperties { _disableType = CenterTrackMarkerProperties.DisableType.Destroy, destroyTime = 0.5f });
        });
        Host.Step(10);
        var arrows = Find("WaypointPanel").GetComponentsInChildren<CenterTrackMarkerUI>();
        Assert.Equal(3, arrows.Length);
        CenterTrackMarkerUI right = arrows.Single(a => a.transform.up.x > 0.9f), left = arrows.Single(a => a.transform.up.x < -0.9f),
            up = arrows.Single(a => a.transform.up.y > 0.9f);
        var group = right.GetComponent<CanvasGroup>();
        Assert.Equal(1f, group.alpha);

        // 25 away with MaxDistance 20 and a 10-unit band: half faded; past 30 hidden until it comes back.
        fading.transform.position = new Vector3(15, 0, 20);
        Host.Step(3);
        Assert.Equal(0.5f, group.alpha, 2);
        fading.transform.position = new Vector3(0, 0, 40);
        Host.Step(3);
        Assert.Equal(0f, group.alpha);
        fading.transform.position = new Vector3(0, 0, 10);
        Host.RunFor(0.3f);
        Assert.Equal(1f, group.alpha);

        // Destroy: 0.5 s countdown and a short fade. Disable: 1 s, then the marker is hidden. The arrows go.
        Assert.True(gone != null && up != null);
        Assert.True(Host.RunUntil(() => gone == null, 2));
        Assert.InRange(Time.time, 0.5f, 0.7f);
        Assert.True(hidden.gameObject.activeSelf && left != null);
        Assert.True(Host.RunUntil(() => !hidden.gameObject.activeSelf, 2));
        Assert.InRange(Time.time, 1f, 1.2f);
        Host.Step();
        Assert.True(left == null && up == null && hidden != null);

        // With the indicator gone, a new marker finds no panel and still goes quietly.
        Object.Destroy(Find("WaypointIndicator"));
        Host.Step();
        var lost = Kit.Go("Lost").AddComponent<CenterTrackWorldMarker>();
        Host.Step(2);
        Object.Destroy(lost.gameObject);
        Host.Step();
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ExamplePlayerGunAndCompassButton_LookWalkPressShootAndClear()
    {
        ExampleGun gun = null;
        Transform player = null;
        Animator door = null;
        Host.BuildDeferred(() =>
        {
            MatchScene.WaypointIndicator(3);
            player = Kit.Go("Player", new Vector3(0, 1, 0)).transform;
            player.gameObject.AddComponent<Rigidbody>().useGravity = false;
            player.gameObject.AddComponent<ExamplePlayerController>();
            var cam = MainCam(Vector3.zero);
            cam.transform.SetParent(player, false);
            cam.transform.localPosition = new Vector3(0, 0.5f, 0);
            // The style-0 button stands 1.5 in front of the camera; a far one asks for style 5 (clamped to 2) at Start.
            var near = Kit.Go("CompassButton0", new Vector3(0, 1.5f, 1.5f));
            near.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.2f);
            near.AddComponent<ExampleCompassChanger>().number = 0;
            Kit.Go("CompassButton5", new Vector3(0, 1.5f, 50)).AddComponent<ExampleCompassChanger>().number = 5;
            gun = cam.gameObject.AddComponent<ExampleGun>();
            gun.shootPoint = cam.transform;
            gun._Canvas = Kit.Go("GunCanvas");
            gun.UI_Elements = new[] { Kit.Go("WaypointLabel", gun._Canvas.transform), Kit.Go("CompassLabel", gun._Canvas.transform) };
            gun.markers = new[] { Marker<WaypointWorldMarker>("WaypointMarker"), Marker<CompassWorldMarker>("CompassMarker") };
            door = Kit.Go("Door").AddComponent<Animator>();
            door.runtimeAnimatorController = new RuntimeAnimatorController().AddLayer("Base", 1, "Idle").AddState(0, "Wave");
            door.gameObject.AddComponent<AnimationController>();
        });
        Host.Step(2);
        Assert.True(Find("CompassPanel2") != null && Find("CompassPanel0") == null);
        Tap(KeyCode.Mouse0);   // looking at the button within 2 units: its style
        Assert.True(Find("CompassPanel0") != null && Find("CompassPanel2") == null);
        Object.DestroyImmediate(Find("WaypointMarker(Clone)"));   // the gun fired on that click too

        // Mouse X turns the view 90 degrees right (sensitivity 2); walking forward then goes along +x at 5 units/s.
        Input.SetAxis("Mouse X", 45);
        Host.Step();
        Input.SetAxis("Mouse X", 0);
        Input.SetAxis("Vertical", 1);
        Host.RunFor(1);
        Input.SetAxis("Vertical", 0);
        Host.Step(2);
        Assert.InRange(player.position.x, 4.5f, 5.5f);
        Assert.InRange(player.position.z, -0.1f, 0.1f);

        // E past the end stays on the last marker and shows its label; a click fires it forward; R clears all markers; Tab hides the canvas.
        Tap(KeyCode.E);
        Tap(KeyCode.E);
        Assert.Equal(1, gun.current);
        Assert.True(Find("CompassLabel") != null && Find("WaypointLabel") == null);
        Tap(KeyCode.Mouse0);
        Host.Step(3);
        var shot = Find("CompassMarker(Clone)");
        Assert.True(shot.GetComponent<Rigidbody>().linearVelocity.x > 1);
        Assert.Equal(1, Find("CompassPanel0").transform.childCount);
        Tap(KeyCode.R);
        Host.Step();
        Assert.True(shot == null);
        Assert.Equal(0, Find("CompassPanel0").transform.childCount);
        Tap(KeyCode.Tab);
        Assert.False(gun._Canvas.activeSelf);

        // AnimationController keeps the animator off until Play.
        Assert.False(door.enabled);
        door.GetComponent<AnimationController>().Play("Wave");
        Host.Step();
        Assert.True(door.enabled && door.GetCurrentAnimatorStateInfo(0).IsName("Wave"));
        Assert.Empty(Host.Errors);
    }

    static Rigidbody Marker<T>(string name) where T : Component => Host.BuildPrefab(() =>
    {
        var go = Kit.Go(name);
        go.AddComponent<T>();
        go.AddComponent<Rigidbody>().useGravity = false;
        return go;
    }).GetComponent<Rigidbody>();

    [Fact]
    public void HealthAndManaButtons_DamageWithReduction_DieOnce_HealWholePoints_PayManaForHeals_AndTick()
    {
        var hp = new HealthScript[3];
        var mp = new ManaScript[3];
        int deaths = 0;
        Host.BuildDeferred(() =>
        {
            var canvas = Kit.Canvas("Canvas").transform;
            var buttons = Kit.Add<ButtonsTriggerScript>("Buttons", canvas);
            foreach (var f in typeof(ButtonsTriggerScript).GetFields().Where(f => f.FieldType == typeof(Button)))
                f.SetValue(buttons, Kit.Button(f.Name, canvas));
            for (int i = 0; i < 3; i++)
            {
                var c = Kit.Go("Character" + i, canvas).transform;
                hp[i] = c.gameObject.AddComponent<HealthScript>();
                hp[i].healthbar = Kit.Image("HealthBar", c);
                hp[i].damagebar = Kit.Image("HealthDamageBar", c);
                hp[i].healthCountTxt = Kit.Add<Text>("HealthCount" + i, c);
                hp[i].onDead = new UnityEngine.Events.UnityEvent();
                mp[i] = c.gameObject.AddComponent<ManaScript>();
                mp[i].manabar = Kit.Image("ManaBar", c);
                mp[i].damagebar = Kit.Image("ManaDamageBar", c);
                mp[i].manaCountTxt = Kit.Add<Text>("ManaCount" + i, c);
                buttons.Set("health" + (i + 1), c.gameObject);
            }
            hp[0].dmgReduction = 0.2f;
            hp[1].maxHP = 75;
            hp[1].onDead.AddListener(() => deaths++);
            mp[2].maxMana = 30;
            hp[2].enableMultiColor = true;
            hp[2].healthyColor = Color.green;
        });
        Host.Step(2);
        Assert.True(Screen("HealthCount1: 75 / 75") && Screen("ManaCount2: 30 / 30"));
        void Click(string name) { Assert.True(UIHost.Click(Find(name))); Host.Step(); }

        // Damage of max HP: 20% reduction leaves 20, the others die; onDead fires once until Recover All clears it.
        Click("fatalDmgBtn");
        Assert.Equal(new[] { 20f, 0f, 0f }, hp.Select(h => h.currentHP));
        Assert.Equal(0.2f, hp[0].healthbar.fillAmount, 3);
        Assert.Equal(1f, hp[0].damagebar.fillAmount);
        Host.RunFor(3.2f);   // the trailing bar follows 0.005 a step after 0.25 s
        Assert.InRange(hp[0].damagebar.fillAmount, 0.19f, 0.2f);
        Click("fatalDmgBtn");
        Assert.Equal(1, deaths);
        Click("recoverAllBtn");
        Assert.True(Screen("HealthCount1: 75 / 75") && Screen("HealthCount0: 100 / 100"));
        Assert.Equal(Color.green, hp[2].healthbar.color);   // multi-colour bar back in the healthy band
        Click("fatalDmgBtn");
        Assert.Equal(2, deaths);

        // Half of 75 restores 37; the heal skill gives 25 HP for 20 mana, skipped where mana is short.
        Click("recoverHalfHpBtn");
        Assert.Equal(new[] { 70f, 37f, 50f }, hp.Select(h => h.currentHP));
        Click("useHealSkillBtn");
        Click("useHealSkillBtn");
        Assert.Equal(new[] { 100f, 75f, 75f }, hp.Select(h => h.currentHP));
        Assert.True(Screen("ManaCount0: 60 / 100") && Screen("ManaCount2: 10 / 30"));

        // Damage over time: 3 a second for 5 s on the first (2.4 after reduction), 4 every 2 s on the second; closed, it stops.
        Click("openDotDmgBtn");
        Host.RunFor(5.1f);
        Assert.Equal(88f, hp[0].currentHP, 3);
        Assert.Equal(67f, hp[1].currentHP, 3);
        Click("closeDotDmgBtn");
        Host.RunFor(3);
        Assert.Equal(67f, hp[1].currentHP, 3);

        // Natural mana: 10 every 4 s until closed.
        Click("openNaturalManaBtn");
        Host.RunFor(4.1f);
        Assert.Equal(new[] { 70f, 70f, 20f }, mp.Select(m => m.currentMana));
        Click("closeNaturalManaBtn");
        Host.RunFor(4.1f);
        Assert.Equal(20f, mp[2].currentMana);

        // Half capacity: 88 of 100 HP fill 0.44, 70 of 100 mana 0.35, the trailing bars alike.
        hp[0].barCapacity = mp[0].barCapacity = 0.5f;
        hp[0].ChangeBarFilled();
        mp[0].ChangeBarFilled();
        Assert.Equal(new[] { 0.44f, 0.44f, 0.35f, 0.35f }, new[] { hp[0].healthbar, hp[0].damagebar, mp[0].manabar, mp[0].damagebar }.Select(b => (float)System.Math.Round(b.fillAmount, 3)));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ShaderDemos_AnimateTheirMaterials_ReviewStepsThroughGroups_AndUrpMaterialsTurnHdrp()
    {
        MeshRenderer dissolve = null, snow = null, screenB = null;
        Material menuMat = Kit.BlankMaterial("MenuCharacter"), shared = Kit.BlankMaterial("Dissolve"), gifMat = Kit.BlankMaterial("Gif");
        var frames = Enumerable.Range(0, 4).Select(i => new Texture2D(8, 8) { name = "frame" + i }).ToArray();
        Text title = null;
        GameObject[][] groups = null;
        Host.BuildDeferred(() =>
        {
            dissolve = Kit.Add<MeshRenderer>("DissolveSphere");
            dissolve.sharedMaterial = shared;
            dissolve.gameObject.AddComponent<U10PS_DissolveOverTime>();
            snow = Kit.Add<MeshRenderer>("SnowRock");
            snow.sharedMaterial = Kit.BlankMaterial("Snow");
            snow.gameObject.AddComponent<U10PS_SnowOverTime>();
            Kit.Add<MenuCharacterDissolveControls>("MenuCharacter").materials = new[] { menuMat };
            var screenA = Kit.Add<MeshRenderer>("ScreenA");
            screenB = Kit.Add<MeshRenderer>("ScreenB");
            screenA.sharedMaterial = screenB.sharedMaterial = gifMat;
            var gif = screenA.gameObject.AddComponent<GifPlayer>();
            gif.frames = frames;
            gif.frameRate = 10;
            var review = Kit.Add<U10PS_ExampleReview>("Review");
            review.exampleName = title = Kit.Add<Text>("ExampleName");
            groups = Enumerable.Range(0, 3).Select(i => new[] { Kit.Go("Demo" + i + "a", null, false), Kit.Go("Demo" + i + "b", null, false) }).ToArray();
            review.examples = groups.Select((g, i) => new Example { objects = g, name = "Demo " + i }).ToArray();
        });
        Host.Step();
        Assert.InRange(menuMat.GetFloat("_DissolveAmount"), 0.98f, 1f);
        Assert.InRange(snow.sharedMaterial.GetFloat("_SnowAmount"), 0f, 0.01f);
        Assert.Equal("Demo 0", title.text);
        // The arrows step through the groups without wrapping, showing one group at a time.
        foreach (var key in new[] { KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.LeftArrow })
        {
            Input.PressKey(key); Host.Step(); Input.ReleaseKey(key);
        }
        Assert.Equal("Demo 1", title.text);
        Assert.Equal(new[] { false, false, true, true, false, false }, groups.SelectMany(g => g).Select(g => g.activeSelf));

        // At 1 s: the menu material is halfway from 1 to 0 (2 s); the sphere's own copy follows sin(t * 0.5), the asset untouched.
        Host.RunFor(1f - Time.time);
        Assert.Equal(0.5f, menuMat.GetFloat("_DissolveAmount"), 1);
        Assert.NotSame(shared, dissolve.sharedMaterial);
        Assert.False(shared.HasProperty("_Cutoff"));
        Assert.Equal(Mathf.Sin((Time.time - Time.deltaTime) * 0.5f), dissolve.sharedMaterial.GetFloat("_Cutoff"), 3);
        // At 1.35 s the gif shows frame 13 mod 4 on the shared material, as main and emission texture.
        Host.RunFor(0.35f);
        Assert.Same(frames[1], screenB.sharedMaterial.mainTexture);
        Assert.Same(frames[1], gifMat.GetTexture("_EmissionMap"));
        // Snow is full at pi / 0.6 s; the menu dissolve holds at 0.
        Host.RunFor(Mathf.PI / 0.6f - Time.time);
        Assert.InRange(snow.sharedMaterial.GetFloat("_SnowAmount"), 0.99f, 1f);
        Assert.Equal(0f, menuMat.GetFloat("_DissolveAmount"));

        // URPtoHDRP: URP Lit materials of the object and its inactive children take the HDRP shader and their maps.
        var lit = Kit.BlankMaterial("Lit");
        lit.SetTexture("_BaseMap", frames[2]);
        lit.SetTexture("_BumpMap", frames[3]);
        var toon = new Material(Shader.Find("Custom/Toon"));
        var prop = Kit.Go("Prop");
        Kit.Go("PropChild", prop.transform, false).AddComponent<MeshRenderer>().sharedMaterials = new[] { null, lit, toon };   // an empty slot first
        prop.AddComponent<URPtoHDRP>().Convert();
        Assert.Same(Shader.Find("HDRP/Lit"), lit.shader);
        Assert.Same(frames[2], lit.GetTexture("_BaseColorMap"));
        Assert.Same(frames[3], lit.GetTexture("_NormalMap"));
        Assert.Same(Shader.Find("Custom/Toon"), toon.shader);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ObjectsPool_ReusesReturnedObjects_ActionHelperAndTimerReturnThem_AutoDisableAndBulletExpire()
    {
        ObjectsPool pool = null;
        GameObject flash = null, bullet = null;
        var spark = Host.BuildPrefab(() =>
        {
            var go = Kit.Go("Spark");
            go.AddComponent<ActionHelper>().Set("destructionTimer", 0.5f).Set("usingPool", true);
            go.AddComponent<ParticleSystem>().playOnAwake = false;
            return go;
        });
        var shell = Host.BuildPrefab(() => Kit.Go("Shell"));
        Host.BuildDeferred(() =>
        {
            pool = Kit.Add<ObjectsPool>("ObjectsPool");
            flash = Kit.Go("MuzzleFlash");
            flash.AddComponent<AutoDisable>();
            bullet = Kit.Go("Bullet");
            bullet.AddComponent<BulletScript>().expiryTime = 0.5f;
        });
        Host.Step();
        var a = pool.Spawn(spark, new Vector3(1, 2, 3), Quaternion.identity, 0, true);
        Assert.True(a.name == "Spark" && a.transform.parent == pool.transform && a.GetComponent<ParticleSystem>().isPlaying);
        var s1 = pool.Spawn(shell, Vector3.zero, Quaternion.identity, 0.2f);
        Host.Step(4);
        Assert.True(flash.activeSelf);
        Host.Step();
        Assert.False(flash.activeSelf);   // AutoDisable: off on its sixth Update
        Host.RunFor(0.3f);
        Assert.False(s1.activeSelf);      // Spawn's own timer returned the shell
        Assert.True(a.activeSelf && bullet != null);
        Host.RunFor(0.3f);
        Assert.False(a.activeSelf);       // ActionHelper returned the spark after 0.5 s
        Assert.True(bullet == null);      // BulletScript expired
        Assert.Contains(a, pool.pooled["Spark"]);

        // The next spawns reuse the returned objects at their new place; the helper counts afresh.
        Assert.Same(a, pool.Spawn(spark, new Vector3(4, 0, 0), Quaternion.identity));
        Assert.True(a.activeSelf && a.transform.position == new Vector3(4, 0, 0));
        Assert.Same(s1, pool.Spawn(shell, Vector3.one, Quaternion.identity, 0.3f));
        pool.ReturnItem(s1);   // returned early: its timer goes, so the next use keeps it
        Assert.Same(s1, pool.Spawn(shell, Vector3.one, Quaternion.identity));
        Assert.NotSame(a, pool.Spawn(spark, Vector3.zero, Quaternion.identity));
        Host.RunFor(0.4f);
        Assert.True(a.activeSelf && s1.activeSelf);
        Host.RunFor(0.2f);
        Assert.False(a.activeSelf);
        Assert.Equal(2, pool.pooled["Spark"].Count);
        Assert.Empty(pool.borrowed["Spark"]);   // each borrowed object was listed once
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WorldHelpers_FloatAimSpawnInACircleWalkOnASphereAndFindAnchors()
    {
        Transform floaty = null, turret = null, target = null, forest = null, walker = null;
        SpawnInCircle spawner = null;
        var tree = Host.BuildPrefab(() => Kit.Go("Tree"));
        Host.BuildDeferred(() =>
        {
            MainCam(new Vector3(0, 30, 0));
            floaty = Kit.Go("Pickup", new Vector3(0, 1, 0)).transform;
            var bob = floaty.gameObject.AddComponent<Floaty>();
            bob.direction = new Vector3(0, 0.5f, 0); bob.speed = 180;   // degrees a second: a swing in 2 s
            turret = Kit.Go("Turret").transform;
            target = Kit.Go("AimTarget", new Vector3(10, 0, 0)).transform;
            turret.gameObject.AddComponent<PointAtAimTarget>().AimTarget = target;
            forest = Kit.Go("Forest").transform;
            spawner = Kit.Go("Spawner", new Vector3(100, 0, 0), forest).AddComponent<SpawnInCircle>();
            spawner.Prefab = tree; spawner.Radius = 5; spawner.Amount = 20; spawner.DoIt = true;
            var planet = Kit.Go("Planet").AddComponent<SphereCollider>();
            planet.radius = 10;
            walker = Kit.Go("Walker", new Vector3(0, 20, 0)).transform;
            walker.gameObject.AddComponent<PlayerMoveOnSphere>().Sphere = planet;
            foreach (var (name, id, on) in new[] { ("OrbA", "orb", true), ("OrbB", "orb", true), ("OrbOff", "orb", false), ("Spawn", "spawn", true) })
                Kit.Go(name, null, on).AddComponent<LocationAnchor>().id = id;
        });
        // Floaty bobs smoothly along its direction, as far as its length either way.
        float lo = 0, hi = 0, last = 1;
        for (int i = 0; i < 120; i++)
        {
            Host.Step();
            Assert.Equal(0, floaty.position.x);
            Assert.InRange(floaty.position.y - last, -0.03f, 0.03f);
            last = floaty.position.y;
            lo = Mathf.Min(lo, floaty.position.y - 1); hi = Mathf.Max(hi, floaty.position.y - 1);
        }
        Assert.InRange(hi, 0.45f, 0.5001f);
        Assert.InRange(lo, -0.5001f, -0.45f);

        target.position = new Vector3(0, 0, -10);
        Host.Step();
        Assert.True(Vector3.Distance(turret.forward, Vector3.back) < 0.01f);

        // One batch of 20 within the radius around the spawner, under its parent, at its height.
        var trees = forest.Cast<Transform>().Where(t => t.name.StartsWith("Tree")).ToList();
        Assert.Equal(20, trees.Count);
        Assert.All(trees, t => Assert.True(Vector3.Distance(t.position, new Vector3(100, 0, 0)) <= 5.001f && t.position.y == 0));
        Assert.False(spawner.DoIt);

        // The walker stands on the sphere (radius plus half its height), upright, and moves over it with the input.
        Assert.Equal(10.5f, walker.position.magnitude, 3);
        Input.SetAxis("Horizontal", 1);
        Host.RunFor(0.5f);
        Input.SetAxis("Horizontal", 0);
        Assert.Equal(10.5f, walker.position.magnitude, 3);
        Assert.True(walker.position.x > 1 && Vector3.Dot(walker.up, walker.position.normalized) > 0.99f);

        Assert.Equal(new[] { "OrbA", "OrbB" }, LocationAnchor.GetLocations("orb").Select(t => t.name).OrderBy(n => n));
        Assert.Empty(LocationAnchor.GetLocations("none"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AnimatorAndRampStreams_ReadTheOwnersValues_AndWriteTheirOwnInARoom()
    {
        Animator anim = null;
        Move_ramp ramp = null;
        Host.BuildDeferred(() =>
        {
            var avatar = Kit.Go("Avatar");
            avatar.AddComponent<PhotonView>().ViewID = 11;
            anim = avatar.AddComponent<Animator>();
            anim.runtimeAnimatorController = new RuntimeAnimatorController()
                .AddParameter("Speed", AnimatorControllerParameterType.Float).AddParameter("Weapon", AnimatorControllerParameterType.Int)
                .AddParameter("Crouch", AnimatorControllerParameterType.Bool).AddParameter("Jump", AnimatorControllerParameterType.Trigger)
                .AddLayer("Base", 1, "Idle").AddLayer("Aim", 0, "Aiming");
            avatar.AddComponent<CustomAnimatorView>().anim = anim;
            var r = Kit.Go("Ramp");
            r.AddComponent<PhotonView>().ViewID = 12;
            ramp = r.AddComponent<Move_ramp>();
            ramp.pointB = new Vector3(10, 0, 0); ramp.speed = 90;
        });
        // The ramp swings from the middle to B in 1 s (a = 90 degrees) and to A at 270.
        Host.RunFor(1);
        Assert.Equal(10f, ramp.transform.localPosition.x, 1);
        Host.RunFor(2);
        Assert.Equal(0f, ramp.transform.localPosition.x, 1);

        // Out of a room these scene views are not ours: the owner's values are read, the ramp's angle moves halfway (across 360 the short way).
        var view = anim.GetComponent<PhotonView>();
        Assert.False(view.IsMine);
        PhotonServer.DeliverSerialize(view, 4, 1.5f, 2, true, 2, 1f, 0.25f);
        Assert.True(anim.GetFloat("Speed") == 1.5f && anim.GetInteger("Weapon") == 2 && anim.GetBool("Crouch") && anim.GetLayerWeight(1) == 0.25f);
        ramp.a = 350f;
        PhotonServer.DeliverSerialize(ramp.GetComponent<PhotonView>(), 10f);
        Assert.Equal(360f, ramp.a, 3);
        Assert.Empty(Host.Errors);
        // Another parameter count is still read, but logged.
        PhotonServer.DeliverSerialize(view, 5, 0.5f, 1, false, 2, 1f, 1f);
        Assert.Equal(0.5f, anim.GetFloat("Speed"));
        Assert.Single(Host.Errors, e => e.Contains("Mismatch in parameters"));
        Host.Errors.Clear();

        // In a room as master client both write: count, float, int, bool (no trigger), layer count and weights; the ramp its angle.
        PhotonNetwork.ConnectUsingSettings();
        Host.Step(2);
        PhotonNetwork.JoinOrCreateRoom("streams", new Photon.Realtime.RoomOptions(), null);
        Assert.True(Host.RunUntil(() => PhotonServer.LastSerialized.ContainsKey(11), 2));
        Assert.Equal(new object[] { 4, 0.5f, 1, false, 2, 1f, 1f }, PhotonServer.LastSerialized[11]);
        Assert.InRange((float)PhotonServer.LastSerialized[12][0], ramp.a - 4, ramp.a);   // written before this frame's fixed steps
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Helpers_OrdinalsTimerTextCodesTeamNames_PurgeChildrenAndScrollEnds()
    {
        var ordinals = new Dictionary<int, string> { [1] = "1st", [2] = "2nd", [3] = "3rd", [4] = "4th", [10] = "10th", [11] = "11th", [12] = "12th",
            [13] = "13th", [21] = "21st", [22] = "22nd", [23] = "23rd", [101] = "101st", [111] = "111th", [112] = "112th" };
        foreach (var e in ordinals) Assert.Equal(e.Value, Helpers.numberToPosition(e.Key));
        Assert.Equal("02:05", Helpers.secondsToTimerString(125.7f));
        Assert.Equal("00:59", Helpers.secondsToTimerString(59.99f));
        Assert.Equal("61:40", Helpers.secondsToTimerString(3700));
        var code = Helpers.GetRandomCode(8);
        Assert.Matches("^[a-z0-9]{8}$", code);
        Assert.NotEqual(code, Helpers.GetRandomCode(8));
        Assert.Equal("", Helpers.GetRandomCode(0));
        Assert.Contains(Helpers.RandomTeamName, Helpers.battleTeamNames);

        // PurgeChildren destroys every descendant at the frame's end, the parent stays.
        Transform list = null;
        ScrollRect scroll = null;
        Host.BuildDeferred(() =>
        {
            list = Kit.Go("List").transform;
            for (int i = 0; i < 3; i++) Kit.Go("Grandchild", Kit.Go("Row" + i, list, i > 0).transform);   // Row0 inactive
            scroll = Kit.Add<ScrollRect>("Scroll");
        });
        Host.Step();
        var row = list.GetChild(0);
        list.PurgeChildren();
        CustomExtensions.SmartDestroy(null);
        Assert.True(row != null);
        Host.Step();
        Assert.True(row == null && list != null && list.childCount == 0);
        Assert.DoesNotContain(Host.AllGameObjects, g => g.name == "Grandchild");
        scroll.ScrollToBottom();
        Assert.Equal(Vector2.zero, scroll.normalizedPosition);
        scroll.ScrollToTop();
        Assert.Equal(new Vector2(0, 1), scroll.normalizedPosition);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void NumericType_ComparesNumbersOfAnyNumericType_AndRefusesOthers()
    {
        NumericType five = new NumericType(5), seven = new NumericType(7);
        Assert.True(five < seven && seven > five && five <= seven && !(five >= seven) && five != seven);
        Assert.True(five == new NumericType(5) && five.Equals((object)new NumericType(5)) && five >= new NumericType(5));
        Assert.True(new NumericType(2.5) > new NumericType(2.4) && new NumericType(1.5f) < new NumericType(2f));
        Assert.True(five.Equals(5) && !five.Equals(5L) && !five.Equals((object)null));
        Assert.Throws<Exceptions.NumericTypeExpectedException>(() => new NumericType("5"));
        Assert.Throws<Exceptions.NumericTypeExpectedException>(() => new NumericType(KeyCode.A));
        // Different numeric types compare by value; null equals only null.
        Assert.True(five < new NumericType(7L) && new NumericType(7L) > five && five == new NumericType(5.0) && new NumericType((byte)5) > new NumericType(4.5f));
        Assert.True(five != null && !(null == five) && !five.Equals((NumericType)null) && (NumericType)null == null);
    }

    [Fact]
    public void DigitAndPhoneValidators_FilterTypedCharacters_AndBuildThePhoneMask()
    {
        TMP_InputField digits = null, phone = null;
        Host.BuildDeferred(() =>
        {
            var canvas = Kit.Canvas("Canvas").transform;
            digits = Kit.Input("CodeInput", canvas);
            digits.inputValidator = ScriptableObject.CreateInstance<TMP_DigitValidator>();
            phone = Kit.Input("PhoneInput", canvas);
            phone.inputValidator = ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>();
        });
        Host.Step();
        Assert.True(UIHost.Click(digits.gameObject) && UIHost.TypeText(digits, "a1b2-3 4"));
        Assert.Equal("1234", digits.text);
        Assert.True(UIHost.Click(phone.gameObject) && UIHost.TypeText(phone, "55x51"));
        Assert.Equal("(555) 1", phone.text);
        UIHost.TypeText(phone, "\b\b\b9");   // back to "(555)": the ") " separator comes back before the digit
        Assert.Equal("(555) 9", phone.text);
        UIHost.TypeText(phone, "8765432");   // full at 14 characters
        Assert.True(Screen("PhoneInput: [(555) 987-6543]"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BulletImpactReceiver_PushesThePoolBallHarderFromCloser_ScaledByTheSetting_AndOnlyWhileActive()
    {
        PhotonNetwork.ConnectUsingSettings();   // as the main menu leaves it: on the master server, the match room named
        Host.Step(2);
        GameManager.RoomName = "game_room_Deathmatch#1";
        UnityEngine.SceneManagement.SceneManager.LoadScene("SampleScene");
        Assert.True(Host.RunUntil(() => PhotonNetwork.InRoom, 5));
        Host.Step(2);
        var ball = Find<BulletImpactReceiver>("PoolBall");
        var rb = ball.GetComponent<Rigidbody>();
        Assert.True(rb.isKinematic && ball.photonView.IsMine);
        Vector3 p = ball.transform.position;
        float Push(float distance)
        {
            float v = rb.linearVelocity.x;
            ball.OnHit(p, -Vector3.right, p - Vector3.right * distance, 7);   // the struck face looks back at the shooter
            Host.Step(3);
            return rb.linearVelocity.x - v;
        }
        // Force = normal * setting * multiplier (-50) * maxDist / distance for one fixed step: 2 m/s away from a shot at 10 m.
        Assert.Equal(2f, Push(10), 1);
        Assert.True(Host.RunUntil(() => rb.isKinematic, 5));   // it rolls on, and a slow ball freezes again
        Assert.InRange(ball.transform.position.x - p.x, 3f, 5f);
        float far = Push(10), near = Push(5);
        Assert.Equal(2f, near - far, 1);   // half the distance: twice the push
        SettingsManager.instance.ballBounceSlider.value = 5;
        Assert.Equal(8f, Push(10) - far, 1);
        ball.isActive = false;
        Assert.Equal(0f, Push(10), 1);
        Assert.Empty(UnexpectedErrors());
    }
}
