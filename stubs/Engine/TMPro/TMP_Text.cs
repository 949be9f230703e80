// Stand-in for TextMesh Pro's TMPro text types: TMP_Text, TextMeshProUGUI, TMP_FontAsset.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        /// <summary>
        /// Setting text only stores the string here; TextMesh Pro would also rebuild the text mesh.
        /// </summary>
        public virtual string text { get => m_text; set => m_text = value; }
        public TMP_FontAsset font;
        public float fontSize = 36f;
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
