/*
 * Shows kill-feed entries: each added item is created under listParent with colored text, then a
 * coroutine waits listItemExpirationTime, fades the item's Image alpha to zero in 20 steps and
 * destroys it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class KillLogManager : MonoBehaviour
{
    public static KillLogManager instance;
    public float listItemExpirationTime = 5f;
    public Transform listParent;
    public GameObject listItemPrefab;

    void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Clear calls PurgeChildren on listParent before any entries are added.
        Clear();
    }

    public void Clear()
    {
        listParent.PurgeChildren();
    }

    public void AddNewItem(string text, Color color)
    {
        GameObject newItem = Instantiate(listItemPrefab, listParent);
        // Only the first TMP_Text under the prefab receives the text and color.
        newItem.transform.GetComponentInChildren<TMPro.TMP_Text>().text = text;
        newItem.transform.GetComponentInChildren<TMPro.TMP_Text>().color = color;
        StartCoroutine(CoroutineAutoFadeaway(newItem));
    }

    public void AddKillLog(string killer, string victim)
    {
        AddNewItem(killer + " killed " + victim, Color.red);
    }

    IEnumerator CoroutineAutoFadeaway(GameObject go)
    {
        yield return new WaitForSeconds(listItemExpirationTime);

        // Example with 20 steps: alpha goes 19/20, 18/20 … 0, each step 0.05 s apart, so the fade
        // takes one second.
        int steps = 20;
        for (int i = steps; i > 0; i--)
        {
            // Only the root Image's alpha changes; the text keeps its color until Destroy.
            var img = go.GetComponent<Image>();
            img.color = new Color(img.color.r, img.color.g, img.color.b, (i - 1) / (float)steps);
            yield return new WaitForSeconds(1f / steps);
        }

        Destroy(go);
    }
}
