// Stand-in for UnityEngine (the engine is not rebuilt): Debug logging to the standard error stream through a replaceable handler.
using System;

namespace UnityEngine
{
    public class Logger
    {
        public ILogHandler logHandler { get; set; }

        /// <summary>False keeps messages off the console (Application.logMessageReceived still sees them).</summary>
        public bool logEnabled { get; set; } = true;

        public Logger(ILogHandler handler)
        {
            logHandler = handler;
        }
    }

    public static class Debug
    {
        sealed class ConsoleLogHandler : ILogHandler
        {
            public void LogFormat(LogType logType, Object context, string format, params object[] args)
            {
                string text;
                try
                {
                    // A format that string.Format rejects is logged here as its raw text, while
                    // Unity's handler lets the FormatException reach the caller.
                    text = args == null || args.Length == 0 ? format : string.Format(format, args);
                }
                catch (FormatException)
                {
                    text = format;
                }
                Write(logType, text, "");
            }

            public void LogException(Exception exception, Object context)
            {
                Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
            }

            static void Write(LogType type, string text, string stack)
            {
                if (unityLogger.logEnabled)
                {
                    string prefix = type == LogType.Log ? "" : type + ": ";
                    Console.Error.WriteLine(prefix + text + (stack.Length > 0 ? "\n" + stack : ""));
                }
                Application.RaiseLog(text, stack, type);
            }
        }

        public static Logger unityLogger { get; } = new Logger(new ConsoleLogHandler());

        static void Send(LogType type, object message, Object context)
        {
            unityLogger.logHandler.LogFormat(type, context, "{0}", message == null ? "Null" : message.ToString());
        }

        public static void Log(object message) { Send(LogType.Log, message, null); }
        public static void Log(object message, Object context) { Send(LogType.Log, message, context); }
        public static void LogWarning(object message) { Send(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { Send(LogType.Warning, message, context); }
        public static void LogError(object message) { Send(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { Send(LogType.Error, message, context); }

        public static void LogWarningFormat(string format, params object[] args)
        {
            unityLogger.logHandler.LogFormat(LogType.Warning, null, format, args);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            unityLogger.logHandler.LogFormat(LogType.Error, null, format, args);
        }

        public static void LogException(Exception exception)
        {
            unityLogger.logHandler.LogException(exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            unityLogger.logHandler.LogException(exception, context);
        }
    }
}
