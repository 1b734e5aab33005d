using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using SharpDX.Direct2D1;
using JalbeLio;

public sealed partial class DxOverlay : IDisposable
{
    private readonly JalbeLio.Main Main;

    private readonly Func<bool> IsVisible;
    private readonly Func<bool> IsEnabled;
    private readonly AntialiasMode AntialiasMode;
    private Factory FactoryD2D;
    private SharpDX.DirectWrite.Factory FactoryDWrite;
    private SharpDX.WIC.ImagingFactory ImagingFactory;
    private SharpDX.WIC.Bitmap Buffer;
    private WicRenderTarget WicTarget;
    private IntPtr HWND;
    private IntPtr MemoryDC;
    private IntPtr BitmapHandle;
    private IntPtr BitmapBits;
    private IntPtr PreviousCompatibleBitmap;
    private readonly string ClassName;
    private readonly WndProcDelegate WndProcImpl;

    private ushort ClassAtom;
    private const int BI_RGB = 0;
    private const int DIB_RGB_COLORS = 0;
    private const int SW_SHOWNOACTIVATE = 4;
    private const uint WS_EX_LAYERED = 0x00080000;
    private const uint WS_EX_TRANSPARENT = 0x00000020;
    private const uint WS_EX_TOPMOST = 0x00000008;
    private const uint WS_EX_TOOLWINDOW = 0x00000080;
    private const uint WS_EX_NOACTIVATE = 0x08000000;
    private const uint WS_POPUP = 0x80000000U;
    private const uint SWP_NOMOVE = 0x0002;
    private const uint SWP_NOSIZE = 0x0001;
    private const uint SWP_SHOWWINDOW = 0x0040;
    private const uint CS_HREDRAW = 0x0002;
    private const uint CS_VREDRAW = 0x0001;
    private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);

    private int X;
    private int Y;
    private int W;
    private int H;
    private int PendingResize;
    private bool _disposed;
    private bool Started;

    public DxGraphics Graphics;
    public event Action<DxGraphics> CustomRender;
    public System.Windows.Forms.Timer timer;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WNDCLASSEX
    {
        public int cbSize;
        public uint style;
        public IntPtr lpfnWndProc;
        public int cbClsExtra;
        public int cbWndExtra;
        public IntPtr hInstance;
        public IntPtr hIcon;
        public IntPtr hCursor;
        public IntPtr hbrBackground;
        [MarshalAs(UnmanagedType.LPWStr)] public string lpszMenuName;
        [MarshalAs(UnmanagedType.LPWStr)] public string lpszClassName;
        public IntPtr hIconSm;
    }

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr GetModuleHandle(string lpModuleName);

    [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
    private static extern void CopyMemory(IntPtr dest, IntPtr src, UIntPtr size);

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern ushort RegisterClassEx(ref WNDCLASSEX wcx);

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool UnregisterClass(string lpClassName, IntPtr hInstance);

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr CreateWindowEx(
        uint dwExStyle,
        string lpClassName,
        string lpWindowName,
        uint dwStyle,
        int x, int y, int nWidth, int nHeight,
        IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam);

    [DllImport("user32.dll")]
    private static extern IntPtr DefWindowProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool DestroyWindow(IntPtr hWnd);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    private static extern IntPtr GetDC(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

    [DllImport("gdi32.dll", SetLastError = true)]
    private static extern IntPtr CreateCompatibleDC(IntPtr hDC);

    [DllImport("gdi32.dll")]
    private static extern bool DeleteDC(IntPtr hDC);

    [DllImport("gdi32.dll")]
    private static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

    [DllImport("gdi32.dll")]
    private static extern bool DeleteObject(IntPtr hObject);

    [StructLayout(LayoutKind.Sequential)]
    private struct BITMAPINFOHEADER
    {
        public uint biSize;
        public int biWidth, biHeight;
        public ushort biPlanes, biBitCount;
        public uint biCompression, biSizeImage;
        public int biXPelsPerMeter, biYPelsPerMeter;
        public uint biClrUsed, biClrImportant;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct BITMAPINFO
    {
        public BITMAPINFOHEADER bmiHeader;
        public uint bmiColors;
    }

    [DllImport("gdi32.dll", SetLastError = true)]
    private static extern IntPtr CreateDIBSection(IntPtr hdc, ref BITMAPINFO pbmi, uint usage, out IntPtr ppvBits, IntPtr hSection, uint offset);

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct BLENDFUNCTION
    {
        public byte BlendOp, BlendFlags, SourceConstantAlpha, AlphaFormat;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct POINT { public int X, Y; public POINT(int x, int y) { X = x; Y = y; } }

    [StructLayout(LayoutKind.Sequential)]
    private struct SIZE { public int CX, CY; public SIZE(int cx, int cy) { CX = cx; CY = cy; } }

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref POINT pptDst, ref SIZE psize, IntPtr hdcSrc, ref POINT pptSrc, int crKey, ref BLENDFUNCTION pblend, uint dwFlags);

    private IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
    {
        return DefWindowProc(hWnd, msg, wParam, lParam);
    }

    public IntPtr Handle
    {
        get { return HWND; }
    }

    public int Width
    {
        get { return W; }
    }

    public int Height
    {
        get { return H; }
    }

    public SharpDX.Direct2D1.RenderTarget RenderTarget
    {
        get { return WicTarget; }
    }

    public DxOverlay(JalbeLio.Main m, ShowText s)
        : this(
            m,
            delegate() { if (s == null) s = m.ingameState.drawTexts.showTexts[0]; return s.DrawSettings().OverlayOpen; },
            () => true,
            SharpDX.Direct2D1.AntialiasMode.Aliased)
    {
        if (s == null)
            s = m.ingameState.drawTexts.showTexts[0];

        this.Start(s.DrawSettings().X, s.DrawSettings().Y, s.DrawSettings().W, s.DrawSettings().H);
    }

    public DxOverlay(JalbeLio.Main m, ShowArrow s)
        : this(
            m,
            () => s.overlayText.OverlayOpen,
            () => true,
            SharpDX.Direct2D1.AntialiasMode.Aliased)
    {
        var bounds = s.overlayArea.InsetBounds(s.InsetX, s.InsetY);
        this.Start(bounds.X, bounds.Y, bounds.Width, bounds.Height);
    }

    private DxOverlay(JalbeLio.Main m, Func<bool> isVisible, Func<bool> isEnabled, SharpDX.Direct2D1.AntialiasMode antialiasMode)
    {
        this.Main = m;

        this.IsVisible = isVisible;
        this.IsEnabled = isEnabled;
        this.AntialiasMode = antialiasMode;

        // One window class per overlay, bound to its own window procedure.
        ClassName = string.Format(CultureInfo.InvariantCulture, "{0:X}", GetHashCode());
        WndProcImpl = WndProc;

        Graphics = new DxGraphics(this);

        timer = new System.Windows.Forms.Timer();
        timer.Interval = 30;
        timer.Tick += new EventHandler(OnUpdateTick);
    }

    private void OnUpdateTick(object sender, EventArgs a)
    {
        if (IsEnabled() && IsVisible())
            this.Render();
    }

    private void InitializeImagingFactory()
    {
        ImagingFactory?.Dispose();
        ImagingFactory = new SharpDX.WIC.ImagingFactory();
    }

    private void InitializeWindow()
    {
        HWND = IntPtr.Zero;

        IntPtr hInst = GetModuleHandle(null);

        WNDCLASSEX wcx = new WNDCLASSEX();
        wcx.cbSize = Marshal.SizeOf(typeof(WNDCLASSEX));
        wcx.style = CS_HREDRAW | CS_VREDRAW;
        wcx.lpfnWndProc = Marshal.GetFunctionPointerForDelegate(WndProcImpl);
        wcx.lpszClassName = ClassName;
        wcx.hInstance = hInst;

        ClassAtom = RegisterClassEx(ref wcx);

        HWND = CreateWindowEx(
            WS_EX_LAYERED | WS_EX_TRANSPARENT | WS_EX_TOPMOST | WS_EX_TOOLWINDOW | WS_EX_NOACTIVATE,
            ClassName,
            ClassName,
            WS_POPUP,
            0, 0, 1, 1,
            IntPtr.Zero, IntPtr.Zero, hInst, IntPtr.Zero);

        if (HWND == IntPtr.Zero)
        {
            throw new InvalidOperationException("Failed to create overlay window. Error: " + Marshal.GetLastWin32Error());
        }

        SetWindowPos(HWND, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_SHOWWINDOW);

        ShowWindow(HWND, SW_SHOWNOACTIVATE);
    }

    private void InitializeFactory()
    {
        const DebugLevel debugLevel =
#if DEBUG
            DebugLevel.Information;
#else
            DebugLevel.None;
#endif

        FactoryD2D = new Factory(FactoryType.MultiThreaded, debugLevel);

        FactoryDWrite = new SharpDX.DirectWrite.Factory(SharpDX.DirectWrite.FactoryType.Shared);
    }

    private void InitializeBackBuffer()
    {
        int stride = Width * 4;
        int size = stride * Height;

        byte[] emptyBits = new byte[size];

        Buffer = SharpDX.WIC.Bitmap.New(ImagingFactory, Width, Height, SharpDX.WIC.PixelFormat.Format32bppPBGRA, emptyBits, stride);
    }

    private void InitializeRenderTarget()
    {
        const float dpiAcross = 96;
        const float dpiUp = 96;

        var properties = new RenderTargetProperties();
        properties.Type = RenderTargetType.Default;
        properties.PixelFormat = new SharpDX.Direct2D1.PixelFormat(SharpDX.DXGI.Format.B8G8R8A8_UNorm, SharpDX.Direct2D1.AlphaMode.Premultiplied);
        properties.DpiX = dpiAcross;
        properties.DpiY = dpiUp;

        WicTarget = new WicRenderTarget(FactoryD2D, Buffer, properties);
    }

    private void InitializeLayeredWindow()
    {
        IntPtr screenDC = GetDC(IntPtr.Zero);
        MemoryDC = CreateCompatibleDC(screenDC);

        var bitmapInfo = new BITMAPINFO();
        bitmapInfo.bmiHeader.biSize = (uint)Marshal.SizeOf(typeof(BITMAPINFOHEADER));
        bitmapInfo.bmiHeader.biWidth = Width;
        bitmapInfo.bmiHeader.biHeight = -Height;
        bitmapInfo.bmiHeader.biPlanes = 1;
        bitmapInfo.bmiHeader.biBitCount = 32;
        bitmapInfo.bmiHeader.biCompression = BI_RGB;

        BitmapHandle = CreateDIBSection(screenDC, ref bitmapInfo, DIB_RGB_COLORS, out BitmapBits, IntPtr.Zero, 0);

        ReleaseDC(IntPtr.Zero, screenDC);

        PreviousCompatibleBitmap = SelectObject(MemoryDC, BitmapHandle);
    }

    public void OnUpdate(int x, int y, int width, int height)
    {
        PendingResize = 1;

        if ((X != x) || (Y != y) || (W != width) || (H != height))
        {
            W = width;
            H = height;

            X = x;
            Y = y;

            if (ImagingFactory != null)
            {
                new Thread(new ThreadStart(RecreateLayeredResourcesDelayed)).Start();
            }
            else
            {
                RecreateLayeredResources();

                CreateResources();
            }
        }
    }

    // After a resize this runs on a worker thread; it and Render never run at once.
    [MethodImpl(MethodImplOptions.Synchronized)]
    private void RecreateLayeredResources()
    {
        DisposeRenderAndBackBuffer();
        DisposeLayeredWindow();
        InitializeImagingFactory();
        InitializeBackBuffer();
        // The render target draws into the new buffer; on the first start CreateResources makes it.
        if (FactoryD2D != null)
            InitializeRenderTarget();
        InitializeLayeredWindow();
    }

    private void CreateResources()
    {
        DisposeRenderAndBackBuffer();
        DisposeLayeredWindow();

        InitializeWindow();
        InitializeFactory();

        InitializeBackBuffer();
        InitializeRenderTarget();
        InitializeLayeredWindow();
    }

    private void Start(int x, int y, int width, int height)
    {
        if (!Started && (Graphics != null))
        {
            if (Width != width)
            {
                Graphics.Dispose();
                Graphics = new DxGraphics(this);
            }

            OnUpdate(x, y, width, height);

            timer.Enabled = true;
            Started = true;
        }
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void Render()
    {
        if (WicTarget == null)
            return;

        if (WicTarget.IsDisposed || (Buffer == null) || Buffer.IsDisposed || (FactoryD2D == null) || FactoryD2D.IsDisposed)
            return;

        DrawingTransaction transaction = new DrawingTransaction(WicTarget);

        WicTarget.AntialiasMode = AntialiasMode;
        WicTarget.TextAntialiasMode = SharpDX.Direct2D1.TextAntialiasMode.Aliased;

        WicTarget.Clear(new SharpDX.Mathematics.Interop.RawColor4(0, 0, 0, 0));

        if (CustomRender != null)
            CustomRender(Graphics);

        // A render that closed the overlay has disposed its target already.
        if (WicTarget == null)
            return;

        transaction.Dispose();

        if (Buffer == null)
            return;

        SharpDX.WIC.BitmapLock bitmapLock = Buffer.Lock(SharpDX.WIC.BitmapLockFlags.Read);

        IntPtr data = bitmapLock.Data.DataPointer;

        // The buffer and the DIB keep the size they were made with until a resize rebuilds them.
        SharpDX.Size2 made = Buffer.Size;
        byte[] bytes = new byte[made.Width * made.Height * 4];
        Marshal.Copy(data, bytes, 0, made.Width * made.Height * 4);
        bitmapLock.Dispose();

        Marshal.Copy(bytes, 0, BitmapBits, made.Width * made.Height * 4);

        POINT ptSrc = new POINT(0, 0);
        POINT ptDst = new POINT(X, Y);
        SIZE size = new SIZE(made.Width, made.Height);
        BLENDFUNCTION blend = new BLENDFUNCTION();
        blend.BlendOp = 0x00; blend.SourceConstantAlpha = 255; blend.AlphaFormat = 0x01;

        UpdateLayeredWindow(HWND, IntPtr.Zero, ref ptDst, ref size, MemoryDC, ref ptSrc, 0, ref blend, 0x00000002);
    }

    private void RecreateLayeredResourcesDelayed()
    {
        // better to block a new thread, rather than have the main thread wait for this
        while (PendingResize > 0)
        {
            PendingResize--;
            Thread.Sleep(10);
        }

        RecreateLayeredResources();
    }

    private void RecreateRenderResources()
    {
        DisposeRenderAndBackBuffer();
        InitializeImagingFactory();
        InitializeFactory();
        InitializeBackBuffer();
        InitializeRenderTarget();
    }

    public void Reset()
    {
        X = 0;
        Y = 0;
        W = 0;
        H = 0;

        if (ImagingFactory != null)
        {
            new Thread(new ThreadStart(ResetDelayed)).Start();
        }
        else
        {
            ResetResources();
        }
    }

    private void ResetDelayed()
    {
        // better to block a new thread, rather than have the main thread wait for this
        while (PendingResize > 0)
        {
            PendingResize--;
            Thread.Sleep(10);
        }

        ResetResources();
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    private void ResetResources()
    {
        DisposeRenderAndBackBuffer();
        InitializeImagingFactory();

        InitializeBackBuffer();
        InitializeRenderTarget();
    }

    private void ReleaseResources()
    {
        DisposeImagingFactory();
        DisposeLayeredWindow();
        DisposeTimer();
    }

    private void ReleaseWindowResources()
    {
        DisposeRenderAndBackBuffer();

        DisposeFactory();
        DisposeWindow();
    }

    public void Dispose()
    {
        if (this._disposed)
            return;

        if (Main != null)
            Main.OverlayDisposed(this);

        this.ReleaseResources();
        this.ReleaseWindowResources();

        this._disposed = true;
    }

    private void DisposeWindow()
    {
        if (HWND != IntPtr.Zero)
        {
            DestroyWindow(HWND);
            HWND = IntPtr.Zero;
        }

        if (ClassAtom != 0)
        {
            IntPtr hInst = GetModuleHandle(null);
            UnregisterClass(ClassName, hInst);
            ClassAtom = 0;
        }
    }

    private void DisposeFactory()
    {
        FactoryD2D?.Dispose();
        FactoryD2D = null;
        FactoryDWrite?.Dispose();
        FactoryDWrite = null;
    }

    private void DisposeBackBuffer()
    {
        if (Buffer != null)
        {
            Buffer.Dispose();
            Buffer = null;
        }
    }

    private void DisposeRenderTarget()
    {
        WicTarget?.Dispose();
        WicTarget = null;
    }

    private void DisposeImagingFactory()
    {
        ImagingFactory?.Dispose();
        ImagingFactory = null;
    }

    private void DisposeTimer()
    {
        timer?.Dispose();
    }

    private void DisposeLayeredWindow()
    {
        if (!(BitmapHandle == IntPtr.Zero))
        {
            SelectObject(MemoryDC, PreviousCompatibleBitmap);
            DeleteObject(BitmapHandle);
            BitmapHandle = IntPtr.Zero;
        }
        if (!(MemoryDC == IntPtr.Zero))
        {
            DeleteDC(MemoryDC);
            MemoryDC = IntPtr.Zero;
        }
    }

    private void DisposeRenderAndBackBuffer()
    {
        DisposeRenderTarget();
        DisposeBackBuffer();
    }
}
