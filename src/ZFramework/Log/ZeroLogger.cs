/*
 * Mirrors every Unity log message into a timestamped text file. Init opens the file and wraps
 * Unity's current log handler, so each message still reaches the original handler and is then
 * passed to Write. Write formats one line and queues it; asynchronous writes to the shared
 * StreamWriter are chained one at a time through onWriteFinish, under a lock on the queue. Init
 * must run before any log call, because Write uses the writer that Init creates.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics;
using UnityEngine;
namespace ZFramework.Log
{
    public class ZeroLogger
    {
        public static string LogPath { get { return Application.dataPath + " /../RunningLog/"; } }
        static StreamWriter sw;
        public static void Init()
        {
            // The name resolves to whole seconds, so two Init calls in the same second pick the
            // same file, which is deleted first.
            string LogFileName = System.DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss") + ".txt";
            if (!System.IO.Directory.Exists(LogPath))
            {
                System.IO.Directory.CreateDirectory(LogPath);
            }
            if (System.IO.File.Exists(LogPath + LogFileName))
            {
                System.IO.File.Delete(LogPath + LogFileName);
            }
            sw = new StreamWriter(LogPath + LogFileName, true, Encoding.Default);
            sw.AutoFlush = true;

            // The previous handler is kept inside the wrapper, so console output continues.
            UnityEngine.Debug.unityLogger.logHandler = new ZeroLogHandler(UnityEngine.Debug.unityLogger.logHandler);

        }

        public class ZeroLogHandler : ILogHandler
        {
            public ILogHandler OriginHandler { get; protected set; }
            public ZeroLogHandler(ILogHandler handler)
            {
                OriginHandler = handler;
            }

            public void LogException(System.Exception exception, Object context)
            {
                OriginHandler.LogException(exception, context);
                Write(LogType.Exception, exception.ToString(), new StackTrace(true).ToString());
            }

            public void LogFormat(LogType logType, Object context, string format, params object[] args)
            {
                string fmt = string.Format("[{0}][{1}]:", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), logType);
                OriginHandler.LogFormat(logType, context, fmt + format, args);
                string text = string.Format(format, args);
                Write(logType, text, new StackTrace(true).ToString());
            }
        }

        protected static Queue<string> pendingOutput = new Queue<string>();
        public static void Write(LogType type, string logString, string stackTrace = null)
        {
            string output = string.Format("[{0}][{1}]:", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), type);
            // Escaping newlines keeps each message on one line; the stack trace added below is not
            // escaped.
            output += logString.Replace("\n", "\\n");
            if (!output.EndsWith("\n")) output += "\n";
            if (type == LogType.Exception || type == LogType.Error || type == LogType.Assert)
                output += stackTrace + "\n\n";

            lock (pendingOutput)
            {
                pendingOutput.Enqueue(output);
                // A count above one means a write is already running; its completion callback will
                // pick this entry up.
                if (pendingOutput.Count > 1)
                    return;

                sw.WriteAsync(output).ContinueWith(onWriteFinish);
            }
        }

        /// <summary>
        /// Removes the entry whose write just finished, which is still at the head, then starts the
        /// next one, so entries reach the file in queue order.
        /// </summary>
        static void onWriteFinish(Task task)
        {
            lock (pendingOutput)
            {
                pendingOutput.Dequeue();
                if (pendingOutput.Count == 0)
                    return;

                task = sw.WriteAsync(pendingOutput.Peek());
                task.ContinueWith(onWriteFinish);
            }
        }
    }
}
