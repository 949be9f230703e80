/*
 * Runs the friends panel: it shows or hides through a CanvasGroup, rebuilds a list of incoming
 * friend requests and friends from UserDataManager data, and posts add-friend and lobby-invite
 * forms to the API. The list is rebuilt when UserDataManager raises OnFriendsUpdated, when
 * OnPlayersChanged is called, when requests are toggled and when the panel is shown. Awake wires
 * the buttons and hides the panel, and Start then subscribes to friend updates. While either
 * request coroutine waits on the server, the whole panel is made non-interactable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;

public class FriendsManager : MonoBehaviour
{

    /// <summary>
    /// Taken from this GameObject in Awake, so one must be attached. Hiding through it leaves the
    /// GameObject active, so coroutines and event handlers keep working while the panel is
    /// invisible.
    /// </summary>
    CanvasGroup canvasGroup;

    [SerializeField] GameObject mainPanel;

    [SerializeField] GameObject AddFriendPanel;

    [Header("Friend list")]

    [SerializeField] GameObject FriendReqListItemPrefab;
    [SerializeField] GameObject FriendListItemPrefab;
    [SerializeField] GameObject SeperatorListItemPrefab;

    [SerializeField] Transform FriendsListParent;

    [SerializeField] Button ToggleRequestsButton;

    [Header("Add Friend")]

    [SerializeField] TMP_InputField AddFriendUsernameInput;
    [SerializeField] TMP_Text AddFriendErrorTxt;

    [SerializeField] Button AddFriendBtn;

    public static FriendsManager instance;

    void Awake()
    {
        // Set in Awake, so if several instances exist, the last one to wake is the one kept.
        instance = this;
        canvasGroup = GetComponent<CanvasGroup>();

        AddFriendBtn.onClick.AddListener(AddFriend);
        ToggleRequestsButton.onClick.AddListener(ToggleRequests);

        Hide();
    }
    /// <summary>
    /// The button label is the only record of the toggle state. The label "Hide Requests" means
    /// requests are currently listed, so changing either label string breaks the toggle.
    /// </summary>
    public bool showRequests => ToggleRequestsButton.GetComponentInChildren<TMP_Text>().text == "Hide Requests";

    private void ToggleRequests()
    {
        if (showRequests)
        {
            ToggleRequestsButton.GetComponentInChildren<TMP_Text>().text = "Show Requests";
        }
        else
        {
            ToggleRequestsButton.GetComponentInChildren<TMP_Text>().text = "Hide Requests";
        }

        PopulateFriendList();
    }

    void Start()
    {
        var userDataManager = UserDataManager.instance;
        // Done in Start rather than Awake so that UserDataManager.instance has had its own Awake
        // to be set.
        userDataManager.OnFriendsUpdated += PopulateFriendList;
    }

    public void AddFriend()
    {
        // Only an empty field is rejected; a username made only of spaces is still sent.
        if(AddFriendUsernameInput.text.Length <= 0)
        {
            AddFriendErrorTxt.text = "Please enter a valid username";
            return;
        }
        StartCoroutine(CoroutineAddFriend(AddFriendUsernameInput.text));
        // The coroutine already holds its own copy of the text, so clearing the field here does
        // not affect the request.
        AddFriendUsernameInput.text = "";
    }

    public void OnPlayersChanged()
    {
        PopulateFriendList();
    }

    void PopulateFriendList()
    {

        foreach (Photon.Realtime.Player player in PhotonNetwork.PlayerList)
        {
            Debug.Log(player.NickName);
        }

        // clear list
        foreach (Transform item in FriendsListParent.GetComponentsInChildren<Transform>())
        {
            // GetComponentsInChildren includes the parent's own Transform, which must survive.
            // Destroy is deferred to the end of the frame, so the old items briefly coexist with
            // the new ones.
            if(item==FriendsListParent)continue;
            Destroy(item.gameObject);
        }

        if (showRequests)
        {
            // Add all the friend requests
            for (int i = 0; i < UserDataManager.instance.FriendRequests.Count; i++)
            {
                Friendship requestData = UserDataManager.instance.FriendRequests[i];

                // don't show outbound requests
                if (requestData.provider_username == UserDataManager.instance.DisplayName)
                    continue;

                GameObject listItem = Instantiate(FriendReqListItemPrefab, FriendsListParent);
                listItem.GetComponentInChildren<TMP_Text>().text = requestData.provider_username;
                // requestData is declared inside the loop, so each button's lambda captures its
                // own request's id.
                listItem.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => UserDataManager.instance.AcceptFriendRequest(requestData.id, false));
                listItem.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() => UserDataManager.instance.AcceptFriendRequest(requestData.id, true));
            }

            // The separator appears only when requests are listed, even if none of them qualified.
            Instantiate(SeperatorListItemPrefab, FriendsListParent);
        }

        // Add all the friends
        for (int i = 0; i < UserDataManager.instance.Friends.Count; i++)
        {

            GameObject listItem = Instantiate(FriendListItemPrefab, FriendsListParent);

            Friendship friendData = UserDataManager.instance.Friends[i];

            // A friendship row records both sides, and the local user may be either one, so the
            // friend is whichever side is not the local display name.
            bool showingFromPerspectiveOfProvider = friendData.provider_username == UserDataManager.instance.DisplayName;

            string friendName = showingFromPerspectiveOfProvider ? friendData.receiver_username : friendData.provider_username;

            int friendUID = showingFromPerspectiveOfProvider ? friendData.receiver_id : friendData.provider_id;

            listItem.transform.GetChild(0).GetComponent<TMP_Text>().text = friendName;

            var now = friendData.now;

            // Both times come from the row, so no local clock is involved. For example, with now
            // at 12:00:10 and a last seen time of 12:00:00, the gap is 10 s, which is under 15 s,
            // so the friend counts as online.
            TimeSpan lastSeenTime = now - (UserDataManager.instance.DisplayName == friendData.provider_username ? friendData.receiver_last_seen : friendData.provider_last_seen);
            bool onlineRightNow = lastSeenTime < new TimeSpan(0, 0, 15);

            listItem.GetComponent<Image>().color = onlineRightNow ? Color.green : Color.gray;

            listItem.transform.GetChild(1).gameObject.SetActive(onlineRightNow);

            listItem.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => StartCoroutine(CoroutineInviteFriend(friendUID)));
            // Invites are only possible while in a room that holds fewer than 3 players.
            listItem.transform.GetChild(1).GetComponent<Button>().interactable = PhotonNetwork.InRoom && PhotonNetwork.CurrentRoom.PlayerCount < 3;

            listItem.transform.GetChild(2).gameObject.SetActive(!onlineRightNow);
            // A 40-minute gap has TotalHours 0 and gives "Last seen 40 Mins Ago". A 30-second gap
            // has Minutes 0 and is shown as "1 Mins". A gap of 3 h 25 m gives "3 hours".
            listItem.transform.GetChild(2).GetComponent<TMP_Text>().text = $"Last seen " +
                ((int)lastSeenTime.TotalHours <= 0 ? $"{(lastSeenTime.Minutes == 0 ? 1 : lastSeenTime.Minutes)} Mins" : $"{(int)lastSeenTime.TotalHours} hours")
                + " Ago";

        }

    }

    IEnumerator CoroutineAddFriend(string friendUsername)
    {
        canvasGroup.interactable = false;
        WWWForm form = new WWWForm();
        form.AddField("uid", UserDataManager.instance.UserID);
        form.AddField("friend_username", friendUsername);
        
        using WWW req = new WWW(UserDataManager.GetApiUrl("friend_request"), form);

        yield return req;

        // Spaces are stripped so that a padded status code still matches a case.
        string response = req.text.Replace(" ", "");

        switch (response)
        {

            case "0":
            case "1":
            // friend request sent successfully
            AddFriendPanel.SetActive(false);
            mainPanel.SetActive(true);
            break;

            case "7":
            AddFriendErrorTxt.text = "Invalid username";
            break;

            case "5":
            AddFriendErrorTxt.text = "You guys are already friends!";
            break;

            case "4":
            AddFriendErrorTxt.text = "You've already sent a friend request to this user";
            break;

            default:
            AddFriendErrorTxt.text = "Something went wrong";
            break;

        }
        
        // An empty response has already fallen through to "Something went wrong", and that message
        // is overwritten here.
        if(req.text.Length <= 0)
        {
            AddFriendErrorTxt.text = "Server 500";
        }

        // Runs after every outcome, so the panel never stays locked after a reply.
        canvasGroup.interactable = true;
    }

    IEnumerator CoroutineInviteFriend(int fid)
    {
        canvasGroup.interactable = false;
        WWWForm form = new WWWForm();
        form.AddField("uid", UserDataManager.instance.UserID);
        form.AddField("fid", fid);
        form.AddField("lobby", PhotonNetwork.CurrentRoom.Name);
        Debug.Log("inviting " + fid.ToString() + " to this session");
        using WWW req = new WWW(UserDataManager.GetApiUrl("invite_lobby"), form);

        yield return req;

        // The invite reply is only logged; the player is shown no success or failure.
        canvasGroup.interactable = true;
        Debug.Log("Invite response: " + req.text);

    }

    public void Show()
    {
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;

        // The list is populated right away from the data already held instead of waiting for the
        // refresh to complete.
        UserDataManager.instance.RefreshFriends();

        PopulateFriendList();
    }

    public void Hide()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
    }

    public void ShowAddFriendsPanel()
    {
        // Clears the text and any old error so a reopened panel starts blank.
        AddFriendErrorTxt.text = "";
        AddFriendUsernameInput.text = "";
        mainPanel.SetActive(false);
        AddFriendPanel.SetActive(true);
    }
    public void HideAddFriendsPanel()
    {
        mainPanel.SetActive(true);
        AddFriendPanel.SetActive(false);
    }
}
