/*
 * A plain stand-in for part of the Unity engine: the input state. There is no device; the host
 * program sets what was pressed before running a frame. Every pressed state lasts one frame (it
 * is cleared at the frame's end and also counts as anyKeyDown); the mouse position persists.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<string> buttons = new HashSet<string>();
        private static readonly HashSet<int> mouseButtons = new HashSet<int>();
        private static bool anyKey;

        /// <summary>Screen position of the mouse; the host sets it and it persists.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool anyKeyDown => anyKey;
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
        public static bool GetButton(string buttonName) => buttons.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => buttons.Contains(buttonName);
        public static bool GetMouseButton(int button) => mouseButtons.Contains(button);

        public static void SetAxis(string name, float value)
        {
            axes[name] = value;
            anyKey = true;
        }

        public static void SetButton(string name)
        {
            buttons.Add(name);
            anyKey = true;
        }

        public static void SetMouseButton(int button)
        {
            mouseButtons.Add(button);
            anyKey = true;
        }

        public static void PressAnyKey() => anyKey = true;

        internal static void EndFrame()
        {
            axes.Clear();
            buttons.Clear();
            mouseButtons.Clear();
            anyKey = false;
        }
    }
}
