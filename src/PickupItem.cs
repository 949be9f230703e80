using Photon.Pun;
using UnityEngine;

/// <summary>
/// Networked loot lying in the world. The master client spawns it and sets its count for everyone.
/// Picking it up asks the master's GameManager to despawn it for everyone, which brings a
/// spawner's loot back after 10 seconds.
/// </summary>
public class PickupItem : MonoBehaviourPun
{
    public LootItemScriptableObject type;
    public int count = 1;
    // Set on the master client only, where GameManager spawned the loot for this spawner.
    public LootSpawner spawner;

    public void SetCount(int count)
    {
        photonView.RPC("RpcSetCount", RpcTarget.AllBuffered, count);
    }

    [PunRPC]
    void RpcSetCount(int count)
    {
        this.count = count;
    }

    public void OnPickup()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            GameManager.instance.DespawnPickup(gameObject, spawner);
        }
        else
        {
            photonView.RPC("RpcOnPickup", RpcTarget.MasterClient);
            // Hidden here at once so it cannot be taken twice before the master's destroy arrives.
            gameObject.SetActive(false);
        }
    }

    [PunRPC]
    void RpcOnPickup()
    {
        if (PhotonNetwork.IsMasterClient)
            GameManager.instance.DespawnPickup(gameObject, spawner);
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
