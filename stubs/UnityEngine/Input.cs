// Stand-in for UnityEngine's Input, KeyCode and Screen: no device; keys are pressed by the caller (a test).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, Home = 278 }

    public static class Input
    {
        // The keys held down this frame: the caller (a test, the start program) adds and removes them.
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static bool GetKey(KeyCode key) => KeysDown.Contains(key);
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 320f;
    }
}
