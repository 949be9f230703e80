using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class U10PS_DissolveOverTime : MonoBehaviour
{
    public float speed = 0.5f;

    private MeshRenderer meshRenderer;
    private float t;
    
    void Start()
    {
        this.meshRenderer = GetComponent<MeshRenderer>();
    }


    void Update()
    {
        // .materials returns this renderer's own copies. Cutoff follows sin(t*speed), repeating
        // about every 12.6 s at speed 0.5.
        var materials = this.meshRenderer.materials;
        materials[0].SetFloat("_Cutoff", Mathf.Sin(t * speed));
        t += Time.deltaTime;
        this.meshRenderer.materials = materials;
    }
}
