/*
 * Shows one modal message that persists across scene loads. The first instance becomes the static
 * singleton and later copies destroy themselves. The box is shown and hidden through its
 * CanvasGroup rather than by deactivating the object, so the instance and its typing coroutine
 * stay alive. Each message is typed one character at a time, and the close button appears only
 * after the last character.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour
{
    public static MessageBox instance { get; private set; }
    private CanvasGroup canvasGroup;

    [SerializeField] private TMP_Text messageTxt;
    [SerializeField] private TMP_Text titleTxt;
    [SerializeField] private Button closeButton;

    void Awake()
    {
        // A second copy destroys itself, so ShowMessage always reaches the first instance.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        canvasGroup = GetComponent<CanvasGroup>();

        closeButton.onClick.AddListener(()=> {
            SetActive(false);
        });
    }



    // Start is called before the first frame update
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
        SetActive(false);
    }

    void SetActive(bool value)
    {
        // Zero alpha, no raycast blocking and no interaction hide the box while its GameObject
        // stays active.
        canvasGroup.alpha = value? 1 : 0;
        canvasGroup.blocksRaycasts = value;
        canvasGroup.interactable = value;
    }

    /// <summary>
    /// Static: the typing coroutine reads the message shown last.
    /// </summary>
    static string message;
    public static void ShowMessage(string message, string title = "Notice")
    {
        if (instance == null)
        {
            Debug.LogError("Message was shown before message box was init");
            return;
        }

        instance.showMessage(message, title);
    }


    public void showMessage(string _message, string title)
    {
        message = _message;
        titleTxt.text = title;

        // A previous typing coroutine is stopped, so only the newest message is typed.
        StopAllCoroutines();
        StartCoroutine(_showMessage());   
        SetActive(true);
    }

    private IEnumerator  _showMessage()
    {
        messageTxt.text = "";

        closeButton.gameObject.SetActive(false);

        for (int i = 0; i < message.Length; i++)
        {
            messageTxt.text += message[i];
            // Each character waits at least 0.01 seconds and at least one frame, so a
            // 200-character message takes two seconds or more.
            yield return new WaitForSeconds(0.01f);
        }

        closeButton.gameObject.SetActive(true);


    }
}
