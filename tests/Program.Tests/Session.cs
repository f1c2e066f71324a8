using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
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
        const string Mark = "mark";

        public readonly GameServerStandIn Server;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>Extra start options, e.g. --platform Android.</summary>
        public readonly List<string> Options = new List<string>();
        /// <summary>What the program wrote to standard error (the engine's warnings), oldest first.</summary>
        public readonly ConcurrentQueue<string> Errors = new ConcurrentQueue<string>();
        readonly string m_strUrl;
        Process m_process;
        BlockingCollection<string> m_lines;

        readonly bool m_bOwnServer;

        public Session()
        {
            Server = new GameServerStandIn();
            m_strUrl = Server.Start();
            m_bOwnServer = true;
        }

        /// <summary>A second start against another session's server: a second player at once.</summary>
        public Session(Session other)
        {
            Server = other.Server;
            m_strUrl = other.m_strUrl;
        }

        /// <summary>Copies the server stand-in's data into this session's folder and returns the copy's folder, for a test to change.</summary>
        public string CopyData()
        {
            string data = Path.Combine(Folder, "server-data");
            foreach (string file in Directory.GetFiles(Server.DataRoot, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(data, Path.GetRelativePath(Server.DataRoot, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return data;
        }

        /// <summary>Writes the config.cfg that GameClient reads at start.</summary>
        public void Config(string json)
        {
            Directory.CreateDirectory(Path.Combine(Folder, "data"));
            File.WriteAllText(Path.Combine(Folder, "data", "config.cfg"), json);
        }

        /// <summary>Starts the program on this session's folder (a first start, then next starts).</summary>
        public void Open()
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Start.dll"), "--server", m_strUrl, "--folder", Folder }.Concat(Options))
            {
                info.ArgumentList.Add(arg);
            }
            m_process = Process.Start(info);
            m_process.ErrorDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                {
                    Errors.Enqueue(e.Data);
                }
            };
            m_process.BeginErrorReadLine();
            BlockingCollection<string> lines = m_lines = new BlockingCollection<string>();
            m_process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null)
                {
                    lines.CompleteAdding();
                }
                else
                {
                    lines.Add(e.Data);
                }
            };
            m_process.BeginOutputReadLine();
        }

        /// <summary>Runs console commands in the open program; returns what they printed.</summary>
        public string Send(params string[] commands)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                foreach (string command in commands.Concat(new[] { Mark }))
                {
                    m_process.StandardInput.WriteLine(command);
                }
                m_process.StandardInput.Flush();
            }
            catch (IOException)
            {
                // The program quit before reading the whole script.
            }
            string line;
            while (m_lines.TryTake(out line, 120000) && !line.StartsWith("unknown command " + Mark))
            {
                sb.AppendLine(line);
            }
            string output = sb.ToString();
            Assert.DoesNotContain("no active object", output);
            Assert.DoesNotContain("no input", output);
            return output;
        }

        /// <summary>Quits the open program.</summary>
        public void Close()
        {
            try
            {
                m_process.StandardInput.WriteLine("quit");
                m_process.StandardInput.Close();
            }
            catch (IOException)
            {
                // The program quit by itself.
            }
            Assert.True(m_process.WaitForExit(60000), "the program did not quit");
            Assert.Equal(0, m_process.ExitCode);
            m_process.Dispose();
            m_process = null;
        }

        /// <summary>One start of the program with a script; returns what it printed.</summary>
        public string Run(params string[] commands)
        {
            Open();
            string output = Send(commands);
            Close();
            return output;
        }

        /// <summary>The top window of the last `show` in the output.</summary>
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

        /// <summary>The text of a label as the last `show` printed it.</summary>
        public static string Label(string output, string path)
        {
            Match m = Regex.Matches(output, "^" + Regex.Escape(path) + ": label \"(.*?)\"", RegexOptions.Multiline).LastOrDefault();
            return m == null ? null : m.Groups[1].Value;
        }

        /// <summary>The game operations (do=Op or passport service names) the client sent, in order.</summary>
        public string[] Ops
        {
            get { return Server.Requests.Select(r => r.Op).ToArray(); }
        }

        /// <summary>The form of the last request of this operation.</summary>
        public IReadOnlyDictionary<string, string> Form(string op)
        {
            StandInRequest request = Server.Requests.LastOrDefault(r => r.Op == op);
            Assert.True(request != null, op + " was not sent");
            return request.Form;
        }

        public void Dispose()
        {
            if (m_process != null)
            {
                m_process.Kill(true);
                m_process.Dispose();
            }
            if (m_bOwnServer)
            {
                Server.Stop();
            }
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
