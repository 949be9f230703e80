using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Crosshair layer drawing a circle image whose diameter is twice CircleRadius; hidden at radius 0.
/// </summary>
[RequireComponent(typeof(Image))]
public class CLCenterCircle : CrosshairLayer
{
    public float CircleRadius;

    void LateUpdate()
    {
        Image circle = GetComponent<Image>();
        circle.rectTransform.sizeDelta = Vector2.one * (CircleRadius * 2f);
        circle.enabled = CircleRadius > 0f;
    }
}
