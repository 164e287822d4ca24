// Stand-in for the Unity engine API, written from this project's calls (not from Unity's sources):
// UI controls, events, pointer clicks, scene loading and TextMesh Pro text.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in new List<UnityAction<T0>>(listeners))
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;

        public override string ToString()
        {
            return "Text \"" + text.Replace("\n", "\\n") + "\"" + (color.ToString() == "white" ? "" : " " + color);
        }
    }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        public override string ToString()
        {
            return "Image " + color + (sprite == null ? "" : " sprite=" + sprite.name);
        }
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// Setting value here neither clamps it nor raises an event, whereas Unity's Slider clamps
        /// it to its minimum and maximum and invokes onValueChanged.
        /// </summary>
        public float value { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Slider {0:0.##}", value);
        }
    }

    public class Dropdown : Behaviour
    {
        public int value { get; set; }

        public override string ToString()
        {
            return "Dropdown " + value;
        }
    }

    public class Toggle : Behaviour
    {
        /// <summary>
        /// Setting isOn here, like Dropdown's value above, raises no event, whereas Unity's Toggle
        /// and Dropdown invoke onValueChanged when the value changes.
        /// </summary>
        public bool isOn { get; set; }

        public override string ToString()
        {
            return "Toggle " + (isOn ? "on" : "off");
        }
    }

    public class ScrollRect : Behaviour
    {
        public UnityEngine.Events.UnityEvent<Vector2> onValueChanged { get; } = new UnityEngine.Events.UnityEvent<Vector2>();

        public override string ToString()
        {
            return "ScrollRect";
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene loads at the end of the current frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            EngineHost.RequestScene(sceneBuildIndex);
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text { get; set; } = "";

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public override string ToString()
        {
            return "TextMeshProUGUI \"" + text.Replace("\n", "\\n") + "\"";
        }
    }
}
