/*
 * Copies the sleep binary to a file named PathOfExile so that a running process carries the game's
 * name, then moves that process's window with SetWindowPos. Main.GetGameBounds and
 * Main.GetForegroundWindow must then report that window.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace JalbeLio.Tests
{
    /// <summary>
    /// What of the arrow overlay runs without Direct2D and the game: the game window's bounds and
    /// the foreground check, through the user32 stand-in.
    /// </summary>
    public class OverlayTests
    {
        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr after, int x, int y, int cx, int cy, uint flags);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [Fact]
        public void GameBounds_AndTheOverlayAreaInsetFromThem()
        {
            // With no such process running, the bounds are Rectangle.Empty.
            Assert.Equal(Rectangle.Empty, Main.GetGameBounds());

            var game = Path.Combine(Path.GetTempPath(), "jalbelio-game-" + Guid.NewGuid().ToString("N"), "PathOfExile");
            Directory.CreateDirectory(Path.GetDirectoryName(game));
            // The process takes its name from the copied file, PathOfExile.
            File.Copy("/bin/sleep", game);
            var process = Process.Start(new ProcessStartInfo(game, "30") { UseShellExecute = false });
            try
            {
                var window = Process.GetProcessById(process.Id).MainWindowHandle;
                SetWindowPos(window, IntPtr.Zero, 10, 20, 1920, 1080, 0);
                Assert.Equal(new Rectangle(10, 20, 1920, 1080), Main.GetGameBounds());
                // The inset area is in the window's own coordinates: x and y equal the inset 35,
                // width is 1920 − 2·35 = 1850 and height is 1080 − 2·35 = 1010.
                Assert.Equal(new Rectangle(35, 35, 1850, 1010), new ShowArrow.OverlayArea().InsetBounds(35, 35));

                SetForegroundWindow(window);
                Assert.Equal(window, Main.GetForegroundWindow());
                SetForegroundWindow(new IntPtr(42));
                Assert.NotEqual(window, Main.GetForegroundWindow());
            }
            finally
            {
                // The kill sits in finally so that the 30-second process does not outlive a failed
                // assert.
                process.Kill();
            }
        }
    }
}
