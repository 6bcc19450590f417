// Part of the Unity engine stand-in: cameras, renderers, physics, animation and GUI as plain values (nothing is drawn or simulated).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return (Camera)Object.FindObjectsOfType(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled && ((Camera)c).CompareTag("MainCamera")); }
        }
        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public void ResetAspect() { }
        public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { }
        /// <summary>
        /// This stub always returns a default ray, unlike Unity, which casts the ray through the
        /// given screen point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos) { return new Ray(); }
        public Vector3 ScreenToWorldPoint(Vector3 pos)
        {
            // A plain mapping: the screen centre is the camera position, one unit per pixel scaled by the view height.
            float unit = 2f * orthographicSize / Screen.height;
            return transform.position + transform.rotation * new Vector3((pos.x - Screen.width / 2f) * unit, (pos.y - Screen.height / 2f) * unit, pos.z);
        }
    }

    public class Renderer : Component
    {
        Material m_Material;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        // As in Unity, reading material gives this renderer its own copy (a renderer in a scene always holds one).
        public Material material
        {
            get { if (m_Material == null) m_Material = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null); return m_Material; }
            set { m_Material = value; sharedMaterial = value; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
    public class Light : Behaviour { }
    public class ParticleSystem : Component
    {
        public void Play() { }
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool ignoreParentGroups;
    }
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public class Collider : Component { public bool enabled { get; set; } = true; }
    public class MeshCollider : Collider { }
    public class Collider2D : Behaviour { }
    public class Joint2D : Behaviour { }
    public class Collision { }
    public class Collision2D { }
    public static class Physics
    {
        // No geometry: a ray from the screen hits the enabled collider of the object the finger is on, if its layer is in the mask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, ~0); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var go = Input.s_Pointed;
            var collider = Object.IsNull(go) || !go.activeInHierarchy ? null : go.GetComponent<Collider>();
            hitInfo = new RaycastHit { collider = collider != null && collider.enabled && (layerMask & 1 << go.layer) != 0 ? collider : null };
            return hitInfo.collider != null;
        }
    }

    // ---- animation: states are remembered, nothing is evaluated; a state plays out in one frame ----
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f / 30f;
        readonly List<AnimationEvent> m_Added = new List<AnimationEvent>();
        public AnimationEvent[] events { get { return m_Added.ToArray(); } }
        public void AddEvent(AnimationEvent evt) { m_Added.Add(evt); }
    }
    [Serializable]
    public class AnimationEvent
    {
        public string functionName;
        public string stringParameter;
        public float time;
    }
    public class RuntimeAnimatorController : Object
    {
        [SerializeField] AnimationClip[] m_Clips = new AnimationClip[0];
        public AnimationClip[] animationClips { get { return m_Clips; } }
    }
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimationClip this[string name]
        {
            get { AnimationClip c; return m_Overrides.TryGetValue(name, out c) ? c : null; }
            set { m_Overrides[name] = value; }
        }
    }

    public struct AnimatorStateInfo
    {
        internal float m_Time;
        public float normalizedTime { get { return m_Time; } }
    }

    public class Animator : Behaviour
    {
        float m_Started;
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed { get; set; } = 1f;
        // The animation events of the state that plays when the object is enabled, or with m_Trigger of the state that
        // trigger leads to (set by a scene or a view): each calls its function on the object's behaviours once its time
        // has passed.
        [SerializeField] AnimationEvent[] m_Events = new AnimationEvent[0];
        [SerializeField] string m_Trigger;
        float m_EnabledAt = -1f;
        int m_Fired;

        internal void StepEvents(bool live)
        {
            if (!live) { m_EnabledAt = -1f; return; }
            if (m_EnabledAt < 0f && string.IsNullOrEmpty(m_Trigger)) { m_EnabledAt = Time.time; m_Fired = 0; }
            while (m_EnabledAt >= 0f && m_Fired < m_Events.Length && Time.time - m_EnabledAt >= m_Events[m_Fired].time)
            {
                var e = m_Events[m_Fired++];
                gameObject.SendMessage(e.functionName, e.stringParameter);
            }
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (var ch in name ?? "") h = (h ^ ch) * 16777619;
                return (int)h;
            }
        }
        public void Play(string stateName) { Play(StringToHash(stateName)); }
        /// <summary>
        /// The state hash is ignored here. Only the start time is recorded, whereas Unity switches
        /// the Animator to that state.
        /// </summary>
        public void Play(int stateNameHash) { m_Started = Time.time; }
        public void SetTrigger(string name) { if (name == m_Trigger) { m_EnabledAt = Time.time; m_Fired = 0; } }
        /// <summary>
        /// Parameters are dropped in this stub, unlike Unity, which stores them and lets them drive
        /// transitions.
        /// </summary>
        public void SetBool(string name, bool value) { }
        public void SetInteger(string name, int value) { }
        // normalizedTime counts state lengths since the last Play; each state lasts one frame.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_Time = (Time.time - m_Started) * speed / Time.s_FrameTime };
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public class AnimationState
    {
        internal float m_Started = float.NegativeInfinity;
        public float speed { get; set; } = 1f;
        public float length { get; internal set; } = 1f / 30f;
    }
    // Legacy Animation: Play marks a clip as playing for its length (one frame by default).
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        [NonSerialized] AnimationState m_Current;
        public AnimationClip clip;
        public AnimationState this[string name]
        {
            // Any name yields a state here, created on first use, whereas Unity returns null for a
            // name that has no clip.
            get
            {
                AnimationState s;
                if (!m_States.TryGetValue(name, out s)) m_States[name] = s = new AnimationState();
                return s;
            }
        }
        public bool isPlaying { get { return m_Current != null && Time.time - m_Current.m_Started < m_Current.length / Math.Max(Math.Abs(m_Current.speed), 1e-3f); } }
        public bool Play() { return Play(clip != null ? clip.name : ""); }
        /// <summary>
        /// This always returns true here, even with no clip of that name, whereas Unity returns
        /// false when nothing can be played.
        /// </summary>
        public bool Play(string animation) { m_Current = this[animation]; m_Current.m_Started = Time.time; return true; }
    }

    // ---- immediate-mode GUI and gizmos: nothing is drawn, no button is ever pressed ----
    public class GUILayoutOption { }
    public static class GUI
    {
        public static Matrix4x4 matrix { get; set; }
        public static bool Button(Rect position, string text) { return false; }
        public static void Box(Rect position, string text) { }
    }
    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
    }
    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) { }
        public static Rect ScreenToGUIRect(Rect screenRect) { return screenRect; }
    }
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
    public static class Graphics
    {
        public static RenderBuffer activeColorBuffer { get { return new RenderBuffer(); } }
        public static RenderBuffer activeDepthBuffer { get { return new RenderBuffer(); } }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, Material mat) { }
        public static void SetRenderTarget(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { }
    }
}
