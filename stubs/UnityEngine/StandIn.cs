// Part of the Unity engine stand-in: the API its host (host/ or a test) drives it with. Not a Unity namespace.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        // Builds the root objects of the named scene (called when the game loads a scene).
        public static Action<string> SceneBuilder;
        // Scene names by build index, for SceneManager.LoadScene(int).
        public static string[] BuildScenes = new string[0];

        // Seconds each frame lasts (Time.deltaTime at timeScale 1).
        public static float FrameTime { get { return Time.s_FrameTime; } set { Time.s_FrameTime = value; } }

        public static void Step() { Runtime.Step(); }

        // Loads a scene now, as the player loads the first scene at start.
        public static void LoadScene(string name) { SceneManager.Switch(name); }

        // Adds a component to a scene object, fills its unset references as a prefab would hold them, then wakes it.
        public static Component AddComponentFilled(GameObject go, Type type) { return Views.AddFilled(go, type); }
        public static T AddComponentFilled<T>(GameObject go) where T : Component { return (T)Views.AddFilled(go, typeof(T)); }

        // A prefab (an asset object, out of the scene) for a host's scene to reference; Instantiate makes its copies.
        public static GameObject NewPrefab(string name) { return new GameObject(name, true); }

        // An object by path from a scene root ("Root/Child/..."), inactive ones too. A name may hold '/' (a list item
        // is named after its prefab's path), and "Name#n" is the n-th child of that name, from 0.
        public static GameObject Find(string path)
        {
            var parts = path.TrimStart('/').Split('/');
            foreach (var root in Runtime.SceneObjects().Where(g => g.transform.m_Parent == null && g.name == parts[0]))
            {
                var t = FindIn(root.transform, parts, 1);
                if (t != null) return t.gameObject;
            }
            return null;
        }
        static Transform FindIn(Transform t, string[] parts, int i)
        {
            if (i == parts.Length) return t;
            for (var j = i + 1; j <= parts.Length; j++)
            {
                var name = string.Join("/", parts, i, j - i);
                var hash = name.LastIndexOf('#');
                int n;
                if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out n)) n = 0; else name = name.Substring(0, hash);
                var child = t.m_Children.Where(c => c.gameObject.name == name).Skip(n).FirstOrDefault();
                var found = child == null ? null : FindIn(child, parts, j);
                if (found != null) return found;
            }
            return null;
        }

        // The player's tap on the object at path: pointer down, up and click go to their handlers, as the event system
        // sends them (a Button clicks only while active and interactable). False if nothing took the click.
        public static bool Tap(string path)
        {
            return Press(path) && Release(path);
        }

        // A finger put on the object at path (pointer enter and down) and left there: a long tap is a press, frames, a release.
        public static bool Press(string path)
        {
            var go = Pointed(path);
            if (go == null) return false;
            Input.s_Pointed = go;
            Input.s_Held = true;
            Input.s_DownFrame = Time.frameCount + 1;
            var data = Pointer();
            Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            return true;
        }

        // The finger lifted from the object at path: pointer up, click and exit. False if nothing took the click.
        public static bool Release(string path)
        {
            var go = Pointed(path);
            if (go == null) return false;
            Input.s_Held = false;
            Input.s_UpFrame = Math.Max(Time.frameCount, Input.s_DownFrame) + 1;
            var data = Pointer();
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            var clicked = Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            Send<IPointerExitHandler>(go, h => h.OnPointerExit(data));
            return clicked;
        }
        static GameObject Pointed(string path)
        {
            var go = Find(path);
            if (go == null) { Debug.LogWarning("Tap: no object " + path); return null; }
            if (!go.activeInHierarchy) { Debug.LogWarning("Tap: " + path + " is inactive"); return null; }
            return go;
        }
        static PointerEventData Pointer()
        {
            return new PointerEventData(EventSystem.current) { position = Input.mousePosition, pressPosition = Input.mousePosition };
        }
        static bool Send<T>(GameObject go, Action<T> call) where T : IEventSystemHandler
        {
            var target = ExecuteEvents.GetEventHandler<T>(go);
            return target != null && ExecuteEvents.Execute<T>(target, null, (h, d) => call(h));
        }

        // Types text into the InputField at path (onValueChanged), then ends the edit (onEndEdit); a Dropdown at path
        // takes the option of that text, as a tap on it in the opened list would.
        public static bool Type(string path, string text)
        {
            var go = Find(path);
            var dropdown = go == null ? null : go.GetComponent<UI.Dropdown>();
            if (dropdown != null && dropdown.IsActive() && dropdown.IsInteractable() && dropdown.options.Exists(o => o.text == text))
            {
                dropdown.value = dropdown.options.FindIndex(o => o.text == text);
                return true;
            }
            var field = go == null ? null : go.GetComponent<UI.InputField>();
            if (field == null || !field.IsActive() || !field.IsInteractable()) { Debug.LogWarning("Type: no usable InputField at " + path); return false; }
            field.text = text;
            field.OnSubmit(null);
            return true;
        }

        // The scene's objects as an indented list (inactive ones marked), for hosts that print what is on screen.
        public static string Hierarchy()
        {
            var sb = new StringBuilder();
            Action<Transform, int> dump = null;
            dump = (t, depth) =>
            {
                var go = t.gameObject;
                sb.Append(' ', depth * 2).Append(go.name).Append(go.activeSelf ? "" : " (inactive)");
                var text = go.GetComponent<UI.Text>();
                if (text != null && text.text.Length > 0) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
                sb.AppendLine();
                foreach (Transform c in t) dump(c, depth + 1);
            };
            foreach (var root in Runtime.SceneObjects().Where(g => g.transform.m_Parent == null)) dump(root.transform, 0);
            return sb.ToString();
        }

        // The player quits: OnApplicationQuit goes to every behaviour, as in Unity.
        public static void Quit() { foreach (var mb in Runtime.LiveBehaviours().ToArray()) Messages.Call(mb, "OnApplicationQuit", null); }

        // Back to a fresh start for test isolation: every object is destroyed and the stand-in's own state cleared.
        public static void Reset()
        {
            Runtime.Reset();
            SceneManager.s_Active = new Scene();
            Resources.Forget();
            PlayerPrefs.Forget();
            Store.s_Approvals = 0;
            Application.ClearHandlers();
            Debug.unityLogger.logEnabled = true;
            EventSystems.EventSystem.current = null;
            Input.s_Pointed = null;
            Input.s_Held = false;
            Input.s_DownFrame = Input.s_UpFrame = -1;
            // UniRx's dispatcher remembers a quit; a fresh start forgets it.
            var dispatcher = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("UniRx.MainThreadDispatcher")).FirstOrDefault(t => t != null);
            var quitting = dispatcher == null ? null : dispatcher.GetField("isQuitting", BindingFlags.Static | BindingFlags.NonPublic);
            if (quitting != null) quitting.SetValue(null, false);
        }
    }

    // REVOLVE_HOST_MAP: "host=baseurl,..." sends any http(s) request for host to baseurl, same path and query.
    public static class HostMap
    {
        public static string Rewrite(string url)
        {
            Uri uri;
            var map = Environment.GetEnvironmentVariable("REVOLVE_HOST_MAP");
            if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https")) return url;
            foreach (var entry in map.Split(','))
            {
                var kv = entry.Split(new[] { '=' }, 2);
                if (kv.Length == 2 && string.Equals(kv[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
                    return kv[1].Trim().TrimEnd('/') + uri.PathAndQuery;
            }
            return url;
        }
    }

    // The billing stand-in answers unpaid; a test lets a purchase through with its own call.
    public static class Store
    {
        internal static int s_Approvals;
        public static void ApproveNextPurchase() { s_Approvals++; }
        internal static bool TakeApproval() { if (s_Approvals == 0) return false; s_Approvals--; return true; }
    }
}
