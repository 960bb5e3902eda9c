/*
 * Declares the Win32 constants, structures and calls needed to draw a themed edit-style border in
 * the non-client area. These cover the non-client sizing, painting and theme-change messages, the
 * client-edge style, and the EDIT theme part and states. They also cover window DCs, clipping,
 * uxtheme drawing, and a comctl32 version query.
 */
using System;
using System.Runtime.InteropServices;

namespace LJRichTextBox
{
    /// <summary>
    /// 绘制主题边框所用的Windows API（user32、gdi32、uxtheme、comctl32）
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// When wParam is nonzero, lParam of WM_NCCALCSIZE points to NCCALCSIZE_PARAMS; when it is
        /// zero, lParam points to a single RECT.
        /// </summary>
        public const int WM_NCCALCSIZE = 0x0083;
        public const int WM_NCPAINT = 0x0085;
        public const int WM_THEMECHANGED = 0x031A;

        /// <summary>
        /// Extended style that gives the window a sunken three-dimensional edge.
        /// </summary>
        public const int WS_EX_CLIENTEDGE = 0x00000200;

        // EDIT 主题类的部件和状态
        public const int EP_EDITTEXT = 1;
        /// <summary>
        /// State ids that go with part EP_EDITTEXT in the theme calls.
        /// </summary>
        public const int ETS_NORMAL = 1;
        public const int ETS_DISABLED = 4;
        public const int ETS_READONLY = 6;

        /// <summary>
        /// WM_NCCALCSIZE 的返回值
        /// </summary>
        public enum WVRFlags
        {
            /// <summary>
            /// Equals WVR_HREDRAW (0x100) or'd with WVR_VREDRAW (0x200), so the whole window is
            /// redrawn.
            /// </summary>
            WVR_REDRAW = 0x0300
        }

        /// <summary>
        /// Four ints in sequence match the Win32 RECT, so the struct can be passed by ref or out
        /// directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
            }

            /// <summary>
            /// 每条边向外移动x、y，负值则向内收缩
            /// </summary>
            public void Inflate(int x, int y)
            {
                // Example: RECT(0, 0, 10, 10) after Inflate(-2, -2) becomes (2, 2, 8, 8).
                Left -= x;
                Top -= y;
                Right += x;
                Bottom += y;
            }
        }

        /// <summary>
        /// On entry, rgrc0 holds the proposed window rectangle; on return, it holds the client
        /// rectangle. lppos points to a WINDOWPOS.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NCCALCSIZE_PARAMS
        {
            public RECT rgrc0;
            public RECT rgrc1;
            public RECT rgrc2;
            public IntPtr lppos;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DLLVersionInfo
        {
            /// <summary>
            /// cbSize must be set to the struct's size before the call to DllGetVersion.
            /// </summary>
            public int cbSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformID;
        }

        /// <summary>
        /// The DC covers the whole window, border included, and must be given back with ReleaseDC.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// Takes the rectangle out of the DC's clip region, so later drawing leaves that area
        /// alone.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int ExcludeClipRect(IntPtr hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

        /// <summary>
        /// Returns IntPtr.Zero when no theme applies; a nonzero handle must be closed with
        /// CloseThemeData.
        /// </summary>
        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr OpenThemeData(IntPtr hWnd, string pszClassList);

        [DllImport("uxtheme.dll")]
        public static extern int CloseThemeData(IntPtr hTheme);

        [DllImport("uxtheme.dll")]
        public static extern int GetThemeBackgroundContentRect(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, ref RECT pBoundingRect, out RECT pContentRect);

        /// <summary>
        /// Nonzero means the parent's background shows through, so it has to be drawn first.
        /// </summary>
        [DllImport("uxtheme.dll")]
        public static extern int IsThemeBackgroundPartiallyTransparent(IntPtr hTheme, int iPartId, int iStateId);

        [DllImport("uxtheme.dll")]
        public static extern int DrawThemeParentBackground(IntPtr hWnd, IntPtr hdc, ref RECT prc);

        /// <summary>
        /// pClipRect is an IntPtr so that IntPtr.Zero can be passed for no clipping.
        /// </summary>
        [DllImport("uxtheme.dll")]
        public static extern int DrawThemeBackground(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, ref RECT pRect, IntPtr pClipRect);

        [DllImport("uxtheme.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsThemeActive();

        [DllImport("uxtheme.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsAppThemed();

        [DllImport("comctl32.dll")]
        public static extern int DllGetVersion(ref DLLVersionInfo pdvi);
    }
}
