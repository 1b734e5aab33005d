/*
 * Copies the built JalbeLio and Updater executables with their DLLs into a fresh temp folder,
 * starts one of them under mono with that folder as working directory, and drives its windows
 * through xdotool and direct X11 calls. ProcessesRunning finds processes by their /proc command
 * line or working directory, so Dispose can also kill processes the program started itself, and
 * only then deletes the folder. Process is set only by Start, so Dispose kills it only when Start
 * has run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace JalbeLio.Tests
{
    /// <summary>
    /// Runs one of the built programs with Mono in a folder of its own, on the X display that
    /// xvfb-run gives the test run, as a user starts it.
    /// </summary>
    internal sealed class ProgramRun : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps runs apart when several exist at once.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "jalbelio-run-" + Guid.NewGuid().ToString("N"));
        public Process Process;

        public ProgramRun()
        {
            Directory.CreateDirectory(Folder);
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                var name = Path.GetFileName(file);
                // StartsWith also picks up files such as JalbeLio.exe.config next to each exe,
                // while the xunit and TestPlatform DLLs are left out.
                if (name.StartsWith("Updater.exe") || name.StartsWith("JalbeLio.exe") || (name.EndsWith(".dll") && !name.StartsWith("xunit") && !name.Contains("TestPlatform")))
                    File.Copy(file, Path.Combine(Folder, name));
            }
        }

        public string PathOf(string relative) => Path.Combine(Folder, relative);

        public void Start(string exe, string args = "")
        {
            // Running from Folder keeps the relative exe path and any files the program writes
            // inside the run's folder.
            Process = Process.Start(new ProcessStartInfo("mono", exe + " " + args) { WorkingDirectory = Folder, UseShellExecute = false });
        }

        /// <summary>Mono processes started from this folder running the named assembly.</summary>
        public int[] ProcessesRunning(string exe)
        {
            // Only the purely numeric entries under /proc are process ids.
            return Directory.GetDirectories("/proc").Select(d => Path.GetFileName(d)).Where(n => n.All(char.IsDigit)).Where(pid =>
            {
                // A process can exit between the listing and the read, and the read then throws,
                // so such a process counts as not running.
                try
                {
                    // cmdline separates its arguments with NUL bytes, which are replaced with
                    // spaces to get one searchable line.
                    var cmd = File.ReadAllText("/proc/" + pid + "/cmdline").Replace('\0', ' ');
                    // Start passes a relative exe path, so the folder may not appear in the
                    // command line, and the working directory is checked as well.
                    return cmd.Contains(exe) && (cmd.Contains(Folder) || ReadLink("/proc/" + pid + "/cwd") == Folder);
                }
                catch { return false; }
            }).Select(int.Parse).ToArray();
        }

        private static string ReadLink(string path)
        {
            // readlink prints the target of the cwd link, which is the process's working
            // directory.
            var p = Process.Start(new ProcessStartInfo("readlink", path) { RedirectStandardOutput = true, UseShellExecute = false });
            var text = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            return text;
        }

        public static bool WaitFor(Func<bool> condition, int ms)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms)
            {
                if (condition()) return true;
                Thread.Sleep(100);
            }
            // One last check after the deadline lets a condition met during the final sleep still
            // count.
            return condition();
        }

        /// <summary>Id of the first X window whose title holds the text, or null.</summary>
        public static string FindWindow(string title)
        {
            // xdotool's --name takes a regular expression matched against window titles, and
            // --onlyvisible skips hidden windows.
            var p = Process.Start(new ProcessStartInfo("xdotool", "search --onlyvisible --name \"" + title + "\"") { RedirectStandardOutput = true, UseShellExecute = false });
            var text = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            // xdotool prints one window id per line; the first non-blank line is returned, or null
            // when there is none.
            return text.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0);
        }

        public static void Click(string window, int x, int y)
        {
            // The coordinates are relative to the window, and WaitForExit makes sure the click has
            // happened before the method returns.
            Process.Start(new ProcessStartInfo("xdotool", "mousemove --window " + window + " " + x + " " + y + " click 1") { UseShellExecute = false }).WaitForExit();
        }

        /// <summary>
        /// Size 192 matches the whole XEvent union that XSendEvent copies, and the fields follow
        /// the ClientMessage layout, with protocol taking the place of the first data long.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 192)]
        private struct XClientMessageEvent
        {
            public int type;
            public IntPtr serial;
            public int send_event;
            public IntPtr display;
            public IntPtr window;
            public IntPtr message_type;
            public int format;
            public IntPtr protocol;
        }

        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XClientMessageEvent message);
        [DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);

        /// <summary>Asks the window to close, as a window manager's close button does.</summary>
        public static void CloseWindow(string window)
        {
            var display = XOpenDisplay(null);
            // Type 33 is ClientMessage, and format 32 marks the data as longs, the first of which
            // is the WM_DELETE_WINDOW atom.
            var message = new XClientMessageEvent { type = 33, window = (IntPtr)long.Parse(window), message_type = XInternAtom(display, "WM_PROTOCOLS", false), format = 32, protocol = XInternAtom(display, "WM_DELETE_WINDOW", false) };
            // With an empty event mask and propagate false, X delivers the event to the client
            // that created the window.
            XSendEvent(display, message.window, false, IntPtr.Zero, ref message);
            XCloseDisplay(display);
        }

        public void Dispose()
        {
            // The program and the updater can run apart from Process, so both are looked up by
            // name in this folder.
            foreach (var exe in new[] { "JalbeLio.exe", "Updater.exe" })
                foreach (var pid in ProcessesRunning(exe))
                    try { Process.GetProcessById(pid).Kill(); } catch { }
            try { if (Process != null && !Process.HasExited) Process.Kill(); } catch { }
            // The short wait gives the killed processes time to release their files before the
            // folder is deleted.
            Thread.Sleep(200);
            try { Directory.Delete(Folder, true); } catch { }
        }
    }
}
