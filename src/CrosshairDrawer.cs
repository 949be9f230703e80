using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds UI images for each shape under a "Recoiled" and a "Static" child, then re-lays them out
/// every frame.
/// </summary>
public class CrosshairDrawer : MonoBehaviour
{
    public CrosshairShape[] shapes;

    public Dictionary<CrosshairShape, RectTransform> drewItems = new Dictionary<CrosshairShape, RectTransform>();

    public float recoil = 1f;

    public static CrosshairDrawer instance;

    private void OnEnable()
    {
        // The most recently enabled drawer becomes the shared instance.
        instance = this;
        if (Application.isPlaying)
        {
            // Images are only built in play mode.
            SetupRects();
        }
    }

    private void Update()
    {
        CrosshairShape[] array = shapes;
        foreach (CrosshairShape crosshairShape in array)
        {
            // Hidden shapes get no images in SetupRects, so there is nothing to lay out.
            if (crosshairShape.hide)
                continue;

            if (crosshairShape.count > 1)
            {
                for (int j = 0; j < crosshairShape.count; j++)
                {
                    // Spreads items evenly around a circle. With count 4 and rotation_mult 0 the
                    // angles are 0, 90, 180 and 270. Sin for x and cos for y put 0 at the top and
                    // go clockwise.
                    float num = (float)j / (float)crosshairShape.count * 360f + crosshairShape.rotation_mult;
                    float f = Mathf.Sin((float)Math.PI / 180f * num);
                    float f2 = Mathf.Cos((float)Math.PI / 180f * num);
                    // Recoil scales only the distance from the centre, never the size.
                    crosshairShape.GetRect(j).anchoredPosition = new Vector2(f, f2) * crosshairShape.offset_mult * (crosshairShape.isEffectedByRecoil ? recoil : 1f);
                    crosshairShape.GetRect(j).sizeDelta = crosshairShape.size;
                    // Subtracting the angle turns each item with its position, so every item keeps
                    // the same facing toward the centre.
                    crosshairShape.GetRect(j).localEulerAngles = new Vector3(0f, 0f, crosshairShape.rotation - num);
                }
            }
            else
            {
                // A single item uses offset and rotation, not the radial fields.
                crosshairShape.GetRect(0).anchoredPosition = crosshairShape.offset * (crosshairShape.isEffectedByRecoil ? recoil : 1f);
                crosshairShape.GetRect(0).sizeDelta = crosshairShape.size;
                crosshairShape.GetRect(0).localEulerAngles = new Vector3(0f, 0f, crosshairShape.rotation);
            }
        }
    }

    /// <summary>
    /// The layout is reused only if there are exactly two children named "Recoiled" then "Static",
    /// in that order.
    /// </summary>
    private bool ValidateStruct()
    {
        if (base.transform.childCount != 2)
        {
            return false;
        }

        if (base.transform.GetChild(0).name != "Recoiled")
        {
            return false;
        }

        if (base.transform.GetChild(1).name != "Static")
        {
            return false;
        }

        return true;
    }

    public void SetRecoil(float m_recoil)
    {
        // Recoil below 1 is raised to 1, so recoiling shapes are never drawn closer than their
        // resting offset.
        if (m_recoil < 1f)
        {
            recoil = 1f;
        }
        else
        {
            recoil = m_recoil;
        }
    }

    public void SetupRects()
    {
        GameObject gameObject;
        GameObject gameObject2;
        if (!ValidateStruct())
        {
            // Anything else under the drawer is destroyed before the two containers are rebuilt.
            CustomExtensions.PurgeChildren(base.transform);
            gameObject = new GameObject("Recoiled");
            gameObject2 = new GameObject("Static");
            gameObject.transform.parent = base.transform;
            gameObject2.transform.parent = base.transform;
            RectTransform rectTransform = gameObject.AddComponent<RectTransform>();
            RectTransform rectTransform2 = gameObject2.AddComponent<RectTransform>();
            rectTransform.anchoredPosition = Vector3.zero;
            rectTransform2.anchoredPosition = Vector3.zero;
        }
        else
        {
            gameObject = base.transform.GetChild(0).gameObject;
            gameObject2 = base.transform.GetChild(1).gameObject;
            // Containers are kept but their old images are removed.
            CustomExtensions.PurgeChildren(base.transform.GetChild(0));
            CustomExtensions.PurgeChildren(base.transform.GetChild(1));
        }

        drewItems = new Dictionary<CrosshairShape, RectTransform>();
        CrosshairShape[] array = shapes;
        foreach (CrosshairShape crosshairShape in array)
        {
            if (!crosshairShape.hide)
            {
                List<RectTransform> list = new List<RectTransform>();
                if (crosshairShape.count > 1)
                {
                    for (int j = 0; j < crosshairShape.count; j++)
                    {
                        GameObject itemObject = new GameObject("item_" + j);
                        Image component = itemObject.AddComponent<Image>();
                        // Adding an Image also gives the object a RectTransform.
                        RectTransform rectTransform = itemObject.GetComponent<RectTransform>() ?? itemObject.AddComponent<RectTransform>();
                        itemObject.transform.parent = ((!crosshairShape.isEffectedByRecoil) ? gameObject2.transform : gameObject.transform);
                        float num = (float)j / (float)crosshairShape.count * 360f + crosshairShape.rotation_mult;
                        float f = Mathf.Sin((float)Math.PI / 180f * num);
                        float f2 = Mathf.Cos((float)Math.PI / 180f * num);
                        rectTransform.anchoredPosition = new Vector2(f, f2) * crosshairShape.offset_mult * (crosshairShape.isEffectedByRecoil ? recoil : 1f);
                        rectTransform.sizeDelta = crosshairShape.size;
                        rectTransform.localEulerAngles = new Vector3(0f, 0f, crosshairShape.rotation - num);
                        component.sprite = crosshairShape.sprite;
                        list.Add(rectTransform);
                    }
                }
                else
                {
                    GameObject itemObject = new GameObject("item");
                    Image image = itemObject.AddComponent<Image>();
                    RectTransform rectTransform = itemObject.GetComponent<RectTransform>() ?? itemObject.AddComponent<RectTransform>();
                    itemObject.transform.parent = ((!crosshairShape.isEffectedByRecoil) ? gameObject2.transform : gameObject.transform);
                    rectTransform.anchoredPosition = crosshairShape.offset * (crosshairShape.isEffectedByRecoil ? recoil : 1f);
                    rectTransform.sizeDelta = crosshairShape.size;
                    rectTransform.localEulerAngles = new Vector3(0f, 0f, crosshairShape.rotation);
                    image.sprite = crosshairShape.sprite;
                    list.Add(rectTransform);
                }

                // List order matches the item index j that Update passes to GetRect.
                crosshairShape.SetRect(list);
            }
        }
    }
}
