using UnityEngine;

public class CopyLocation : MonoBehaviour
{
    public Transform target;

    // Update is called once per frame
    void Update()
    {
        // Copies position only, not rotation. target must be assigned.
        transform.position = target.position;
    }
}
