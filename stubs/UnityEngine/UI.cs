// A stand-in for the Unity engine's UI: only the state the game sets; nothing is drawn.
namespace UnityEngine.UI
{
    public class Button : Component
    {
        public bool interactable = true;
    }

    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}
