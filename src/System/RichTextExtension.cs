/*
 * Suspends and resumes painting of a RichTextBox by sending one window message through user32
 * SendMessage with wParam 0 or 1, so a batch of edits is drawn once.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace System
{
    /// <summary>
    ///     Update RichTextBox with Advanced Options
    /// </summary>
    public static class RichTextExtension
    {
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

        /// <summary>
        /// Pair each call with EndUpdate.
        /// </summary>
        public static void BeginUpdate(this RichTextBox box)
        {
            //http://stackoverflow.com/questions/487661/how-do-i-suspend-painting-for-a-control-and-its-children
            SendMessage(box.Handle, 0x000B, (IntPtr) 0, IntPtr.Zero); // (from the Win32 API)
        }

        /// <summary>
        /// Sends the same message with 1, then Invalidate repaints the changes made meanwhile.
        /// </summary>
        public static void EndUpdate(this RichTextBox box)
        {
            SendMessage(box.Handle, 0x000B, (IntPtr) 1, IntPtr.Zero);
            box.Invalidate();
        }
    }
}
