// Stand-in for the host side of Unity's EventSystem and input module: pointer, selection and keyboard driving the UI.
using System;
using System.Collections.Generic;
using TMPro;

namespace UnityEngine.EventSystems
{
    public static class UIHost
    {
        static GameObject s_Selected;
        internal static bool selecting;
        internal static readonly List<GameObject> hovered = new List<GameObject>();

        public static GameObject selected => s_Selected != null ? s_Selected : null;

        public static void Reset() { s_Selected = null; selecting = false; hovered.Clear(); }

        // A pointer ray reaches go when it is active, no CanvasGroup above it turns raycasts off and no overlay covers it.
        public static bool CanReach(GameObject go)
        {
            return go != null && go.activeInHierarchy && !Covered(go) && GroupsAllow(go, g => g.blocksRaycasts);
        }

        // The topmost UI that blocks raycasts takes the ray. With no layout here, a root kept across scenes (drawn over the
        // scene's canvases, later ones over earlier ones) whose CanvasGroup shows and blocks raycasts covers the whole screen.
        static bool Covered(GameObject go)
        {
            var root = go.transform.root.gameObject;
            bool above = !root.dontDestroy;
            foreach (var r in Host.AllGameObjects)
            {
                if (r == root) { above = true; continue; }
                if (!above || !r.dontDestroy || r.transform.parent != null || !r.activeInHierarchy) continue;
                var g = r.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && g.blocksRaycasts && g.alpha > 0) return true;
            }
            return false;
        }

        internal static bool GroupsAllowInteraction(GameObject go) => GroupsAllow(go, g => g.interactable);

        // The enabled CanvasGroups from go up to the first that ignores its parents all allow it.
        static bool GroupsAllow(GameObject go, Func<CanvasGroup, bool> allows)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!allows(g)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }

        // Runs f on every active handler of type T on go (not its parents); an exception is logged and the rest go on.
        static bool Send<T>(GameObject go, Action<T> f)
        {
            if (go == null) return false;
            bool any = false;
            foreach (var c in go.GetComponents<T>())
            {
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                any = true;
                try { f(c); } catch (Exception e) { Debug.LogException(e); }
            }
            return any;
        }

        // The first object from go up through its parents that has an active handler of type T.
        static GameObject HandlerOf<T>(GameObject go)
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents<T>())
                    if (!(c is Behaviour b) || b.isActiveAndEnabled) return t.gameObject;
            return null;
        }

        // Moves the pointer over go: exit for what it left, enter for go and each parent newly under it.
        public static void Hover(GameObject go)
        {
            var chain = new List<GameObject>();
            if (CanReach(go)) for (var t = go.transform; t != null; t = t.parent) chain.Add(t.gameObject);
            var data = new PointerEventData();
            foreach (var old in hovered.ToArray())
                if (!chain.Contains(old)) { hovered.Remove(old); Send<IPointerExitHandler>(old, h => h.OnPointerExit(data)); }
            foreach (var g in chain)
                if (!hovered.Contains(g)) { hovered.Add(g); Send<IPointerEnterHandler>(g, h => h.OnPointerEnter(data)); }
        }

        // Moves the pointer off go (and its children) onto what lies beneath; with no argument, off the UI altogether.
        public static void Exit(GameObject go = null)
        {
            if (go == null || go.transform.parent == null) { Hover(null); return; }
            var data = new PointerEventData();
            foreach (var old in hovered.ToArray())
            {
                bool under = false;
                for (var t = old != null ? old.transform : null; t != null && !under; t = t.parent) under = t.gameObject == go;
                if (old == null || under) { hovered.Remove(old); if (old != null) Send<IPointerExitHandler>(old, h => h.OnPointerExit(data)); }
            }
        }

        // A full click on go: the pointer moves there, presses and releases. Returns false when the pointer cannot reach go.
        public static bool Click(GameObject go, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            if (!CanReach(go)) return false;
            Hover(go);
            var data = new PointerEventData { button = button };
            if (HandlerOf<ISelectHandler>(go) != selected) SetSelected(null);
            var press = HandlerOf<IPointerDownHandler>(go);
            var click = HandlerOf<IPointerClickHandler>(go);
            if (press != null) Send<IPointerDownHandler>(press, h => h.OnPointerDown(data));
            data.pointerPress = press ?? click;
            if (data.pointerPress != null) Send<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            // The click goes to the click handler seen at press time if the pointer is still over it at release.
            if (click != null && CanReach(go) && click == HandlerOf<IPointerClickHandler>(go))
                Send<IPointerClickHandler>(click, h => h.OnPointerClick(data));
            return true;
        }

        // Pointer press alone, for handlers that act on down.
        public static bool PointerDown(GameObject go)
        {
            if (!CanReach(go)) return false;
            var data = new PointerEventData();
            return Send<IPointerDownHandler>(HandlerOf<IPointerDownHandler>(go), h => h.OnPointerDown(data));
        }

        public static void SetSelected(GameObject go)
        {
            if (selecting) { Debug.LogError(go + " asked for the focus while the focus was still moving."); return; }
            if (go == selected) return;
            selecting = true;
            try
            {
                var prev = selected;
                var data = new BaseEventData();
                if (prev != null) Send<IDeselectHandler>(prev, h => h.OnDeselect(data));
                s_Selected = go;
                if (go != null) Send<ISelectHandler>(go, h => h.OnSelect(data));
            }
            finally { selecting = false; }
        }

        // Keyboard typing into a focused input field, one character at a time: '\n' is Enter, '\b' Backspace,
        // '\x1b' Escape. Returns false when the field is not focused (the keys go nowhere).
        public static bool TypeText(TMP_InputField field, string s)
        {
            if (field == null || !field.isFocused) return false;
            foreach (char c in s)
            {
                if (!field.isFocused) break;
                field.KeyChar(c);
            }
            return true;
        }
        public static bool PressEnter(TMP_InputField field) => TypeText(field, "\n");
    }
}
