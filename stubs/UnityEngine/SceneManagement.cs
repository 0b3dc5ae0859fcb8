// Stand-in of the Unity engine: UnityEngine.SceneManagement, scenes built by the builders the host registered.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Engine.SceneData data;
        internal Scene(Engine.SceneData data) { this.data = data; }
        public string name { get { return data?.name; } }
        public int buildIndex { get { return data == null ? -1 : data.buildIndex; } }
        public bool isLoaded { get { return data != null && data.loaded; } }
    }

    public static class SceneManager
    {
        public static void LoadScene(int buildIndex) { Engine.RequestLoad(null, buildIndex, false); }
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) { Engine.RequestLoad(name, -1, mode == LoadSceneMode.Additive); }

        public static Scene GetActiveScene() { return new Scene(Engine.active); }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(Engine.scenes.FirstOrDefault(s => s.name == name && s != Engine.dontDestroy));
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Engine.active = Engine.target = scene.data;
            return true;
        }

        /// <summary>
        /// The scene is unloaded at once, even when it is the only scene left; Unity refuses to
        /// unload the last loaded scene.
        /// </summary>
        public static bool UnloadScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            foreach (GameObject g in Engine.objects.Where(g => g.scene == scene.data && g.transform.parent == null)) Object.Destroy(g);
            scene.data.loaded = false;
            Engine.scenes.Remove(scene.data);
            if (Engine.active == scene.data) Engine.active = Engine.target = Engine.scenes.LastOrDefault(s => s != Engine.dontDestroy);
            return true;
        }
    }
}
