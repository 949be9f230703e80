/*
 * Spawns one networked health or shield orb at each location LocationAnchor returns for "orb",
 * once StartSpawning is called. Each orb is created through PhotonNetwork.Instantiate with its
 * location index as instantiation data. A pickup is sent as an RPC with that index, so every
 * client can hide the matching object in orbsSpawned and show it again after five seconds.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;


public class OrbsManager : MonoBehaviourPunCallbacks
{
    public static OrbsManager instance;

    public string healthOrbPrefabName = "health_orb";
    public string shieldOrbPrefabName = "shield_orb";

    [Header("Health / Shield")]
    [Range(0f, 100f)]
    public float OrbBias = 50f;

    private List<Transform> orbSpawnPositions;

    private bool init = false;
    private void Awake()
    {
        instance = this;
        orbSpawnPositions = LocationAnchor.GetLocations("orb");
    }

    public void StartSpawning()
    {
        init = true;
        Populate();
        Debug.Log("Spawning orbs");
    }
    // Update is called once per frame
    void Update()
    {
        if (!init)
            return;

    }

    public List<GameObject> orbsSpawned = new List<GameObject>();


    void Populate()
    {
        orbsSpawned = new List<GameObject>();

        for (int i = 0; i < orbSpawnPositions.Count; i++)
        {
            // OrbBias is the percent chance of a health orb at each location. For example, 50
            // gives about half health orbs, and 0 gives only shield orbs.
            if (Random.Range(0f, 100f) < OrbBias)
            {
                PhotonNetwork.Instantiate(healthOrbPrefabName, orbSpawnPositions[i].position, Quaternion.identity, 0, new object[] { i });
            }
            else
            {
                PhotonNetwork.Instantiate(shieldOrbPrefabName, orbSpawnPositions[i].position, Quaternion.identity, 0, new object[] { i });
            }
        }
    }



    public void OnPickup(OrbPickup orb)
    {
        photonView.RPC("RpcOnOrbPickup", RpcTarget.All, orb.index);
    }

    [PunRPC]
    void RpcOnOrbPickup(int index)
    {
        foreach(GameObject go in orbsSpawned)
        {
            if(go.GetComponent<OrbPickup>().index == index)
            {
                go.gameObject.SetActive(false);
                StartCoroutine(autoEnable(go));
                break;
            }
        }
    }

    private IEnumerator autoEnable(GameObject go)
    {
        // Realtime waiting ignores Time.timeScale, so the orb reappears after five real seconds
        // even when the game is slowed or paused.
        yield return new WaitForSecondsRealtime(5);
        go.SetActive(true);
    }
}
