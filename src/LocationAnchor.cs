using System.Collections.Generic;
using UnityEngine;

public class LocationAnchor : MonoBehaviour
{
    public string id;

    /// <summary>
    /// Scans the scene on every call. Returns every active anchor whose id matches exactly, or an
    /// empty list if none match.
    /// </summary>
    public static List<Transform> GetLocations(string id)
    {
        List<Transform> transforms = new List<Transform>();

        var anchors = FindObjectsOfType<LocationAnchor>();

        foreach (var anchor in anchors)
        {
            if (anchor.id == id)
            {
                transforms.Add(anchor.transform);
            }
        }

        return transforms;
    }
}
