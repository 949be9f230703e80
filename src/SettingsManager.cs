/*
 * Keeps player settings in PlayerPrefs and runs the settings menu that edits them. Start first
 * writes defaults for any missing keys, then builds the crosshair list, wires slider listeners and
 * loads the stored values into the sliders, so reads never meet an absent key. Each persisted
 * slider handler saves its value at once and raises OnSettingsChanged, which other code can
 * subscribe to through the static instance. Show, Hide and Escape drive the visibility of the
 * canvas group, and TogglePanel switches between child panels.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Cinemachine;

public class SettingsManager : MonoBehaviour
{

    public const string CROSSHAIR_PREF_KEY = "crosshair";
    public const string CROSSHAIR_OPACITY_PREF_KEY = "crosshair_opacity";
    public const string LOOKSENS_PREF_KEY = "looksense";
    public const string CAMERA_OFFSET_X_KEY = "camera_offset_x";
    public const string CAMERA_OFFSET_Y_KEY = "camera_offset_y";
    public const string CAMEAR_FOV_SHAKE_KEY = "camera_fov_shake";
    public const string BLOOM_SHAKE_KEY = "bloom_shake";
    public const string VIGNETTE_KEY = "vignette_key";
    public const string ARM_SHAKE_KEY = "arm_shake_key";
    public const string TRACER_SPEED_KEY = "tracer_speed_key";
    public CrosshairsScriptable crosshairs;
    public GameObject crosshairListItem;

    public Image previewCrosshair;
    public Slider crosshairOpacitySlider;
    public Slider lookSenseSlider;

    [Header("Dev")]
    public Slider moveSpeedSlider;
    public Slider ballBounceSlider;
    public Slider cameraFovSlider;
    public Slider cameraZoomSlider;
    public Slider cameraOffsetXSlider;
    public Slider cameraOffsetYSlider;
    public Slider cameraFovShakeSlider;
    public Slider bloomShakeSlider;
    public Slider vignetteSlider;
    public Slider SSAOSlider;
    public Slider armShakeSlider;
    public Slider tracerSpeedSlider;
    public Slider GammaSlider;
    public Slider GainSlider;
    public Slider ExposureSlider;
    public Slider ContrastSlider;
    public Slider SaturationSlider;
    public Slider HeadshotSlider;
    public Slider BodySlider;
    public Slider ArmsSlider;
    public Slider LegsSlider;

    public GameObject[] panels;
    public GameObject devOptionsButton;

    private CanvasGroup canvasGroup;

    public static SettingsManager instance;

    /// <summary>
    /// Reads the last-registered instance, so it fails before any SettingsManager has run Awake;
    /// only an alpha of exactly 1, as Show sets it, counts as showing.
    /// </summary>
    public static bool isShowing { get { return instance.canvasGroup.alpha == 1.0f; } }

    public UnityEvent OnSettingsChanged;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        instance = this;
        // A new event replaces the serialized one, so listeners wired in the Inspector are dropped
        // and subscribers must add theirs in code after Awake.
        OnSettingsChanged = new UnityEvent();
        // The dev options button is shown only when the VIP value is exactly 1;
        // UserDataManager.instance must already exist by this Awake.
        devOptionsButton.gameObject.SetActive(UserDataManager.instance.VIP == 1);
    }

    private void Start()
    {
        InitPrefs();
        PopulateCrosshairList();
        // Listeners are attached before RefreshSettings, so loading a stored value that differs
        // from the slider's current value fires its handler, which re-saves it and raises
        // OnSettingsChanged.
        lookSenseSlider.onValueChanged.AddListener(OnLooksensChanged);
        crosshairOpacitySlider.onValueChanged.AddListener(OnCrosshairOpacityChanged);
        cameraOffsetXSlider.onValueChanged.AddListener(OnCameraOffsetXChanged);
        cameraOffsetYSlider.onValueChanged.AddListener(OnCameraOffsetYChanged);
        cameraFovShakeSlider.onValueChanged.AddListener(OnCameraFovShakeChanged);
        bloomShakeSlider.onValueChanged.AddListener(OnBloomShakeChanged);
        vignetteSlider.onValueChanged.AddListener(OnVignetteChanged);
        // The SSAO slider is neither saved nor loaded, so its setting lasts only until the
        // material is reset.
        SSAOSlider.onValueChanged.AddListener(OnSSAOChanged);
        armShakeSlider.onValueChanged.AddListener(OnArmShakeChanged);
        tracerSpeedSlider.onValueChanged.AddListener(OnTracerSpeedChanged);
        // These four sliders only raise the change event; their values are not stored here, so
        // listeners read them straight from the sliders.
        ballBounceSlider.onValueChanged.AddListener((float val) => OnSettingsChanged.Invoke());
        moveSpeedSlider.onValueChanged.AddListener((float val)=>OnSettingsChanged.Invoke());
        cameraFovSlider.onValueChanged.AddListener((float val)=>OnSettingsChanged.Invoke());
        cameraZoomSlider.onValueChanged.AddListener((float val)=>OnSettingsChanged.Invoke());

        RefreshSettings();
    }
    private void RefreshSettings()
    {
        // Slider.value clamps to the slider's range, so a stored value outside it is clamped and,
        // through the handler, saved back clamped.
        crosshairOpacitySlider.value = PlayerPrefs.GetFloat(CROSSHAIR_OPACITY_PREF_KEY);
        lookSenseSlider.value = PlayerPrefs.GetFloat(LOOKSENS_PREF_KEY);
        cameraOffsetXSlider.value = PlayerPrefs.GetFloat(CAMERA_OFFSET_X_KEY);
        cameraOffsetYSlider.value = PlayerPrefs.GetFloat(CAMERA_OFFSET_Y_KEY);
        cameraFovShakeSlider.value = PlayerPrefs.GetFloat(CAMEAR_FOV_SHAKE_KEY);
        bloomShakeSlider.value = PlayerPrefs.GetFloat(BLOOM_SHAKE_KEY);
        vignetteSlider.value = PlayerPrefs.GetFloat(VIGNETTE_KEY);
        armShakeSlider.value = PlayerPrefs.GetFloat(ARM_SHAKE_KEY);
        tracerSpeedSlider.value = PlayerPrefs.GetFloat(TRACER_SPEED_KEY);

        // The preview stays white and only its alpha follows the opacity, e.g. the default 0.39
        // gives a mostly transparent preview.
        previewCrosshair.color = new Color(1, 1, 1, crosshairOpacitySlider.value);
    }

    private void Update()
    {
        // Escape steps back: from any sub-panel it returns to "Options", and only from "Options"
        // does it close the menu; nothing happens while hidden.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if(isShowing)
            {
                if (activePanel == "Options")
                {
                    Hide();
                }
                else TogglePanel("Options");
            }
        }
    }

    private void OnLooksensChanged(float newval)
    {
        PlayerPrefs.SetFloat(LOOKSENS_PREF_KEY, newval);
        PlayerPrefs.Save();
        OnSettingsChanged.Invoke();
    }
    private void OnCrosshairOpacityChanged(float newval)
    {
        PlayerPrefs.SetFloat(CROSSHAIR_OPACITY_PREF_KEY, newval);
        PlayerPrefs.Save();
        previewCrosshair.color = new Color(1, 1, 1, newval);
        OnSettingsChanged.Invoke();
    }
    private void OnCameraOffsetXChanged(float newval)
    {
        PlayerPrefs.SetFloat(CAMERA_OFFSET_X_KEY, newval);
        PlayerPrefs.Save();
        OnSettingsChanged.Invoke();
    }
    private void OnCameraOffsetYChanged(float newval)
    {
        PlayerPrefs.SetFloat(CAMERA_OFFSET_Y_KEY, newval);
        PlayerPrefs.Save();
        OnSettingsChanged.Invoke();
    }
    private void OnCameraFovShakeChanged(float newval)
    {
        PlayerPrefs.SetFloat(CAMEAR_FOV_SHAKE_KEY, newval);
        PlayerPrefs.Save();
        OnSettingsChanged.Invoke();
    }
    private void OnBloomShakeChanged(float newval)
    {
        PlayerPrefs.SetFloat(BLOOM_SHAKE_KEY, newval);
        PlayerPrefs.Save();
        OnSettingsChanged.Invoke();
    }
    private void OnVignetteChanged(float newval)
    {
        PlayerPrefs.SetFloat(VIGNETTE_KEY, newval);
        PlayerPrefs.Save();
        OnSettingsChanged.Invoke();
    }
    /// <summary>
    /// Name of the float property set on the SSAO material; it must match a property the material's
    /// shader defines.
    /// </summary>
    public string ssaopropname = "Intensity";
    /// <summary>
    /// Finds the first SSAO renderer feature on urpAsset and writes to its private m_Material field
    /// through reflection, so it depends on that field's name in the URP package; with no SSAO
    /// feature the call does nothing.
    /// </summary>
    private void OnSSAOChanged(float newVal) {
        for (int i = 0; i < urpAsset.rendererFeatures.Count; i++) {
            if (urpAsset.rendererFeatures[i] is UnityEngine.Rendering.Universal.ScreenSpaceAmbientOcclusion ssao) {
                var mat = (Material)ssao.GetType().GetField("m_Material", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ssao);
                mat.SetFloat(ssaopropname, newVal);
                return;
            }
        }
    }
    private void OnArmShakeChanged(float newval)
    {
        PlayerPrefs.SetFloat(ARM_SHAKE_KEY, newval);
        PlayerPrefs.Save();
        OnSettingsChanged.Invoke();
    }
    private void OnTracerSpeedChanged(float newVal)
    {
        PlayerPrefs.SetFloat(TRACER_SPEED_KEY, newVal);
        PlayerPrefs.Save();
        OnSettingsChanged.Invoke();
    }

    public UnityEngine.Rendering.Universal.UniversalRendererData urpAsset;

    /// <summary>
    /// Holds the last name passed to TogglePanel, even when no panel bears that name.
    /// </summary>
    public string activePanel;
    /// <summary>
    /// Activates only the panels whose GameObject name equals panelName and deactivates the rest;
    /// an unmatched name leaves every panel hidden.
    /// </summary>
    public void TogglePanel(string panelName)
    {
        foreach (var v in panels)
        {
            v.SetActive(v.name == panelName);
        }
        activePanel = panelName;
    }
    public void Show()
    {
        canvasGroup.alpha = 1.0f;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        // Showing always resets to the "Options" panel, which is what the Escape handling in
        // Update expects.
        TogglePanel("Options");
    }
    public void Hide()
    {
        canvasGroup.alpha = 0.0f;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// The scene's list item serves as entry 0 and as the template for the rest; with 3 crosshairs
    /// it gets 2 clones beside it under the same parent. The crosshairs list must hold at least one
    /// sprite.
    /// </summary>
    private void PopulateCrosshairList()
    {
        crosshairListItem.transform.GetChild(0).GetComponent<Image>().sprite = crosshairs.crosshairs[0];
        crosshairListItem.GetComponent<Button>().onClick.AddListener(delegate { OnCrosshairChosen(0); });
        for (int i = 1; i < crosshairs.crosshairs.Count; i++)
        {
            GameObject item = Instantiate(crosshairListItem, crosshairListItem.transform.parent);
            item.transform.GetChild(0).GetComponent<Image>().sprite = crosshairs.crosshairs[i];
            // A copy per iteration is needed because the loop variable is shared; capturing i
            // directly would give every button the final count.
            int val = i;
            item.GetComponent<Button>().onClick.AddListener(delegate { OnCrosshairChosen(val); });
        }
        // Relies on InitPrefs having set the index; a stored index past the end of the list throws
        // here.
        previewCrosshair.sprite = crosshairs.crosshairs[PlayerPrefs.GetInt(CROSSHAIR_PREF_KEY)];
    }
    /// <summary>
    /// Saves the chosen index, updates the preview sprite and raises the change event; index must
    /// be within the crosshairs list.
    /// </summary>
    public void OnCrosshairChosen(int index)
    {
        PlayerPrefs.SetInt(CROSSHAIR_PREF_KEY, index);
        PlayerPrefs.Save();
        previewCrosshair.sprite = crosshairs.crosshairs[index];
        OnSettingsChanged.Invoke();
    }

    /// <summary>
    /// Writes defaults only for missing keys, so values the player already chose are kept, and
    /// saves once at the end.
    /// </summary>
    public void InitPrefs()
    {
        if (!PlayerPrefs.HasKey(CROSSHAIR_PREF_KEY))
        {
            PlayerPrefs.SetInt(CROSSHAIR_PREF_KEY, 0);
        }
        if (!PlayerPrefs.HasKey(LOOKSENS_PREF_KEY))
        {
            PlayerPrefs.SetFloat(LOOKSENS_PREF_KEY, 1.5f);
        }
        if (!PlayerPrefs.HasKey(CROSSHAIR_OPACITY_PREF_KEY))
        {
            PlayerPrefs.SetFloat(CROSSHAIR_OPACITY_PREF_KEY, 0.39f);
        }
        if (!PlayerPrefs.HasKey(CAMERA_OFFSET_X_KEY))
        {
            PlayerPrefs.SetFloat(CAMERA_OFFSET_X_KEY, -0.17692f);
        }
        if (!PlayerPrefs.HasKey(CAMERA_OFFSET_Y_KEY))
        {
            PlayerPrefs.SetFloat(CAMERA_OFFSET_Y_KEY, -0.13076f);
        }if (!PlayerPrefs.HasKey(CAMEAR_FOV_SHAKE_KEY))
        {
            PlayerPrefs.SetFloat(CAMEAR_FOV_SHAKE_KEY, 1.015f);
        }if (!PlayerPrefs.HasKey(BLOOM_SHAKE_KEY))
        {
            PlayerPrefs.SetFloat(BLOOM_SHAKE_KEY, 1.5f);
        }
        if (!PlayerPrefs.HasKey(VIGNETTE_KEY))
        {
            PlayerPrefs.SetFloat(VIGNETTE_KEY, 0.279f);
        }
        if (!PlayerPrefs.HasKey(ARM_SHAKE_KEY))
        {
            PlayerPrefs.SetFloat(ARM_SHAKE_KEY, 0.0615f);
        }
        if (!PlayerPrefs.HasKey(TRACER_SPEED_KEY))
        {
            PlayerPrefs.SetFloat(TRACER_SPEED_KEY, 200f);
        }
        PlayerPrefs.Save();
    }


}
