// Stand-in for UnityEngine (the engine is not rebuilt): immediate-mode GUI calls (nothing is drawn, no button is ever pressed), the clipboard and the on-screen keyboard.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static bool Button(string text) => false;
        public static string TextField(string text) => text;

        public static void Label(string text)
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void BeginHorizontal()
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical()
        {
        }

        public static void EndVertical()
        {
        }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class TouchScreenKeyboard
    {
        public static bool isSupported => false;
    }
}
