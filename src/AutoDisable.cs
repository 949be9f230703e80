using UnityEngine;

public class AutoDisable : MonoBehaviour
{
    private int t;

    // Update is called once per frame
    private void Update()
    {
        t++;
        // Hides the object on its sixth Update; this counts frames, not seconds.
        if (t > 5)
        {
            t = 0;
            this.gameObject.SetActive(false);
        }
    }
}
