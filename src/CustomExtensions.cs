using UnityEngine;

public static class CustomExtensions
{
    /// <summary>
    /// Destroys every descendant, inactive ones too, not only direct children. Destruction is
    /// deferred to the end of the frame.
    /// </summary>
    public static void PurgeChildren(this Transform parent)
    {
        foreach (Transform transform in parent.GetComponentsInChildren<Transform>(true))
        {
            if (transform == parent)
            {
                continue;
            }

            SmartDestroy(transform.gameObject);
        }
    }

    /// <summary>
    /// Objects that are null or already destroyed are ignored.
    /// </summary>
    public static void SmartDestroy(Object obj)
    {
        if (obj == null)
            return;

        Object.Destroy(obj);
    }
}
