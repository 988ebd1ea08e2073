/*
 * Drives the built program end to end. CynerelProcess copies the program's files into a fresh
 * temporary folder, starts it under mono, writes commands to its standard input, and collects its
 * output lines in a queue. WaitFor consumes that queue in order and records every line in Seen.
 * The tests pair it with FeedServer, so subscribing, syncing, alerts, config export and import,
 * and email can all be checked against real HTTP responses.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Cynerel.Tests
{
    /// <summary>
    /// Runs Cynerel.exe from a copy of its folder, as a user would, typing its commands.
    /// </summary>
    sealed class CynerelProcess : IDisposable
    {
        private readonly Process process;
        /// <summary>
        /// Filled by the output event on another thread and drained by WaitFor, so lines arrive in
        /// the order the program printed them.
        /// </summary>
        private readonly BlockingCollection<string> output = new BlockingCollection<string>();
        public readonly List<string> Seen = new List<string>();

        public CynerelProcess(string directory, string path = null)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "Cynerel.exe");
            start.WorkingDirectory = directory;
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            if (path != null)
                start.EnvironmentVariables["PATH"] = path + Path.PathSeparator + start.EnvironmentVariables["PATH"];
            process = Process.Start(start);
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) output.Add(e.Data); };
            process.BeginOutputReadLine();
        }

        public static string CopyProgram()
        {
            string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(directory);
            // Each call makes a new folder, so state the program saves stays apart between tests;
            // a second process started in the same folder sees that state.
            foreach (string file in new[] { "Cynerel.exe", "Cynerel.exe.config", "Qualalia.FeedManager.dll", "Utilities.dll", "Rss.dll", "Atom.dll", "Microsoft.VisualBasic.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(directory, file));
            return directory;
        }

        public void Send(string line)
        {
            process.StandardInput.WriteLine(line);
        }

        /// <summary>Reads the output up to the first line that holds the text, and returns that line.</summary>
        public string WaitFor(string text)
        {
            string line;
            // Each wait allows 30 seconds for the next line. Lines before the match are consumed,
            // so later WaitFor calls only see output after it.
            while (output.TryTake(out line, 30000))
            {
                Seen.Add(line);
                if (line.Contains(text))
                    return line;
            }
            throw new TimeoutException("no line with \"" + text + "\" in: " + string.Join(" | ", Seen));
        }

        public void Dispose()
        {
            Send("quit");
            // quit is sent first; the process is killed only if it has not exited within 10
            // seconds.
            if (!process.WaitForExit(10000))
                process.Kill();
        }
    }

    public class ProgramTests
    {
        [Fact]
        public void AddAlertSynchronizeListAndRemove()
        {
            using (FeedServer server = new FeedServer())
            {
                string url = server.Serve("news.rss", FeedServer.Rss("News", "Old story"));
                string directory = CynerelProcess.CopyProgram();
                using (CynerelProcess cynerel = new CynerelProcess(directory))
                {
                    cynerel.Send("add " + url + " news");
                    cynerel.Send("alerts " + url + " Mono");
                    cynerel.Send("list");
                    cynerel.WaitFor("News <" + url + "> RSS [news]");
                    server.Serve("news.rss", FeedServer.Rss("News", "Old story", "Mono release", "Weather"));
                    cynerel.Send("sync");
                    // "Old story" was already stored when subscribing, so only the two added items
                    // count as new.
                    Assert.Equal("2 new item(s) in News", cynerel.WaitFor("new item(s)"));
                    cynerel.WaitFor("Synchronized 1 subscription(s)");
                    cynerel.Send("list");
                    cynerel.WaitFor("  Mono release <http://127.0.0.1/Mono-release>");
                    // Of the three items, only "Mono release" contains the alert word "Mono".
                    Assert.Equal("Alert: Mono release (News): Mono release body", cynerel.WaitFor("Alert:"));
                    cynerel.Send("remove " + url);
                    cynerel.Send("list");
                    cynerel.Send("remove " + url);
                    // Marks how many lines were consumed so far; the lines after it come from the
                    // list after removal and from the second remove.
                    int removed = cynerel.Seen.Count;
                    Assert.Equal("remove failed: unknown subscription " + url, cynerel.WaitFor("remove failed"));
                    Assert.DoesNotContain(cynerel.Seen.Skip(removed), line => line.Contains("News <"));
                }
                using (CynerelProcess cynerel = new CynerelProcess(directory))
                {
                    cynerel.Send("list");
                    cynerel.Send("bogus");
                    cynerel.WaitFor("bogus failed: unknown command");
                    // The only line seen is the error, so list printed nothing: the removal
                    // carried over into a new process in the same folder.
                    Assert.Single(cynerel.Seen);
                }
            }
        }

        [Fact]
        public void ConfigExportImportRssAndEmail()
        {
            using (FeedServer server = new FeedServer())
            {
                string url = server.Serve("news.rss", FeedServer.Rss("News", "Story"));
                string directory = CynerelProcess.CopyProgram();
                string exported = Path.Combine(directory, "exported.config");
                string mailto = Path.Combine(directory, "mailto.txt");
                // The fake xdg-open writes its first argument, the mailto URL, to mailto.txt.
                File.WriteAllText(Path.Combine(directory, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + mailto + "\n");
                Process.Start("chmod", "+x " + Path.Combine(directory, "xdg-open")).WaitForExit();
                using (CynerelProcess cynerel = new CynerelProcess(directory, directory))
                {
                    cynerel.Send("add " + url);
                    cynerel.Send("exportconfig " + exported);
                    cynerel.Send("remove " + url);
                    cynerel.Send("importconfig " + exported);
                    cynerel.Send("list");
                    cynerel.WaitFor("News <" + url + "> RSS []");
                    cynerel.Send("add " + server.Root + "missing.rss");
                    // missing.rss was never registered, so FeedServer answers 404.
                    Assert.Contains("(404) Not Found", cynerel.WaitFor("add failed:"));
                    cynerel.Send("rss " + url);
                    Assert.Contains("<description>About News</description>", cynerel.WaitFor("<rss"));
                    cynerel.Send("email " + url);
                    cynerel.Send("email");
                    cynerel.WaitFor("email failed: missing argument");
                }
                // The script runs in a separate process, so the test polls for up to 50 × 100 ms =
                // 5 seconds.
                for (int i = 0; i < 50 && !File.Exists(mailto); i++)
                    System.Threading.Thread.Sleep(100);
                // Expects the subject from the channel title and a body of the escaped channel
                // description, the separator %0a%0d, and the escaped feed URL.
                Assert.Equal("mailto:?subject=News&body=About%20%3Cb%3ENews%3C%2Fb%3E%0a%0d" + Uri.EscapeDataString(url), File.ReadAllText(mailto).Trim());
            }
        }
    }
}
