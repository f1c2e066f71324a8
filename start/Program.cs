// The start (the host's part): boot scene, frame loop at 60 frames a second, console on standard input.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using GameServerStandIns;
using UnityEngine;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string strServer = null;
            string folder = Path.Combine(AppContext.BaseDirectory, "host");
            // The loop stops one short of the end because each option reads the following argument
            // as its value. A trailing option with no value is ignored, and unknown words are
            // skipped.
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--server")
                {
                    strServer = args[i + 1];
                }
                else if (args[i] == "--folder")
                {
                    folder = args[i + 1];
                }
                else if (args[i] == "--platform")
                {
                    // Enum.Parse throws on a name that is not a RuntimePlatform member, which ends
                    // the program before the scene is built.
                    Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[i + 1]);
                }
            }
            // Without --server, a local server is started and its base URL is used. The variable
            // stays null otherwise, so only a server started here is stopped at the end.
            GameServerStandIn server = null;
            if (strServer == null)
            {
                server = new GameServerStandIn();
                strServer = server.Start();
            }
            Console.WriteLine("server: " + strServer);

            Boot.Scene(strServer, folder);
            HostConsole console = new HostConsole();
            // The scene's first frame (Start of its objects) runs before any command, as the host shows it before input.
            console.Wait(1f / 60f);

            // Standard input is read on a background thread into a queue, so frames keep advancing
            // while no line has arrived. CompleteAdding marks the end of input. IsBackground lets
            // the process exit while ReadLine still blocks.
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            // Each pass runs one waiting command, or advances one frame of 1/60 s when none is
            // waiting. A null result from Execute ends the loop. IsCompleted becomes true only
            // once input has closed and the queue is empty.
            while (!EngineLoop.QuitRequested)
            {
                string line;
                if (lines.TryTake(out line))
                {
                    string output = console.Execute(line);
                    if (output == null)
                    {
                        break;
                    }
                    if (output.Length > 0)
                    {
                        Console.WriteLine(output);
                    }
                }
                else if (lines.IsCompleted)
                {
                    break;
                }
                else
                {
                    console.Wait(1f / 60f);
                }
            }
            if (server != null)
            {
                server.Stop();
            }
            return 0;
        }
    }
}
