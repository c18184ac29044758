using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Scene 0 of the game, as the engine would load it: the NGUI root with its camera and the touch
    /// blocker, and the SystemManager whose Awake starts the boot chain.
    /// </summary>
    public static class Scene0
    {
        public static void Register()
        {
            SceneManager.SetSceneBuilder(0, Build);
        }

        public static void Build()
        {
            GameObject root = new GameObject("UI Root");
            GameObject camera = new GameObject("Camera");
            camera.transform.parent = root.transform;
            Camera cam = camera.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 1f;
            camera.AddComponent<UICamera>();
            GameObject block = new GameObject("BlockTouchEvent");
            block.transform.parent = camera.transform;
            block.SetActive(false);

            // The serialized field is wired before Awake, as the engine does for a scene object.
            GameObject system = new GameObject("SystemManager");
            system.SetActive(false);
            SystemManager manager = system.AddComponent<SystemManager>();
            typeof(SystemManager).GetField("m_UICamera", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .SetValue(manager, cam);
            system.SetActive(true);
        }
    }
}
