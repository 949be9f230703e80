using UnityEngine;

/*
 * This script is attached to each child of the CameraTarget
 * It has a property describing the magnetism move force (how strong it attracts the target) within a Proximity radius circle
 * It can also execute gizmo request to display said properties as a circle gizmos in the editor.
 */

[ExecuteInEditMode]
public class CameraMagnetProperty : MonoBehaviour 
{
    [Range(0.1f, 50)]
    public float MagnetStrength = 5f;
    [Range(0.1f, 50)]
    public float Proximity = 5f;
    public Transform ProximityVisualization;

    // caching our transform to be query by the TargetController
    [HideInInspector]
    public Transform myTransform;


    void Start()
    {
        myTransform = transform;
    }

    void Update ()
    {
        if (ProximityVisualization != null)
            ProximityVisualization.localScale = new Vector3(Proximity * 2, Proximity * 2, 1);
    }
}
