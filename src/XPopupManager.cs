using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows each XP gain on the HUD as "+amount reason", then fades it out and removes it, the way
/// KillLogManager shows kills.
/// </summary>
public class XPopupManager : MonoBehaviour
{
    public static XPopupManager instance;
    public float popupExpirationTime = 2f;
    public Transform listParent;
    public GameObject popupPrefab;

    void Awake()
    {
        instance = this;
    }

    public static void XpGain(string reason, int amount)
    {
        if (instance == null)
        {
            Debug.Log($"+{amount} {reason} (no XP popup on this HUD)");
            return;
        }
        instance.AddPopup($"+{amount} {reason}");
    }

    void AddPopup(string text)
    {
        GameObject popup = Instantiate(popupPrefab, listParent);
        TMP_Text label = popup.GetComponentInChildren<TMP_Text>();
        label.text = text;
        StartCoroutine(CoroutineAutoFadeaway(popup, label));
    }

    IEnumerator CoroutineAutoFadeaway(GameObject go, TMP_Text label)
    {
        yield return new WaitForSeconds(popupExpirationTime);

        int steps = 20;
        for (int i = steps; i > 0; i--)
        {
            label.color = new Color(label.color.r, label.color.g, label.color.b, (float)(i - 1) / (float)steps);
            yield return new WaitForSeconds(1f / steps);
        }

        Destroy(go);
    }
}
