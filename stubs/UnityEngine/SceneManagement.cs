// Part of the Unity engine stand-in: scenes. Loading destroys the current scene's roots (not DontDestroyOnLoad ones)
// at the end of the frame and asks the host to build the named scene (UnityEngine.StandIn.Engine.SceneBuilder).
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_Name;
        public string name { get { return m_Name ?? ""; } }
    }

    public static class SceneManager
    {
        internal static Scene s_Active;
        public static Scene GetActiveScene() { return s_Active; }

        static string NameOf(int index)
        {
            var scenes = StandIn.Engine.BuildScenes;
            if (scenes == null || index < 0 || index >= scenes.Length) throw new ArgumentException("Scene with build index " + index + " is not in the build settings");
            return scenes[index];
        }

        public static void LoadScene(string sceneName) { Load(sceneName, null); }
        public static void LoadScene(int sceneBuildIndex) { Load(NameOf(sceneBuildIndex), null); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { var op = new AsyncOperation(); op.m_Progress = 0.9f; Load(sceneName, op); return op; }

        // The switch happens at the end of the frame; an asynchronous load waits for allowSceneActivation.
        static void Load(string name, AsyncOperation op)
        {
            Action doLoad = null;
            doLoad = () =>
            {
                if (op != null && !op.allowSceneActivation) { Runtime.EndOfFrame(doLoad); return; }
                Switch(name);
                if (op != null) op.Finish();
            };
            Runtime.EndOfFrame(doLoad);
        }

        internal static void Switch(string name)
        {
            Runtime.DestroyRoots(false);
            s_Active = new Scene { m_Name = name };
            var build = StandIn.Engine.SceneBuilder;
            if (build == null) Debug.LogWarning("No scene builder is set: scene " + name + " is empty.");
            else build(name);
        }
    }
}
