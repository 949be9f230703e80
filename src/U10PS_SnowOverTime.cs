using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class U10PS_SnowOverTime : MonoBehaviour
{
    public float speed = 0.6f;

    private MeshRenderer meshRenderer;
    private float totalTime;
    
    void Start()
    {
        this.meshRenderer = this.gameObject.GetComponent<MeshRenderer>();
        // Starts the sine argument at about 3π/2, where the sine is -1, so snow begins at 0.
        totalTime = 1f / speed * 4.71f;
    }

    void Update()
    {
        var materials = this.meshRenderer.materials;
        // Maps a sine of -1..1 to a snow amount of 0..1 on this renderer's own material copy.
        materials[0].SetFloat("_SnowAmount", (Mathf.Sin(totalTime * speed) + 1f) * 0.5f);
        totalTime += Time.deltaTime;
        this.meshRenderer.materials = materials;
    }
}
