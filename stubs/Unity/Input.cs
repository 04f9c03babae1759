// Stand-in for Unity's Input: state that the host sets (StandIn.InputState), read by the scripts.
// Down and up flags last one frame.
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public enum KeyCode
    {
        Tab = 9,
        Return = 13,
        Escape = 27,
        Alpha1 = 49, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        D = 100,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }

    public enum TouchPhase { Began = 0, Moved = 1 }

    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get { return InputState.MousePosition; } }

        public static int touchCount { get { return InputState.Touches.Count; } }

        public static Touch GetTouch(int index) { return InputState.Touches[index]; }

        public static bool GetKeyDown(KeyCode key) { return InputState.KeysDown.Contains(key); }

        public static bool GetMouseButton(int button) { return InputState.ButtonsHeld.Contains(button); }

        public static bool GetMouseButtonDown(int button) { return InputState.ButtonsDown.Contains(button); }

        public static bool GetMouseButtonUp(int button) { return InputState.ButtonsUp.Contains(button); }

        public static float GetAxis(string axisName)
        {
            // An axis the host did not set gives 0 here, where Unity throws for an axis not set up
            // in the Input Manager; a set value also lasts one frame only, as EndFrame clears
            // Axes.
            return InputState.Axes.TryGetValue(axisName, out float v) ? v : 0f;
        }

        internal static void EndFrame() { InputState.EndFrame(); }
    }
}

namespace StandIn
{
    /// <summary>The input that the host (or a test) gives the next frame.</summary>
    public static class InputState
    {
        public static UnityEngine.Vector3 MousePosition;
        public static readonly List<UnityEngine.Touch> Touches = new List<UnityEngine.Touch>();
        public static readonly HashSet<UnityEngine.KeyCode> KeysDown = new HashSet<UnityEngine.KeyCode>();
        public static readonly HashSet<int> ButtonsHeld = new HashSet<int>();
        public static readonly HashSet<int> ButtonsDown = new HashSet<int>();
        public static readonly HashSet<int> ButtonsUp = new HashSet<int>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        public static void PressKey(UnityEngine.KeyCode key) { KeysDown.Add(key); }

        public static void PressButton(int button)
        {
            ButtonsDown.Add(button);
            ButtonsHeld.Add(button);
        }

        public static void ReleaseButton(int button)
        {
            ButtonsHeld.Remove(button);
            ButtonsUp.Add(button);
        }

        internal static void EndFrame()
        {
            KeysDown.Clear();
            ButtonsDown.Clear();
            ButtonsUp.Clear();
            Axes.Clear();
        }
    }
}
