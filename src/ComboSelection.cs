/*
 * A cycling option picker. The next button, and the previous button if one is set, step
 * SelectedIndex through Options and wrap around. SetValue picks an option by case-insensitive
 * text. Every change goes through Refresh, which shows the option, copies it into SelectedOption
 * and raises OnSelectedChanged. Awake calls Refresh once, so listeners also fire at start.
 */
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ComboSelection : MonoBehaviour
{
    public string[] Options;
    public string SelectedOption;
    public int SelectedIndex;

    [SerializeField]
    private TMP_Text selectedText;

    [SerializeField]
    private Button btnNext;
    [SerializeField]
    private Button btnPrev;

    public UnityEvent OnSelectedChanged;

    CanvasGroup canvasGroup;

    /// <summary>
    /// In the editor, an unset label is filled from the first child text component.
    /// </summary>
    void OnValidate()
    {
        if(selectedText == null)
        {
            selectedText = GetComponentInChildren<TMP_Text>();
        }
    }

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        btnNext.onClick.AddListener(OnNext);
        if(btnPrev != null)
        {
            btnPrev.onClick.AddListener(OnPrev);
        }

        Refresh();
    }

    public void SetInteractable(bool val)
    {
        canvasGroup.interactable = val;
    }

    void OnNext()
    {
        // With 3 options, Next moves index 2 to 0, and Prev moves 0 to 2.
        if (SelectedIndex < Options.Length - 1)
        {
            SelectedIndex++;
        }
        else
        {
            SelectedIndex = 0;
        }

        Refresh();
    }

    void OnPrev()
    {
        if (SelectedIndex > 0)
        {
            SelectedIndex--;
        }
        else
        {
            SelectedIndex = Options.Length - 1;
        }

        Refresh();
    }

    public void SetValue(string newVal)
    {
        for (int i = 0; i < Options.Length; i++)
        {
            if (Options[i].ToLower() == newVal.ToLower())
            {
                SelectedIndex = i;
                Refresh();
                return;
            }
        }

        // When nothing matches, the selection stays as it was and no event is raised.
        Debug.LogError("Cant set value to an non-existing option (" + newVal + ")");
    }

    public void Refresh()
    {
        // Options must hold at least one entry and SelectedIndex must stay inside it, or this
        // indexing throws.
        selectedText.text = Options[SelectedIndex];
        SelectedOption = Options[SelectedIndex];
        OnSelectedChanged.Invoke();
    }
}
