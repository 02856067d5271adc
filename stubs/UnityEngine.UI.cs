// Stand-in for Unity's UI (UnityEngine.UI) and events (UnityEngine.Events), not a rebuild: only the members
// the game's scripts call. Nothing is drawn: an Image holds its sprite, a Text its text, and a Button's
// click is Invoke on its onClick.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        // Sizes the image to its sprite on screen: nothing to do without a renderer.
        public void SetNativeSize() { }
    }

    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}
