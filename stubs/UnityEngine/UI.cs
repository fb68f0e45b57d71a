// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events): buttons with their click
// events, images and scroll views. Nothing is drawn; the host presses buttons by calling them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public bool interactable = true;
        // Listeners added at run time are not copied with the button.
        [NonSerialized]
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // The image on the button's own object.
        public Image image { get { return GetComponent<Image>(); } }
    }

    public class ScrollRect : Behaviour
    {
        // (0, 1) is the top of the list, (0, 0) its bottom.
        public Vector2 normalizedPosition;
    }
}
