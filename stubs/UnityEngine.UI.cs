// Stand-in for Unity's UI package (UnityEngine.UI): the members of Button, Text and Image that the
// scripts in src/ call.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public sealed class Button : Behaviour
    {
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public sealed class ButtonClickedEvent
        {
            private readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action listener) => listeners.Add(listener);

            public void Invoke()
            {
                foreach (Action listener in listeners.ToArray()) listener();
            }
        }
    }

    public sealed class Text : Behaviour
    {
        public string text;
    }

    public sealed class Image : Behaviour
    {
        public Sprite sprite;

        private Material ownMaterial;

        public Material material => ownMaterial ??= new Material();

        /// <summary>Sizes the image to its sprite's pixels.</summary>
        public void SetNativeSize()
        {
            if (sprite != null) ((RectTransform)transform).sizeDelta = sprite.size;
        }
    }
}
