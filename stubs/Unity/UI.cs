// Stands in for the Unity engine (part 5: UI, TextMeshPro, events, assertions).
using System;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        [SerializeField] float fill = 1;
        public Color color = new Color(1, 1, 1, 1);

        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount { get => fill; set => fill = Math.Max(0f, Math.Min(1f, value)); }
    }

    public class Text : Component
    {
        /// <summary>
        /// A plain field, so null stays null here, unlike Unity's Text, which stores null as an
        /// empty string.
        /// </summary>
        public string text = "";
    }

    public class Button : Component { }
}

namespace UnityEngine.Events
{
    public class UnityEvent { }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text = "";
    }

    public class TMP_InputField : Component
    {
        [SerializeField] string value = "";
        public bool readOnly;

        /// <summary>Null is stored as "".</summary>
        public string text { get => value; set => this.value = value ?? ""; }
    }
}
