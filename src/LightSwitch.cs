/*
 * Shares a room-wide lights flag over Photon. Any client's Toggle asks the master client by RPC,
 * and the master flips the flag in the room's custom properties and tells all clients to refresh.
 * Each client also re-reads the property about once a second. From it, the client shows onObject
 * or offObject and drives the SettingsManager exposure slider.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

public class LightSwitch : MonoBehaviourPunCallbacks
{
    public const string LIGHTS_HASH_KEY = "lights";

    public bool isOn;

    public GameObject onObject;
    public GameObject offObject;

    private float defaultExposure;

    public AudioClip sfx;

    private float timer;

    void Start()
    {
        defaultExposure = SettingsManager.instance.ExposureSlider.value;
        isOn = true;   // the slider holds the lit exposure
        UpdateSwitchVisual();
    }

    public void Toggle()
    {
        // Only the master client changes state; the click sound plays locally at once.
        photonView.RPC(nameof(RpcToggle), RpcTarget.MasterClient);

        AudioSource.PlayClipAtPoint(sfx, transform.position);
    }

    [PunRPC]
    void RpcToggle()
    {
        if (!PhotonNetwork.IsMasterClient)
            return;

        toggle();
    }

    [PunRPC]
    void RpcUpdateVisual()
    {
        UpdateSwitchVisual();
    }

    void toggle()
    {
        Debug.Log("Flipping the switch");

        ExitGames.Client.Photon.Hashtable _props = PhotonNetwork.CurrentRoom.CustomProperties;

        // A missing key means the lights are on, so the first toggle writes false.
        if (_props.ContainsKey(LIGHTS_HASH_KEY))
        {
            bool k = (bool)_props[LIGHTS_HASH_KEY];
            _props[LIGHTS_HASH_KEY] = !k;
        }
        else
            _props.Add(LIGHTS_HASH_KEY, false);

        PhotonNetwork.CurrentRoom.SetCustomProperties(_props);

        // Even if a client misses this RPC, the one-second poll in Update re-reads the property.
        photonView.RPC(nameof(RpcUpdateVisual), RpcTarget.All);
    }

    void Update()
    {
        // Checking the light state about once per second instead of every frame
        if (timer < 1)
            timer += Time.deltaTime;
        else
        {
            timer = 0;
            UpdateSwitchVisual();
        }
    }

    void UpdateSwitchVisual()
    {
        // Outside a room, the visuals stay as they are.
        if (PhotonNetwork.CurrentRoom == null)
            return;

        var val = PhotonNetwork.CurrentRoom.CustomProperties.ContainsKey(LIGHTS_HASH_KEY) ? (bool)PhotonNetwork.CurrentRoom.CustomProperties[LIGHTS_HASH_KEY] : true;

        onObject.SetActive(val);
        offObject.SetActive(!val);
        // Exposure follows only a change of the lights, so the player's own setting stays: turning
        // them off keeps that value and forces -1.6, turning them on restores it.
        if (val != isOn)
        {
            if (!val)
                defaultExposure = SettingsManager.instance.ExposureSlider.value;
            SettingsManager.instance.ExposureSlider.value = val ? defaultExposure : -1.6f;
        }
        isOn = val;
    }
}
