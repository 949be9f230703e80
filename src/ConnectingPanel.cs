/*
 * A connecting panel. If Photon is already connected, it is destroyed at once. Otherwise a
 * coroutine shows "Connecting" followed by one to six dots, updating every half second until the
 * client is in the lobby, and then it destroys the panel.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ConnectingPanel : MonoBehaviour
{
    public TMP_Text txt;

    // Start is called before the first frame update
    void Start()
    {
        if (PhotonNetwork.IsConnected)
        {
            Destroy(this.gameObject);
        }
        else
        {
            StartCoroutine(SelfDestruct());
        }
    }

    private IEnumerator SelfDestruct()
    {
        int i = 0;
        while (!PhotonNetwork.InLobby)
        {
            i++;
            txt.text = "Connecting";
            for (int k = 0; k < i; k++)
            {
                txt.text += ".";
            }

            // After six dots i returns to 0, and the next pass shows one dot again.
            if (i > 5)
            {
                i = 0;
            }

            yield return new WaitForSeconds(.5f);
        }
        Destroy(this.gameObject);
    }
}
