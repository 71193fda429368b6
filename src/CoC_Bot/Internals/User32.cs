/*
 * Wraps user32 window calls for finding windows, listing child windows, reading class names and
 * client sizes, and printing a window into a device context. The helpers turn the native
 * out-parameters, string buffers and callbacks into plain return values for the managed callers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace CoC_Bot.Internals
{
    internal static class User32
    {
        /// <summary>
        /// Sequential layout matches the native RECT that GetClientRect fills; for a client area
        /// left and top are 0, so right and bottom are the width and height.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll")]
        public static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

        [DllImport("user32.dll")]
        private static extern bool EnumChildWindows(IntPtr parent, EnumWindowsProc callback, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder className, int maxCount);

        [DllImport("user32.dll", EntryPoint = "GetClientRect")]
        private static extern bool GetClientRectNative(IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        public static extern bool PrintWindow(IntPtr hWnd, IntPtr hdc, uint flags);

        public static List<IntPtr> GetChildWindows(IntPtr parent)
        {
            var children = new List<IntPtr>();
            // Returning true keeps the enumeration going, so the list gets every child window,
            // nested descendants included, in the order Windows reports them.
            EnumWindowsProc callback = (hWnd, lParam) =>
            {
                children.Add(hWnd);
                return true;
            };
            EnumChildWindows(parent, callback, IntPtr.Zero);
            return children;
        }

        public static string GetWindowClassText(IntPtr hWnd)
        {
            // 256 characters is the buffer size passed as maxCount; a longer class name comes back
            // cut to fit.
            var className = new StringBuilder(256);
            GetClassName(hWnd, className, className.Capacity);
            return className.ToString();
        }

        public static RECT GetClientRect(IntPtr hWnd)
        {
            RECT rect;
            GetClientRectNative(hWnd, out rect);
            return rect;
        }
    }
}
