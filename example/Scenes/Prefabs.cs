// The host's prefabs and assets: what the Resources folder would hold for PhotonNetwork.Instantiate.
using System.Collections.Generic;
using System.Linq;
using Andtech.ProTracer;
using DamageNumbersPro;
using Photon.Pun;
using TallaNix.UWI;
using UnityEngine;
using UnityEngine.Animations.Rigging;

namespace GameExample
{
    /// <summary>
    /// Builds in code the networked prefabs and shared assets a match needs: the loot item data,
    /// one world pickup per item, the health and shield orbs, and a fully wired Player. BuildAll
    /// has to run before anything reads Loots or Loot. It makes the animator controller first, then
    /// the item data, then passes each prefab factory to Host.BuildPrefab and keys the result by
    /// the name used to spawn it. Pickup and Player both read the static Loots array, so their
    /// order inside BuildAll matters. PunchClip stands in for an animated fist by moving it between
    /// two positions according to the actions layer's current state.
    /// </summary>
    public static class Prefabs
    {
        // Every LootItemScriptableObject of the game, built once; MatchScene hands them to GameManager and the loot spawners.
        // Spawnable names: rifle, shotgun, pistol, rifle_ammo, shotgun_ammo, pistol_ammo, grenade, health_kit, shield_kit.
        public static LootItemScriptableObject[] Loots = new LootItemScriptableObject[0];
        /// <summary>
        /// Returns the first item whose spawnableName matches exactly, or null when there is none,
        /// which includes any call made before BuildAll has filled Loots.
        /// </summary>
        public static LootItemScriptableObject Loot(string spawnableName) => System.Array.Find(Loots, l => l.spawnableName == spawnableName);

        /// <summary>
        /// Index 2 is Unity's built-in Ignore Raycast layer, which Physics.DefaultRaycastLayers
        /// leaves out.
        /// </summary>
        const int IgnoreRaycast = 2;

        /// <summary>
        /// The controller is built first because BuildLoots derives the pistol override from it and
        /// Player plays it. Loots is assigned before the prefab loop because the Pickup factories
        /// and Player read it.
        /// </summary>
        public static Dictionary<string, GameObject> BuildAll()
        {
            var anim = PlayerAnimator();
            Loots = BuildLoots(anim);
            var cache = new Dictionary<string, GameObject>();
            // Every loot entry gets a pickup, so ammo, kits and the grenade are spawnable as well
            // as guns. A repeated spawnableName would silently replace the earlier cache entry.
            foreach (var l in Loots) cache[l.spawnableName] = Host.BuildPrefab(() => Pickup(l));
            cache["health_orb"] = Host.BuildPrefab(() => Orb("health_orb", OrbType.Health));
            cache["shield_orb"] = Host.BuildPrefab(() => Orb("shield_orb", OrbType.Shield));
            cache["Player"] = Host.BuildPrefab(() => Player(anim));
            return cache;
        }

        // ---- loot data ----
        static LootItemScriptableObject[] BuildLoots(RuntimeAnimatorController anim)
        {
            // The ammo items are created first so each gun can hold a reference to the same
            // instance that also goes into the returned array. The numbers are carrying limits:
            // 120, 32 and 60.
            LootItemScriptableObject rifleAmmo = Item("rifle_ammo", "Rifle Ammo", 120), shotgunAmmo = Item("shotgun_ammo", "Shotgun Shells", 32), pistolAmmo = Item("pistol_ammo", "Pistol Ammo", 60);
            // Reuses the player controller and overrides only the clips named Idle, Aiming and
            // Reloading. The pistol's reload clip is set to last 1.2.
            var pistolAnim = new AnimatorOverrideController(anim) { name = "PistolAnimator" };
            pistolAnim["Idle"] = new AnimationClip { name = "Pistol_Idle" };
            pistolAnim["Aiming"] = new AnimationClip { name = "Pistol_Aim" };
            pistolAnim["Reloading"] = new AnimationClip { name = "Pistol_Reload", length = 1.2f };
            // Array order matters downstream: the guns come first as rifle, shotgun, pistol, so
            // Player's weapon list starts with the rifle.
            return new[]
            {
                Gun("rifle", "Assault Rifle", rifleAmmo, 0.1f, 30, true),
                Gun("shotgun", "Shotgun", shotgunAmmo, 0.8f, 6, false, l => { l.palletCount = 6; l.bulletSpread = 30; l.pushbackEffect = 2; l.recoilMult = 2; }),
                Gun("pistol", "Pistol", pistolAmmo, 0.25f, 12, false, l => { l.isPrimary = true; l.overrideController = pistolAnim; }),
                rifleAmmo, shotgunAmmo, pistolAmmo,
                Item("grenade", "Grenade", 3, l => { l.isThrowable = true; l.throwableBlastEffects = new[] { Host.BuildPrefab(Blast) }; }),
                Item("health_kit", "Health Kit", 3, l => { l.isUsable = true; l.healthBoost = 50; }),
                Item("shield_kit", "Shield Kit", 3, l => { l.isUsable = true; l.shieldBoost = 50; }),
            };
        }

        /// <summary>
        /// The display name doubles as the asset name. The pickup sound is looked up by spawnable
        /// name, so "grenade" asks Kit for "grenade_pickup". The optional callback runs last, so it
        /// can overwrite any default set here.
        /// </summary>
        static LootItemScriptableObject Item(string spawnable, string display, int limit, System.Action<LootItemScriptableObject> set = null)
        {
            var l = ScriptableObject.CreateInstance<LootItemScriptableObject>();
            l.name = l.displayName = display;
            l.spawnableName = spawnable;
            l.UIImage = Kit.BlankSprite;
            l.pickupSFX = Kit.Clip(spawnable + "_pickup");
            l.carryingLimit = limit;
            set?.Invoke(l);
            return l;
        }

        /// <summary>
        /// Guns always carry a limit of 1. Their own callback runs after the shared weapon
        /// defaults, so the shotgun's palletCount and spread, or the pistol's isPrimary and
        /// override, take precedence over them.
        /// </summary>
        static LootItemScriptableObject Gun(string spawnable, string display, LootItemScriptableObject ammo, float fireRate, int clip, bool auto, System.Action<LootItemScriptableObject> set = null) =>
            Item(spawnable, display, 1, l =>
            {
                l.isWeapon = true; l.ammo = ammo; l.fireRate = fireRate; l.roundsPerClip = clip; l.isAutomatic = auto;
                // Damage falls linearly from full at 0 to half at 1; halfway along, the factor is
                // 0.75.
                l.DamageDistCurve = AnimationCurve.Linear(0, 1, 1, 0.5f);
                // Clip names are indexed: the rifle gets rifle_fire0 and rifle_fire1, then
                // rifle_shell0.
                l.fireSfx = Clips(spawnable + "_fire", 2); l.shellDropSfx = Clips(spawnable + "_shell", 1);
                l.reloadSfx = Clips(spawnable + "_reload", 3); l.emptyMagSfx = Clips(spawnable + "_empty", 1);
                set?.Invoke(l);
            });

        /// <summary>
        /// Clips("rifle_reload", 3) yields rifle_reload0, rifle_reload1 and rifle_reload2. An n of
        /// 0 yields an empty array.
        /// </summary>
        static AudioClip[] Clips(string name, int n) => Enumerable.Range(0, n).Select(i => Kit.Clip(name + i)).ToArray();

        // ---- world pickups ----
        static GameObject Pickup(LootItemScriptableObject l)
        {
            var go = Kit.Go(l.spawnableName);
            // Keeps the pickup out of default raycasts so it never blocks shots or camera rays.
            go.layer = IgnoreRaycast;
            go.AddComponent<PhotonView>();
            var p = go.AddComponent<PickupItem>();
            p.type = l;
            // Ammo pickups hold a quarter of the carrying limit, using integer division: rifle
            // 120/4 = 30, shotgun 32/4 = 8, pistol 60/4 = 15. Every other pickup holds 1.
            p.count = l.spawnableName.EndsWith("_ammo") ? l.carryingLimit / 4 : 1;
            var col = go.AddComponent<SphereCollider>();
            // Trigger only, so players walk through it while it still reports overlaps.
            col.isTrigger = true; col.radius = 0.3f;
            // The grenade pickup is also the thrown grenade: PlayerController makes its body dynamic and hides "FX".
            if (l.isThrowable) go.AddComponent<Rigidbody>().isKinematic = true;
            // The child mesh uses a material named after the item, which makes each pickup
            // distinguishable.
            Model("Model", go.transform, l.spawnableName);
            Effect("FX", true, go.transform).loop = true;
            return go;
        }

        /// <summary>
        /// Built like a pickup but with no PickupItem and no FX child. OrbPickup carries only the
        /// orb type, and the trigger is larger at 0.5.
        /// </summary>
        static GameObject Orb(string name, OrbType type)
        {
            var go = Kit.Go(name);
            go.layer = IgnoreRaycast;
            go.AddComponent<PhotonView>();
            var col = go.AddComponent<SphereCollider>();
            col.isTrigger = true; col.radius = 0.5f;
            go.AddComponent<OrbPickup>().orbType = type;
            Model("Model", go.transform, name);
            return go;
        }

        // ---- the player ----
        static RuntimeAnimatorController PlayerAnimator()
        {
            // The parameter names are the strings the player scripts and the transitions below
            // refer to, so renaming one here breaks any lookup that uses the old name.
            var c = new RuntimeAnimatorController { name = "PlayerAnimator" };
            foreach (var p in new[] { "Horizontal", "Vertical", "move_x", "move_y", "movingSpeed", "rotatingSpeed", "Gliding", "float_aiming" }) c.AddParameter(p, AnimatorControllerParameterType.Float);
            foreach (var p in new[] { "aiming", "aim_standby", "armed", "moving", "jumping", "high_jump", "crouched", "sliding", "climbing", "dead", "reloading", "throw_start", "throw_end" }) c.AddParameter(p, AnimatorControllerParameterType.Bool);
            foreach (var p in new[] { "Throw", "Punch", "Pickup" }) c.AddParameter(p, AnimatorControllerParameterType.Trigger);
            // 0 locomotion, 1 weapon (upper body: idle / aim / reload), 2 actions (pickup, punch), 3 throw.
            c.AddLayer("Base Layer", 1, "Locomotion").AddState(0, "Jump").AddState(0, "Gliding").AddState(0, "fallToLand", 0.4f)
                .AddState(0, "Slide").AddState(0, "Climb").AddState(0, "Dead")
                .AddTransition(0, "Locomotion", "Jump", -1, "jumping").AddTransition(0, "Jump", "Locomotion", -1, "!jumping")
                .AddTransition(0, "Jump", "Gliding", 0.7f, "high_jump").AddTransition(0, "Gliding", "fallToLand", -1, "!jumping")
                .AddTransition(0, "fallToLand", "Locomotion", 1f)
                .AddTransition(0, "Locomotion", "Slide", -1, "sliding").AddTransition(0, "Slide", "Locomotion", -1, "!sliding")
                .AddTransition(0, null, "Climb", -1, "climbing").AddTransition(0, "Climb", "Locomotion", -1, "!climbing")
                .AddTransition(0, null, "Dead", -1, "dead").AddTransition(0, "Dead", "Locomotion", -1, "!dead");
            // Layer index 1. Reloading can be entered from any state while "reloading" is set, and
            // it leaves for Idle with no parameter condition.
            c.AddLayer("Weapon", 0, "Idle").AddState(1, "Aiming").AddState(1, "Reloading", 1.5f)
                .AddTransition(1, "Idle", "Aiming", -1, "aiming").AddTransition(1, "Aiming", "Idle", -1, "!aiming")
                .AddTransition(1, null, "Reloading", -1, "reloading").AddTransition(1, "Reloading", "Idle", 1f);
            // Layer index 2 is the one PunchClip polls. Pickup and Punch are entered from any
            // state by their triggers and drop back to Empty unconditionally.
            c.AddLayer("Actions", 1, "Empty").AddState(2, "Pickup", 0.8f).AddState(2, "Punch", 0.4f)
                .AddTransition(2, null, "Pickup", -1, "Pickup").AddTransition(2, null, "Punch", -1, "Punch")
                .AddTransition(2, "Pickup", "Empty", 1f).AddTransition(2, "Punch", "Empty", 1f);
            // Layer index 3. ThrowEnd is reachable from ThrowStart through the Throw trigger, or
            // directly from Empty when Throw fires without throw_start having been set.
            c.AddLayer("Throw", 1, "Empty").AddState(3, "ThrowStart").AddState(3, "ThrowEnd", 0.5f)
                .AddTransition(3, "Empty", "ThrowStart", -1, "throw_start").AddTransition(3, "ThrowStart", "ThrowEnd", -1, "Throw")
                .AddTransition(3, "Empty", "ThrowEnd", -1, "Throw").AddTransition(3, "ThrowEnd", "Empty", 1f);
            return c;
        }

        /// <summary>
        /// Builds the networked player. The pieces are created first, then handed to
        /// PlayerController, PlayerNetwork and PlayerFX, so every reference they receive already
        /// exists.
        /// </summary>
        static GameObject Player(RuntimeAnimatorController ctrl)
        {
            // The root sits on Ignore Raycast so shots and camera rays reach the hitboxes inside its capsule.
            var go = Kit.Go("Player");
            // The Player tag is set on the root only; children keep the default tag.
            go.tag = "Player"; go.layer = IgnoreRaycast;
            var t = go.transform;
            var cc = go.AddComponent<CharacterController>();
            // The capsule runs from about -0.05 to 1.95 high. The head hitbox, centred at 1.75 and
            // 0.3 tall, tops out at 1.9, inside the capsule.
            cc.center = new Vector3(0, 0.95f, 0); cc.height = 2; cc.radius = 0.4f;
            var anim = go.AddComponent<Animator>();
            anim.runtimeAnimatorController = ctrl;
            go.AddComponent<PhotonView>();
            var pc = go.AddComponent<PlayerController>();
            var pn = go.AddComponent<PlayerNetwork>();
            var fx = go.AddComponent<PlayerFX>();
            var inv = go.AddComponent<InventoryManager>();
            inv.pickupRadius = 1.5f; inv.offset = new Vector3(0, 0.5f, 0);
            go.AddComponent<PlayerInteractionManager>().offset = Vector3.up;
            // CustomAnimatorView gets the same Animator the controllers drive.
            go.AddComponent<CustomAnimatorView>().anim = anim;

            var body = Kit.Add<SkinnedMeshRenderer>("Body", t);
            body.sharedMaterial = Kit.BlankMaterial("PlayerDissolve");
            // The look target sits 10 ahead at chest height. The throw point is offset right and
            // forward of the camera target.
            Transform camTarget = At("CamTarget", t, 0, 1.6f, 0), look = At("LookAtTarget", t, 0, 1.5f, 10), throwPoint = At("ThrowPoint", t, 0.3f, 1.6f, 0.6f);
            var rigs = Kit.Go("Rigs", t).transform;
            Rig rifleRig = Kit.Add<Rig>("RifleRig", rigs), aimRig = Kit.Add<Rig>("AimRig", rigs), shakeRig = Kit.Add<Rig>("ShootShakeRig", rigs);
            // The shake rig starts at weight 0, so it has no effect until something raises its
            // weight.
            shakeRig.weight = 0;
            // The IK target and its pose start at the same spot under the rifle rig.
            Transform leftIk = At("LeftHandIK", rifleRig.transform, -0.1f, 1.3f, 0.5f), leftIkPose = At("LeftHandIKPose", rifleRig.transform, -0.1f, 1.3f, 0.5f);

            // Held items: guns, grenade and kits in the right hand; the fist is the hand's melee trigger.
            var hand = At("RightHand", t, 0.3f, 1.3f, 0.3f);
            // Follows Loots order, so the list is rifle, shotgun, pistol, and weapons[0] is the
            // rifle used for the magazine below.
            pn.weapons = Loots.Where(l => l.isWeapon).Select(l => GunModel(l, hand)).ToList();
            pn.nades = Loots.Where(l => l.isThrowable).Select(l => new LootObjectEntry { data = l, obj = Kit.Go(l.spawnableName, hand, false) }).ToList();
            pn.usables = Loots.Where(l => l.isUsable).Select(l => new LootObjectEntry { data = l, obj = Kit.Go(l.spawnableName, hand, false) }).ToList();
            var fist = At("Fist", t, 0.3f, 1.3f, 0.3f);
            fist.gameObject.layer = IgnoreRaycast;
            var fistCol = fist.gameObject.AddComponent<SphereCollider>();
            fistCol.isTrigger = true; fistCol.radius = 0.12f;
            // A trigger collider needs a Rigidbody on one side of the contact to raise trigger
            // messages. Kinematic keeps physics from moving the fist.
            fist.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            var melee = fist.gameObject.AddComponent<MeleeListener>();
            var swing = fist.gameObject.AddComponent<PunchClip>();
            // The fist's starting local position becomes its rest pose. Reach is where PunchClip
            // puts it while the punch state plays.
            swing.anim = anim; swing.rest = fist.localPosition; swing.reach = new Vector3(0.2f, 1.4f, 0.9f);

            // The hitboxes are plain children that keep the default layer, so default-mask rays
            // that skip the Ignore Raycast root still hit them.
            HitBox(t, "Head", HitBoxType.Head, new Vector3(0, 1.75f, 0), new Vector3(0.3f, 0.3f, 0.3f));
            HitBox(t, "Torso", HitBoxType.Body, new Vector3(0, 1.25f, 0), new Vector3(0.5f, 0.7f, 0.3f));
            HitBox(t, "Legs", HitBoxType.Leg, new Vector3(0, 0.45f, 0), new Vector3(0.45f, 0.9f, 0.3f));
            HitBox(t, "LeftArm", HitBoxType.Hand, new Vector3(-0.35f, 1.25f, 0), new Vector3(0.15f, 0.6f, 0.15f));
            HitBox(t, "RightArm", HitBoxType.Hand, new Vector3(0.35f, 1.25f, 0), new Vector3(0.15f, 0.6f, 0.15f));

            var ledge = At("LedgeDetector", t, 0, 1.5f, 0).gameObject.AddComponent<LedgeDetector>();
            // These values are sized to match the capsule above: height 2, and a width of 0.5
            // against the 0.4 radius.
            ledge.detectionOffset = 0.8f; ledge.maxHeight = 3.5f; ledge.playerHeight = 2; ledge.playerWidth = 0.5f;
            var trajectory = Kit.Add<LineRenderer>("NadeTrajectory", t);
            // The trajectory line exists but starts disabled.
            trajectory.enabled = false;

            var waypoint = At("WaypointMarker", t, 0, 2.3f, 0).gameObject.AddComponent<WaypointWorldMarker>();
            waypoint.WaypointProperties = new WaypointMarkerProperties { onScreenImage = Kit.BlankSprite, UnlimitedDistance = false, MaxDistance = 20 };
            var compass = Kit.Add<CompassWorldMarker>("CompassMarker", t);
            compass.compassProperties = new CompassWorldMarker.CompassProperties { Icon = Kit.BlankSprite, IconColor = Color.red };

            pc.controller = cc; pc.anim = anim; pc.defaultController = ctrl; pc.camFollowTarget = camTarget; pc.lookAtTarget = look;
            pc.meleeListener = melee; pc.RifleRig = rifleRig; pc.AimRig = aimRig; pc.ShootShakeRig = shakeRig;
            pc.leftHandIK = leftIk; pc.m_leftHandIK = leftIkPose; pc.throwableSpawnPoint = throwPoint; pc.NadeTrajectoryRenderer = trajectory;
            pc.throwingSpeedMin = 8; pc.throwingSpeedMax = 16; pc.NadeTrajectoryLength = 5; pc.NadeTrajectoryResolution = 0.05f;
            // This mask excludes Ignore Raycast, so the shooter's root, the fist and pickups never
            // stop a shot.
            pc.shootingLayerMask = Physics.DefaultRaycastLayers;

            pn.waypointMarker = waypoint; pn.username = pn.partyname = pn.partyId = "";
            pn.weaponRig = rifleRig; pn.aimRig = aimRig; pn.leftHandIKpoint = leftIk; pn.anim = anim; pn.defaultAnim = ctrl; pn.lookAtTarget = look;
            // Uses the same half-at-range falloff curve as each gun's DamageDistCurve.
            pn.DistanceDamageCurve = AnimationCurve.Linear(0, 1, 1, 0.5f); pn.BulletEffectiveRange = 100;

            fx.anim = anim; fx.m_renderer = body; fx.compassMarker = compass;
            // Two tiny named textures give PlayerFX two skins to choose between.
            fx.skins = new[] { new Texture2D(4, 4) { name = "SkinA" }, new Texture2D(4, 4) { name = "SkinB" } };
            fx.shortRangeSource = Kit.Add<AudioSource>("ShortRangeAudio", t); fx.longRangeSource = Kit.Add<AudioSource>("LongRangeAudio", t);
            fx.lowHealthSource = Kit.Add<AudioSource>("LowHealthAudio", t);
            // The heartbeat loops from the start at zero volume, so only its volume has to change.
            fx.lowHealthSource.clip = Kit.Clip("heartbeat", 1); fx.lowHealthSource.loop = true; fx.lowHealthSource.volume = 0;
            fx.healthBoostVFX = Effect("HealthBoostVFX", false, t); fx.shieldBoostVFX = Effect("ShieldBoostVFX", false, t);
            fx.xpGainFX = Effect("XpGainFX", false, t); fx.levelupFX = Effect("LevelupFX", false, t); fx.punchSlashVFX = Effect("PunchSlashVFX", false, fist);
            // The bullet hole and blood splash are built as separate prefabs, not as children of
            // the player.
            fx.bulletHole = Host.BuildPrefab(() => Model("BulletHole", null, "BulletHole"));
            fx.bloodSplash = Host.BuildPrefab(() => Effect("BloodSplash", true).gameObject);
            fx.damageNumber = Asset<DamageNumber>("DamageNumber");
            fx.bulletPrefab = Asset<Bullet>("BulletTracer");
            fx.smokeTrailPrefab = Asset<SmokeTrail>("SmokeTrail");
            // The magazine is parented to the rifle because weapons[0] is the rifle. The hand
            // magazine sits on the left-hand IK target.
            fx.RifleMag = Kit.Go("Mag", pn.weapons[0].obj.transform); fx.HandMag = Kit.Go("HandMag", leftIk, false);
            fx.magNewClip = Kit.Clip("mag_new"); fx.hammerClip = Kit.Clip("hammer"); fx.whooshClip = Kit.Clip("punch_whoosh");
            fx.closeCallWhoosh = Kit.Clip("whoosh_close"); fx.furtherBulletWhoosh = Kit.Clip("whoosh_far");
            fx.footstepClipsEntries = new[] { new FootstepClipsEntry { name = "Default", walkClips = Clips("step_walk", 2), runClips = Clips("step_run", 2), squatClips = Clips("step_squat", 2) } };
            // Reflection fills every public AudioClipEntry field with a clip named after that
            // field. gotHitSfx is an array, so it does not match the filter and is filled on the
            // next line.
            foreach (var f in typeof(PlayerFX).GetFields().Where(f => f.FieldType == typeof(AudioClipEntry))) f.SetValue(fx, new AudioClipEntry { clip = Kit.Clip(f.Name) });
            fx.gotHitSfx = Enumerable.Range(0, 2).Select(i => new AudioClipEntry { clip = Kit.Clip("got_hit" + i) }).ToArray();
            return go;
        }

        /// <summary>
        /// Builds the held model for one gun under the hand, with a muzzle particle 0.6 forward.
        /// </summary>
        static PlayerWeaponEntry GunModel(LootItemScriptableObject data, Transform hand)
        {
            var obj = Kit.Go(data.spawnableName, hand, false);
            var muzzle = Effect("Muzzle", false, obj.transform);
            muzzle.transform.localPosition = new Vector3(0, 0.05f, 0.6f);
            // Among the guns, only the shotgun sets palletCount here (6), so it is the one that
            // gets a slide.
            if (data.palletCount > 1)
            {
                var slide = At("Slide", obj.transform, 0, 0, 0.3f).gameObject.AddComponent<WeaponSliderMover>();
                slide.dif = new Vector3(0, 0, -0.1f); slide.speed = 720; slide.delay = 0.3f;
            }
            // Each gun has its own left-hand IK point, separate from the rig-level target.
            return new PlayerWeaponEntry { data = data, obj = obj, muzzleFlash = muzzle.gameObject, leftHandIk = At("LeftHandIk", obj.transform, -0.05f, 0, 0.35f) };
        }

        static void HitBox(Transform player, string name, HitBoxType type, Vector3 center, Vector3 size)
        {
            // Solid, so thrown balls (BulletImpactReceiver) collide with the player's body; the controller itself has detectCollisions off.
            var box = At(name, player, center.x, center.y, center.z).gameObject.AddComponent<BoxCollider>();
            box.size = size;
            // HitBox carries the part type that distinguishes head, body, leg and hand hits.
            box.gameObject.AddComponent<HitBox>().type = type;
        }

        // ---- shapes ----
        static Transform At(string name, Transform parent, float x, float y, float z)
        {
            // Positions are local to the parent, so player parts follow the root.
            var g = Kit.Go(name, parent);
            g.transform.localPosition = new Vector3(x, y, z);
            return g.transform;
        }

        /// <summary>
        /// Adds a renderer only; there is no collider.
        /// </summary>
        static GameObject Model(string name, Transform parent, string material)
        {
            var go = Kit.Go(name, parent);
            go.AddComponent<MeshRenderer>().sharedMaterial = Kit.BlankMaterial(material);
            return go;
        }

        /// <summary>
        /// A null parent leaves the effect at the root, which is how the standalone blood splash
        /// and blast prefabs are made.
        /// </summary>
        static ParticleSystem Effect(string name, bool playOnAwake, Transform parent = null)
        {
            var ps = Kit.Add<ParticleSystem>(name, parent);
            ps.playOnAwake = playOnAwake;
            return ps;
        }

        static GameObject Blast()
        {
            // The blast effect does not play on awake and its audio is not set to play on awake
            // either.
            var go = Effect("GrenadeBlast", false).gameObject;
            var audio = go.AddComponent<AudioSource>();
            audio.clip = Kit.Clip("explosion", 2); audio.playOnAwake = false;
            var helper = go.AddComponent<ActionHelper>();   // hands the blast back to the pool once its sound is over
            // The timer of 2 matches the index 2 passed when the explosion clip is fetched.
            helper.usingPool = true; helper.destructionTimer = 2;
            return go;
        }

        /// <summary>
        /// Wraps a single component in its own prefab and returns the component itself, so callers
        /// get a typed reference rather than a GameObject.
        /// </summary>
        static T Asset<T>(string name) where T : Component => Host.BuildPrefab(() => Kit.Go(name).AddComponent<T>().gameObject).GetComponent<T>();
    }

    // What the Punch clip's hand curve does in the editor: the fist swings forward while the actions layer plays "Punch".
    public class PunchClip : MonoBehaviour
    {
        /// <summary>
        /// Must be the player's Animator; layer 2 of its controller is the actions layer.
        /// </summary>
        public Animator anim;
        public Vector3 rest, reach;

        /// <summary>
        /// Checks the state every frame and snaps the fist with no blending: it sits at reach for
        /// the whole time Punch is the current state, and at rest otherwise.
        /// </summary>
        void Update() => transform.localPosition = anim.GetCurrentAnimatorStateInfo(2).IsName("Punch") ? reach : rest;
    }
}
