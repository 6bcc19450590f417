// Stand-in for the SPFX effects runtime, written from the game's calls (the game's own
// SPFXCamera.cs holds SPFXInstance and the cameras). Nothing is rendered: an effect is a timeline
// of clip events given as serialized data (ClipEvents, Length), which Play and KickTrigger start
// and which reach the game through SPFXSystem.ClipEventEventCallback as frames pass.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SPFX
{
    public enum eDrawLayer
    {
        PreTransparent
    }

    public enum eDebugInfoType
    {
        NoDebug,
        GeneralParticle
    }

    /// <summary>Parameters of a clip event, as set in the effect's timeline.</summary>
    public struct CLIPEVENTDATA
    {
        public string StrParam1;
        public string StrParam2;
        public int IntParam1;
    }

    /// <summary>A clip event of an effect: fired Time seconds after trigger Trigger starts (0 = Play).</summary>
    [Serializable]
    public class SPFXClipEvent
    {
        public int Trigger;
        public float Time;
        public string StrParam1;
        public string StrParam2;
        public int IntParam1;
    }

    public static class SPFXSystem
    {
        public delegate void ClipEventEvent(CLIPEVENTDATA data);

        public static ClipEventEvent ClipEventEventCallback;

        public static void Initialize()
        {
        }

        public static void PushBillboardCamera(Camera camera)
        {
        }

        public static void PopBillboardCamera(Camera camera)
        {
        }

        /// <summary>No renderer: drawing is left out.</summary>
        public static void RenderingAll(Camera camera, Light light, IntPtr colorTex, IntPtr depthTex, bool reverseH, eDrawLayer[] layers, eDebugInfoType debugInfo, bool projectionMap)
        {
        }

        internal static void RaiseClipEvent(SPFXClipEvent clipEvent)
        {
            var callback = ClipEventEventCallback;
            if (callback != null)
            {
                callback(new CLIPEVENTDATA { StrParam1 = clipEvent.StrParam1, StrParam2 = clipEvent.StrParam2, IntParam1 = clipEvent.IntParam1 });
            }
        }
    }

    /// <summary>Base of the game's SPFXInstance: plays the effect's timeline of clip events.</summary>
    public class SPFXInstanceBase : MonoBehaviour
    {
        /// <summary>The effect's clip events (the effect data).</summary>
        public SPFXClipEvent[] ClipEvents = new SPFXClipEvent[0];
        /// <summary>Seconds a play lasts; a looping effect plays until stopped.</summary>
        public float Length;

        public bool IsLoop;
        public bool IsAutoRun;
        public bool IsAutoRelease;
        public bool IsLoadOnAwake;
        public bool IsSharedResource;
        public float PlaySpeed = 1f;
        public float Opacity = 1f;
        public Color Color = Color.white;
        public Transform TargetTransform { get; set; }

        readonly List<SPFXClipEvent> pending = new List<SPFXClipEvent>();
        float playTime;
        float triggerTime;
        bool playing;

        public bool Playing { get { return playing; } }

        protected void Awake()
        {
            if (IsLoadOnAwake) Load();
        }

        protected void Start()
        {
            if (IsAutoRun) Play();
        }

        protected void OnEnable()
        {
        }

        protected void OnDisable()
        {
        }

        protected void OnDestroy()
        {
            pending.Clear();
        }

        protected void Update()
        {
            if (!playing) return;

            float step = Time.deltaTime * PlaySpeed;
            playTime += step;
            triggerTime += step;

            // Events are fired in time order; one fired event may start another trigger.
            foreach (var clipEvent in pending.FindAll(e => e.Time <= triggerTime))
            {
                pending.Remove(clipEvent);
                SPFXSystem.RaiseClipEvent(clipEvent);
            }

            if (!IsLoop && playTime >= Length && pending.Count == 0)
            {
                playing = false;
                if (IsAutoRelease) Destroy(gameObject);
            }
        }

        public void Load()
        {
        }

        public void Play()
        {
            playing = true;
            playTime = 0f;
            StartTrigger(0);
        }

        public void KickTrigger(int trigger)
        {
            if (!playing) Play();
            StartTrigger(trigger);
        }

        void StartTrigger(int trigger)
        {
            triggerTime = 0f;
            pending.Clear();
            foreach (var clipEvent in ClipEvents)
            {
                if (clipEvent.Trigger == trigger) pending.Add(clipEvent);
            }
            pending.Sort((a, b) => a.Time.CompareTo(b.Time));
        }

        /// <summary>No renderer: textures are not drawn.</summary>
        public void SwapTexture(string name, Texture texture)
        {
        }

        public void SwapTexture(int index, Texture texture)
        {
        }

        public void SetTexture(List<Texture> textures)
        {
        }
    }
}
