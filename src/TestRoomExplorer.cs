/*
 * Keeps a static list of lobby rooms matched to Photon updates and rebuilds a clickable UI list
 * after each change. Start draws the list, then connects. The connect callback joins the lobby,
 * joining empties the list, and each update merges and redraws. Clicking an entry shows that room
 * as JSON.
 */
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TestRoomExplorer : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Because the list is static, it outlives this component, so Start can draw entries kept from
    /// an earlier scene.
    /// </summary>
    public static List<RoomInfo> rooms = new List<RoomInfo>();
    public Transform roomListParent;
    public GameObject roomListItemPrefab;
    public GameObject RoomInfoPanel;
    public TMP_Text infoText;
    // Start is called before the first frame update
    void Start()
    {
        PopulateRoomList();
        PhotonNetwork.ConnectUsingSettings();
    }

    public override void OnConnectedToMaster()
    {
        base.OnConnectedToMaster();
        PhotonNetwork.JoinLobby();
    }

    public override void OnJoinedLobby()
    {
        base.OnJoinedLobby();
        rooms.Clear();
    }

    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        base.OnRoomListUpdate(roomList);
        foreach (RoomInfo room in roomList)
        {
            // An update holds only the changed rooms. Each one replaces any entry with the same
            // name, and a room flagged RemovedFromList is dropped and not added back.
            rooms.RemoveAll(r => r.Name == room.Name);
            if (!room.RemovedFromList) rooms.Add(room);
        }
        Debug.Log("Updated room list, length " + roomList.Count);
        PopulateRoomList();
    }

    void PopulateRoomList()
    {
        roomListParent.PurgeChildren();
        foreach (RoomInfo room in rooms)
        {
            Debug.Log(room.Name);
            GameObject pb = Instantiate(roomListItemPrefab, roomListParent);
            pb.transform.GetChild(0).GetComponent<TMP_Text>().text = room.Name;
            pb.transform.GetChild(1).GetComponent<TMP_Text>().text = room.PlayerCount.ToString();
            // Each listener captures its own loop variable, so each button opens its own room.
            pb.GetComponent<Button>().onClick.AddListener(() => ShowRoomInfo(room));
        }
    }

    public void ShowRoomInfo(RoomInfo info)
    {
        RoomInfoPanel.SetActive(true);
        infoText.text = JsonConvert.SerializeObject(info);


    }
}
