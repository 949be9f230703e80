/*
 * Serializable data records only. Friendship holds two users' ids, names and last-seen times, plus
 * now and a status code. Invite holds a host, a host id, a lobby and a time.
 */
using UnityEngine;

[System.Serializable]
public class Friendship
{
    public int id;
    public int provider_id;
    public string provider_username;
    public System.DateTime provider_last_seen;
    public int receiver_id;
    public string receiver_username;
    public System.DateTime receiver_last_seen;
    public System.DateTime now;
    public int status;
}

[System.Serializable]
public class Invite
{
    public int id;
    public string host;
    public int host_id;
    public string lobby;
    public System.DateTime time;
}
