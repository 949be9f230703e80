// The host's view of the screen: the visible texts, input fields, bars and sliders of the active UI.
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GameExample
{
    public static class ScreenPrinter
    {
        /// <summary>
        /// Walks only root objects that are active in the hierarchy. The walk is depth-first, so
        /// lines come out in hierarchy order.
        /// </summary>
        public static List<string> Lines()
        {
            var lines = new List<string>();
            foreach (var go in Host.AllGameObjects)
                if (go.transform.parent == null && go.activeInHierarchy) Walk(go.transform, lines);
            return lines;
        }

        static void Walk(Transform t, List<string> lines)
        {
            // An inactive object, or a CanvasGroup at alpha 0, prunes its whole subtree.
            if (!t.gameObject.activeSelf) return;
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0f) return;
            // Labels carry the parent's name, as "HUD/Ammo".
            string where = (t.parent != null ? t.parent.name + "/" : "") + t.name;
            var field = t.GetComponent<TMP_InputField>();
            // Returning here keeps the field's own child texts from being listed again.
            if (field != null) { lines.Add(where + ": [" + field.text + "]"); return; }
            var text = t.GetComponent<TMP_Text>();
            if (text != null && text.enabled && text.alpha > 0f && !string.IsNullOrWhiteSpace(text.text)) lines.Add(where + ": " + text.text.Replace("\n", " | "));
            var legacy = t.GetComponent<Text>();
            if (legacy != null && legacy.enabled && !string.IsNullOrWhiteSpace(legacy.text)) lines.Add(where + ": " + legacy.text);
            var image = t.GetComponent<Image>();
            // Only partly filled images count as bars; full images are skipped.
            if (image != null && image.enabled && image.fillAmount < 1f) lines.Add(where + ": " + Bar(image.fillAmount));
            var slider = t.GetComponent<Slider>();
            if (slider != null) lines.Add(where + ": " + slider.value.ToString("0.##") + " " + Bar(slider.normalizedValue));
            var button = t.GetComponent<Button>();
            // Only interactable buttons with no children are listed; a button whose label is a
            // child shows through that text instead.
            if (button != null && button.interactable && t.childCount == 0) lines.Add("[" + t.name + "]");
            foreach (Transform child in t) Walk(child, lines);
        }

        static string Bar(float v)
        {
            // The value is clamped, so it always gives ten cells: 0.34 gives 3.4, rounded to 3,
            // which prints "[###-------]".
            int n = Mathf.RoundToInt(Mathf.Clamp01(v) * 10);
            return "[" + new string('#', n) + new string('-', 10 - n) + "]";
        }

        public static string Describe()
        {
            var sb = new StringBuilder("=== " + SceneManager.GetActiveScene().name + " ===\n");
            foreach (var l in Lines()) sb.Append(l).Append('\n');
            // The position line is added only while a local player exists.
            if (GameManager.localPlayer != null) sb.Append("(you are at " + GameManager.localPlayer.transform.position + ")\n");
            return sb.ToString();
        }
    }
}
