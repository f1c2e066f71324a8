// Stand-in for HTMLEngine, an outside HTML-to-UI library that can't be had here: the engine's shared settings, logger and device registration; nothing is rendered.
using UnityEngine;

namespace HTMLEngine
{
    public struct HtColor
    {
        internal byte R, G, B, A;

        public HtColor(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }
    }

    public abstract class HtLogger
    {
        public abstract void Log(HtLogLevel level, string message);
    }

    public abstract class HtDevice
    {
    }

    /// <summary>An object the engine keeps in a pool for reuse.</summary>
    public abstract class PoolableObject
    {
    }

    /// <summary>Settings shared by every HTML view, and the registered logger and device.</summary>
    public static class HtEngine
    {
        static HtLogger s_logger;
        static HtDevice s_device;

        public static string DefaultFontFace = "Arial";
        public static int DefaultFontSize = 16;
        public static HtColor DefaultLinkColor = new HtColor(0, 0, 255, 255);
        public static HtColor LinkHoverColor = new HtColor(255, 0, 0, 255);
        public static HtLogLevel LogLevel = HtLogLevel.Warning;

        public static void RegisterLogger(HtLogger logger)
        {
            s_logger = logger;
        }

        public static void RegisterDevice(HtDevice device)
        {
            s_device = device;
        }

        internal static void Log(HtLogLevel level, string message)
        {
            if (s_logger != null && level >= LogLevel)
            {
                s_logger.Log(level, message);
            }
        }
    }
}

namespace HTMLEngine.Core
{
    /// <summary>Named by the library's ReaderDelegate; the html is not parsed through it here.</summary>
    internal class Reader
    {
    }
}

namespace HTMLEngine.Unity3D
{
    public class Unity3DLogger : HtLogger
    {
        public override void Log(HtLogLevel level, string message)
        {
            switch (level)
            {
                case HtLogLevel.Error:
                    Debug.LogError(message);
                    break;
                case HtLogLevel.Warning:
                    Debug.LogWarning(message);
                    break;
                default:
                    Debug.Log(message);
                    break;
            }
        }
    }
}

namespace HTMLEngine.NGUI
{
    /// <summary>The NGUI drawing device; NGUIHTML builds its labels itself here.</summary>
    public class NGUIDevice : HtDevice
    {
    }
}
