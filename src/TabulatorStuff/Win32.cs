/*
 * Declares user32 entry points and message constants, plus a NativeWindow subclass. Through these,
 * managed code can walk child windows, inspect their class names and rectangles, reparent them and
 * paint on their window DC. SubClass runs a handler before a window's own procedure, and that
 * handler can swallow messages such as WM_PAINT.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TabbedSyntaxEditor.TabulatorStuff
{
    /// <summary>
    /// The user32 functions the tab control uses to find and paint the native scroll arrows.
    /// </summary>
    internal static class Win32
    {
        internal static class Constants
        {
            /// <summary>
            /// GetWindow codes: GW_CHILD gets the first child, and repeated GW_HWNDNEXT calls walk
            /// its siblings until zero is returned.
            /// </summary>
            internal const int GW_HWNDNEXT = 2;
            internal const int GW_CHILD = 5;
            internal const int WM_PAINT = 0x000F;
        }

        [DllImport("user32.dll")]
        internal static extern bool IsWindowVisible(IntPtr hWnd);

        /// <summary>
        /// Win32 RECT holds left, top, right, bottom. Marshalled into a Rectangle, the Width and
        /// Height fields therefore receive the right and bottom coordinates, not sizes.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern bool GetWindowRect(IntPtr hWnd, ref Rectangle lpRect);

        [DllImport("user32.dll")]
        internal static extern bool GetClientRect(IntPtr hWnd, ref Rectangle lpRect);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);

        /// <summary>
        /// Returns the number of characters copied, at most nMaxCount minus one, so the array must
        /// be sized for the longest expected class name.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetClassName(IntPtr hWnd, char[] lpClassName, int nMaxCount);

        [DllImport("user32.dll")]
        internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        internal static extern bool InvalidateRect(IntPtr hWnd, ref Rectangle lpRect, bool bErase);

        /// <summary>
        /// Each DC obtained here must be handed back through ReleaseDC with the same window handle.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// Returns the previous parent handle, or zero on failure.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        internal static extern bool ValidateRect(IntPtr hWnd, ref Rectangle lpRect);
    }

    /// <summary>
    /// Subclasses a native window and hands its messages to SubClassedWndProc first.
    /// </summary>
    internal class SubClass : NativeWindow
    {
        /// <summary>
        /// A result other than 0 means the message was handled and the window's own procedure is skipped.
        /// </summary>
        internal delegate int SubClassWndProcEventHandler(ref Message m);

        internal event SubClassWndProcEventHandler SubClassedWndProc;

        /// <summary>
        /// When subclass is false no handle is assigned, so WndProc never runs and the event never
        /// fires.
        /// </summary>
        internal SubClass(IntPtr hWnd, bool subclass)
        {
            if (subclass)
            {
                AssignHandle(hWnd);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // With several handlers attached, the multicast call returns only the last handler's
            // result, and that alone decides whether base.WndProc runs.
            if (SubClassedWndProc == null || SubClassedWndProc(ref m) == 0)
            {
                base.WndProc(ref m);
            }
        }
    }
}
