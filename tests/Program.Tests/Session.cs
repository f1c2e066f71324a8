using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameServerStandIns;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The program as a person runs it: the start (its own process, since the engine and the client keep
    /// static state) against the server stand-in in this process, driven by console commands.
    /// </summary>
    public sealed class Session : IDisposable
    {
        public readonly GameServerStandIn Server = new GameServerStandIn();
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));
        readonly string m_strUrl;

        public Session()
        {
            m_strUrl = Server.Start();
        }

        /// <summary>Starts the program on this session's folder (a first start, then next starts), runs the script, returns what it printed.</summary>
        public string Run(params string[] commands)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Start.dll"));
            info.ArgumentList.Add("--server");
            info.ArgumentList.Add(m_strUrl);
            info.ArgumentList.Add("--folder");
            info.ArgumentList.Add(Folder);
            using (Process process = Process.Start(info))
            {
                process.ErrorDataReceived += (sender, e) => { };
                process.BeginErrorReadLine();
                try
                {
                    foreach (string command in commands)
                    {
                        process.StandardInput.WriteLine(command);
                    }
                    process.StandardInput.Close();
                }
                catch (IOException)
                {
                    // The program quit before reading the whole script.
                }
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000), "the program did not quit");
                Assert.Equal(0, process.ExitCode);
                Assert.DoesNotContain("no active object", output);
                Assert.DoesNotContain("no input", output);
                return output;
            }
        }

        /// <summary>The window stack of the last `show` in the output, top first.</summary>
        public static string TopWindow(string output)
        {
            Match m = Regex.Matches(output, @"^windows: .*\(top: (\S+)\)", RegexOptions.Multiline).LastOrDefault();
            return m == null ? null : m.Groups[1].Value;
        }

        public static string TopMessageBox(string output)
        {
            Match last = Regex.Matches(output, @"^message boxes: .*$", RegexOptions.Multiline).LastOrDefault();
            Match m = last == null ? null : Regex.Match(last.Value, @"\(top: (\S+)\)");
            return m == null || !m.Success ? null : m.Groups[1].Value;
        }

        /// <summary>The game operations (do=Op or passport service names) the client sent, in order.</summary>
        public string[] Ops
        {
            get { return Server.Requests.Select(r => r.Op).ToArray(); }
        }

        public void Dispose()
        {
            Server.Stop();
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
