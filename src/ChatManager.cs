/*
 * Unity component that runs a chat box: it opens and closes a text input and fills a scrollable
 * list with message items. Update counts down a per-frame cooldown and watches the keys: Enter
 * opens the input once the cooldown has run out, and Escape closes it. Both the input's submit
 * event and the send button lead to SendNewMessage(string). That method closes the input, passes
 * any non-empty text to PlayerNetwork.localPlayer and restarts the cooldown. AddNewMessage adds
 * one list item and then starts a coroutine that refreshes the list's layout.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ChatManager : MonoBehaviour
{
    public const int MESSAGE_COOLDOWN_FRAMES = 50;
    public TMP_InputField newMessageInput;
    public TMP_Text inputPlaceholderTxt;

    public Button btnSendMessage;
    public Transform messageListParent;
    public GameObject messageItemPrefab;
    public ScrollRect scrollView;

    public static ChatManager instance;
    public bool isPublic;

    public static bool isTyping;
    /// <summary>
    /// Awake overwrites this starting value with MESSAGE_COOLDOWN_FRAMES.
    /// </summary>
    private int cooldown = 100;

    private void Awake()
    {
        instance = this;
        cooldown = MESSAGE_COOLDOWN_FRAMES;
    }

    private void Start()
    {
        newMessageInput.onSubmit.AddListener(SendNewMessage);
        btnSendMessage.onClick.AddListener(SendNewMessage);
        Clear();
        ToggleType(false);
    }

    private void Update()
    {
        if (cooldown > 0)
        {
            cooldown--;
        }

        // The cooldown keeps the Enter press that submitted a message from reopening the input
        // straight away.
        if (Input.GetKeyDown(KeyCode.Return) && !isTyping && cooldown <= 0)
        {
            // Holding either Shift key when pressing Enter picks "Global" chat; otherwise the
            // input shows "Party".
            isPublic = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

            ToggleType(true);

            print("Entered chat UI");
        }

        if (Input.GetKeyDown(KeyCode.Escape) && isTyping)
        {
            ToggleType(false);
        }

        if (isTyping && !newMessageInput.isFocused)
        {
            print("Not focused the type box");
        }
    }

    public void ToggleType(bool val)
    {
        newMessageInput.interactable = val;
        newMessageInput.text = "";

        if (val)
        {
            inputPlaceholderTxt.text = isPublic ? "Global" : "Party";
        }
        else
        {
            inputPlaceholderTxt.text = "Press Enter to chat";
        }

        if (val)
        {
            newMessageInput.Select();
            newMessageInput.ActivateInputField();
        }
        else
        {
            newMessageInput.DeactivateInputField();
        }

        // Update reads this static flag to decide whether Enter opens the input and whether Escape
        // closes it.
        ChatManager.isTyping = val;
    }

    public void SendNewMessage()
    {
        SendNewMessage(newMessageInput.text);
    }

    public void AddNewMessage(string text)
    {
        var messageObj = Instantiate(messageItemPrefab, messageListParent);
        var textObj = messageObj.GetComponentInChildren<TMP_Text>(true);
        textObj.text = text;

        StartCoroutine(HackForContentSizeFitter());
    }

    /// <summary>
    /// Hides and shows the list parent twice, with 0.05 s waits, about 0.15 s in all. It then
    /// scrolls to the newest message.
    /// </summary>
    IEnumerator HackForContentSizeFitter()
    {
        messageListParent.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.05f);
        messageListParent.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.05f);
        messageListParent.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.05f);
        messageListParent.gameObject.SetActive(true);
        scrollView.ScrollToBottom();
    }

    public void SendNewMessage(string message)
    {
        // spam prevention
        ToggleType(false);

        // Empty text is not sent, but the cooldown below still restarts.
        if (message.Length > 0)
        {
            PlayerNetwork.localPlayer.SendChat(message, isPublic);
        }

        newMessageInput.text = "";

        cooldown = MESSAGE_COOLDOWN_FRAMES;
    }

    public void Clear()
    {
        messageListParent.PurgeChildren();
    }
}
