/*
 * Removes its game object after a set lifetime. Each frame the elapsed time grows until it reaches
 * destructionTimer, and then the object goes back to ObjectsPool or is destroyed.
 * WeaponCrosshairEntry pairs a list of weapons with a crosshair object.
 */
using UnityEngine;

[System.Serializable]
public class WeaponCrosshairEntry
{
    public System.Collections.Generic.List<LootItemScriptableObject> weapons;
    public GameObject crosshair;
}
public class ActionHelper : MonoBehaviour
{
    private float t;
    public float destructionTimer = 0;
    public bool usingPool;

    private void Awake()
    {
        t = 0;
    }

    // Update is called once per frame
    private void Update()
    {
        HandleDestruction();
    }

    private void HandleDestruction()
    {
        // A timer of zero or less turns the lifetime off.
        if (this.destructionTimer <= 0)
            return;

        if (t < this.destructionTimer)
        {
            this.t += Time.deltaTime;
        }
        else
        {
            if (usingPool)
            {
                ObjectsPool.instance.ReturnItem(this.gameObject);
            }
            else
            {
                Destroy(this.gameObject);
            }
            // Awake does not run again when a pooled object is reused, so this reset lets it count
            // its lifetime from zero.
            t = 0;
        }
    }
}
