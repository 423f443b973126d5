// Stand-in of the Unity engine (not Unity): UI components, scene loading and pointer events.
using System;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    /// <summary>
    /// The host wires onClick; a press invokes it while interactable.
    /// </summary>
    public class Button : Behaviour
    {
        public bool interactable = true;
        public Action onClick;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>
        /// Swaps the scene at the end of the frame.
        /// </summary>
        public static void LoadScene(string sceneName) => Host.nextScene = sceneName;

        public static Scene GetActiveScene() => new Scene { name = Host.Scene };
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
