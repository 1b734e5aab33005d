/*
 * Closes a running application, installs a zip update from the updater's own folder on top of it,
 * and relaunches it, showing progress in this window. Shown starts RunUpdateAsync, which kills
 * matching processes, checks the archive, then runs InstallUpdate on a worker thread. There,
 * entries are extracted into a staging folder, and each staged file replaces its target after any
 * existing one is copied to a backup folder; any failure or cancel rolls the applied files back in
 * reverse order. Progress goes through Progress<T> so labels change on the UI thread. The cancel
 * button and the closing event share one CancellationTokenSource and the _allowClose and
 * _updateSucceeded flags, so the window closes only through CloseUpdater.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Updater
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Read from the updater's startup folder; deleted only after a successful install, and
        /// kept otherwise so the update can be run again.
        /// </summary>
        private const string UpdateArchiveName = "PBUpdate.zip";
        /// <summary>
        /// Each attempt waits 300 ms, so the application gets about six seconds of kill-and-recheck
        /// before the update gives up.
        /// </summary>
        private const int MaxCloseAttempts = 20;
        /// <summary>
        /// 1024 cubed bytes, 1 GiB, compared against the sum of the uncompressed sizes the entries
        /// declare before anything is written.
        /// </summary>
        private const long MaxUncompressedBytes = 1024L * 1024L * 1024L;
        /// <summary>
        /// Checked before extraction starts, so an archive over this count writes nothing to
        /// staging.
        /// </summary>
        private const int MaxArchiveEntries = 10000;

        /// <summary>
        /// Absolute path inside the updater folder, as returned by ResolveApplicationPath; started
        /// again after success or cancel.
        /// </summary>
        private readonly string _calledAppPath;
        /// <summary>
        /// File name without extension, the form Process.GetProcessesByName expects.
        /// </summary>
        private readonly string _processName;
        /// <summary>
        /// Shared by the cancel button, the closing handler and every stage of the update;
        /// btnCancel_Click returns once cancellation is requested, so Cancel is called at most
        /// once.
        /// </summary>
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

        /// <summary>
        /// False until CloseUpdater runs; while false, Form1_FormClosing turns any close attempt
        /// into a cancel request.
        /// </summary>
        private bool _allowClose;
        /// <summary>
        /// Set only after files are installed and the archive deleted; afterwards cancel clicks are
        /// ignored and a launch failure is reported as installed.
        /// </summary>
        private bool _updateSucceeded;

        public Form1(string[] args)
        {
            InitializeComponent();

            // With no arguments a default name is used; a blank or outside path makes
            // ResolveApplicationPath throw here, before the window is shown.
            var target = args != null && args.Length > 0 ? args[0] : "JalbeLio.exe";
            _calledAppPath = ResolveApplicationPath(target);
            _processName = Path.GetFileNameWithoutExtension(_calledAppPath);
            lblVersion.Text = "更新器 v" + GetUpdaterVersion();
        }

        /// <summary>
        /// RunUpdateAsync handles its own failures and reports them in the window.
        /// </summary>
        private async void Form1_Shown(object sender, EventArgs e)
        {
            await RunUpdateAsync();
        }

        private async Task RunUpdateAsync()
        {
            btnCancel.Enabled = true;

            try
            {
                UpdateStatus("正在準備更新", "正在確認 JalbeLio 已完全關閉…", 3);
                // Any exception here, including the IOException after the last attempt, reaches
                // the failure branch before the archive is touched.
                await CloseApplicationAsync(_cancellation.Token);

                // A cancel requested after the last token check inside CloseApplicationAsync is
                // caught here before the archive is opened.
                _cancellation.Token.ThrowIfCancellationRequested();
                var archivePath = Path.Combine(Application.StartupPath, UpdateArchiveName);
                // Runs on the UI thread; a missing or unreadable archive fails before any folder
                // is created.
                ValidateArchive(archivePath);

                UpdateStatus("正在安裝新版", "正在檢查並解壓縮更新檔…", 8);
                // Created on the UI thread, so each Report from the worker is posted back to this
                // thread, where UpdateStatus may touch the labels.
                var progress = new Progress<UpdateProgress>(value =>
                    UpdateStatus(value.Stage, value.Detail, value.Percent));

                // Extraction and copying run on a thread-pool thread to keep the window
                // responsive; exceptions, including cancellation, resurface at this await.
                await Task.Run(() => InstallUpdate(
                    archivePath,
                    Application.StartupPath,
                    progress,
                    _cancellation.Token));

                // The archive is removed only after every file is applied; a deletion failure is
                // ignored.
                TryDeleteFile(archivePath);

                // Set before starting the application, so a Process.Start failure lands in the
                // installed-but-not-launched branch rather than the failure branch.
                _updateSucceeded = true;
                UpdateStatus("更新完成", "即將重新啟動 JalbeLio…", 100);
                btnCancel.Enabled = false;
                btnCancel.Text = "完成";
                // Half a second for the 100% state to be seen before the window closes.
                await Task.Delay(500);

                StartApplication();
                CloseUpdater();
            }
            catch (OperationCanceledException)
            {
                // InstallUpdate has already rolled back applied files by now, so the existing
                // application is started again and the window closes.
                UpdateStatus("已取消更新", "程式未完成更新。", 0);
                TryStartOriginalApplication();
                CloseUpdater();
            }
            catch (Exception ex)
            {
                // btnCancel_Click, and through it the closing handler, recognise this text and
                // close the window.
                btnCancel.Text = "關閉";
                btnCancel.Enabled = true;

                // A failure after the files were installed, such as from StartApplication, keeps
                // the installed version and only asks for a manual start.
                if (_updateSucceeded)
                {
                    UpdateStatus("更新已完成", "無法自動啟動，請手動開啟 JalbeLio。", 100);
                    MessageBox.Show(
                        "新版已安裝完成，但無法自動啟動 JalbeLio。\r\n\r\n" + ex.Message +
                        "\r\n\r\n請關閉此視窗後手動開啟 JalbeLio。",
                        "JalbeLio 已更新",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                // The window stays open with the message; the archive is not deleted on this path.
                UpdateStatus("更新失敗", "舊檔案已盡可能還原，請稍後再試。", 0);
                MessageBox.Show(
                    "JalbeLio 無法完成更新。\r\n\r\n" + ex.Message +
                    "\r\n\r\n更新檔已保留，可排除問題後再次執行更新。",
                    "JalbeLio 更新失敗",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Kills every process with the target's name and rechecks after 300 ms, up to
        /// MaxCloseAttempts rounds, returning as soon as none is found. The bar shows 2% on attempt
        /// 1, 2 + 8/4 = 4% on attempt 8 and 7% on attempt 20, staying under the 8% shown for
        /// extraction.
        /// </summary>
        private async Task CloseApplicationAsync(CancellationToken cancellationToken)
        {
            for (var attempt = 1; attempt <= MaxCloseAttempts; attempt++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Matches by process name alone, so any process with that name is included.
                var processes = Process.GetProcessesByName(_processName);
                if (processes.Length == 0)
                {
                    return;
                }

                UpdateStatus(
                    "正在關閉 JalbeLio",
                    "等待主程式結束…（" + attempt + "/" + MaxCloseAttempts + "）",
                    Math.Min(7, 2 + attempt / 4));

                foreach (var process in processes)
                {
                    // Each Process object is disposed after its kill attempt, whether or not the
                    // kill succeeded.
                    using (process)
                    {
                        try
                        {
                            if (!process.HasExited)
                            {
                                process.Kill();
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            // 程式在取得 process handle 後已自行結束。
                        }
                        catch (System.ComponentModel.Win32Exception ex)
                        {
                            // Access denied and similar Win32 errors end the update at once
                            // instead of retrying.
                            throw new IOException("無法關閉 JalbeLio，請確認更新器具有足夠權限。", ex);
                        }
                    }
                }

                // On cancel the delay throws TaskCanceledException, which RunUpdateAsync handles
                // as an OperationCanceledException.
                await Task.Delay(300, cancellationToken);
            }

            throw new IOException("JalbeLio 沒有正常關閉。請先手動關閉程式，必要時重新開機後再試。");
        }

        private static void ValidateArchive(string archivePath)
        {
            if (!File.Exists(archivePath))
            {
                throw new FileNotFoundException("找不到更新檔 PBUpdate.zip。", archivePath);
            }

            var archive = new FileInfo(archivePath);
            // Files shorter than 22 bytes are rejected without opening them.
            if (archive.Length < 22)
            {
                throw new InvalidDataException("更新檔不完整，請重新下載。");
            }

            try
            {
                // ZipFile.OpenRead throws InvalidDataException for data it cannot read as an
                // archive; an empty archive is turned into the same exception so both give one
                // message.
                using (var zip = ZipFile.OpenRead(archivePath))
                {
                    if (zip.Entries.Count == 0)
                    {
                        throw new InvalidDataException();
                    }
                }
            }
            catch (InvalidDataException)
            {
                throw new InvalidDataException("更新檔已損壞或格式不正確，請重新下載。");
            }
        }

        /// <summary>
        /// Staging and backup folders sit inside the target folder under one random 32-hex-digit
        /// suffix, so each run uses a fresh pair. The catch runs before the finally, so rollback
        /// can still copy from the backup folder before it is deleted. appliedFiles is filled by
        /// ApplyStagedFiles and read only on failure.
        /// </summary>
        private static void InstallUpdate(
            string archivePath,
            string targetDirectory,
            IProgress<UpdateProgress> progress,
            CancellationToken cancellationToken)
        {
            var token = Guid.NewGuid().ToString("N");
            var stagingDirectory = Path.Combine(targetDirectory, ".update-staging-" + token);
            var backupDirectory = Path.Combine(targetDirectory, ".update-backup-" + token);
            var appliedFiles = new List<AppliedFile>();

            Directory.CreateDirectory(stagingDirectory);
            Directory.CreateDirectory(backupDirectory);

            try
            {
                ExtractToStaging(archivePath, stagingDirectory, progress, cancellationToken);
                ApplyStagedFiles(
                    stagingDirectory,
                    backupDirectory,
                    targetDirectory,
                    appliedFiles,
                    progress,
                    cancellationToken);
            }
            catch
            {
                // Covers cancellation too: the exception is rethrown unchanged, so RunUpdateAsync
                // still sees OperationCanceledException.
                RollBack(appliedFiles);
                throw;
            }
            finally
            {
                TryDeleteDirectory(stagingDirectory);
                TryDeleteDirectory(backupDirectory);
            }
        }

        /// <summary>
        /// Two passes over the entries: the first checks the count and sums declared sizes against
        /// the caps before anything is written; the second writes each entry under stagingRoot.
        /// </summary>
        private static void ExtractToStaging(
            string archivePath,
            string stagingDirectory,
            IProgress<UpdateProgress> progress,
            CancellationToken cancellationToken)
        {
            // The trailing separator makes the prefix test below match whole folder names only, so
            // a sibling folder whose name merely begins with the same text does not pass.
            var stagingRoot = EnsureTrailingSeparator(Path.GetFullPath(stagingDirectory));
            using (var archive = ZipFile.OpenRead(archivePath))
            {
                if (archive.Entries.Count > MaxArchiveEntries)
                {
                    throw new InvalidDataException("更新檔包含過多項目，已停止安裝。");
                }

                long totalLength = 0;
                foreach (var entry in archive.Entries)
                {
                    // Declared uncompressed lengths from the archive directory; the check fails as
                    // soon as the running sum passes 1 GiB.
                    totalLength += entry.Length;
                    if (totalLength > MaxUncompressedBytes)
                    {
                        throw new InvalidDataException("更新檔解壓縮後的大小異常，已停止安裝。");
                    }
                }

                long extractedLength = 0;
                int extractedEntries = 0;
                foreach (var entry in archive.Entries)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // An entry such as ../x.dll resolves outside the staging folder and stops the
                    // install before anything is written for it.
                    var destination = Path.GetFullPath(Path.Combine(stagingRoot, entry.FullName));
                    if (!destination.StartsWith(stagingRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidDataException("更新檔路徑異常：" + entry.FullName);
                    }

                    // Entries whose name ends in a slash have an empty Name and only create
                    // folders.
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(destination);
                    }
                    else
                    {
                        var parent = Path.GetDirectoryName(destination);
                        if (!string.IsNullOrEmpty(parent))
                        {
                            Directory.CreateDirectory(parent);
                        }

                        // CreateNew throws if the file already exists, so two entries with the
                        // same path fail the install instead of one overwriting the other.
                        using (var input = entry.Open())
                        using (var output = new FileStream(destination, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                        {
                            CopyStream(input, output, cancellationToken);
                        }
                    }

                    extractedLength += entry.Length;
                    extractedEntries++;
                    // Maps extraction onto 8 to 60%: with 200 MB in total, after 50 MB the bar
                    // shows 8 + 50*52/200 = 21. When every entry is zero length, the entry count
                    // is used instead.
                    var percent = totalLength > 0
                        ? 8 + (int)((extractedLength * 52L) / totalLength)
                        : 8 + ((extractedEntries * 52) / Math.Max(archive.Entries.Count, 1));

                    progress.Report(new UpdateProgress(
                        "正在解壓縮更新檔",
                        string.IsNullOrEmpty(entry.Name) ? "正在建立資料夾…" : "正在處理 " + entry.Name,
                        Math.Min(percent, 60)));
                }
            }
        }

        /// <summary>
        /// Copies each staged file over its target; appliedFiles grows only after a file is fully
        /// in place, so RollBack touches only files this run changed.
        /// </summary>
        private static void ApplyStagedFiles(
            string stagingDirectory,
            string backupDirectory,
            string targetDirectory,
            List<AppliedFile> appliedFiles,
            IProgress<UpdateProgress> progress,
            CancellationToken cancellationToken)
        {
            var stagingRoot = EnsureTrailingSeparator(Path.GetFullPath(stagingDirectory));
            var targetRoot = EnsureTrailingSeparator(Path.GetFullPath(targetDirectory));
            var updaterPath = Path.GetFullPath(Assembly.GetExecutingAssembly().Location);
            var files = Directory.GetFiles(stagingDirectory, "*", SearchOption.AllDirectories);
            if (files.Length == 0)
            {
                throw new InvalidDataException("更新檔內沒有可安裝的檔案。");
            }

            for (int i = 0; i < files.Length; i++)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sourcePath = files[i];
                // Relies on each path from Directory.GetFiles beginning with the staging path; the
                // remainder keeps the archive's folder layout.
                var relativePath = sourcePath.Substring(stagingRoot.Length);
                var targetPath = Path.GetFullPath(Path.Combine(targetRoot, relativePath));

                // Repeats the containment check against the target folder, so no staged file is
                // written outside it.
                if (!targetPath.StartsWith(targetRoot, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidDataException("更新目標路徑不安全：" + relativePath);
                }

                // The running updater's own file cannot be replaced, so an archive containing it
                // stops the install here and earlier files are rolled back.
                if (string.Equals(targetPath, updaterPath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("主程式更新包不可包含正在執行的 Updater.exe；請使用獨立的更新器更新包。");
                }

                var parent = Path.GetDirectoryName(targetPath);
                if (!string.IsNullOrEmpty(parent))
                {
                    Directory.CreateDirectory(parent);
                }

                var existed = File.Exists(targetPath);
                string backupPath = null;
                if (existed)
                {
                    // The backup keeps the same relative path inside the backup folder, so files
                    // with the same name in different folders do not collide.
                    backupPath = Path.Combine(backupDirectory, relativePath);
                    var backupParent = Path.GetDirectoryName(backupPath);
                    if (!string.IsNullOrEmpty(backupParent))
                    {
                        Directory.CreateDirectory(backupParent);
                    }
                    File.Copy(targetPath, backupPath, true);
                }

                // The new copy is written beside the target first, so the final File.Replace or
                // File.Move stays within one folder.
                var replacement = targetPath + ".update-new-" + Guid.NewGuid().ToString("N");
                try
                {
                    File.Copy(sourcePath, replacement, true);
                    if (existed)
                    {
                        // No extra backup file is asked for, since one was copied above; true
                        // ignores metadata merge errors.
                        File.Replace(replacement, targetPath, null, true);
                    }
                    else
                    {
                        File.Move(replacement, targetPath);
                    }
                }
                finally
                {
                    // After a successful replace or move the temporary name no longer exists;
                    // after a failure this removes the partial copy.
                    TryDeleteFile(replacement);
                }

                appliedFiles.Add(new AppliedFile(targetPath, backupPath, existed));

                // Maps applying onto 60 to 99%: with 10 files, after the third the bar shows 60 +
                // 3*39/10 = 71; 100 is shown only when RunUpdateAsync finishes.
                var percent = 60 + (((i + 1) * 39) / files.Length);
                progress.Report(new UpdateProgress(
                    "正在套用新版檔案",
                    "正在更新 " + relativePath,
                    Math.Min(percent, 99)));
            }
        }

        /// <summary>
        /// Walks the list newest first, copying backups over targets that existed before and
        /// deleting targets that did not. An error on one file is swallowed so the rest are still
        /// restored.
        /// </summary>
        private static void RollBack(List<AppliedFile> appliedFiles)
        {
            for (int i = appliedFiles.Count - 1; i >= 0; i--)
            {
                var applied = appliedFiles[i];
                try
                {
                    if (applied.Existed && !string.IsNullOrEmpty(applied.BackupPath) && File.Exists(applied.BackupPath))
                    {
                        File.Copy(applied.BackupPath, applied.TargetPath, true);
                    }
                    else if (!applied.Existed)
                    {
                        TryDeleteFile(applied.TargetPath);
                    }
                }
                catch
                {
                    // 原始例外是最重要的錯誤訊息。
                }
            }
        }

        /// <summary>
        /// Checks the token between chunks, so a cancel takes effect within one 81920-byte block
        /// even inside a large entry.
        /// </summary>
        private static void CopyStream(Stream input, Stream output, CancellationToken cancellationToken)
        {
            var buffer = new byte[81920];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                cancellationToken.ThrowIfCancellationRequested();
                output.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// Must run on the UI thread; worker code reaches it through the Progress&lt;T&gt; built in
        /// RunUpdateAsync. The percent is clamped to 0 to 100 and scaled to the track width: on a
        /// 467-pixel track 50% gives 233 pixels, and any positive percent shows at least 1 pixel.
        /// </summary>
        private void UpdateStatus(string stage, string detail, int percent)
        {
            lblStage.Text = stage;
            lblDetail.Text = detail;
            var clamped = Math.Max(0, Math.Min(100, percent));
            var trackWidth = panelProgressTrack.ClientSize.Width;
            panelProgressFill.Width = clamped <= 0 ? 0 : Math.Max(1, trackWidth * clamped / 100);
            lblPercent.Text = clamped + "%";
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // A click after a failure closes the window. After cancelling, the update closes it
            // itself once the old files are back, so a second request waits for that.
            if (btnCancel.Text == "關閉")
            {
                CloseUpdater();
                return;
            }

            // Once installed or already cancelling, further clicks do nothing.
            if (_updateSucceeded || _cancellation.IsCancellationRequested)
            {
                return;
            }

            btnCancel.Enabled = false;
            btnCancel.Text = "取消中…";
            lblDetail.Text = "正在安全地停止更新…";
            // Only requests cancellation; the running stage notices it at its next token check.
            _cancellation.Cancel();
        }

        /// <summary>
        /// Any close attempt is turned into a cancel request until CloseUpdater allows it.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!_allowClose)
            {
                e.Cancel = true;
                btnCancel_Click(sender, EventArgs.Empty);
            }
        }

        private void CloseUpdater()
        {
            // Must be set before Close, which raises FormClosing again.
            _allowClose = true;
            Close();
        }

        /// <summary>
        /// Starts the file through the shell with the updater folder as working directory; a
        /// missing file throws to the caller.
        /// </summary>
        private void StartApplication()
        {
            if (!File.Exists(_calledAppPath))
            {
                throw new FileNotFoundException("更新完成，但找不到要啟動的程式。", _calledAppPath);
            }

            var startInfo = new ProcessStartInfo
            {
                FileName = _calledAppPath,
                WorkingDirectory = Application.StartupPath,
                UseShellExecute = true
            };
            Process.Start(startInfo);
        }

        /// <summary>
        /// Used after cancel to bring back the existing version; its own failures are swallowed.
        /// </summary>
        private void TryStartOriginalApplication()
        {
            try
            {
                if (File.Exists(_calledAppPath))
                {
                    StartApplication();
                }
            }
            catch
            {
                // 自動啟動僅是便利功能；更新結果與原始例外不可被覆蓋。
            }
        }

        /// <summary>
        /// Resolves the argument against the updater's folder; a rooted argument replaces the base
        /// in Path.Combine and must still lie inside it, and ..\other.exe resolves outside and
        /// throws.
        /// </summary>
        private static string ResolveApplicationPath(string argument)
        {
            if (string.IsNullOrWhiteSpace(argument))
            {
                throw new ArgumentException("未指定要更新的程式。");
            }

            var baseDirectory = EnsureTrailingSeparator(Path.GetFullPath(Application.StartupPath));
            var resolved = Path.GetFullPath(Path.Combine(baseDirectory, argument));
            if (!resolved.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("要更新的程式必須位於更新器資料夾內。");
            }

            return resolved;
        }

        /// <summary>
        /// Falls back to a fixed text when the file carries no file version.
        /// </summary>
        private static string GetUpdaterVersion()
        {
            var info = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            if (!string.IsNullOrEmpty(info.FileVersion))
            {
                return info.FileVersion;
            }
            return "1.0";
        }

        /// <summary>
        /// Gives every prefix check a folder boundary: C:\App\ does not match C:\AppOld\x.exe,
        /// while C:\App would.
        /// </summary>
        private static string EnsureTrailingSeparator(string path)
        {
            return path.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
                ? path
                : path + Path.DirectorySeparatorChar;
        }

        private static void TryDeleteFile(string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch
            {
                // 清理失敗不會影響更新結果。
            }
        }

        private static void TryDeleteDirectory(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch
            {
                // 清理失敗時不覆蓋真正錯誤。
            }
        }

        /// <summary>
        /// Also disposes the cancellation source this form owns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_cancellation != null)
                {
                    _cancellation.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Immutable snapshot passed from the worker thread to the UI thread through IProgress.
        /// </summary>
        private sealed class UpdateProgress
        {
            public UpdateProgress(string stage, string detail, int percent)
            {
                Stage = stage;
                Detail = detail;
                Percent = percent;
            }

            public string Stage { get; private set; }
            public string Detail { get; private set; }
            public int Percent { get; private set; }
        }

        /// <summary>
        /// Record of one applied file for RollBack; BackupPath is null when Existed is false.
        /// </summary>
        private sealed class AppliedFile
        {
            public AppliedFile(string targetPath, string backupPath, bool existed)
            {
                TargetPath = targetPath;
                BackupPath = backupPath;
                Existed = existed;
            }

            public string TargetPath { get; private set; }
            public string BackupPath { get; private set; }
            public bool Existed { get; private set; }
        }
    }
}
