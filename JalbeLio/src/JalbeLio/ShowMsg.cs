/*
 * Shows a borderless, topmost pop-up message in the bottom-right corner of the primary screen's
 * working area. The pop-up is sized to its wrapped text and coloured red for errors. Construction
 * sets colours and size, and closes any message still open through the static currentForm. Showing
 * the form runs Load, which places it, sets the hide deadline and starts the 200 ms check timer.
 * The form fades in by fadeInTimer and closes when its deadline passes or when it loses focus
 * after having had it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace JalbeLio
{
	public class ShowMsg : Form
	{
		/// <summary>
		/// Set once the message has been the active form; from then on, losing focus closes it.
		/// </summary>
		public bool canDispose = false;

		private int maxWidth;

		/// <summary>
		/// Half the primary screen's working-area height; taller text is clipped to it.
		/// </summary>
		private int maximumHeight;

		private Font textFont;

		private IContainer components;

		private Timer timerCheckWindowFocusOnStop;

		private Timer fadeInTimer;

		public Label LabelInfo;

		/// <summary>
		/// The message now on screen, if any; each new ShowMsg replaces it and its FormClosing
		/// handler clears it.
		/// </summary>
		private static ShowMsg currentForm;

		private double targetOpacity;

		private int hideAfter;

		private DateTime hideAt;

		[DllImport("user32.dll", SetLastError = true)]
		private static extern int SetWindowLong(IntPtr hwnd, int nIndex, int dwNewLong);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern int GetWindowLong(IntPtr hwnd, int nIndex);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ShowMsg(string text, bool isError = true, int maxWidth = 0, int opacity = 0, int timeToHide = 0)
			: this(SystemFonts.MessageBoxFont, text, isError, opacity)
		{
			// Zero keeps the defaults: 400 pixels wide at most, hidden after four seconds.
			if (maxWidth > 0)
			{
				this.maxWidth = maxWidth;
			}
			this.hideAfter = timeToHide > 0 ? timeToHide : 4000;
			// Measured again because maxWidth may have changed since the chained constructor sized
			// the form.
			this.Size = this.MeasureText(text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ShowMsg(Font font, string message, bool isError = true, int opacity = 0, bool isFade = true)
		{
			// Must run first: MeasureText reads LabelInfo.Padding, and the timers used below are
			// created here.
			this.InitializeComponent();
			this.textFont = font;
			this.maxWidth = 400;
			this.maximumHeight = Screen.PrimaryScreen.WorkingArea.Height / 2;
			this.hideAfter = 4000;
			// Opacity is a percentage; zero means 90.
			this.targetOpacity = (opacity > 0 ? Math.Min(opacity, 100) : 90) / 100.0;
			// With fading, the form starts fully transparent and fadeInTimer raises it to
			// targetOpacity.
			this.Opacity = isFade ? 0.0 : this.targetOpacity;
			this.LabelInfo.Font = font;
			this.LabelInfo.Text = message;
			this.LabelInfo.ForeColor = isError ? Color.FromArgb(255, 120, 120) : UiTheme.AppInputTextAndBorderColor;
			this.BackColor = isError ? Color.FromArgb(60, 20, 20) : UiTheme.Background;
			this.Size = this.MeasureText(message);
			// Only one message is shown at a time: a new one closes the one before it.
			if (currentForm != null && !currentForm.IsDisposed)
			{
				currentForm.CloseForm();
			}
			currentForm = this;
			this.fadeInTimer.Enabled = isFade;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FormShowAnim_FormClosing(object sender, EventArgs e)
		{
			// Stops both timers so no tick runs on the closing form.
			this.fadeInTimer.Enabled = false;
			this.timerCheckWindowFocusOnStop.Enabled = false;
			// Clears the shared reference only if a newer message has not already taken it.
			if (currentForm == this)
			{
				currentForm = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void timerFadeIn_Tick(object sender, EventArgs e)
		{
			// Each 30 ms tick adds 0.1, capped at targetOpacity so the check below ends the fade;
			// at the default 0.9 that takes nine ticks, about 270 ms.
			this.Opacity = Math.Min(this.targetOpacity, this.Opacity + 0.1);
			if (this.Opacity >= this.targetOpacity)
			{
				this.fadeInTimer.Enabled = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void timerCheckWindowFocusOnStop_Tick(object sender, EventArgs e)
		{
			// The message may close on losing focus only once it has had focus.
			if (Form.ActiveForm == this)
			{
				this.canDispose = true;
			}
			// hideAt is set in Load, so with the default 4000 ms this closes about twenty checks
			// after showing, unless focus was gained and lost first.
			if (DateTime.Now >= this.hideAt || (this.canDispose && Form.ActiveForm != this))
			{
				this.CloseForm();
			}
		}

		protected override CreateParams CreateParams
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				CreateParams cp = base.CreateParams;
				// WS_EX_TOOLWINDOW keeps the message off the taskbar; CS_DROPSHADOW gives it a shadow.
				cp.ExStyle |= 0x00000080;
				cp.ClassStyle |= 0x00020000;
				return cp;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Size MeasureText(string strText)
		{
			// The text wraps within maxWidth less the padding and is cut at maximumHeight.
			Padding padding = this.LabelInfo.Padding;
			// With maxWidth 400 and padding 10 on each side, the text wraps at 380 pixels; a
			// 300-pixel line then gives a form width of 320.
			Size proposed = new Size(this.maxWidth - padding.Horizontal, this.maximumHeight);
			Size text = TextRenderer.MeasureText(strText ?? "", this.textFont, proposed, TextFormatFlags.WordBreak);
			return new Size(Math.Min(this.maxWidth, text.Width + padding.Horizontal), Math.Min(this.maximumHeight, text.Height + padding.Vertical));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CloseForm()
		{
			// Lets callers close a message without first checking whether it is already disposed.
			if (!this.IsDisposed)
			{
				this.Close();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowMsg_Load(object sender, EventArgs e)
		{
			// GWL_EXSTYLE (-20) gains WS_EX_TOPMOST, so the message stays above other windows.
			SetWindowLong(this.Handle, -20, GetWindowLong(this.Handle, -20) | 0x00000008);
			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			// Leaves a 20-pixel margin from the corner; a right edge of 1920 and a width of 320
			// give X 1580.
			this.Location = new Point(area.Right - this.Width - 20, area.Bottom - this.Height - 20);
			// The countdown starts when the form is shown, not when it is constructed.
			this.hideAt = DateTime.Now.AddMilliseconds(this.hideAfter);
			this.timerCheckWindowFocusOnStop.Enabled = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LabelInfo_Paint(object sender, PaintEventArgs e)
		{
			using (Pen pen = new Pen(this.LabelInfo.ForeColor))
			{
				// Width - 1 and Height - 1 keep the one-pixel border inside the label, since
				// DrawRectangle covers one pixel beyond its given size.
				e.Graphics.DrawRectangle(pen, 0, 0, this.LabelInfo.Width - 1, this.LabelInfo.Height - 1);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				// components owns both timers, so they are disposed with the form.
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.components = new Container();
			this.timerCheckWindowFocusOnStop = new Timer(this.components);
			this.fadeInTimer = new Timer(this.components);
			this.LabelInfo = new Label();
			this.SuspendLayout();
			this.timerCheckWindowFocusOnStop.Interval = 200;
			this.timerCheckWindowFocusOnStop.Tick += new EventHandler(this.timerCheckWindowFocusOnStop_Tick);
			this.fadeInTimer.Interval = 30;
			this.fadeInTimer.Tick += new EventHandler(this.timerFadeIn_Tick);
			this.LabelInfo.Dock = DockStyle.Fill;
			this.LabelInfo.Name = "LabelInfo";
			this.LabelInfo.Padding = new Padding(10);
			this.LabelInfo.TextAlign = ContentAlignment.MiddleLeft;
			this.LabelInfo.Paint += new PaintEventHandler(this.LabelInfo_Paint);
			this.ClientSize = new Size(400, 60);
			this.Controls.Add(this.LabelInfo);
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "ShowMsg";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "ShowMsg";
			this.TopMost = true;
			this.FormClosing += new FormClosingEventHandler(this.FormShowAnim_FormClosing);
			this.Load += new EventHandler(this.ShowMsg_Load);
			this.ResumeLayout(false);
		}
	}
}
