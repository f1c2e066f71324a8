// Stand-in for UnityEngine (the engine is not rebuilt): Input with no keys; the pointer (mouse button 0) is pressed and released by the host (the console's tap).
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        BackQuote = 96,
        M = 109,
        Delete = 127,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        Mouse0 = 323,
        Mouse1 = 324,
    }

    public static class Input
    {
        static Vector3 s_vMousePosition;
        static int s_nDownFrame = -1;
        static int s_nUpFrame = -1;

        /// <summary>The pointer's screen position, where the host last pressed it.</summary>
        public static Vector3 mousePosition
        {
            get { return s_vMousePosition; }
        }

        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        /// <summary>True during the one frame after the host's Press, as Unity answers in the frame the button went down.</summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == s_nDownFrame; }
        /// <summary>True during the one frame after the host's Release.</summary>
        public static bool GetMouseButtonUp(int button) { return button == 0 && Time.frameCount == s_nUpFrame; }

        /// <summary>Host entry: button 0 goes down at a screen position in the next frame.</summary>
        public static void Press(Vector3 screenPosition)
        {
            s_vMousePosition = screenPosition;
            s_nDownFrame = Time.frameCount + 1;
        }

        /// <summary>Host entry: button 0 comes up, where it went down, in the next frame.</summary>
        public static void Release()
        {
            s_nUpFrame = Time.frameCount + 1;
        }
    }
}
