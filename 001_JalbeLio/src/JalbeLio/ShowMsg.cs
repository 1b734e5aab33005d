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
		public bool canDispose = false;

		private int maxWidth;

		private int maximumHeight;

		private Font textFont;

		private IContainer components;

		private Timer timerCheckWindowFocusOnStop;

		private Timer fadeInTimer;

		public Label LabelInfo;

		/// <summary>
		/// Static, so one reference is shared by every ShowMsg instance.
		/// </summary>
		private static ShowMsg currentForm;

		/// <summary>
		/// SetLastError lets a failed call's error code be read afterwards with
		/// Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		private static extern int SetWindowLong(IntPtr hwnd, int _nIndex, int dwNewLong);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern int GetWindowLong(IntPtr hwnd, int _nIndex);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ShowMsg(string text, bool isError = true, int maxWidth = 0, int fOpacity = 0, int timeToHide = 0)
		{
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ShowMsg(Font font, string message, bool isError = true, int opacity = 0, bool isFade = true)
		{
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FormShowAnim_FormClosing(object sender, EventArgs e)
		{
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void timerFadeIn_Tick(object sender, EventArgs e)
		{
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void timerCheckWindowFocusOnStop_Tick(object sender, EventArgs e)
		{
        }

		/// <summary>
		/// Windows Forms reads this when the window handle is created, so style changes made here
		/// only apply to a newly created handle.
		/// </summary>
		protected override CreateParams CreateParams
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
                return default(CreateParams);
            }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Size MeasureText(string strText)
		{
            return default(Size);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CloseForm()
		{
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowMsg_Load(object sender, EventArgs e)
		{
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LabelInfo_Paint(object sender, PaintEventArgs e)
		{
        }

		/// <summary>
		/// Windows Forms calls this with true from Dispose() and with false from the finalizer.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
        }
	}
}
