using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Grows a button on hover and plays the preset's hover, unhover and click sounds. Speed and growth
/// come from the preset unless overridePreset is set. Sounds always come from the preset.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class UIEffects : MonoBehaviour
{
    public UISettingsPresetScriptable preset;
    public bool overridePreset;

    [DrawIf("overridePreset", true, ComparisonType.Equals, DisablingType.DontDraw)] 
    public float m_speed = 50;
    [DrawIf("overridePreset", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public float m_growMultiplier = 0.2f;

    float speed => overridePreset ? m_speed : preset.btnHoverGrowSpeed;
    float growMultiplier => overridePreset ? m_growMultiplier : preset.btnHoverGrowMultiplier;
      
    RectTransform rect;
    EventTrigger eventTrigger;

    Vector2 defaultSize;

    /// <summary>
    /// Angle in degrees. At 360 the sine is 0 and the size is default. Hovering lowers it to 45, so
    /// with growth 0.2 the size dips to 0.8, peaks at 1.2 near 90 and rests near 1.14. Unhovering
    /// reverses this.
    /// </summary>
    float a = 360;
    bool isHighlighted = false;

    bool isButton => GetComponent<Button>() != null;

    float lastInputTime;

    void Awake()
    {
        rect = GetComponent<RectTransform>();
        defaultSize = rect.sizeDelta;
        GetOrAddEventTrigger();

        // Only objects with a Button get hover handlers; others keep their default size.
        if (isButton)
        {
            AddNewTriggerEntry(EventTriggerType.PointerEnter, OnMouseEnter);
            AddNewTriggerEntry(EventTriggerType.PointerExit, OnMouseExit);
            AddNewTriggerEntry(EventTriggerType.PointerDown, OnMouseDown);
        }
    }

    void AddNewTriggerEntry(EventTriggerType type, UnityEngine.Events.UnityAction<BaseEventData> callback)
    {
        var entry = new EventTrigger.Entry();
        entry.eventID = type;
        entry.callback.AddListener(callback);
        eventTrigger.triggers.Add(entry);
    }

    /// <summary>
    /// An existing EventTrigger is reused before a new one is added.
    /// </summary>
    void GetOrAddEventTrigger()
    {
        if (eventTrigger == null)
        {
            eventTrigger = GetComponent<EventTrigger>();
        }

        if (eventTrigger == null)
        {
            eventTrigger = gameObject.AddComponent<EventTrigger>();
        }
    }

    float sinA => Mathf.Sin(a * Mathf.Deg2Rad);

    void Update()
    {
        if (isHighlighted)
        {
            // Steps stop once past the bound, so a can overshoot by one frame's step.
            if (a > 45f)
            {
                a -= Time.deltaTime * speed;
            }
        }
        else
        {
            if (a < 360)
            {
                a += Time.deltaTime * speed;
            }
        }

        rect.sizeDelta = defaultSize + defaultSize * sinA * growMultiplier;
    }

    void OnMouseEnter(BaseEventData e)
    {
        // An enter within 0.05 s of the last enter or exit is ignored, which damps flicker at
        // edges.
        if (Time.time - 0.05f < lastInputTime)
        {
            return;
        }

        lastInputTime = Time.time;

        Debug.Log("OnEnter");
        isHighlighted = true;
        UIAudioManager.PlayClip(preset.hoverSFX);
    }

    void OnMouseExit(BaseEventData e)
    {
        // An exit within 0.02 s of the last input is ignored.
        if (Time.time - 0.02f < lastInputTime)
        {
            return;
        }

        lastInputTime = Time.time;
        isHighlighted = false;
        UIAudioManager.PlayClip(preset.unhoverSFX);

    }

    void OnMouseDown(BaseEventData e)
    {
        UIAudioManager.PlayClip(preset.btnClickSFX);
    }
}
