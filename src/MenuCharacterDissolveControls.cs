using UnityEngine;

public class MenuCharacterDissolveControls : MonoBehaviour
{
    public Material[] materials;
    public float duration = 2f;

    float timer;

    // Start is called before the first frame update
    void Start()
    {
        // Starts fully dissolved at 1 and fades to 0 over duration seconds. These are material
        // assets, so the value persists on them.
        foreach (var mat in materials)
        {
            mat.SetFloat("_DissolveAmount", 1);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The timer stops at duration, and Lerp clamps, so the value holds at 0.
        if (timer < duration)
        {
            timer += Time.deltaTime;
        }

        foreach (var mat in materials)
        {
            mat.SetFloat("_DissolveAmount", Mathf.Lerp(1, 0, timer / duration));
        }
    }
}
