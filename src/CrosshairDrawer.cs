/*
 * Builds a UI crosshair from Image objects, one or more per configured shape, and lays them out
 * again every frame. SetupRects runs from OnEnable in play mode. It makes sure there are two
 * containers named Recoiled and Static, creates the images and gives each shape its list of
 * RectTransforms. Update then repositions those same rects, so it needs SetupRects to have run
 * first. Other code widens the recoil-affected shapes through SetRecoil, reached through the
 * static instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CrosshairDrawer : MonoBehaviour
{
    public CrosshairShape[] shapes;

    public Dictionary<CrosshairShape, RectTransform> drewItems = new Dictionary<CrosshairShape, RectTransform>();

    /// <summary>
    /// Scale applied to the offset of recoil-affected shapes; SetRecoil keeps it at 1 or more, so
    /// recoil only pushes items outward.
    /// </summary>
    public float recoil = 1f;

    /// <summary>
    /// Holds whichever drawer was enabled most recently.
    /// </summary>
    public static CrosshairDrawer instance;

    private void OnEnable()
    {
        instance = this;
        if (Application.isPlaying)
        {
            SetupRects();
        }
    }

    private void Update()
    {
        foreach (CrosshairShape crosshairShape in shapes)
        {
            // Hidden shapes get no images in SetupRects, so there is nothing to lay out.
            if (crosshairShape.hide)
                continue;

            // A shape with count above 1 becomes a ring: its items are spread evenly round a
            // circle of radius offset_mult, starting at rotation_mult degrees.
            if (crosshairShape.count > 1)
            {
                for (int j = 0; j < crosshairShape.count; j++)
                {
                    // Sin for x and Cos for y put angle 0 at the top and go clockwise. With count
                    // 4 and rotation_mult 0 the angles are 0, 90, 180 and 270, giving directions
                    // (0,1), (1,0), (0,-1) and (-1,0).
                    float angle = (float)j / crosshairShape.count * 360f + crosshairShape.rotation_mult;
                    float x = Mathf.Sin(Mathf.Deg2Rad * angle);
                    float y = Mathf.Cos(Mathf.Deg2Rad * angle);
                    crosshairShape.GetRect(j).anchoredPosition = new Vector2(x, y) * crosshairShape.offset_mult * (crosshairShape.isEffectedByRecoil ? recoil : 1f);
                    crosshairShape.GetRect(j).sizeDelta = crosshairShape.size;
                    // Subtracting angle turns each item with its place on the ring, so every item
                    // keeps the same pose relative to the centre.
                    crosshairShape.GetRect(j).localEulerAngles = new Vector3(0f, 0f, crosshairShape.rotation - angle);
                }
            }
            else
            {
                // A single item uses offset directly instead of a ring radius.
                crosshairShape.GetRect(0).anchoredPosition = crosshairShape.offset * (crosshairShape.isEffectedByRecoil ? recoil : 1f);
                crosshairShape.GetRect(0).sizeDelta = crosshairShape.size;
                crosshairShape.GetRect(0).localEulerAngles = new Vector3(0f, 0f, crosshairShape.rotation);
            }
        }
    }

    private bool ValidateStruct()
    {
        // The layout is reused only when there are exactly two children, with Recoiled first and
        // Static second.
        if (transform.childCount != 2)
        {
            return false;
        }

        if (transform.GetChild(0).name != "Recoiled")
        {
            return false;
        }

        if (transform.GetChild(1).name != "Static")
        {
            return false;
        }

        return true;
    }

    public void SetRecoil(float m_recoil)
    {
        // Values below 1 are clamped to 1: 0.5 gives 1, while 1.8 stays 1.8.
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
        GameObject recoiled;
        GameObject unrecoiled;
        if (!ValidateStruct())
        {
            // With an unexpected hierarchy, the children are purged and both containers are built
            // again.
            CustomExtensions.PurgeChildren(transform);
            recoiled = new GameObject("Recoiled");
            unrecoiled = new GameObject("Static");
            recoiled.transform.parent = transform;
            unrecoiled.transform.parent = transform;
            RectTransform recoiledRect = recoiled.AddComponent<RectTransform>();
            RectTransform unrecoiledRect = unrecoiled.AddComponent<RectTransform>();
            recoiledRect.anchoredPosition = Vector3.zero;
            unrecoiledRect.anchoredPosition = Vector3.zero;
        }
        else
        {
            recoiled = transform.GetChild(0).gameObject;
            unrecoiled = transform.GetChild(1).gameObject;
            // A valid hierarchy keeps its two containers, and their contents go to PurgeChildren
            // before new items are made.
            CustomExtensions.PurgeChildren(transform.GetChild(0));
            CustomExtensions.PurgeChildren(transform.GetChild(1));
        }

        drewItems = new Dictionary<CrosshairShape, RectTransform>();
        foreach (CrosshairShape crosshairShape in shapes)
        {
            // Hidden shapes are never given a rect list through SetRect.
            if (!crosshairShape.hide)
            {
                List<RectTransform> list = new List<RectTransform>();
                if (crosshairShape.count > 1)
                {
                    for (int j = 0; j < crosshairShape.count; j++)
                    {
                        GameObject itemObject = new GameObject("item_" + j);
                        Image image = itemObject.AddComponent<Image>();
                        RectTransform rectTransform = itemObject.GetComponent<RectTransform>() ?? itemObject.AddComponent<RectTransform>();
                        // Recoil-affected items go under Recoiled and the rest under Static, which
                        // splits the crosshair into two groups.
                        itemObject.transform.parent = crosshairShape.isEffectedByRecoil ? recoiled.transform : unrecoiled.transform;
                        float angle = (float)j / crosshairShape.count * 360f + crosshairShape.rotation_mult;
                        float x = Mathf.Sin(Mathf.Deg2Rad * angle);
                        float y = Mathf.Cos(Mathf.Deg2Rad * angle);
                        rectTransform.anchoredPosition = new Vector2(x, y) * crosshairShape.offset_mult * (crosshairShape.isEffectedByRecoil ? recoil : 1f);
                        rectTransform.sizeDelta = crosshairShape.size;
                        rectTransform.localEulerAngles = new Vector3(0f, 0f, crosshairShape.rotation - angle);
                        image.sprite = crosshairShape.sprite;
                        list.Add(rectTransform);
                    }
                }
                else
                {
                    GameObject itemObject = new GameObject("item");
                    Image image = itemObject.AddComponent<Image>();
                    RectTransform rectTransform = itemObject.GetComponent<RectTransform>() ?? itemObject.AddComponent<RectTransform>();
                    itemObject.transform.parent = crosshairShape.isEffectedByRecoil ? recoiled.transform : unrecoiled.transform;
                    rectTransform.anchoredPosition = crosshairShape.offset * (crosshairShape.isEffectedByRecoil ? recoil : 1f);
                    rectTransform.sizeDelta = crosshairShape.size;
                    rectTransform.localEulerAngles = new Vector3(0f, 0f, crosshairShape.rotation);
                    image.sprite = crosshairShape.sprite;
                    list.Add(rectTransform);
                }

                // The shape keeps this list, and Update reads it back by index through GetRect.
                crosshairShape.SetRect(list);
            }
        }
    }
}
