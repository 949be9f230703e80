using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(TMP_Text))]
public class SliderValueIndicator : MonoBehaviour
{
    [SerializeField] private Slider slider;
    [SerializeField] private string format;

    TMP_Text txt;

    private void OnValidate()
    {
        if (slider == null)
        {
            // In the editor, the first Slider found under this object's parent is used.
            slider = transform.parent.GetComponentInChildren<Slider>();
        }
    }

    void Awake()
    {
        txt = GetComponent<TMP_Text>();
    }

    void Update()
    {
        // format is a numeric format string such as "0.0". An empty string uses the default
        // format.
        txt.text = slider.value.ToString(format);
    }
}
