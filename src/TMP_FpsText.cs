using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TMP_FpsText : Text
{
    [SerializeField]
    public float updateInterval = 0.5f;
    float f;

    private void Update()
    {
        // Refreshes about once per updateInterval seconds.
        if (f < updateInterval)
        {
            f += Time.deltaTime;
            return;
        }

        f = 0;
        // Shows the rate of a single frame, not an average. A deltaTime of 0.02 gives "50.0 FPS".
        text = (1f / Time.deltaTime).ToString("n1") + " FPS";
    }
}
