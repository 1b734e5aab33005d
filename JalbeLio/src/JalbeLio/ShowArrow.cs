/*
 * Draws arrows over the game window in a borderless, topmost form that mouse clicks pass through.
 * The constructor hands the form to DxOverlay, whose timer raises CustomRender each frame, and
 * RenderArrows then draws each arrow in the shared bag whose DXWinForm flag is set. The form
 * closes itself when the game process is gone or not in the foreground, or, on timer1's tick, when
 * the bag is null or empty. Dispose clears overlayText.OverlayOpen and disposes the DxOverlay.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SharpDX.Mathematics.Interop;

namespace JalbeLio
{
    public class ShowArrow : Form
    {
        private DxOverlay _directxPOEOverlay;
        private Main _main;
        /// <summary>
        /// Shared with the caller, which can add arrows from other threads while frames are drawn.
        /// </summary>
        public ConcurrentBag<ArrowItem> Arrows;

        /// <summary>
        /// The overlay's inset from the game window's edges, and its open state, as DxOverlay
        /// reads them.
        /// </summary>
        public int InsetX = 35;
        public int InsetY = 35;
        public ShowText overlayText = new ShowText { OverlayOpen = true };
        public readonly OverlayArea overlayArea = new OverlayArea();
        private IContainer components;
        private Panel panel1;
        private Timer timer1;
        private Timer timer2;

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetLayeredWindowAttributes")]
        private static extern bool SetLayeredWindowAttributes(IntPtr hWnd, uint crKey, byte bAlpha, uint dwFlags);

        /// <summary>
        /// The Main passed here must already be usable, because DxOverlay is built from it before
        /// this constructor returns.
        /// </summary>
        public ShowArrow(Main _main, ConcurrentBag<ArrowItem> a)
        {
            InitializeComponent();
            this._main = _main;
            this.Arrows = a;
            // The overlay starts over the game window's bounds less the inset, clears to
            // transparent each frame and renders 144 times a second.
            _directxPOEOverlay = new DxOverlay(_main, this);
            // Integer division truncates 1000 / 144 to 6 ms, so the timer asks for roughly 166
            // ticks a second.
            _directxPOEOverlay.timer.Interval = 1000 / 144;
            _directxPOEOverlay.CustomRender += RenderArrows;
            ResizeEnd += (sender, e) => UpdateOverlaySize();
        }

        protected override void OnShown(EventArgs e)
        {
            try
            {
                base.OnShown(e);
                // Index -20 is GWL_EXSTYLE. OR-ing in WS_EX_TRANSPARENT (0x20) and WS_EX_LAYERED
                // (0x80000) keeps the existing bits and lets mouse input fall through to the game.
                SetWindowLong(Handle, -20, GetWindowLong(Handle, -20) | 0x00000020 | 0x00080000);
                // LWA_ALPHA (0x2) with alpha 255 leaves the layered window fully opaque, so only
                // the pixels the overlay clears show the game.
                SetLayeredWindowAttributes(Handle, 0, (byte)255, 0x00000002);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        protected override void WndProc(ref Message message)
        {
            base.WndProc(ref message);
        }

        private void UpdateOverlaySize()
        {
            // A 1920x1080 game window with both insets at 35 gives a 1850x1010 overlay placed at
            // (35, 35).
            Size overlaySize = new Size(Main.GetGameBounds().Width - 2 * InsetX, Main.GetGameBounds().Height - 2 * InsetY);
            Location = new Point(InsetX, InsetY);
            Size = overlaySize;
            _directxPOEOverlay.OnUpdate(InsetX, InsetY, overlaySize.Width, overlaySize.Height);
            Location = new Point(InsetX, InsetY);
        }

        private void ShowArrow_Paint(object sender, PaintEventArgs e)
        {
        }

        protected override CreateParams CreateParams
        {
            get
            {
                var createParams = base.CreateParams;
                // Marks the window as click-through from creation, before OnShown applies the
                // style again.
                createParams.ExStyle |= 0x00000020;
                // Adds the composited, layered, tool-window and topmost extended styles, so the
                // overlay stays above the game without a taskbar button.
                createParams.ExStyle |= 0x02000000 | 0x00080000 | 0x00000080 | 0x00100000 | 0x00000008;
                return createParams;
            }
        }

        private void CheckArrows(object sender, EventArgs e)
        {
            // Runs on timer1's tick and closes the overlay once no arrows remain to draw.
            if (Arrows == null || Arrows.Count == 0)
            {
                Close();
            }
        }

        /// <summary>
        /// The game window's bounds less an inset on every side.
        /// </summary>
        public class OverlayArea
        {
            public Rectangle InsetBounds(int insetX, int insetY)
            {
                Rectangle game = Main.GetGameBounds();
                // Matches the size UpdateOverlaySize computes, so callers can get the overlay's
                // area without the form.
                return new Rectangle(insetX, insetY, game.Width - 2 * insetX, game.Height - 2 * insetY);
            }
        }

        private void CloseOverlay(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Lets DxOverlay, which reads this flag, see that the overlay is closed.
                overlayText.OverlayOpen = false;
                if (components != null)
                {
                    components.Dispose();
                }
                if (_directxPOEOverlay != null)
                {
                    _directxPOEOverlay.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            panel1 = new Panel();
            timer1 = new Timer(components);
            timer2 = new Timer(components);
            SuspendLayout();
            timer1.Enabled = true;
            timer1.Tick += CheckArrows;
            FormBorderStyle = FormBorderStyle.None;
            ClientSize = new Size(100, 89);
            Text = "Form7";
            StartPosition = FormStartPosition.Manual;
            ResumeLayout(false);
        }

        private void ShowArrow_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private void RenderArrows(DxGraphics drawTools)
        {
            // Only the first process with this name is used. All of them are disposed once its
            // window handle has been read.
            var processes = Process.GetProcessesByName("PathOfExile");
            var gameProcess = processes.FirstOrDefault();
            if (gameProcess == null)
            {
                Close();
                return;
            }

            var gameWindow = gameProcess.MainWindowHandle;
            foreach (var process in processes)
            {
                process.Dispose();
            }
            // Closing as soon as the game loses focus keeps the overlay from covering other
            // windows.
            if (gameWindow != Main.GetForegroundWindow())
            {
                Close();
                return;
            }
            if (Arrows == null)
            {
                return;
            }
            // Enumerating a ConcurrentBag walks a snapshot, so arrows added during the frame
            // appear on the next one.
            foreach (var arrow in Arrows)
            {
                try
                {
                    if (!arrow.DXWinForm)
                    {
                        continue;
                    }
                    // Scale and Angle are cast to int before drawing. Any error is logged per
                    // arrow, so one bad arrow does not stop the others.
                    ArrowRenderer.DrawArrow(drawTools, arrow.Html, (int)arrow.Scale, arrow.Offset, (int)arrow.Angle, arrow.TileSize, arrow.Color);
                }
                catch (Exception e)
                {
                    // Reported without a modal box, which would stop the frames that follow.
                    Debug.WriteLine(e.Message + "\r\n" + e.StackTrace);
                }
            }
        }
    }
}
