using UnityEngine;

/// <summary>
/// A health or shield orb. The local player touching it takes it through PlayerNetwork.OnOrbPickup;
/// when that accepts it, OrbsManager hides the orb for everyone.
/// </summary>
public class OrbPickup : MonoBehaviour
{
    public OrbType orbType;
    // The anchor's position in OrbsManager's list; it comes with the orb's instantiation data on every client.
    public int index;

    private void Awake()
    {
        index = (int)GetComponent<Photon.Pun.PhotonView>().InstantiationData[0];
        OrbsManager.instance.orbsSpawned.Add(gameObject);
    }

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
