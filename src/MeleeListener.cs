using System;
using UnityEngine;

/// <summary>
/// The trigger on the fist. Every collider it enters, other than the puncher's own, is handed to
/// OnMeleeEntered, which PlayerController.Punch sets.
/// </summary>
public class MeleeListener : MonoBehaviour
{
    public Action<Collider> OnMeleeEntered;

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.root == transform.root)
            return;

        if (OnMeleeEntered != null)
            OnMeleeEntered(other);
    }
}
