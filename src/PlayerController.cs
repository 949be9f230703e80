/*
 * Drives the locally owned player of a networked match. Start destroys this component on every
 * copy that this client does not own, so only the owner reads input. Update turns mouse and keys
 * into shared flags such as aiming, shooting, jumped, sprinting, crouched and the usable hold
 * timer, then fires and refreshes the animator. FixedUpdate's move reads those flags to apply
 * gravity, gliding, sliding, climbing and walking through the CharacterController. The selected
 * slot lives in activeWeaponSlot, whose setter informs the UI and PlayerNetwork, and a slot change
 * is followed by UpdateWeapon to swap models, animator controller and rig weights;
 * InventoryManager holds rounds and stock.
 */
using Cinemachine;
using DamageNumbersPro;
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Animations.Rigging;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviourPunCallbacks
{
    [Header("Movement")]
    public CharacterController controller;
    public float speed = 6f;
    public float sprintingMultiplier = 1.5f;
    /// <summary>
    /// Captured in Start before any crouch; toggleCrouch halves these two values and later restores
    /// them.
    /// </summary>
    float defaultCharHeight;
    float defaultCenterY;
    public float maxStamina = 15;
    /// <summary>
    /// Drained by one unit per second while sprinting and moving on the ground, and refilled
    /// otherwise; the sprint multiplier applies only while it is above zero.
    /// </summary>
    public float stamina;
    public float staminaRechargeRate = 2;
    public float jumpSpeed = 10;
    public float gravityScale = 1.0f;
    public float maxVerticalVelocity = 20f;
    public bool jumped;
    public float diveDownMultiplier = 4f;
    public GameObject umbrella;

    InventoryManager inventoryManager;
    public PlayerNetwork playerNetwork;
    public Animator anim;
    public RuntimeAnimatorController defaultController;

    public float turnSmoothTime = 0.1f;
    /// <summary>
    /// Ref state for Mathf.SmoothDampAngle, shared by all three rotation branches in move so
    /// turning stays continuous when the branch changes.
    /// </summary>
    private float turnSmoothVelocity;
    Transform cam;
    public Transform camFollowTarget;
    [HideInInspector]
    public Vector3 moveDirection;
    /// <summary>
    /// Horizontal displacement for one fixed step, already multiplied by Time.deltaTime, passed to
    /// controller.Move at the end of move.
    /// </summary>
    public Vector3 movingVector;

    public Vector3 crouchCamOffset;

    public bool aiming;
    public bool shooting;
    [Header("Shooting")]
    public float fireRate = 0.1f;
    public float aimedFOV = 20;
    public float normalFOV = 50;
    public Transform aimSpine;

    public MeleeListener meleeListener;

    public Rig RifleRig;
    public Transform leftHandIK;
    /// <summary>
    /// Receives the chosen weapon entry's left-hand pose in UpdateWeapon; Update copies it into
    /// leftHandIK every frame.
    /// </summary>
    public Transform m_leftHandIK;
    public Rig AimRig;
    public Rig ShootShakeRig;
    public float aimingSpeedMultiplier = 0.5f;

    public Transform lookAtTarget;

    [SerializeField]
    int m_activeWeaponSlot = -1;

    [Header("Throwables")]
    public float NadeTrajectoryResolution = 0.5f;
    public float NadeTrajectoryLength = 250f;
    /// <summary>
    /// Reset to throwingSpeedMin when the trajectory preview opens and raised by 1.5 per second
    /// while it shows, until it reaches throwingSpeedMax.
    /// </summary>
    public float throwingSpeed;
    public float throwingSpeedMin;
    public float throwingSpeedMax;

    public Transform throwableSpawnPoint;
    public LineRenderer NadeTrajectoryRenderer;

    /// <summary>
    /// Copied from the settings move-speed slider; scales walking speed, and is divided back out of
    /// the speed given to the animator.
    /// </summary>
    float movingSpeedMultiplier = 1f;

    public PlayerFX playerFX;

    /// <summary>
    /// Awake runs on every copy of the player, including ones Start later strips of this component.
    /// </summary>
    private void Awake()
    {
        inventoryManager = GetComponent<InventoryManager>();
        playerNetwork = GetComponent<PlayerNetwork>();
        playerFX = GetComponent<PlayerFX>();

        ledgeDetector = GetComponentInChildren<LedgeDetector>();
        // Setting the timer to the full duration marks "not sliding", since a slide counts as
        // active only while slidingTimer < slidingDuration.
        slidingTimer = slidingDuration;

        // The static copy holds the mask of whichever instance ran Awake last.
        ShootingLayerMask = shootingLayerMask;
    }

    /// <summary>
    /// Editor-time hook that fills in missing references from this GameObject or its children.
    /// </summary>
    void OnValidate()
    {
        if (anim == null)
            anim = GetComponent<Animator>();

        if (controller == null)
            controller = GetComponent<CharacterController>();

        if (meleeListener == null)
            meleeListener = GetComponentInChildren<MeleeListener>();
    }

    /// <summary>
    /// Needs CameraFollow.instance to exist when Start runs; cam is read every fixed step for the
    /// turning target.
    /// </summary>
    void InitCamera()
    {
        cam = CameraFollow.instance.transform;
        CameraFollow.instance.SetTarget(camFollowTarget);
    }

    public static PlayerController localPlayer;

    public bool isActive = true;

    /// <summary>
    /// Destroy(this) removes only this script, not the GameObject, and the return keeps the
    /// remaining setup from touching shared singletons on a remote copy.
    /// </summary>
    void Start()
    {
        if (!photonView.IsMine)
        {
            Destroy(this);
            return;
        }

        localPlayer = this;

        defaultCharHeight = controller.height;
        defaultCenterY = controller.center.y;

        InitCamera();
        GameManager.localPlayer = this;
        Application.targetFrameRate = 60;

        effects = GetComponent<PlayerFX>();

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        stamina = maxStamina;

        Debug.Log(GameManager.desiredGameMode);
        // The game mode is compared as text, so default loot is only handed out when the stored
        // string matches an enum name exactly.
        if (GameManager.desiredGameMode == GameModes.Deathmatch.ToString() || GameManager.desiredGameMode == GameModes.TeamDeathmatch.ToString())
        {
            Debug.Log("Preparing Deathmatch");
            InventoryManager.instance.GiveDefaultLoots(GameManager.instance.DeathmatchDefaultInventory);
        }

        SettingsManager.instance.OnSettingsChanged.AddListener(OnSettingsChanged);
    }

    public float airTimeForGliding = 0.7f;
    public float airTimeForAim = 1f;

    void Update()
    {
        // Halves the shoot-shake weight every frame, e.g. 0.8, 0.4, 0.2, so a shot's arm shake
        // fades within a few frames; this runs even when the player is inactive.
        ShootShakeRig.weight = Mathf.Lerp(ShootShakeRig.weight, 0f, 0.5f);

        if (!isActive)
            return;

        if (!ignoreInputs)
            HandleInput();

        // The camera's aim view needs right mouse held, a gun slot with a weapon, and either
        // ground contact or more than airTimeForAim seconds in the air.
        CameraFollow.instance.isAiming = overShoulder && weaponInHand && (isGrounded || airTime > airTimeForAim);
        // Puts the look target 1000 units along the camera's view so head and aim rigs point where
        // the screen centre points.
        lookAtTarget.position = Camera.main.transform.position + Camera.main.transform.forward * 1000;

        leftHandIK.SetLocalPositionAndRotation(m_leftHandIK.localPosition, m_leftHandIK.localRotation);

        if (NadeTrajectoryRenderer.enabled)
            UpdateNadeTrajectory();

        // Runs even while inputs are ignored, so an automatic weapon keeps firing if shooting
        // stayed true when the pause or chat began.
        shoot();
        UpdateAnim();

        UIManager.SetStamina(stamina, maxStamina);

        if (punchCooldown > 0)
            punchCooldown -= Time.deltaTime;

        if (jumpBoostCooldown >= 0)
            jumpBoostCooldown -= Time.deltaTime;
    }

    void FixedUpdate()
    {
        if (!isActive)
            return;

        move();
    }

    /// <summary>
    /// True only while animator layer 1 is in the "Reloading" state; toggleReload loops on it and
    /// aimToggle and FireShot refuse to act while it holds.
    /// </summary>
    public bool reloading
    {
        get
        {
            return anim.GetCurrentAnimatorStateInfo(1).IsName("Reloading");
        }
    }

    bool overShoulder;

    /// <summary>
    /// Counts only the three gun slots, so aimToggle does nothing when a throwable, usable or empty
    /// hand is selected.
    /// </summary>
    bool weaponInHand
    {
        get
        {
            switch (activeWeaponSlot)
            {
                case (int)WeaponSlot.FIRST:
                    return inventoryManager.FirstWeapon != null;
                case (int)WeaponSlot.SECOND:
                    return inventoryManager.SecondWeapon != null;
                case (int)WeaponSlot.TERTIARY:
                    return inventoryManager.PrimaryWeapon != null;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Set when a throw is started on press; the release handler uses it to either finish the throw
    /// or drop the preview.
    /// </summary>
    bool throwInit = false;

    /// <summary>
    /// -1 means idle; values from 0 up to 1 count seconds of holding the fire button with a usable
    /// selected.
    /// </summary>
    public float usableSlotKeyDownTimer = -1;
    float jumpBoostCooldown;

    bool throwing;

    /// <summary>
    /// Branch order: a selected slot with no item does nothing; a throwable starts the arc preview
    /// and wind-up animation; a usable starts the hold timer if one is equipped; anything else,
    /// including bare fists, sets shooting and tries to raise the aim.
    /// </summary>
    void OnMouse0()
    {
        if (activeWeaponSlot > -1 && WeaponTypeInHand == null)
            return;

        if (WeaponTypeInHand != null && WeaponTypeInHand.isThrowable)
        {
            if (throwing)
                return;

            ToggleNadeTrajectory(true);

            throwInit = true;
            anim.SetBool("throw_start", true);
            anim.SetBool("throw_end", false);
            return;
        }
        if (WeaponTypeInHand != null && WeaponTypeInHand.isUsable)
        {
            if (inventoryManager.EquippedUsable != null)
            {
                usableSlotKeyDownTimer = 0f;
            }
            return;
        }

        shooting = true;

        if (!aiming)
            aimToggle(true);
    }
    /// <summary>
    /// Steps the slot index up or down, wrapping between 0 and 4, until a slot returns an item.
    /// From -1 going back, the first probe is -2, which wraps to 4. After 50 empty probes it gives
    /// up and selects the last index tried, which may be empty.
    /// </summary>
    void CycleActiveWeapon(bool next)
    {
        int index = activeWeaponSlot;

        LootItemScriptableObject chosenItem = null;

        int failSafe = 0;

        while (chosenItem == null)
        {
            failSafe++;
            if (failSafe > 50)
            {
                Debug.LogError("Failsafe broke!");
                break;
            }

            index += next ? 1 : -1;
            if (index < 0)
                index = 4;
            if (index > 4)
                index = 0;

            chosenItem = GetEquippedItemOnIndex(index);
        }

        SetActiveWeapon(index);
    }

    void HandleInput()
    {
        // Scrolling up selects the previous slot and scrolling down the next.
        if (Input.mouseScrollDelta.y > 0)
            CycleActiveWeapon(false);
        else if (Input.mouseScrollDelta.y < 0)
            CycleActiveWeapon(true);

        // overShoulder follows the button even when aimToggle refuses, so the camera aims as soon
        // as the other conditions hold.
        if (Input.GetMouseButtonDown(1))
        {
            overShoulder = true;
            aimToggle(true);
        }

        if (Input.GetMouseButtonUp(1))
        {
            overShoulder = false;
            aimToggle(false);
        }
        if (Input.GetMouseButtonDown(0))
        {
            OnMouse0();
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (throwInit && WeaponTypeInHand != null && WeaponTypeInHand.isThrowable)
            {
                // This return leaves HandleInput entirely, skipping every later key check for this
                // frame while a throw is still running.
                if (throwing)
                    return;


                anim.SetBool("throw_start", false);
                anim.SetBool("throw_end", true);
                ToggleNadeTrajectory(false);
                // The throw plays out in the coroutine; the preview's final throwingSpeed becomes
                // the launch speed through ThrowableStartVelocity.
                StartCoroutine(CoroutineThrowNade());
            }
            else if (throwInit)
            {
                // The throwable was put away before the release: the throw is dropped with its preview.
                anim.SetBool("throw_start", false);
                ToggleNadeTrajectory(false);
            }


            // Releasing the button cancels any usable hold and stops fire; the aim drops only if
            // right mouse is not still held.
            usableSlotKeyDownTimer = -1f;
            shooting = false;

            if (!Input.GetMouseButton(1))
                aimToggle(false);

            throwInit = false;
            readyToShoot = 2f;
        }

        if (Input.GetKeyDown(KeyCode.C))
            toggleCrouch();

        if (Input.GetKeyDown(KeyCode.Space))
        {
            jump();
        }

        if (Input.GetKeyDown(KeyCode.R))
            reload();

        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            if (inventoryManager.EquippedThrowable != null)
            {
                // Pressing 4 while the throwable slot is already selected moves to the next
                // throwable; the key is ignored when none is equipped.
                if (activeWeaponSlot == (int)WeaponSlot.THROWABLE)
                    inventoryManager.CycleThrowable();

                activeWeaponSlot = (int)WeaponSlot.THROWABLE;

                UpdateWeapon();
            }
        }

        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            // Same cycling as the throwable key, but this slot is selected even when no usable is
            // equipped.
            if (activeWeaponSlot == (int)WeaponSlot.USABLES)
                inventoryManager.CycleUsable();


            activeWeaponSlot = (int)WeaponSlot.USABLES;
            UpdateWeapon();
        }
        // The hold ring appears after 0.2 s and fills in proportion, e.g. 0.5 s held shows a half
        // ring; once the timer passes 1 s the usable fires once and the timer returns to idle. The
        // final branch clears the ring while idle.
        if (usableSlotKeyDownTimer < 1f && usableSlotKeyDownTimer >= 0)
        {
            usableSlotKeyDownTimer += Time.deltaTime;
            if(usableSlotKeyDownTimer > 0.2f)
            {
                var targetRing = UIManager.instance.usableSlot.transform.parent.GetChild(0).GetComponent<Image>();
                targetRing.fillAmount = usableSlotKeyDownTimer / 1f;
            }
        }
        else if(usableSlotKeyDownTimer > 1f)
        {
            usableSlotKeyDownTimer = -1f;
            playerNetwork.UseUsable();
            
        }
        else
        {
            var targetRing = UIManager.instance.usableSlot.transform.parent.GetChild(0).GetComponent<Image>();
            targetRing.fillAmount = 0;
        }
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            // Shift only sets the wish to sprint; move ignores it while aiming and while stamina
            // is empty.
            sprinting = true;
        }
        if (Input.GetKeyUp(KeyCode.LeftShift))
        {
            sprinting = false;
        }

        // These keys go through SetActiveWeapon, so an empty magazine starts an automatic reload
        // on selection.
        if (Input.GetKeyDown(KeyCode.X))
            SetActiveWeapon((int)WeaponSlot.NONE);

        if (Input.GetKeyDown(KeyCode.Alpha1))
            SetActiveWeapon((int)WeaponSlot.FIRST);

        if (Input.GetKeyDown(KeyCode.Alpha2))
            SetActiveWeapon((int)WeaponSlot.SECOND);

        if (Input.GetKeyDown(KeyCode.Alpha3))
            SetActiveWeapon((int)WeaponSlot.TERTIARY);
    }
    /// <summary>
    /// Probing the throwable slot also advances to the next throwable, so scrolling past that slot
    /// changes which throwable is equipped.
    /// </summary>
    LootItemScriptableObject GetEquippedItemOnIndex(int index)
    {
        switch (index)
        {
            case (int)WeaponSlot.FIRST: return inventoryManager.FirstWeapon;
            case (int)WeaponSlot.SECOND: return inventoryManager.SecondWeapon;
            case (int)WeaponSlot.TERTIARY: return inventoryManager.PrimaryWeapon;
            case (int)WeaponSlot.THROWABLE:
                inventoryManager.CycleThrowable();
                return inventoryManager.EquippedThrowable;
            case (int)WeaponSlot.USABLES: return inventoryManager.EquippedUsable;
        }

        return null;
    }
    /// <summary>
    /// Order matters: the setter informs UI and network, UpdateWeapon shows the right model, then
    /// AutoReload can start a reload for the new weapon.
    /// </summary>
    public void SetActiveWeapon(int val)
    {
        activeWeaponSlot = val;
        UpdateWeapon();
        AutoReload();
    }
    public int activeWeaponSlot
    {
        get { return m_activeWeaponSlot; }
        // For a non-negative slot the network and fire rate receive the item resolved from the new
        // slot, which can be null for an empty slot.
        set
        {
            m_activeWeaponSlot = value;
            UIManager.SetWeaponSlot(value);

            if (value >= 0)
            {
                playerNetwork.SetActiveWeapon(WeaponTypeInHand);
                UpdateShootingData(WeaponTypeInHand);
            }
            else
                playerNetwork.SetActiveWeapon(null);
        }
    }
    public bool ignoreInputs
    {
        get { return UIManager.isPaused || ChatManager.isTyping; }
    }

    /// <summary>
    /// A null item leaves the previous fire rate in place.
    /// </summary>
    void UpdateShootingData(LootItemScriptableObject data)
    {
        if (data == null)
            return;

        fireRate = data.fireRate;
    }

    public void OnHit(float damage)
    {
    }

    /// <summary>
    /// Ignored for one second after a boost; the boost replaces the vertical velocity instead of
    /// adding to it, and move applies it on the next fixed step before gravity wears it down.
    /// </summary>
    public void OnJumpBoost(float boost)
    {
        if (jumpBoostCooldown > 0)
            return;


        if (photonView.IsMine)
        {
            jumpBoostCooldown = 1f;
            moveDirection.y = boost;
            playerFX.PlayLaunchSFX();
            //bounce player
        }
    }

    void ToggleNadeTrajectory(bool val)
    {
        NadeTrajectoryRenderer.enabled = val;
        // Opening the preview restarts the charge, so each throw begins at the minimum speed.
        if (val)
        {
            throwingSpeed = throwingSpeedMin;
        }
    }

    /// <summary>
    /// Draws the predicted arc as ceil(length / resolution) points, e.g. 250 / 0.5 = 500. Each
    /// point uses flight time t: horizontal position spawn + v·t and height spawn.y + v.y·t +
    /// g·t²/2. A linecast between consecutive points truncates the line at the first blocked
    /// segment.
    /// </summary>
    private void UpdateNadeTrajectory()
    {
        if (throwingSpeed < throwingSpeedMax)
            throwingSpeed += Time.deltaTime * 1.5f;

        int i = 0;

        // Set the number of points to plot
        NadeTrajectoryRenderer.positionCount = Mathf.CeilToInt(NadeTrajectoryLength / NadeTrajectoryResolution);

        // Plot the points
        Vector3 spawnPos = throwableSpawnPoint.position;
        Vector3 startVelocity = ThrowableStartVelocity;
        NadeTrajectoryRenderer.SetPosition(0, spawnPos);

        for (float time = 0; time < NadeTrajectoryLength; time += NadeTrajectoryResolution)
        {
            // Stops before writing past the last allocated index; the first loop pass uses time 0,
            // so index 1 repeats the spawn position.
            if (i >= NadeTrajectoryRenderer.positionCount - 1)
                break;

            i++;

            Vector3 point = spawnPos + time * startVelocity;
            point.y = spawnPos.y + startVelocity.y * time + (Physics.gravity.y / 2f * time * time);

            NadeTrajectoryRenderer.SetPosition(i, point);

            if (Physics.Linecast(NadeTrajectoryRenderer.GetPosition(i - 1), point))
            {
                // Keeping i points drops the point that crossed a collider, so the arc ends at the
                // last clear sample.
                NadeTrajectoryRenderer.positionCount = i;
                return;
            }
        }
    }

    Vector3 ThrowableStartVelocity
    {
        // Forward along the camera at throwingSpeed plus an upward push of half that speed; e.g.
        // speed 10 with a level camera gives about 10 forward and 5 up. The preview and the real
        // throw share this value.
        get { return Camera.main.transform.forward * throwingSpeed + new Vector3(0f, throwingSpeed / 2f, 0f); }
    }

    /// <summary>
    /// Refuses without an equipped throwable, without stock of it, or while a throw is running, and
    /// also tells the network about the throw.
    /// </summary>
    void throwNade()
    {
        if (inventoryManager.EquippedThrowable == null)
            return;
        if (inventoryManager.Stock.GetValueOrDefault(inventoryManager.EquippedThrowable) <= 0)
            return;

        if (throwing)
            return;

        StartCoroutine(CoroutineThrowNade());
        playerNetwork.OnNadeThrow();
    }

    IEnumerator CoroutineThrowNade()
    {
        // throwing blocks a second throw and zeroes movement speed in move until the coroutine
        // ends.
        throwing = true;

        int tempWeap = activeWeaponSlot;
        anim.SetTrigger("Throw");
        yield return new WaitForSeconds(0.2f);
        // Waits until animator layer 3 leaves "ThrowStart", polling every 0.05 s, so the object
        // spawns at the release point of the animation.
        while (anim.GetCurrentAnimatorStateInfo(3).IsName("ThrowStart"))
        {
            yield return new WaitForSeconds(0.05f);
        }
        // Setting the property directly, not SetActiveWeapon, hides the held model without
        // starting an automatic reload.
        activeWeaponSlot = (int)WeaponSlot.NONE;
        UpdateWeapon();

        var obj = PhotonNetwork.Instantiate(inventoryManager.EquippedThrowable.spawnableName, throwableSpawnPoint.position, Quaternion.identity);
        // The thrown copy loses its PickupItem so it can't be collected like loot while flying.
        Destroy(obj.GetComponent<PickupItem>());
        // The collider stays off for its first 0.1 s, while the object is still at the spawn point
        // next to the player.
        StartCoroutine(Coroutine_NadeHandle(obj));

        obj.GetComponent<Rigidbody>().isKinematic = false;
        obj.GetComponent<Collider>().isTrigger = false;
        obj.transform.Find("FX").gameObject.SetActive(false);

        // The player's ground velocity, scaled by 30, is added so a throw on the move carries that
        // motion.
        obj.GetComponent<Rigidbody>().linearVelocity = ThrowableStartVelocity + playerFX.groundVelocity * 30f;


        // StartBomb reads EquippedThrowable before UseThrowable runs, so it receives the item just
        // thrown.
        GetComponent<PlayerNetwork>().StartBomb(photonView.ViewID, obj, inventoryManager.EquippedThrowable);
        inventoryManager.UseThrowable();
        yield return new WaitForSeconds(0.6f);

        // The slot held before the throw comes back after 0.6 s, again without an automatic
        // reload.
        activeWeaponSlot = tempWeap;
        UpdateWeapon();
        throwing = false;
    }

    IEnumerator Coroutine_NadeHandle(GameObject nade)
    {
        nade.GetComponent<Collider>().enabled = false;
        yield return new WaitForSeconds(0.1f);
        nade.GetComponent<Collider>().enabled = true;
    }

    /// <summary>
    /// Seconds since the last shot; a shot fires once it exceeds fireRate, so 0.1 at 60 fps gives a
    /// shot about every six or seven frames.
    /// </summary>
    float st;

    public float airTime;

    void shoot()
    {
        st += Time.deltaTime;
        // No shot goes off on the frame a jump is requested. Semi-automatic weapons and bare hands
        // clear shooting after one attempt, even when FireShot returned without firing.
        if (shooting && !jumped && st > fireRate)
        {
            st = 0;
            FireShot();
            if (WeaponTypeInHand == null)
                shooting = false;
            else if (!WeaponTypeInHand.isAutomatic)
                shooting = false;
        }
        if (aiming)
        {
            // While aiming, a centre-screen ray names the player under the crosshair in the popup;
            // an empty username is shown as a fixed placeholder name.
            Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f)); // RayCast to the center of the screen, we want aiming on the reticle
            RaycastHit hit = new RaycastHit();
            string enemyName = "";

            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.tag == "Player")
                {
                    HitBox hb = hit.collider.GetComponent<HitBox>();
                    if (hb != null)
                        enemyName = hb.player.username == "" ? "Dev0" : hb.player.username;
                }
            }

            UIManager.instance.EnemyPopupText.text = enemyName;
        }
        else
        {
            UIManager.instance.EnemyPopupText.text = "";
        }
    }

    public LayerMask shootingLayerMask;
    public static LayerMask ShootingLayerMask;

    public bool crouched = false;
    float punchCooldown = 0;
    /// <summary>
    /// Bare hands punch. With a weapon, nothing fires during a reload, and an empty magazine in a
    /// gun slot triggers AutoReload instead of a shot.
    /// </summary>
    void FireShot()
    {
        if (activeWeaponSlot == (int)WeaponSlot.NONE)
        {
            Punch();
        }
        else
        {
            if (reloading)
                return;

            if (inventoryManager.loadedRounds1 <= 0 && activeWeaponSlot == (int)WeaponSlot.FIRST)
            {
                Debug.Log("Reload to shoot");
                AutoReload();
                return;
            }
            else if (inventoryManager.loadedRounds2 <= 0 && activeWeaponSlot == (int)WeaponSlot.SECOND)
            {
                Debug.Log("Reload to shoot");
                AutoReload();
                return;
            }
            else if (inventoryManager.loadedRoundsPrimary <= 0 && activeWeaponSlot == (int)WeaponSlot.TERTIARY)
            {
                Debug.Log("Reload to shoot");
                AutoReload();
                return;
            }

            StartCoroutine(CoroutineFireShot());
        }
    }

    /// <summary>
    /// Limited to one punch per 0.35 s. The melee callback is assigned, not added, so each swing
    /// rebinds the same single handler.
    /// </summary>
    void Punch()
    {
        if (punchCooldown > 0)
            return;

        Debug.Log("Punch");
        playerNetwork.SetAnimTrigger("Punch");
        meleeListener.OnMeleeEntered = OnPunchDelivered;
        punchCooldown = 0.35f;
    }

    /// <summary>
    /// Only colliders carrying a HitBox take the punch; this player's ViewID and the fist position
    /// go with it.
    /// </summary>
    void OnPunchDelivered(Collider collider)
    {
        Debug.Log("Punched " + collider.name);
        if (collider.GetComponent<HitBox>() != null)
        {
            collider.GetComponent<HitBox>().OnPunched(photonView.ViewID, meleeListener.transform.position, transform);
            playerFX.PlayPunchFX(meleeListener.transform.position);
        }
    }

    bool changingGun;

    bool pickingLoot;

    public int aimRotationOffset = 0;

    /// <summary>
    /// If animator layer 1 isn't already in an aim clip, the aim pose is forced at once and the
    /// shot waits 0.05 s for it.
    /// </summary>
    IEnumerator CoroutineFireShot()
    {
        if (!isAnimAiming)
        {
            Debug.Log("Not aiming");
            anim.CrossFadeInFixedTime("Aiming", 0f);
            aimToggle(true);
            yield return new WaitForSeconds(0.05f);
        }


        // Recoil kicks the camera by recoil on y and a random sideways amount within ±recoil/2,
        // e.g. ±0.025 for 0.05.
        CameraFollow.instance.y -= recoil;
        CameraFollow.instance.x += Random.Range(-recoil / 2f, recoil / 2f);

        // The arm-shake strength is the settings slider times the weapon's pushback; Update then
        // lets it decay.
        ShootShakeRig.weight = SettingsManager.instance.armShakeSlider.value * WeaponTypeInHand.pushbackEffect;

        UIManager.instance.OnShoot(WeaponTypeInHand.recoilMult);
        CustomEffects.instance.ShootEffects();

        if(WeaponTypeInHand.palletCount > 1)
        {
            foreach(var slide in GetComponentsInChildren<WeaponSliderMover>())
            {
                slide.PlayOneShot();
            }
        }
        // One ray per pellet. The random offset is multiplied by the pellet index, so pellet 0
        // always goes through the centre and pellet 2 with spread 10 can land up to 20 pixels off.
        for (int i = 0; i < WeaponTypeInHand.palletCount; i++)
        {
            var ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f) +
                new Vector3(Random.Range(-WeaponTypeInHand.bulletSpread, WeaponTypeInHand.bulletSpread),
                            Random.Range(-WeaponTypeInHand.bulletSpread, WeaponTypeInHand.bulletSpread)) * i);

            RaycastHit hit = new RaycastHit();

            // Hits on the shooting mask within 10000 units get impact effects; misses still get
            // muzzle effects.
            if (Physics.Raycast(ray, out hit, 10000f, shootingLayerMask))
                effects.FireFX(hit);
            else
                effects.FireFX();
        }

        // One round is used per trigger pull, however many pellets it fires.
        if (activeWeaponSlot == (int)WeaponSlot.FIRST)
            inventoryManager.loadedRounds1 -= 1;
        else if (activeWeaponSlot == (int)WeaponSlot.SECOND)
            inventoryManager.loadedRounds2 -= 1;
        else if (activeWeaponSlot == (int)WeaponSlot.TERTIARY)
            inventoryManager.loadedRoundsPrimary -= 1;
        
        UIManager.UpdateInventory(inventoryManager);
    }

    /// <summary>
    /// Ignored without a gun in hand or during a reload, so aim input cannot break into a reload.
    /// </summary>
    void aimToggle(bool value)
    {
        if (!weaponInHand)
            return;

        if (reloading)
            return;

        aiming = value;
        UIManager.SetCroshair(value);
        UpdateAnim();
        UpdateWeapon();
        CustomEffects.instance.SetAimEffects(aiming);
    }

    /// <summary>
    /// A reload is allowed only when the magazine is below capacity and some reserve of the
    /// weapon's ammo type is left.
    /// </summary>
    bool CanReload(LootItemScriptableObject weapon, int loadedRounds)
    {
        if (loadedRounds >= weapon.roundsPerClip)
        {
            return false;
        }

        if (inventoryManager.getStock(weapon.ammo) <= 0)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks run in order: a weapon with an ammo type, any reserve stock, room in the current
    /// gun's magazine, and no reload already running.
    /// </summary>
    public void reload()
    {
        if (WeaponTypeInHand == null || WeaponTypeInHand.ammo == null)
            return;

        if (inventoryManager.Stock.GetValueOrDefault(WeaponTypeInHand.ammo) <= 0)
        {
            Debug.Log("No ammo to reload");
            return;
        }

        if (activeWeaponSlot == (int)WeaponSlot.FIRST)
        {
            if (!CanReload(inventoryManager.FirstWeapon, inventoryManager.loadedRounds1))
            {
                Debug.Log("No extra ammo to reload");
                return;
            }
        }
        else if (activeWeaponSlot == (int)WeaponSlot.SECOND)
        {
            if (!CanReload(inventoryManager.SecondWeapon, inventoryManager.loadedRounds2))
            {
                Debug.Log("No extra ammo to reload");
                return;
            }
        }
        else if (activeWeaponSlot == (int)WeaponSlot.TERTIARY)
        {
            if (!CanReload(inventoryManager.PrimaryWeapon, inventoryManager.loadedRoundsPrimary))
            {
                Debug.Log("No extra ammo to reload");
                return;
            }
        }

        if (reloading)
            return;

        StartCoroutine(toggleReload());
    }

    IEnumerator toggleReload()
    {
        // Aim is dropped before the reload flag is set, because aimToggle refuses once the
        // animator reports reloading.
        aimToggle(false);

        RifleRig.weight = 0;

        anim.SetLayerWeight(1, 1);

        int reloadingWeaponIndex = activeWeaponSlot;

        anim.SetBool("reloading", true);

        // Gives the animator 0.2 s to enter the reload state; if it is not in that state by then,
        // the loop ends at once and the reload counts as complete.
        yield return new WaitForSeconds(0.2f);

        var reloadComplete = true;

        while (reloading)
        {
            // Switching slots mid-reload cancels it, and no rounds are moved.
            if (reloadingWeaponIndex != activeWeaponSlot)
            {
                reloadComplete = false;
                break;
            }

            // The rifle rig is forced off every frame so other calls cannot restore it during the
            // animation.
            RifleRig.weight = 0;

            yield return new WaitForEndOfFrame();
        }

        anim.SetBool("reloading", false);

        if (reloadComplete)
            ReloadBullets();

        Debug.Log(anim.GetCurrentAnimatorClipInfo(1)[0].clip.name);

        RifleRig.weight = 1;

        // UpdateWeapon reapplies the rig weights that fit whatever is now held.
        UpdateWeapon();
    }

    /// <summary>
    /// Starts a reload only for a weapon with an ammo type whose current magazine holds zero or
    /// fewer rounds while reserve stock remains.
    /// </summary>
    void AutoReload()
    {

        if (WeaponTypeInHand == null)
            return;

        if (WeaponTypeInHand.ammo != null)
        {
            int loadedSlot = 0;

            if (activeWeaponSlot == (int)WeaponSlot.FIRST)
                loadedSlot = inventoryManager.loadedRounds1;
            else if (activeWeaponSlot == (int)WeaponSlot.SECOND)
                loadedSlot = inventoryManager.loadedRounds2;
            else if (activeWeaponSlot == (int)WeaponSlot.TERTIARY)
                loadedSlot = inventoryManager.loadedRoundsPrimary;

            if (inventoryManager.getStock(WeaponTypeInHand.ammo) > 0 && loadedSlot <= 0)
                reload();
        }
    }

    /// <summary>
    /// Moves min(capacity − loaded, stock) rounds, never below zero; e.g. capacity 30, loaded 12,
    /// stock 10 gives 10, leaving 22 loaded and 0 in stock. It acts on the slot that is active when
    /// called, which toggleReload keeps equal to the slot that started the reload.
    /// </summary>
    void ReloadBullets()
    {
        if (activeWeaponSlot == (int)WeaponSlot.FIRST)
        {
            int toFill = Mathf.Clamp(inventoryManager.FirstWeapon.roundsPerClip - inventoryManager.loadedRounds1, 0, inventoryManager.Stock.GetValueOrDefault(inventoryManager.FirstWeapon.ammo));
            inventoryManager.loadedRounds1 += toFill;
            inventoryManager.Stock[inventoryManager.FirstWeapon.ammo] -= toFill;
        }
        else if (activeWeaponSlot == (int)WeaponSlot.SECOND)
        {
            int toFill = Mathf.Clamp(inventoryManager.SecondWeapon.roundsPerClip - inventoryManager.loadedRounds2, 0, inventoryManager.Stock.GetValueOrDefault(inventoryManager.SecondWeapon.ammo));
            inventoryManager.loadedRounds2 += toFill;
            inventoryManager.Stock[inventoryManager.SecondWeapon.ammo] -= toFill;
        }
        else if (activeWeaponSlot == (int)WeaponSlot.TERTIARY)
        {
            int toFill = Mathf.Clamp(inventoryManager.PrimaryWeapon.roundsPerClip - inventoryManager.loadedRoundsPrimary, 0, inventoryManager.Stock.GetValueOrDefault(inventoryManager.PrimaryWeapon.ammo));
            inventoryManager.loadedRoundsPrimary += toFill;
            inventoryManager.Stock[inventoryManager.PrimaryWeapon.ammo] -= toFill;
        }

        UIManager.UpdateInventory(inventoryManager);
    }

    /// <summary>
    /// Resolves the active slot to its item; an empty throwable or usable slot, a negative slot or
    /// an unknown value gives null.
    /// </summary>
    public LootItemScriptableObject WeaponTypeInHand
    {
        get
        {
            switch (activeWeaponSlot)
            {
                case (int)WeaponSlot.FIRST:
                    return inventoryManager.FirstWeapon;

                case (int)WeaponSlot.SECOND:
                    return inventoryManager.SecondWeapon;

                case (int)WeaponSlot.TERTIARY:
                    return inventoryManager.PrimaryWeapon;

                case (int)WeaponSlot.THROWABLE:
                    if (inventoryManager.EquippedThrowable != null) return inventoryManager.EquippedThrowable;
                    break;
                case (int)WeaponSlot.USABLES:
                    if (inventoryManager.EquippedUsable != null) return inventoryManager.EquippedUsable;
                    break;
            }
            return null;
        }
    }

    /// <summary>
    /// Two paths. With a throwable or usable, all gun models are hidden, only the matching
    /// throwable or usable model is shown, the default controller is used and the gun layer and rig
    /// are switched off. Otherwise the other models are hidden and the matching gun is shown.
    /// </summary>
    public void UpdateWeapon()
    {
        var activeWeapon = WeaponTypeInHand;

        var usableInHand = false;

        if(activeWeapon != null)
        { 
            if(activeWeapon.isThrowable || activeWeapon.isUsable) usableInHand = true;
        }

        PlayerWeaponEntry data = null;
        if (usableInHand)
        {
            foreach (var pref in playerNetwork.weapons)
            {
                pref.obj.SetActive(false);
            }
            foreach (var pref in playerNetwork.nades)
            {
                pref.obj.SetActive(pref.data == activeWeapon);
            }
            foreach (var pref in playerNetwork.usables)
            {
                pref.obj.SetActive(pref.data == activeWeapon);
            }

            anim.runtimeAnimatorController = defaultController;
            anim.SetLayerWeight(1, 0);
            RifleRig.weight = 0f;

            return;
        }


        foreach (var pref in playerNetwork.nades)
        {
            pref.obj.SetActive(false);
        }

        foreach (var pref in playerNetwork.usables)
        {
            pref.obj.SetActive(false);
        }

        foreach (var pref in playerNetwork.nades)
        {
            pref.obj.SetActive(false);
        }

        // Starts from the first weapon entry so the left-hand IK always gets a pose, even with
        // empty hands; this needs at least one entry in the list.
        data = playerNetwork.weapons[0];
        foreach (var pref in playerNetwork.weapons)
        {
            pref.obj.SetActive(activeWeapon == pref.data);
            if (activeWeapon == pref.data)
                data = pref;
        }


        if (activeWeapon != null)
        {
            // A weapon without its own override controller uses the default controller; with no
            // weapon the current controller is kept.
            if (activeWeapon.overrideController == null)
                anim.runtimeAnimatorController = defaultController;
            else
                anim.runtimeAnimatorController = activeWeapon.overrideController;
        }

        m_leftHandIK.SetLocalPositionAndRotation(data.leftHandIk.localPosition, data.leftHandIk.localRotation);
        UpdateRigWeights();
    }

    /// <summary>
    /// True when the first clip playing on animator layer 1 has "aim" in its name, ignoring case;
    /// an empty layer counts as not aiming.
    /// </summary>
    public bool isAnimAiming
    {
        get
        {
            if (anim.GetCurrentAnimatorClipInfo(1).Length == 0)
                return false;
            return anim.GetCurrentAnimatorClipInfo(1)[0].clip.name.ToLower().Contains("aim");
        }
    }

    /// <summary>
    /// Layer 1 and the rifle rig are fully on only for a gun, and off for throwables, usables and
    /// empty hands.
    /// </summary>
    void UpdateRigWeights()
    {
        var animAiming = isAnimAiming;
        var weight = WeaponTypeInHand == null ? 0 : 1;

        if(weight == 1)
        {
            if (WeaponTypeInHand.isThrowable || WeaponTypeInHand.isUsable)
                weight = 0;
        }

        anim.SetLayerWeight(1, weight);
        RifleRig.weight = weight;
    }

    public void OnWeaponPickup()
    {
        StartCoroutine(pickupWeapon());
    }

    /// <summary>
    /// While pickingLoot is set, move drops walking speed to zero. The weapon models refresh after
    /// 0.5 s, then the flag waits out the "Pickup" clip on layer 2.
    /// </summary>
    IEnumerator pickupWeapon()
    {
        pickingLoot = true;

        playerNetwork.SetAnimTrigger("Pickup");
        yield return new WaitForSeconds(0.5f);
        UpdateWeapon();
        if (anim.GetCurrentAnimatorClipInfoCount(2) <= 0) { Debug.Log("No pickup animation"); }
        else
        {
            while (anim.GetCurrentAnimatorClipInfo(2)[0].clip.name == "Pickup")
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
        pickingLoot = false;
    }

    /// <summary>
    /// Height and centre are halved from the Start values, e.g. height 2 with centre 1 becomes 1
    /// and 0.5, so the capsule bottom at centre − height/2 stays at 0.
    /// </summary>
    public void toggleCrouch()
    {
        crouched = !crouched;
        Debug.Log("Croched ? " + crouched);
        controller.height = crouched ? defaultCharHeight / 2 : defaultCharHeight;
        controller.center = new Vector3(controller.center.x, crouched ? defaultCenterY / 2 : defaultCenterY, controller.center.z);
        UpdateAnim();

    }

    /// <summary>
    /// Jumping while crouched only stands up. Otherwise the flag is read and cleared by move on the
    /// next fixed step.
    /// </summary>
    public void jump()
    {
        if (crouched)
        {
            toggleCrouch();
            return;
        }
        jumped = true;
        UpdateAnim();
    }

    /// <summary>
    /// high_jump turns on when no surface on the shooting mask lies within 50 units below the
    /// player.
    /// </summary>
    void GetGroundBelow()
    {
        var ray = new Ray(transform.position, -transform.up);
        if (Physics.Raycast(ray, 50f, shootingLayerMask))
        {
            anim.SetBool("high_jump", false);
        }
        else
        {
            anim.SetBool("high_jump", true);
        }
    }
    bool isGliding;
    /// <summary>
    /// Reads the base layer's animator state, so gliding starts and stops with the animator, not
    /// with a flag in this class.
    /// </summary>
    public bool m_isGliding
    {
        get
        {
            return anim.GetCurrentAnimatorStateInfo(0).IsName("Gliding");
        }
    }

    bool m_crouched_prev = false;
    float slidingTimer = 0;
    public float slidingDuration = 2f;
    bool isDivingDown = false;
    int slidingWeaponIndex = 0;
    bool wasGliding;
    /// <summary>
    /// Holsters the current slot for the slide and remembers it; EndSlide brings it back, marks the
    /// slide finished and stands the player up.
    /// </summary>
    void InitSlide()
    {
        slidingTimer = 0;
        slidingWeaponIndex = activeWeaponSlot;
        SetActiveWeapon((int)WeaponSlot.NONE);
        playerFX.PlaySlideSFX();
    }
    void EndSlide()
    {
        Debug.Log("ending slide");
        SetActiveWeapon(slidingWeaponIndex);
        slidingTimer = slidingDuration;
        if (crouched)
            toggleCrouch();
    }

    LedgeDetector ledgeDetector;
    PlayerFX effects;

    /// <summary>
    /// Holsters, disables the CharacterController so transform moves are not overridden, then snaps
    /// to the ledge start and turns by the detector's angle. After 0.3 s the body moves from start
    /// to landing over climbSpeed seconds, with progress held between 20% and 95%, then Teleport
    /// finishes at the landing point.
    /// </summary>
    IEnumerator CoroutineClimb()
    {
        anim.SetBool("climbing", true);
        var prevWeapon = activeWeaponSlot;
        // The "climbing" bool set above also keeps move from starting a second climb while this
        // one begins.
        activeWeaponSlot = (int)WeaponSlot.NONE;
        UpdateWeapon();
        UpdateRigWeights();

        var timer = 0f;
        var animDur = climbSpeed;

        controller.enabled = false;


        transform.position = ledgeDetector.initPos;
        transform.Rotate(0f, ledgeDetector.angle, 0f);

        yield return new WaitForSeconds(0.3f);
        anim.SetBool("climbing", false);
        while (timer < animDur)
        {
            timer += Time.deltaTime;
            transform.position = Vector3.Lerp(ledgeDetector.initPos, ledgeDetector.landPos, Mathf.Clamp(timer / animDur, 0.2f, 0.95f));
            yield return null;
        }

        controller.enabled = true;
        Teleport(ledgeDetector.landPos);

        activeWeaponSlot = prevWeapon;
        UpdateWeapon();
    }

    /// <summary>
    /// The CharacterController is turned off around the move, since while enabled it can overwrite
    /// a direct position change.
    /// </summary>
    public void Teleport(Vector3 dest)
    {
        controller.enabled = false;
        transform.position = dest;
        controller.enabled = true;
    }

    public float glidingVelocity = -2f;

    public float recoil = 0.05f;

    float readyToShoot = 2f;

    public float climbSpeed = 1f;

    Vector3 direction;

    /// <summary>
    /// The vertical velocity is applied first, then gravity or gliding updates it for the next
    /// step. Later stages handle jump or climb, slide start and end, input shaping, and finally the
    /// horizontal move.
    /// </summary>
    void move()
    {
        controller.Move(moveDirection * Time.deltaTime);
        GetGroundBelow();

        if (!wasGliding && m_isGliding)
        {
            playerFX.PlayGlideSFX();
            Debug.Log("Glide started");
        }
        wasGliding = m_isGliding;
       

        if (!controller.isGrounded)
        {
            // Gravity is 9.8 × gravityScale per second, falling no faster than
            // maxVerticalVelocity; gliding then replaces the result with a constant glide speed
            // and holsters any weapon.
            moveDirection.y -= 9.8f * Time.deltaTime * gravityScale;
            moveDirection.y = Mathf.Clamp(moveDirection.y, -maxVerticalVelocity, 10000);
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("Gliding"))
            {
                moveDirection.y = glidingVelocity;
                if (activeWeaponSlot >= 0)
                {
                    activeWeaponSlot = (int)WeaponSlot.NONE;
                    UpdateWeapon();
                }
            }

            // Being airborne cancels aim, crouch and any slide in progress.
            aimToggle(false);
            if (crouched)
                toggleCrouch();
            if (slidingTimer < slidingDuration)
                EndSlide();
        }
        else
        {
            isGliding = false;
        }

        anim.SetFloat("Gliding", isGliding ? 0 : 1);
        anim.SetBool("aim_standby", isAnimAiming);
        anim.SetBool("armed", activeWeaponSlot >= 0);
        // A jump becomes a climb when the ledge detector allows it, or a vertical launch when
        // grounded; the request is cleared either way, so a mid-air press is lost.
        if (jumped)
        {
            if (ledgeDetector.isClimbable)
            {
                if (!anim.GetBool("climbing"))
                {
                    StartCoroutine(CoroutineClimb());
                }
            }
            else if (controller.isGrounded)
            {
                moveDirection.y = -1;
                moveDirection.y = jumpSpeed;
            }
            jumped = false;
        }

        // This local only picks the slower speed; crouching and picking up loot slow the player
        // like aiming.
        bool isAiming = aiming || shooting || changingGun || crouched || pickingLoot;
        // Local copy that shadows the field: sprinting never applies while aiming, but a slide
        // forces it on below.
        bool sprinting = this.sprinting && !aiming;

        //Slide Initialize
        if (m_crouched_prev != crouched)
        {
            // A slide starts only when crouch turns on during a sprint.
            if (crouched && sprinting)
                InitSlide();
            m_crouched_prev = crouched;
        }

        anim.SetBool("sliding", slidingTimer < slidingDuration);

        //SLIDE HANDLE
        if (slidingTimer < slidingDuration)
        {
            // A slide ends early when forward input drops below 0.2, and otherwise after
            // slidingDuration seconds.
            if (Input.GetAxis("Vertical") < 0.2f)
                EndSlide();

            slidingTimer += Time.deltaTime;
            isAiming = false;
            sprinting = true;

            if (slidingTimer >= slidingDuration)
            {
                EndSlide();
            }
        }

        bool animAiming = isAnimAiming;


        float posX = 0;
        float posZ = 0;

        if (!ignoreInputs)
        {
            posX = Input.GetAxis("Horizontal");

            // Gliding and sliding force full forward input; crossing 0.5 forward while gliding
            // starts a dive and plays its sound once.
            if (m_isGliding)
            {
                posZ = 1f;

                if(Input.GetAxis("Vertical") > 0.5f && !isDivingDown)
                {
                    playerFX.PlayDiveSFX();
                }

                isDivingDown = Input.GetAxis("Vertical") > 0.5f;
            }
            else if (slidingTimer < slidingDuration)
            {
                posZ = 1f;
            }
            else
            {
                posZ = Input.GetAxis("Vertical");
            }
        }

        anim.SetFloat("move_x", posX);
        anim.SetFloat("move_y", Input.GetAxis("Vertical"));
        direction = new Vector3(posX, 0f, posZ);
        // Diagonal input is limited to length 1, so e.g. (1, 0, 1) becomes about (0.71, 0, 0.71).
        if (direction.magnitude > 1)
            direction = direction.normalized;

        // During a climb the controller is off, so no horizontal move or rotation is applied.
        if (!controller.enabled)
            return;


        //STATE MACHINE BLENDING
        if (controller.isGrounded)
        {
            airTime = 0;

            if (anim.GetCurrentAnimatorStateInfo(0).IsName("fallToLand"))
            {
                // While the landing animation plays, grounded movement is skipped for this step.
                return;
            }

            if (aiming)
            {
                anim.SetFloat("Horizontal", posX);
                anim.SetFloat("Vertical", posZ);
            }
            else
            {
                anim.SetFloat("Horizontal", 0);
                anim.SetFloat("Vertical", 1);
            }



            if (direction.magnitude >= 0.1f)
            {
                if (stamina > 0f & sprinting)
                {
                    stamina -= Time.deltaTime;
                }
                else if (!sprinting)
                {
                    RechargeStamina();
                }

                float targetAngle = cam.eulerAngles.y;
                float angle = Mathf.SmoothDampAngle(transform.eulerAngles.y, targetAngle, ref turnSmoothVelocity, turnSmoothTime);
                // While aiming upright, the body faces the camera yaw plus aimRotationOffset at
                // once instead of turning smoothly.
                if (aiming && !crouched)
                    angle = cam.eulerAngles.y + aimRotationOffset;

                transform.rotation = Quaternion.Euler(0f, angle, 0f);
                Vector3 transformWithRespectRotation = transform.forward * posZ + transform.right * posX;

                // For example speed 6 gives 3 while aiming at multiplier 0.5 and 9 while sprinting
                // at 1.5, times the settings multiplier.
                float tempSpeed = speed * movingSpeedMultiplier * (isAiming ? aimingSpeedMultiplier : 1) * (sprinting && stamina > 0f ? sprintingMultiplier : 1f);

                if (pickingLoot || throwing)
                    tempSpeed = 0;

                // Actual speed eases 10% toward the target each fixed step, so starts and stops
                // ramp up and down.
                _speed = Mathf.Lerp(_speed, tempSpeed, 0.1f);
                // Small stick input is raised to 0.3 of full speed, so light input still moves the
                // player noticeably.
                movingVector = transformWithRespectRotation.normalized * (direction.magnitude < 0.3f ? 0.3f : direction.magnitude) * _speed * Time.deltaTime;

                anim.SetBool("moving", true);


                // Dividing out the settings multiplier keeps animation speed and the UI readout
                // independent of that setting.
                var movingSpeed = new Vector3(movingVector.x, 0, movingVector.z).magnitude / movingSpeedMultiplier;

                anim.SetFloat("movingSpeed", movingSpeed);

                if (UIManager.instance != null)
                    UIManager.instance.UpdatePlayerSpeed(Mathf.Abs(movingSpeed));
                CameraFollow.instance.currentTargetSpeed = aiming ? 0 : movingSpeed;
            }
            else
            {
                RechargeStamina();
                float targetAngle = cam.eulerAngles.y;
                // Standing still, the body turns five times more slowly toward the camera.
                float angle = Mathf.SmoothDampAngle(transform.eulerAngles.y, targetAngle, ref turnSmoothVelocity, turnSmoothTime * 5);
                Vector3 prevEuler = transform.eulerAngles;
                if (animAiming && !crouched)
                {
                    angle = cam.eulerAngles.y + aimRotationOffset;
                }
                transform.rotation = Quaternion.Euler(0f, angle, 0f);

                movingVector = Vector3.zero;

                anim.SetBool("moving", false);
                if (UIManager.instance != null)
                    UIManager.instance.UpdatePlayerSpeed(0);
                CameraFollow.instance.currentTargetSpeed = 0;

                // Yaw change this step, held within ±0.9, drives the turn-in-place animation; a
                // lerp factor of 1 takes the new value outright.
                anim.SetFloat("rotatingSpeed", Mathf.Lerp(anim.GetFloat("rotatingSpeed"), Mathf.Clamp((transform.eulerAngles.y - prevEuler.y) / 1f, -0.9f, 0.9f), 1f));
            }



            anim.SetBool("jumping", false);
        }
        else // If on air (jumping)
        {
            airTime += Time.deltaTime;

            float targetAngle = cam.eulerAngles.y;
            float angle = Mathf.SmoothDampAngle(transform.eulerAngles.y, targetAngle, ref turnSmoothVelocity, turnSmoothTime * 5);
            if (animAiming)
            {
                angle = cam.eulerAngles.y;
            }
            transform.rotation = Quaternion.Euler(0f, angle, 0f);
            anim.SetBool("jumping", true);

            Vector3 transformWithRespectRotation = transform.forward * posZ + transform.right * posX;
            // In the air the last ground speed carries on and only direction follows input.
            movingVector = transformWithRespectRotation.normalized * (direction.magnitude < 0.3f ? 0.3f : direction.magnitude) * _speed * Time.deltaTime;

        }

        controller.Move(movingVector);
    }

    /// <summary>
    /// Refills at staminaRechargeRate per second; the last step can go slightly past max, e.g.
    /// 14.99 + 0.04 = 15.03.
    /// </summary>
    void RechargeStamina()
    {
        if (stamina < maxStamina)
        {
            stamina += Time.deltaTime * staminaRechargeRate;
        }
    }

    /// <summary>
    /// Comes from the animator's "jumping" bool that move sets, not from the CharacterController.
    /// </summary>
    public bool isGrounded
    {
        get
        {
            return !anim.GetBool("jumping");
        }
    }

    bool sprinting;
    /// <summary>
    /// The aim rig follows the clip actually playing on layer 1, not the aiming flag, so it
    /// switches on only once the aim animation runs.
    /// </summary>
    public void UpdateAnim()
    {
        anim.SetBool("aiming", aiming);
        anim.SetFloat("float_aiming", aiming ? 1 : 0);
        anim.SetBool("crouched", crouched);

        var animAiming = isAnimAiming;
        AimRig.weight = animAiming ? 1 : 0;
        UpdateRigWeights();
    }

    float _speed;

    /// <summary>
    /// Clearing isActive stops input and movement in Update and FixedUpdate; the held weapon is
    /// hidden.
    /// </summary>
    public void OnDeath()
    {
        isActive = false;
        activeWeaponSlot = (int)WeaponSlot.NONE;
        UpdateWeapon();
    }

    /// <summary>
    /// Reads the current move-speed slider whenever the settings change.
    /// </summary>
    void OnSettingsChanged()
    {
        movingSpeedMultiplier = SettingsManager.instance.moveSpeedSlider.value;
    }
}
