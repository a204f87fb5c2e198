// Stand-in for the Unity engine: Input (no keys down; the touches are the host's fingers, EngineHost.Touch).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Touches come only from fingers the host adds: each frame NextFrame turns every finger into
    /// one Touch, first Began, then Stationary, then Ended, and never Moved, since a finger keeps
    /// its position.
    /// </summary>
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public static partial class Input
    {
        sealed class Finger { public int id, frames, shown; public Vector2 position; }

        static readonly List<Finger> s_fingers = new List<Finger>();
        static readonly List<Touch> s_touches = new List<Touch>();

        static Input() { EngineHost.Resetting += () => { s_fingers.Clear(); s_touches.Clear(); }; }

        public static int touchCount => s_touches.Count;
        public static Touch GetTouch(int index) => index >= 0 && index < s_touches.Count ? s_touches[index] : throw new System.ArgumentException("Index out of bounds.");

        // A finger put down from the next frame on, with the lowest free finger id.
        internal static void AddFinger(Vector2 position, int frames)
        {
            int id = 0;
            while (s_fingers.Exists(f => f.id == id)) id++;
            s_fingers.Add(new Finger { id = id, frames = System.Math.Max(1, frames), position = position });
        }

        // At each frame's start: a finger is Began on its first frame, Stationary while held, Ended on the frame after.
        internal static void NextFrame()
        {
            s_touches.Clear();
            foreach (var f in s_fingers)
            {
                var phase = f.shown == 0 ? TouchPhase.Began : f.shown < f.frames ? TouchPhase.Stationary : TouchPhase.Ended;
                s_touches.Add(new Touch { fingerId = f.id, position = f.position, phase = phase, tapCount = 1, deltaTime = Time.deltaTime });
                f.shown++;
            }
            s_fingers.RemoveAll(f => f.shown > f.frames);
        }
        /// <summary>
        /// Always false here, unlike Unity, which reports real key presses.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyUp(KeyCode key) => false;
    }
}
