using UnityEngine;

/// <summary>
/// A named shake profile holding a curve, a strength multiplier and per-axis constraint flags. The
/// default curve stays at 1 from time 0 to 1.
/// </summary>
[System.Serializable]
public class ShakeEntry
{
    public string name = "new entry";
    public AnimationCurve curve = AnimationCurve.Constant(0, 1, 1);
    public float intensityMultiplier = 1;
    public bool constraintX;
    public bool constraintY;
    public bool constraintZ;
}

/// <summary>
/// Holds the shake profiles edited in the inspector.
/// </summary>
public class CameraShake : MonoBehaviour
{
    [SerializeField] public ShakeEntry[] shakeEntries;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
