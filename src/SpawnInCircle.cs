/*
 * Scatters Amount copies of a prefab over a flat disc around this object when DoIt is ticked. The
 * flag is then cleared, so each tick spawns one batch.
 */
using UnityEngine;

public class SpawnInCircle : MonoBehaviour
{
    public GameObject Prefab;
    public float Radius = 1000;
    public float Amount = 10000;
    public bool DoIt;

    void Update()
    {
        
        if (DoIt && Prefab != null)
        {
            Vector3 pos =  transform.position;
            Quaternion rot = transform.rotation;
            for (int i = 0; i < Amount; ++i)
            {
                int random = Random.Range(0, 360);

                var pos2 = new Vector3(Mathf.Cos(random * Mathf.Deg2Rad), 0, Mathf.Sin(random * Mathf.Deg2Rad));
                // Taking the square root of the random radius spreads the instances evenly over
                // the disc's area instead of bunching them at the center.
                pos2 = pos + pos2 * Mathf.Sqrt(Random.Range(0f, 1f)) * Radius;
                Instantiate(Prefab, pos2, rot, transform.parent);
            }
        }
        DoIt = false;
    }
}
