/*
 * Wraps the Win32 clipboard calls from user32 to put, read and clear text. Each helper opens the
 * clipboard with no owner window, does its work and closes it again within the same call, so none
 * of them leaves the clipboard open for the next.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace JalbeLio
{
    public abstract class ClipboardAPI
    {
        /// <summary>
        /// The Win32 standard format for UTF-16 text; GetText reads this format with PtrToStringUni
        /// and any other format as ANSI.
        /// </summary>
        internal const int CF_UNICODETEXT = 13;

        [DllImport("user32", EntryPoint = "OpenClipboard")]
        internal static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32", EntryPoint = "CloseClipboard")]
        internal static extern bool CloseClipboard();

        [DllImport("user32", EntryPoint = "EmptyClipboard")]
        internal static extern bool EmptyClipboard();

        [DllImport("user32", EntryPoint = "IsClipboardFormatAvailable")]
        internal static extern bool IsClipboardFormatAvailable(int format);

        [DllImport("user32", EntryPoint = "GetClipboardData")]
        internal static extern IntPtr GetClipboardData(int format);

        [DllImport("user32", EntryPoint = "SetClipboardData", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SetClipboardData(int format, IntPtr hMem);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetText(string content)
        {
            // If the clipboard cannot be opened, for example because another process holds it, the
            // call returns without writing anything and without signalling failure.
            if (!OpenClipboard(IntPtr.Zero))
            {
                return;
            }
            try
            {
                // Emptying first makes this call's text the only data left on the clipboard.
                EmptyClipboard();
                SetClipboardData(CF_UNICODETEXT, Marshal.StringToHGlobalUni(content));
            }
            finally
            {
                CloseClipboard();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetText(int format)
        {
            // Returns null when the format is absent, when the clipboard cannot be opened, or when
            // no handle comes back; the format check runs before opening, so an absent format
            // never opens the clipboard.
            if (!IsClipboardFormatAvailable(format) || !OpenClipboard(IntPtr.Zero))
            {
                return null;
            }
            try
            {
                IntPtr data = GetClipboardData(format);
                if (data == IntPtr.Zero)
                {
                    return null;
                }
                return format == CF_UNICODETEXT ? Marshal.PtrToStringUni(data) : Marshal.PtrToStringAnsi(data);
            }
            finally
            {
                CloseClipboard();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearText()
        {
            if (OpenClipboard(IntPtr.Zero))
            {
                EmptyClipboard();
                CloseClipboard();
            }
        }
    }
}
