/*
 * Holds the settings for one crosshair element and the RectTransforms the drawer created for it. A
 * count above 1 makes a ring using offset_mult and rotation_mult; otherwise offset is used.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CrosshairShape
{
    public bool hide;

    public Sprite sprite;

    public Vector2 size = Vector2.one;

    public Vector2 offset;

    public float rotation;

    public bool isEffectedByRecoil;

    [Header("mult")]
    public int count = 1;

    public float offset_mult;

    public float rotation_mult;

    private List<RectTransform> rect;

    public void SetRect(List<RectTransform> _rect)
    {
        rect = _rect;
    }

    public RectTransform GetRect(int i)
    {
        return rect[i];
    }
}
