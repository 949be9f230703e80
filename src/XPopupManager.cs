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
        instance.AddPopup($"+{amount} {reason}");
    }

    void AddPopup(string text)
    {
        GameObject popup = Instantiate(popupPrefab, listParent);
        popup.GetComponentInChildren<TMP_Text>().text = text;
        StartCoroutine(CoroutineAutoFadeaway(popup));
    }

    IEnumerator CoroutineAutoFadeaway(GameObject go)
    {
        yield return new WaitForSeconds(popupExpirationTime);

        int steps = 20;
        for (int i = steps; i > 0; i--)
        {
            var label = go.GetComponentInChildren<TMP_Text>();
            label.color = new Color(label.color.r, label.color.g, label.color.b, (float)(i - 1) / (float)steps);
            yield return new WaitForSeconds(1f / steps);
        }

        Destroy(go);
    }
}
