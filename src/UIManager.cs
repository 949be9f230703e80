using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public GameObject loadingPanel;
    public TMP_Text loadingText;
    /// <summary>
    /// Assigned in Awake with no check for an existing value; static members dereference it, so
    /// calling them before Awake throws a NullReferenceException.
    /// </summary>
    public static UIManager instance;

    public Text UsernameTxt;
    public TMP_Text PickupText;
    public TMP_Text InteractionText;
    public TMP_Text EnemyPopupText;
    public Image OnScreenDamageFx;
    /// <summary>
    /// Acts as alpha lost per second, not a duration: at 0.1 a fully opaque overlay takes 10
    /// seconds to fade out.
    /// </summary>
    public float OnScreenDmgFxFadeoutTime = 0.1f;
    public Image Healthbar;
    public Image ShieldBar;
    public Text HealthTxt;
    public Image StaminaBar;
    public CanvasGroup DamageDirectionIndicator;
    /// <summary>
    /// Added in SetDamageDirection, which sets the z rotation to this offset minus the hit angle;
    /// with 90 and an angle of 0 the indicator turns 90 degrees.
    /// </summary>
    public float DamageDirectionIndicatorOffset = 90;

    public Image weaponSlot1;
    public Image weaponSlot2;
    public Image pistolSlot;
    public Image throwableSlot;
    public Image usableSlot;

    public TMP_Text weaponSlot1Ammo;
    public TMP_Text weaponSlot2Ammo;
    public TMP_Text pistolSlotAmmo;
    public TMP_Text throwableSlotAmount;
    public TMP_Text throwableSlotTitle;
    public TMP_Text usableSlotAmount;
    public TMP_Text usableSlotTitle;

    public TMP_Text xpText;
    public TMP_Text lvlText;
    public Image lvlFillbar;

    public AnimationCurve crosshairSizeCurve = AnimationCurve.Constant(0, 1, 1);

    public CrosshairsScriptable crosshairs;

    public RectTransform rectParent;

    public GameObject pauseMenuPanel;

    /// <summary>
    /// Each entry pairs a crosshair object with a list of weapon types; ToggleCrosshair shows an
    /// entry only when that list contains the weapon in hand.
    /// </summary>
    public List<WeaponCrosshairEntry> weaponCrosshairs;

    // recoil
    private float totalRecoil = 0;
    /// <summary>
    /// Spread added per shot; Update decays it toward zero and adds it to the walk and look values
    /// below.
    /// </summary>
    private float crosshairRecoil = 0.0f;
    private float crosshairWalkRecoil = 0.0f;
    private float crosshairLookRecoil = 0.0f;
    private float prevPlayerSpeed;
    private RectTransform crosshairRect;

    [Header("Inventory")]
    public GameObject inventoryPanel;
    public Transform inventoryGridParent;
    public GameObject inventoryGridItemPrefab;


    //equipped items
    public Image weaponSlot1Inventory;
    public Image weaponSlot2Inventory;
    public Image pistolSlotInventory;
    public Image throwableSlotInventory;

    //deathmatch
    [Header("Deathmatch")]
    public TMP_Text TimerTxt;
    public TMP_Text LastChampTxt;
    //variables:
    public double StartTime = 0;
    public float RoundLength = 0f;

    public GameObject DeathmatchPanel;
    public TMP_Text DeathmatchPositionTxt;
    public TMP_Text DeathmatchWinnerTxt;


    public Image txtpopupPanel;
    /// <summary>
    /// Incremented by every ShowTextpopup call; each coroutine keeps its own number and touches the
    /// shared panel only while the two match.
    /// </summary>
    private int txtpopupCount;
    public Sprite doubleKillPanel;
    public Sprite tripleKillPanel;
    public Sprite killingSpreePanel;
    public Sprite headshotPanel;
    public Sprite levelupPanel;
    public Sprite huntPanel;
    public Sprite xpGainPanel;

    /// <summary>
    /// Parent rects of the slot images, cached in Awake and resized or scaled every frame by
    /// UpdateActiveWeaponSlot.
    /// </summary>
    RectTransform weaponSlot1Rect; 
    RectTransform weaponSlot2Rect;
    RectTransform pistolSlotRect;
    RectTransform throwableSlotRect;
    RectTransform usableSlotRect;

    [Header("Tournament UI")]
    public GameObject tournamentWaitingText;
    public GameObject tourneyEndScreen;
    /// <summary>
    /// VIP and ToggleCanvas hide these only through alpha, so the objects stay active.
    /// </summary>
    public CanvasGroup[] UI_Groups;
    public GameObject mainCamera;
    public GameObject freeCamera;

    /// <summary>
    /// Shared by VIP and ToggleCanvas; both flip it, so either one can undo the other's change to
    /// the canvas groups.
    /// </summary>
    bool isUiOn = true;

    void Awake()
    {
        // Must come first, because SetStatusText below reads the text field through the static
        // instance.
        instance = this;
        PickupText.text = "";
        InteractionText.text = "";
        EnemyPopupText.text = "";
        SetCroshair(false);
        loadingPanel.SetActive(true);
        SetStatusText("Connecting");

        // Each slot image needs a parent with a RectTransform; otherwise GetComponent returns null
        // and UpdateActiveWeaponSlot throws every frame.
        weaponSlot1Rect = weaponSlot1.transform.parent.GetComponent<RectTransform>();
        weaponSlot2Rect = weaponSlot2.transform.parent.GetComponent<RectTransform>();
        pistolSlotRect = pistolSlot.transform.parent.GetComponent<RectTransform>();
        throwableSlotRect = throwableSlot.transform.parent.GetComponent<RectTransform>();
        usableSlotRect = usableSlot.transform.parent.GetComponent<RectTransform>();
    }
    private void Start()
    {
        StartCoroutine(Coroutine_UpdateLastChampTxt());
    }
    IEnumerator Coroutine_UpdateLastChampTxt()
    {
        // Fetches the endpoint built by UserDataManager.GetApiUrl; yielding the request suspends
        // the coroutine until the download finishes, then the response body is appended as plain
        // text.
        var req = new WWW(UserDataManager.GetApiUrl("get_last_champ"));
        yield return req;

        LastChampTxt.text = "Last session Champion: " + req.text;

    }

    #region LoadingPanel
    public static void WaitingForPlayers()
    {
        // The status text set next stays on loadingText even while its panel is hidden.
        instance.loadingPanel.SetActive(false);
        SetStatusText("Waiting For Players");
    }

    public static void SetStatusText(string txt)
    {
        instance.loadingText.text = txt;
    }

    #endregion

    /// <summary>
    /// True exactly while the pause panel is active; VIP reads it to decide whether to open the
    /// menu.
    /// </summary>
    public static bool isPaused { get { return instance.pauseMenuPanel.activeSelf; } }

    // F11 - VIP Mode
    void VIP()
    {
        // F11 hides every canvas group, swaps the main camera for the free camera, and opens the
        // pause menu if it is closed, which also frees the cursor. Pressing it again restores the
        // UI and the main camera but leaves the pause menu open, because the toggle only runs when
        // not paused.
        if (Input.GetKeyDown(KeyCode.F11))
        {
            isUiOn = !isUiOn;
            foreach (CanvasGroup c in UI_Groups)
            {
                c.alpha = isUiOn ? 1 : 0;
            }
            mainCamera.SetActive(isUiOn);
            freeCamera.SetActive(!isUiOn);
            if (!isPaused) { TogglePauseMenu(); }
        }
    }

    /// <summary>
    /// Same alpha flip as VIP, without the camera swap or the pause menu.
    /// </summary>
    public void ToggleCanvas()
    {
        isUiOn = !isUiOn;
        foreach (CanvasGroup c in UI_Groups)
        {
            c.alpha = isUiOn ? 1 : 0;
        }
    }

void Update()
{
        VIP();

        // Acts on key release and is ignored while the settings screen is showing.
        if (Input.GetKeyUp(KeyCode.Escape) && !SettingsManager.isShowing)
    {
        TogglePauseMenu();
    }

    if (OnScreenDamageFx.color.a > 0)
    {
        // Red, green and blue are reset to white on each step. At 60 fps with a rate of 0.1, each
        // frame subtracts about 0.0017 alpha, and the last step can take alpha slightly below
        // zero, which ends the fade.
        OnScreenDamageFx.color = new Color(1, 1, 1, OnScreenDamageFx.color.a - OnScreenDmgFxFadeoutTime * Time.deltaTime);
    }

    if (DamageDirectionIndicator.alpha > 0)
    {
        // Loses one unit of alpha per second, so the indicator is gone about one second after
        // SetDamageDirection sets it to 1.
        DamageDirectionIndicator.alpha -= Time.deltaTime;
    }

        inventoryPanel.SetActive(Input.GetKey(KeyCode.I) && !ChatManager.isTyping);

        float targetRecoil = crosshairWalkRecoil + crosshairLookRecoil + crosshairRecoil;
        // Per-frame factors make the spread open quickly and close slowly: from 0 toward a target
        // of 10 it reaches 1 after one frame, while from 10 toward 0 it only drops to 9.75. The
        // speed depends on frame rate.
        totalRecoil = Mathf.Lerp(totalRecoil, targetRecoil, (totalRecoil < targetRecoil ? 0.1f : 0.025f));
        CrosshairDrawer.instance.SetRecoil(totalRecoil);
        // Shot spread keeps 95% of its value each frame: one shot gives 1, then 0.95, then 0.9025.
        crosshairRecoil = Mathf.Lerp(crosshairRecoil, 0, 0.05f);

        UpdateActiveWeaponSlot();

        // prevXp starts at -1000, so the first Update fills the level bar unless XP happens to
        // equal that value.
        if (prevXp != UserDataManager.instance.XP)
        {
            OnXpChanged();
            prevXp = UserDataManager.instance.XP;
         }

        // Refreshed every frame with group separators, for example 12,500.
        xpText.text = UserDataManager.instance.XP.ToString("n0");

    }

    float prevXp = -1000;
    void OnXpChanged()
    {
        // GetXpForLevel(Level) is taken as the threshold of the next level and GetXpForLevel(Level
        // - 1) as the start of the current one. For example, with thresholds 100 and 250 and XP
        // 175, the range is 150, progress is 75 and the fill is 0.5.
        lvlText.text = string.Format("Level {0}", UserDataManager.instance.Level);
        float xpForNextLevel = UserDataManager.instance.GetXpForLevel(UserDataManager.instance.Level);
        float xpForCurrentLevel = UserDataManager.instance.GetXpForLevel(UserDataManager.instance.Level - 1);
        // A negative start, as for the first level, is treated as zero.
        if (xpForCurrentLevel <= 0) { 
            xpForCurrentLevel = 0;
        }
        // When both thresholds match, the bar measures from zero up to the next threshold.
        if (xpForCurrentLevel == xpForNextLevel)
        {
            xpForCurrentLevel = 0;
        }
        var diff = xpForNextLevel - xpForCurrentLevel;
        
        var thisLVLxp = UserDataManager.instance.XP - xpForCurrentLevel;

        Debug.Log(string.Format("need {0} for next level, current level started at {1}, so range is{2}, I have {3}", xpForNextLevel, xpForCurrentLevel, diff, thisLVLxp));

        // Image.fillAmount is clamped to the range 0 to 1, so XP outside the computed range shows
        // an empty or full bar.
        lvlFillbar.fillAmount = thisLVLxp / (diff);
    }

    public void UpdatePlayerSpeed(float speed)
    {
        var distance = speed ;
        var prev = prevPlayerSpeed;
        prevPlayerSpeed = speed;
        // Walk spread scales linearly with speed: a speed of 2 adds 15 to the crosshair target.
        crosshairWalkRecoil = speed *7.5f;
    }

    int selectedWeaponIndex = -1;
    public float weaponSlotActiveLength = 350;
    public float weaponSlotInactiveLength = 300;

    public void SetLookSpeed(float speed)
    {
        // Sign is dropped, so turning either way widens the crosshair: a look speed of -50 adds 5.
        crosshairLookRecoil = Mathf.Abs(speed) * 0.1f;
    }

    public void OnShoot(float recoilMult = 1f)
    {
        // Each call adds its multiplier to shot spread, which the decay in Update then eases back
        // toward zero.
        crosshairRecoil += recoilMult;
    }

    public void TogglePauseMenu()
    {
        // Opening the menu shows and unlocks the cursor; closing it hides and locks the cursor
        // again.
        pauseMenuPanel.SetActive(!pauseMenuPanel.activeSelf);

        if (pauseMenuPanel.activeSelf)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
        else
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        
    }

    public static void ShowDeathmatchFinishScreen(int position, string winnerName)
    {
        // Shows the result panel and frees the cursor without opening the pause menu.
        instance.m_ShowDeathmatchFinishScreen(position, winnerName);
        instance.FreeCursor();
    }

    public static void ShowTDMFinishScreen(string winnerName) // TDM
    {
        // Reuses the deathmatch panel, with the position line blanked.
        instance.m_ShowTDMFinishScreen(winnerName);
        instance.FreeCursor();
    }

    public static void ShowTourneyEndScreen()
    {
        // Only activates the screen; unlike the other finish screens, it does not free the cursor.
        instance.tourneyEndScreen.gameObject.SetActive(true);
    }

    void FreeCursor()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    void m_ShowTDMFinishScreen(string winnerName)
    {
        DeathmatchPanel.SetActive(true);
        DeathmatchPositionTxt.text = "";
        DeathmatchWinnerTxt.text = "The Winner is " + winnerName;
    }

    void m_ShowDeathmatchFinishScreen(int position, string winnerName)
    {
        DeathmatchPanel.SetActive(true);
        // position is zero-based, so 0 is passed to Helpers.numberToPosition as 1.
        DeathmatchPositionTxt.text = "You finished " + Helpers.numberToPosition(position + 1);
        // The winner's name is shown only to players who did not finish first.
        if(position == 0) // you won
        {
            DeathmatchWinnerTxt.text = "Well Played!";
        }
        else // lost
        {
            DeathmatchWinnerTxt.text = "The Winner is " +winnerName;
        }
    }
   
    public void SetTimer(double startTime, float roundLength)
    {
        // Only stores the round start and length; the overload below writes the text.
        StartTime = startTime;
        RoundLength = roundLength;
    }
    public void SetTimer(double time )
    {
        // The double is narrowed to float before Helpers.secondsToTimerString formats it.
        TimerTxt.text = Helpers.secondsToTimerString((float)time);
    }

    public void ToggleTimerPanel(bool val)
    {
        // Hides or shows the timer's parent, so the whole timer panel goes with the text.
        TimerTxt.transform.parent.gameObject.SetActive ( val );
    }



    public static void SetCroshair(bool value)
    {
    }


    public static void OnRespawn()
    {
        // Clears the damage overlay at once instead of waiting for the fade in Update.
        instance.OnScreenDamageFx.color = new Color(1, 1, 1, 0);
    }


    public static void SetHealth(float health, float shield)
    {
        // Both bars assume a maximum of 100: a health of 75 fills 0.75 and reads "75 / 100".
        instance.Healthbar.fillAmount = health / 100f;
        instance.ShieldBar.fillAmount = shield / 100f;
        instance.HealthTxt.text = health.ToString("n0") + " / 100";

    }

    public static void SetStamina(float stamina, float maxStamina)
    {
        // Fill is the ratio of the two values, so 30 of 120 fills a quarter of the bar.
        instance.StaminaBar.fillAmount = stamina / maxStamina;
    }

    public static void SetUsername(string username)
    {
        instance.UsernameTxt.text = username;
    }

    public static void SetDamageDirection(float angle)
    {
        // With the default offset of 90, a hit angle of 30 gives a z rotation of 60 degrees. Alpha
        // is set to full, and Update then fades it.
        instance.DamageDirectionIndicator.transform.rotation = Quaternion.Euler(0, 0, instance.DamageDirectionIndicatorOffset - angle);
        instance.DamageDirectionIndicator.alpha = 1;
    }


    public static void SetWeaponSlot1(LootItemScriptableObject type)
    {
        // A null type hides both the HUD and inventory images but keeps the previous sprite
        // assigned.
        if (type != null) {
            instance.weaponSlot1.sprite = type.UIImage;

            instance.weaponSlot1Inventory.sprite = type.UIImage;
        }

        instance.weaponSlot1Inventory.enabled = type != null;
        instance.weaponSlot1.enabled = type != null;

    }
    public static void SetWeaponSlot2(LootItemScriptableObject type)
    {
        if (type != null)
        {
            instance.weaponSlot2.sprite = type.UIImage;

            instance.weaponSlot2Inventory.sprite = type.UIImage;
        }

        instance.weaponSlot2Inventory.enabled = type != null;
        instance.weaponSlot2.enabled = type != null;
    }

    public static void SetThrowableSlot(LootItemScriptableObject type)
    {
        // Same pattern as the weapon slots, with the visibility set before the sprite.
        instance.throwableSlotInventory.enabled = type != null;
        instance.throwableSlot.enabled = type != null;

        if (type != null)
        {
            instance.throwableSlotInventory.sprite = type.UIImage;
            instance.throwableSlot.sprite = type.UIImage;
        }
    }

    public static void SetUsableSlot(LootItemScriptableObject type)
    {
        // The usable slot has only a HUD image; no inventory image is updated.
        instance.usableSlot.enabled = type != null;

        if (type != null)
        {
            instance.usableSlot.sprite = type.UIImage;
        }
    }

    public static void SetPrimarySlot(LootItemScriptableObject type)
    {
        // Drives the pistol slot images on the HUD and in the inventory.
        instance.pistolSlotInventory.enabled = type != null;
        instance.pistolSlot.enabled = type != null;

        if (type != null)
        {
            instance.pistolSlotInventory.sprite = type.UIImage;
            instance.pistolSlot.sprite = type.UIImage;
        }
    }



    public static void SetWeaponSlot(int i)
    {
        // These values are applied as the alpha of each slot's parent Image, not as a scale.
        var scale_selected = 1.0f;
        var scale_default = 0.4f;

        // Read every frame by UpdateActiveWeaponSlot to size the slots.
        instance.selectedWeaponIndex = i;

        // Indices 0 to 4 map to the first weapon, second weapon, pistol, throwable and usable
        // slots. The chosen slot gets alpha 1 and the rest 0.4, and any other index, such as -1,
        // dims all five.
        if (i == 0)
        {
            var color = instance.weaponSlot1.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_selected);

            color = instance.weaponSlot2.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.pistolSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b,scale_default);

            color = instance.throwableSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.usableSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);
        }
        else if (i == 1)
        {
            var color = instance.weaponSlot1.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.weaponSlot2.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_selected);

            color = instance.pistolSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.throwableSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.usableSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);
        }
        else if (i == 2)
        {
            var color = instance.weaponSlot1.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.weaponSlot2.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.pistolSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_selected);

            color = instance.throwableSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.usableSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);
        }
        else if (i == 3)
        {
            var color = instance.weaponSlot1.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.weaponSlot2.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.pistolSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.throwableSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_selected);

            color = instance.usableSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);
        }
        else if (i == 4)
        {
            var color = instance.weaponSlot1.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.weaponSlot2.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.pistolSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.throwableSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.usableSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_selected);
        }
        else
        {
            var color = instance.weaponSlot1.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.weaponSlot2.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.pistolSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.throwableSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

            color = instance.usableSlot.transform.parent.GetComponent<Image>();
            color.color = new Color(color.color.r, color.color.g, color.color.b, scale_default);

        }

        // Any non-negative index turns crosshairs on, including one above 4 that highlights no
        // slot.
        instance.ToggleCrosshair(i >= 0);
    }

    void UpdateActiveWeaponSlot()
    {
        // Each frame moves the width 10% of the way to its target: selecting a slot 300 wide makes
        // it 305, then 309.5.
        weaponSlot1Rect.sizeDelta = Vector2.Lerp(weaponSlot1Rect.sizeDelta, new Vector2(selectedWeaponIndex == 0 ? weaponSlotActiveLength : weaponSlotInactiveLength, weaponSlot1Rect.sizeDelta.y), 0.1f);
        weaponSlot2Rect.sizeDelta = Vector2.Lerp(weaponSlot2Rect.sizeDelta, new Vector2(selectedWeaponIndex == 1 ? weaponSlotActiveLength : weaponSlotInactiveLength, weaponSlot2Rect.sizeDelta.y), 0.1f);
        pistolSlotRect.sizeDelta = Vector2.Lerp(pistolSlotRect.sizeDelta, new Vector2(selectedWeaponIndex == 2 ? weaponSlotActiveLength : weaponSlotInactiveLength, pistolSlotRect.sizeDelta.y), 0.1f);

        // The throwable and usable slots are scaled to 1.0 or 0.7 instead of resized.
        throwableSlotRect.transform.localScale = Vector3.Lerp(throwableSlotRect.transform.localScale, Vector3.one * (selectedWeaponIndex == 3 ? 1.0f : 0.7f), 0.1f);
        usableSlotRect.transform.localScale = Vector3.Lerp(usableSlotRect.transform.localScale, Vector3.one * (selectedWeaponIndex == 4 ? 1.0f : 0.7f), 0.1f);
    }

    public static void OnDeath()
    {
    }

    //crosshair
    public void ToggleCrosshair(bool val)
    {
        // Off hides every crosshair. On shows each entry whose weapon list holds the local
        // player's weapon in hand, so several or none may appear.
        foreach (var c in weaponCrosshairs)
        {
            if (!val)
            {
                c.crosshair.SetActive(false);
            }

            else
                    c.crosshair.SetActive(c.weapons.Contains(PlayerController.localPlayer.WeaponTypeInHand));
        }

       
    }

    public static void UpdateInventory(InventoryManager inventory)
    {

        // Destroy is deferred to the end of the frame, so childCount stays the same while this
        // loop runs.
        for (int i = 0; i < instance.inventoryGridParent.childCount; i++)
        {
            Destroy(instance.inventoryGridParent.GetChild(i).gameObject);
        }

        // Counts come from InventoryManager.instance, while the slots below use the inventory
        // argument. Entries with zero or fewer items get no grid cell.
        foreach (var entry in InventoryManager.instance.Stock)
        {
            if (entry.Value <= 0) { continue; }

            // The prefab's children are read in order: 0 the icon, 1 the name, 2 the count.
            var g = Instantiate(instance.inventoryGridItemPrefab, instance.inventoryGridParent);
            g.transform.GetChild(0).GetComponent<Image>().sprite = entry.Key.UIImage;
            g.transform.GetChild(1).GetComponent<TMP_Text>().text = entry.Key.displayName;
            g.transform.GetChild(2).GetComponent<TMP_Text>().text = entry.Value.ToString();

        }

        SetWeaponSlot1(inventory.FirstWeapon);
        SetWeaponSlot2(inventory.SecondWeapon);
        SetThrowableSlot(inventory.EquippedThrowable);
        SetUsableSlot(inventory.EquippedUsable);
        SetPrimarySlot(inventory.PrimaryWeapon);

        // Shows loaded rounds over reserve stock of that weapon's ammo, for example "30 / 90", and
        // an empty string when the slot is empty.
        instance.weaponSlot1Ammo.text = inventory.FirstWeapon == null ? "" : inventory.loadedRounds1.ToString() +" / "+inventory.getStock(inventory.FirstWeapon.ammo).ToString();
        instance.weaponSlot2Ammo.text = inventory.SecondWeapon == null ? "" :  inventory.loadedRounds2.ToString() + " / " + inventory.getStock(inventory.SecondWeapon.ammo).ToString();
        instance.pistolSlotAmmo.text = inventory.PrimaryWeapon == null ? "" : inventory.loadedRoundsPrimary.ToString() + " / " + inventory.getStock(inventory.PrimaryWeapon.ammo).ToString();
        // GetValueOrDefault gives 0 when the throwable has no stock entry.
        instance.throwableSlotAmount.text = inventory.EquippedThrowable == null ? "" : inventory.Stock.GetValueOrDefault(inventory.EquippedThrowable).ToString("n0");
        instance.throwableSlotTitle.text = inventory.EquippedThrowable == null ? "" : inventory.EquippedThrowable.displayName;
        instance.usableSlotAmount.text = inventory.EquippedUsable == null ? "" : inventory.Stock.GetValueOrDefault(inventory.EquippedUsable).ToString("n0");
        // Uses the object's name here, whereas the throwable title uses displayName.
        instance.usableSlotTitle.text = inventory.EquippedUsable == null ? "" : inventory.EquippedUsable.name;
    }

    public void LoadMainMenu()
    {
        // Runs as a coroutine so the disconnect can be given time before the scene changes.
        StartCoroutine(DisconnectAndLoadMenu());
    }

    IEnumerator DisconnectAndLoadMenu()
    {
        if (PhotonNetwork.IsConnected)
        {
            // Waits 1.5 seconds after disconnecting; when not connected, the menu loads at once.
            PhotonNetwork.Disconnect();
            yield return new WaitForSeconds(1.5f);
        }

        LoadingScreen.LoadLevel("MainMenu");
    }


    /// <summary>
    /// The popup fades in over about one second, holds for one second, then fades out over about
    /// one second. Every popup shares one panel, so a newer popup takes it over and the older one
    /// stops touching it.
    /// </summary>
    public IEnumerator ShowTextpopup(Sprite img)
    {
        // Claims the panel by taking the next number; any later popup raises the counter and ends
        // this one's loops.
        int popup = ++txtpopupCount;
        txtpopupPanel.sprite = img;

        float op = 0;

        while (op < 1 && popup == txtpopupCount)
        {

            op += Time.deltaTime;

            // Alpha rises about one unit per second, so the fade-in lasts about one second.
            txtpopupPanel.color = new Color(1, 1, 1, op);

            yield return null;
        }
        // The wait runs even for a popup that has been taken over, but its fade-out and final
        // reset are then skipped.
        yield return new WaitForSeconds(1);

        while (op > 0 && popup == txtpopupCount)
        {

            op -= Time.deltaTime;

            txtpopupPanel.color = new Color(1, 1, 1, op);

            yield return null;
        }


        // The fade-out can stop just below zero, so alpha is set to exactly zero while this popup
        // still owns the panel.
        if (popup == txtpopupCount)
            txtpopupPanel.color = new Color(1, 1, 1, 0);
    }

    public void ShowDoubleKill()
    {
        // Each wrapper runs on this component, so disabling or destroying the object stops any
        // popup in progress.
        StartCoroutine(ShowTextpopup(doubleKillPanel));
    }
    public void ShowTripleKill()
    {
        StartCoroutine(ShowTextpopup(tripleKillPanel));
    }
    public void ShowKillingSpree()
    {
        StartCoroutine(ShowTextpopup(killingSpreePanel));
    }
    public void ShowHeadshot()
    {
        StartCoroutine(ShowTextpopup(headshotPanel));
    }
    public void ShowLevelup()
    {
        StartCoroutine(ShowTextpopup(levelupPanel));
    }
    public void ShwoHunt()
    {
        StartCoroutine(ShowTextpopup(huntPanel));
    }
    public void ShowXp()
    {
        StartCoroutine(ShowTextpopup(xpGainPanel));
    }
}
