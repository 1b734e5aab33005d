/*
 * Runs the built Updater and JalbeLio programs as real processes in a scratch folder from
 * ProgramRun, then checks the files on disk and the windows and processes left afterwards. The
 * tests cover a full install, a cancel before the swap, a close during rollback, and five kinds of
 * bad archive. Each of these must end with the old files in place and JalbeLio running, or, for a
 * bad archive, with an error box and the window still open.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalbeLio.Tests
{
    public class UpdaterTests
    {
        /// <summary>
        /// With no entries this still writes a valid zip that is empty, which is what the "empty"
        /// case uses.
        /// </summary>
        private static void MakeArchive(string path, params (string Name, byte[] Data)[] entries)
        {
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach (var entry in entries)
                    using (var stream = zip.CreateEntry(entry.Name).Open())
                        stream.Write(entry.Data, 0, entry.Data.Length);
        }

        [Fact]
        public void Update_InstallsEveryFile_DeletesArchive_AndStartsJalbeLioAgain()
        {
            using (var run = new ProgramRun())
            {
                File.WriteAllText(run.PathOf("readme.txt"), "old");
                // The archive overwrites an existing file and adds one under folders that do not
                // exist yet, so the updater must create data/sub.
                MakeArchive(run.PathOf("PBUpdate.zip"), ("readme.txt", Encoding.UTF8.GetBytes("new")), ("data/sub/a.txt", Encoding.UTF8.GetBytes("a")));

                run.Start("Updater.exe", "JalbeLio.exe");

                Assert.True(run.Process.WaitForExit(60000), "the updater closes itself after the update");
                Assert.Equal("new", File.ReadAllText(run.PathOf("readme.txt")));
                Assert.Equal("a", File.ReadAllText(run.PathOf("data/sub/a.txt")));
                Assert.False(File.Exists(run.PathOf("PBUpdate.zip")));
                Assert.True(ProgramRun.WaitFor(() => run.ProcessesRunning("JalbeLio.exe").Length > 0, 60000));
            }
        }

        [Fact]
        public void CancelDuringUpdate_LeavesOldFiles_AndStartsOldJalbeLio()
        {
            using (var run = new ProgramRun())
            {
                File.WriteAllText(run.PathOf("readme.txt"), "old");
                // 200 MiB of zeros makes extraction take long enough for the cancel click to land
                // during the update.
                MakeArchive(run.PathOf("PBUpdate.zip"), ("readme.txt", Encoding.UTF8.GetBytes("new")), ("big.bin", new byte[200 * 1024 * 1024]));
                // A JalbeLio process that stays listed after it is killed (a zombie, never reaped
                // by its parent) keeps the updater in its closing step for about six seconds.
                File.Copy("/bin/true", run.PathOf("JalbeLio"));
                // sh starts the copied program in the background, then replaces itself with sleep
                // 15, which never waits for its child, so the exited child stays listed.
                System.Diagnostics.Process.Start("sh", "-c \"'" + run.PathOf("JalbeLio") + "' & exec sleep 15\"");

                run.Start("Updater.exe", "JalbeLio.exe");
                string window = null;
                // The title must be "JalbeLio", a space, then one or more characters outside
                // printable ASCII.
                Assert.True(ProgramRun.WaitFor(() => (window = ProgramRun.FindWindow("^JalbeLio [^ -~]+$")) != null, 60000));
                // The cancel button of the 120-dpi layout, as Mono scales it to 96 dpi.
                ProgramRun.Click(window, 400, 210);

                Assert.True(run.Process.WaitForExit(60000));
                Assert.Equal("old", File.ReadAllText(run.PathOf("readme.txt")));
                Assert.False(File.Exists(run.PathOf("big.bin")));
                // A cancel must remove the updater's ".update-*" working folders and keep the
                // archive for a later try.
                Assert.Empty(Directory.GetDirectories(run.Folder, ".update-*"));
                Assert.True(File.Exists(run.PathOf("PBUpdate.zip")));
                Assert.True(ProgramRun.WaitFor(() => run.ProcessesRunning("JalbeLio.exe").Length > 0, 60000));
            }
        }

        [Fact]
        public void CloseAfterCancelWhileInstalling_WaitsForTheRollback_AndStartsOldJalbeLio()
        {
            using (var run = new ProgramRun())
            {
                // 3000 files named f0000 to f2999 give the install enough work for the test to
                // catch it part-way.
                var files = Enumerable.Range(0, 3000).Select(i => "files/f" + i.ToString("0000") + ".txt").ToArray();
                Directory.CreateDirectory(run.PathOf("files"));
                foreach (var file in files)
                    File.WriteAllText(run.PathOf(file), "old");
                MakeArchive(run.PathOf("PBUpdate.zip"), files.Select(f => (f, Encoding.UTF8.GetBytes("new"))).ToArray());
                // The cancel test's zombie JalbeLio would hold this updater in its closing step.
                Assert.True(ProgramRun.WaitFor(() => System.Diagnostics.Process.GetProcessesByName("JalbeLio").Length == 0, 60000));

                run.Start("Updater.exe", "JalbeLio.exe");
                string window = null;
                Assert.True(ProgramRun.WaitFor(() => (window = ProgramRun.FindWindow("^JalbeLio [^ -~]+$")) != null, 60000));
                // A third of the files are swapped: cancel, then close the window at once.
                Assert.True(ProgramRun.WaitFor(() => { try { return File.ReadAllText(run.PathOf(files[1000])) == "new"; } catch (IOException) { return false; } }, 60000));
                ProgramRun.Click(window, 400, 210);
                ProgramRun.CloseWindow(window);

                Assert.True(run.Process.WaitForExit(60000));
                // Every file is old again, so the rollback finished before the process exited,
                // even though the window was closed right after cancel.
                Assert.All(files, f => Assert.Equal("old", File.ReadAllText(run.PathOf(f))));
                Assert.True(ProgramRun.WaitFor(() => run.ProcessesRunning("JalbeLio.exe").Length > 0, 60000));
            }
        }

        [Theory]
        [InlineData("missing")]
        [InlineData("short")]
        [InlineData("empty")]
        [InlineData("corrupt")]
        [InlineData("escaping")]
        public void BadArchive_ShowsError_KeepsWindowOpen_AndOldFiles(string kind)
        {
            using (var run = new ProgramRun())
            {
                var archive = run.PathOf("PBUpdate.zip");
                File.WriteAllText(run.PathOf("readme.txt"), "old");
                if (kind == "short") File.WriteAllBytes(archive, new byte[10]);
                if (kind == "empty") MakeArchive(archive);
                if (kind == "corrupt") File.WriteAllBytes(archive, Encoding.ASCII.GetBytes(new string('x', 200)));
                if (kind == "escaping") MakeArchive(archive, ("readme.txt", Encoding.UTF8.GetBytes("new")), ("../escaped.txt", Encoding.UTF8.GetBytes("x")));

                run.Start("Updater.exe", "JalbeLio.exe");

                // A window titled exactly "OK" stands for the error message box.
                Assert.True(ProgramRun.WaitFor(() => ProgramRun.FindWindow("^OK$") != null, 60000), "the error message box shows");
                Assert.False(run.Process.HasExited);
                Assert.Equal("old", File.ReadAllText(run.PathOf("readme.txt")));
                // The escaping entry must not have been written beside the run folder.
                Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(run.Folder), "escaped.txt")));
                // An archive the updater rejects is left in place; only the "missing" case has
                // none.
                Assert.Equal(kind != "missing", File.Exists(archive));
            }
        }

        [Fact]
        public void JalbeLio_Starts_WithItsMainWindow()
        {
            using (var run = new ProgramRun())
            {
                run.Start("JalbeLio.exe");
                Assert.True(ProgramRun.WaitFor(() => ProgramRun.FindWindow("^JalbeLio$") != null, 60000));
                Assert.False(run.Process.HasExited);
            }
        }
    }
}
