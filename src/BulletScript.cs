/*
 * Destroys its own GameObject expiryTime seconds after it first starts.
 */
using UnityEngine;

public class BulletScript : MonoBehaviour
{
    public float expiryTime;

    private void Start()
    {
        Destroy(gameObject, expiryTime);
    }

    private void Update()
    {
    }
}
