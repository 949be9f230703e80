/*
 * Holds the signed-in account and talks to the game's HTTP API through form posts, with each call
 * running as a coroutine on this object. Login fills the user fields and stores the credentials.
 * It then loads the server clock offset, the tournament, friends and invites in that order, and
 * starts a loop that refreshes them every refreshInterval seconds. Stat methods change the local
 * counters at once and post only the increment. The loggedIn flag gates the friend, invite and
 * stat calls, so those do nothing before a login succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Logged-in user's account, friends, invites and tournament, kept in sync with the game's web API.
/// Lives across scenes; reach it through instance.
/// </summary>
public class UserDataManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves, so this keeps pointing at the first
    /// one.
    /// </summary>
    public static UserDataManager instance;

    public const string DefaultApiUrl = "http://127.0.0.1:5080/";

    // Base URL from GAME_API_URL (default http://127.0.0.1:5080/) plus the endpoint name.
    public static string GetApiUrl(string name)
    {
        string url = Environment.GetEnvironmentVariable("GAME_API_URL");
        if (string.IsNullOrEmpty(url))
            url = DefaultApiUrl;
        // A missing trailing slash is added, so a base URL given with or without one yields the
        // same endpoint URL.
        if (!url.EndsWith("/"))
            url += "/";
        return url + name;
    }

    [Header("User")]
    public int UserID;
    public string Username;
    public string DisplayName;
    public int XP;
    public int Kills;
    public int Deaths;
    public int Assists;
    public int VIP;

    /// <summary>
    /// Recomputed from XP on every read, so it follows AddXP at once.
    /// </summary>
    public int Level => GetLevelByXp(XP);

    [Header("Social")]
    public List<Friendship> Friends = new List<Friendship>();
    public List<Friendship> FriendRequests = new List<Friendship>();
    public List<Invite> Invites = new List<Invite>();
    /// <summary>
    /// Raised only through RaiseFriendsUpdated, which drops handlers whose Unity object has been
    /// destroyed.
    /// </summary>
    public event Action OnFriendsUpdated;
    public Action OnInvitesUpdated;
    /// <summary>
    /// Read again on every pass of the refresh loop, so a change applies from the next wait.
    /// </summary>
    public float refreshInterval = 5f;

    [Header("Tournament")]
    public Dictionary<string, string> tournamentData;
    public DateTime tournamentEndTime;

    // tournamentEndTime is when the tournament match begins; it has started until the 10 minutes after it are over.
    public bool tournamentStarted => tournamentData != null && GetAccurateTime >= tournamentEndTime && GetAccurateTime < tournamentEndTime.AddMinutes(10);

    /// <summary>
    /// Server clock minus the local UTC clock. It stays zero until a time load succeeds, so
    /// GetAccurateTime falls back to the local clock.
    /// </summary>
    public TimeSpan serverTimeOffset;
    public DateTime GetAccurateTime => DateTime.UtcNow + serverTimeOffset;

    bool loggedIn;
    /// <summary>
    /// Kept so that a second login stops the earlier refresh loop instead of running two.
    /// </summary>
    Coroutine refreshLoop;

    void Awake()
    {
        // A second copy, such as one in a reloaded scene, destroys its own GameObject so instance
        // stays the first.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        // Survives scene loads, so coroutines started on this object keep running across them.
        DontDestroyOnLoad(gameObject);
    }

    #region Levels

    // Level n needs 100 * n XP, so it ends at 50 * n * (n + 1): 100, 300, 600, 1000, ...
    public int GetXpForLevel(int level)
    {
        return level <= 0 ? 0 : 50 * level * (level + 1);
    }

    public int GetLevelByXp(int xp)
    {
        // Counts the thresholds already reached, starting at level 1. For example, 0 or 99 XP
        // gives 1, 100 gives 2, 299 gives 2 and 300 gives 3. Negative XP gives 1.
        int level = 1;
        while (xp >= GetXpForLevel(level))
            level++;
        return level;
    }

    #endregion

    #region Login & Register

    /// <summary>
    /// Shape of the login reply. Json.NET binds its public fields to the JSON keys of the same
    /// names.
    /// </summary>
    [Serializable]
    class UserRecord
    {
        public int id;
        public string username;
        public string display_name;
        public int xp;
        public int kills;
        public int deaths;
        public int assists;
        public int vip;
    }

    /// <summary>
    /// Returns at once. onSuccess runs only after all follow-up loads finish; onFailed runs if the
    /// request or the parse fails.
    /// </summary>
    public void Login(string username, string password, Action onSuccess, Action<Exception> onFailed)
    {
        StartCoroutine(CoroutineLogin(username, password, onSuccess, onFailed));
    }

    IEnumerator CoroutineLogin(string username, string password, Action onSuccess, Action<Exception> onFailed)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("password", password);

        using (WWW www = new WWW(GetApiUrl("login"), form))
        {
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                onFailed?.Invoke(new Exception(www.error));
                yield break;
            }

            // A refused login answers plain text, which throws JsonReaderException here.
            Exception error = ReadUser(www.text);
            if (error != null)
            {
                onFailed?.Invoke(error);
                yield break;
            }
        }

        // Credentials are saved only after the reply has parsed, so a failed login leaves the
        // stored ones unchanged.
        PlayerPrefs.SetString("username", username);
        PlayerPrefs.SetString("password", password);
        PlayerPrefs.Save();
        loggedIn = true;

        // Each yield waits for the nested coroutine to finish. The clock goes first so
        // tournamentStarted compares against server time. Friends and invites need loggedIn, set
        // just above. These loads only log their failures, so onSuccess still runs.
        yield return CoroutineLoadServerTime();
        yield return CoroutineTournamentsCheck();
        yield return CoroutineRefreshFriends();
        yield return CoroutineRefreshInvites();

        if (refreshLoop != null)
            StopCoroutine(refreshLoop);
        refreshLoop = StartCoroutine(CoroutineRefreshLoop());

        Debug.Log("Logged in as " + DisplayName + " (" + UserID + ")");
        onSuccess?.Invoke();
    }

    /// <summary>
    /// Parsing sits in a method of its own because an iterator cannot yield inside a try block that
    /// has a catch clause. Errors come back as the return value instead of being thrown.
    /// </summary>
    Exception ReadUser(string text)
    {
        try
        {
            UserRecord user = JsonConvert.DeserializeObject<UserRecord>(text);
            // A reply that parses to null, such as the JSON literal null, is reported as an error.
            if (user == null)
                return new Exception("Empty reply from server");
            // Fields change only after the whole reply has parsed; on a parse error none of them
            // are touched.
            UserID = user.id;
            Username = user.username;
            DisplayName = user.display_name;
            XP = user.xp;
            Kills = user.kills;
            Deaths = user.deaths;
            Assists = user.assists;
            VIP = user.vip;
            return null;
        }
        catch (Exception e)
        {
            return e;
        }
    }

    public void Register(string username, string password, Action onSuccess, Action<string> onFailed)
    {
        StartCoroutine(CoroutineRegister(username, password, onSuccess, onFailed));
    }

    IEnumerator CoroutineRegister(string username, string password, Action onSuccess, Action<string> onFailed)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("password", password);

        using (WWW www = new WWW(GetApiUrl("register"), form))
        {
            yield return www;

            // Success is the plain reply "0". Any other body is passed to onFailed as the message
            // text.
            if (!string.IsNullOrEmpty(www.error))
                onFailed?.Invoke(www.error);
            else if (www.text == "0")
                onSuccess?.Invoke();
            else
                onFailed?.Invoke(www.text);
        }
    }

    IEnumerator CoroutineLoadServerTime()
    {
        using (WWW www = new WWW(GetApiUrl("get_time")))
        {
            yield return www;

            DateTime serverTime;
            // RoundtripKind keeps a Z or an offset in the reply, so ToUniversalTime converts
            // correctly. A value without either parses as Unspecified, and ToUniversalTime treats
            // it as local time. For example, a server reading 5 s ahead of local UTC gives an
            // offset of +5 s.
            if (string.IsNullOrEmpty(www.error) && DateTime.TryParse(www.text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out serverTime))
                serverTimeOffset = serverTime.ToUniversalTime() - DateTime.UtcNow;
            else
                Debug.LogError("Could not load server time: " + Reply(www));
        }
    }

    #endregion

    #region Stats

    public void AddXP(int amount)
    {
        // The local value changes even when the post is skipped or fails; only the difference is
        // sent.
        XP += amount;
        StartCoroutine(CoroutineAddStats(amount, 0, 0, 0));
    }

    public void AddKill()
    {
        Kills++;
        StartCoroutine(CoroutineAddStats(0, 1, 0, 0));
    }

    public void AddDeath()
    {
        Deaths++;
        StartCoroutine(CoroutineAddStats(0, 0, 1, 0));
    }

    public void AddAssist()
    {
        Assists++;
        StartCoroutine(CoroutineAddStats(0, 0, 0, 1));
    }

    /// <summary>
    /// Sends increments, not totals, so several posts in flight add up on the server in any order.
    /// The local counters are never rolled back.
    /// </summary>
    IEnumerator CoroutineAddStats(int xp, int kills, int deaths, int assists)
    {
        if (!loggedIn)
            yield break;

        WWWForm form = new WWWForm();
        form.AddField("uid", UserID);
        form.AddField("xp", xp);
        form.AddField("kills", kills);
        form.AddField("deaths", deaths);
        form.AddField("assists", assists);

        using (WWW www = new WWW(GetApiUrl("add_user_stats"), form))
        {
            yield return www;
            // Only the plain reply "0" counts as success; anything else is logged.
            if (!string.IsNullOrEmpty(www.error) || www.text != "0")
                Debug.LogError("Stats update failed: " + Reply(www));
        }
    }

    #endregion

    #region Friends & Invites

    /// <summary>
    /// Waits first, so the first refresh comes refreshInterval after the one Login already did.
    /// Refresh calls start their own coroutines and are not awaited, so a slow reply can overlap
    /// the next round.
    /// </summary>
    IEnumerator CoroutineRefreshLoop()
    {
        while (loggedIn)
        {
            yield return new WaitForSeconds(refreshInterval);
            RefreshFriends();
            RefreshInvites();
            // For the main menu's tournament panel; a match keeps the tournament it was entered for.
            if (GameManager.instance == null)
                StartCoroutine(CoroutineTournamentsCheck());
        }
    }

    public void RefreshFriends()
    {
        StartCoroutine(CoroutineRefreshFriends());
    }

    IEnumerator CoroutineRefreshFriends()
    {
        if (!loggedIn)
            yield break;

        WWWForm form = new WWWForm();
        form.AddField("uid", UserID);

        using (WWW www = new WWW(GetApiUrl("get_friends"), form))
        {
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("Could not load friends: " + www.error);
                yield break;
            }

            // Accepted friendships have status 1; pending requests (both directions) status 0.
            List<Friendship> all = JsonConvert.DeserializeObject<List<Friendship>>(www.text);
            // Both lists are replaced rather than merged, so a caller holding the old list object
            // keeps the stale contents.
            Friends = all.FindAll(f => f.status == 1);
            FriendRequests = all.FindAll(f => f.status == 0);
        }

        // Raised only after a successful load; an error returns before reaching it.
        RaiseFriendsUpdated();
    }

    // Handlers of objects destroyed by a scene change are dropped, so they don't stop the others.
    void RaiseFriendsUpdated()
    {
        if (OnFriendsUpdated == null)
            return;
        // GetInvocationList returns a snapshot, so removing a handler inside this loop does not
        // disturb the iteration.
        foreach (Action handler in OnFriendsUpdated.GetInvocationList())
        {
            UnityEngine.Object target = handler.Target as UnityEngine.Object;
            // The is-check tells a destroyed Unity object, which compares equal to null through
            // Unity's overloaded ==, apart from a static handler, whose Target is null and which
            // must still run.
            if (handler.Target is UnityEngine.Object && target == null)
                OnFriendsUpdated -= handler;
            else
                handler();
        }
    }

    public void AcceptFriendRequest(int id, bool accept)
    {
        StartCoroutine(CoroutineAcceptFriendRequest(id, accept));
    }

    /// <summary>
    /// The reply is only logged. Friends are reloaded afterwards whether or not the call succeeded,
    /// and that reload does nothing before login.
    /// </summary>
    IEnumerator CoroutineAcceptFriendRequest(int id, bool accept)
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", UserID);
        form.AddField("id", id);
        form.AddField("accept", accept ? 1 : 0);

        using (WWW www = new WWW(GetApiUrl("accept_friend_request"), form))
        {
            yield return www;
            Debug.Log("Friend request response: " + Reply(www));
        }

        yield return CoroutineRefreshFriends();
    }

    public void RefreshInvites()
    {
        StartCoroutine(CoroutineRefreshInvites());
    }

    IEnumerator CoroutineRefreshInvites()
    {
        if (!loggedIn)
            yield break;

        WWWForm form = new WWWForm();
        form.AddField("uid", UserID);

        using (WWW www = new WWW(GetApiUrl("get_invites"), form))
        {
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("Could not load invites: " + www.error);
                yield break;
            }

            Invites = JsonConvert.DeserializeObject<List<Invite>>(www.text);
        }

        // All handlers are called directly; unlike the friends event, none are dropped.
        OnInvitesUpdated?.Invoke();
    }

    #endregion

    #region Tournaments

    /// <summary>
    /// Public and returns an IEnumerator, so it runs only when passed to StartCoroutine or yielded
    /// from another coroutine. It sends Username without checking loggedIn.
    /// </summary>
    public IEnumerator CoroutineTournamentsCheck()
    {
        WWWForm form = new WWWForm();
        form.AddField("username", Username);

        using (WWW www = new WWW(GetApiUrl("get_tournament"), form))
        {
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("Could not load tournament: " + www.error);
                yield break;
            }

            // "null" when there is no running or upcoming tournament.
            tournamentData = JsonConvert.DeserializeObject<Dictionary<string, string>>(www.text);
            // end_time is Unix milliseconds, converted to a UTC DateTime so it compares directly
            // with GetAccurateTime. A reply of null leaves the old tournamentEndTime in place, and
            // tournamentStarted then ignores it.
            if (tournamentData != null)
                tournamentEndTime = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(tournamentData["end_time"])).UtcDateTime;
        }
    }

    public void RegisterPlayerOnTournamentLeaderboard()
    {
        StartCoroutine(CoroutineTournamentCall("register_tournament_leaderboard"));
    }

    public void RewardTourneyWinner()
    {
        StartCoroutine(CoroutineTournamentCall("reward_tourney_winner"));
    }

    IEnumerator CoroutineTournamentCall(string name)
    {
        // Does nothing until a tournament has been loaded. It sends the id of whichever tournament
        // the last check found.
        if (tournamentData == null)
            yield break;

        WWWForm form = new WWWForm();
        form.AddField("username", Username);
        form.AddField("tournament_id", tournamentData["id"]);

        using (WWW www = new WWW(GetApiUrl(name), form))
        {
            yield return www;
            Debug.Log(name + " response: " + Reply(www));
        }
    }

    #endregion

    string Reply(WWW www)
    {
        // Error text if the request failed, otherwise the body; used only for log lines.
        return string.IsNullOrEmpty(www.error) ? www.text : www.error;
    }

    // The API relays the join notice to the game's Telegram channel.
    public void SendJoinNotificationTelegram()
    {
        // The room name is added only inside a Photon room, giving a message such as
        // "<DisplayName> joined <room> (<mode>)".
        string room = PhotonNetwork.InRoom ? " " + PhotonNetwork.CurrentRoom.Name : "";
        StartCoroutine(CoroutineSendJoinNotification(DisplayName + " joined" + room + " (" + GameManager.desiredGameMode + ")"));
    }

    IEnumerator CoroutineSendJoinNotification(string message)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", Username);
        form.AddField("message", message);

        using (WWW www = new WWW(GetApiUrl("send_join_notification"), form))
        {
            yield return www;
            Debug.Log("Join notification response: " + Reply(www));
        }
    }
}
