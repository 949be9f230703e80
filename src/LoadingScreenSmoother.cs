/*
 * Fades a full-screen Image to dark on Activate. While the static isShowing flag is set, a new
 * instance that wakes fades back to clear, so the fade can span a scene change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LoadingScreenSmoother : MonoBehaviour
{
    public static bool isShowing = false;

    public Color darkColor = Color.black;
    public Color clearColor = new Color(0, 0, 0, 0);

    public Image img;

    public void Activate()
    {
        isShowing = true;

        StartCoroutine(CoroutineActivate());
    }

    void Awake()
    {
        img = GetComponent<Image>();
        if (isShowing)
        {
            StartCoroutine(CoroutineDeactivate());
        }
    }

    private IEnumerator CoroutineActivate()
    {
        float timer = 0;

        // The timer counts scaled seconds, so each fade lasts about one second.
        while (timer <= 1)
        {
            img.color = Color.Lerp(clearColor, darkColor, timer);
            timer += Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator CoroutineDeactivate()
    {
        float timer = 0;

        while (timer <= 1)
        {
            img.color = Color.Lerp(darkColor, clearColor, timer);
            timer += Time.deltaTime;
            yield return null;
        }
    }
}
