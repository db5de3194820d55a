// Stand-in for Unity's scene loading. The host sets the build list and fills each scene in sceneLoaded.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>For the host: the scene names by build index.</summary>
        public static string[] buildList = new string[0];

        /// <summary>For the host: called once the old scene's objects are gone, to build the new one.</summary>
        public static event Action<Scene> sceneLoaded;

        static Scene active;
        static int pending = -1;

        public static Scene GetActiveScene() => active;

        /// <summary>The load happens at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        public static void LoadSceneAsync(string sceneName) => pending = Array.IndexOf(buildList, sceneName);

        internal static void EndFrame()
        {
            if (pending < 0) return;
            active = new Scene { buildIndex = pending, name = pending < buildList.Length ? buildList[pending] : null };
            pending = -1;
            Engine.DestroyAll();
            sceneLoaded?.Invoke(active);
        }

        internal static void Reset()
        {
            active = default;
            pending = -1;
            buildList = new string[0];
            sceneLoaded = null;
        }
    }
}
