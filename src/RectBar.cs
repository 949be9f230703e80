using System;
using UnityEngine;

/// <summary>
/// Sets the width to value times the width captured at init, with height unchanged. A value of 0.25
/// on a width of 200 gives 50.
/// </summary>
public class RectBar : MonoBehaviour
{
    Vector2 defSize;
    [Range(0f,1f), SerializeField]
    private float value;

    private bool init;
    private RectTransform rect;

    public void Set(float val)
    {
        this.value = Mathf.Clamp01(val);

        Refresh();
    }

    void Awake()
    {
        Init();
    }

    void Init()
    {
        this.rect = GetComponent<RectTransform>();
        // The default size is captured once, so later size changes made elsewhere become the scale
        // base only after a fresh Init.
        this.defSize = rect.sizeDelta;
        init = true;
    }

    void OnValidate()
    {
        Refresh();
    }

    /// <summary>
    /// OnValidate can run before Awake, so initialization happens on demand here.
    /// </summary>
    public void Refresh()
    {
        if (!init)
        {
            Init();
        }
        rect.sizeDelta = new Vector2(value * defSize.x, defSize.y);
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
