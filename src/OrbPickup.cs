using UnityEngine;

/// <summary>
/// A health or shield orb. The local player touching it takes it through PlayerNetwork.OnOrbPickup;
/// when that accepts it, OrbsManager hides the orb for everyone.
/// </summary>
public class OrbPickup : MonoBehaviour
{
    public OrbType orbType;
    // Set by OrbsManager to the anchor's position in its list.
    public int index;

    private void OnTriggerEnter(Collider other)
    {
        if (!gameObject.activeInHierarchy)
            return;

        PlayerNetwork player = other.GetComponentInParent<PlayerNetwork>();
        if (player == null || !player.photonView.IsMine)
            return;

        if (player.OnOrbPickup(orbType))
            OrbsManager.instance.OnPickup(this);
    }
}
