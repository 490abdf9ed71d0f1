/*
 * Collects Windows API constants and P/Invoke declarations from user32, gdi32, dwmapi and kernel32
 * that custom-drawn windows need for hit testing, non-client handling, window styles, animation
 * and DWM frame effects. The constants carry no state; callers combine flag groups with bitwise OR
 * and pass them to the imported functions. SetFormRoundRectRgn is the only method with a body: it
 * builds a rounded GDI region from the control's current size and hands it to the window.
 */
using GALMEZA.UI.Core.Forms;
using System;
using System.Runtime.InteropServices;

namespace GALMEZA.UI.Core
{
    public class Win32
    {

        /// <summary>
        /// Hit-test results a WM_NCHITTEST handler returns: HTCAPTION makes a press drag the window
        /// like a title bar, HTCLIENT keeps normal client behavior.
        /// </summary>
        public const int HTCLIENT = 0x01;
        public const int HTCAPTION = 0x02;

        #region Messages
        public const int WM_CREATE = 0x01;
        public const int WM_SIZE = 0x05;
        public const int WM_ACTIVATE = 0x06;
        public const int WM_KILLFOCUS = 0x08;
        public const int WM_ENABLE = 0x0A;
        public const int WM_PAINT = 0x0F;
        public const int WM_MOUSEACTIVATE = 0x21;
        public const int WM_ACTIVATEAPP = 0x001C;
        public const int WM_NCCALCSIZE = 0x0083;
        public const int WM_NCHITTEST = 0x0084;
        public const int WM_NCPAINT = 0x0085;
        public const int WM_NCACTIVATE = 0x0086;
        /// <summary>
        /// The WM_NC mouse messages report activity over the non-client area, i.e. wherever hit
        /// testing returned something other than HTCLIENT.
        /// </summary>
        public const int WM_NCMOUSEMOVE = 0x0A0;
        public const int WM_NCLBUTTONDOWN = 0x0A1;
        public const int WM_NCLBUTTONUP = 0x0A2;
        public const int WM_NCLBUTTONDBLCLK = 0x0A3;
        /// <summary>
        /// EM_SETRECT is an edit-control message, sent through the SendMessage overload that takes
        /// a RECT to set the text's formatting rectangle.
        /// </summary>
        public const int EM_SETRECT = 0xB3;
        public const int WM_KEYDOWN = 0x100;
        public const int WM_CHAR = 0x102;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int WM_CTLCOLOREDIT = 0x133;
        public const int WM_MOUSEMOVE = 0x200;
        public const int WM_MOUSEWHEEL = 0x20a;
        public const int WM_LBUTTONDOWN = 0x201;
        public const int WM_LBUTTONUP = 0x202;
        public const int WM_RBUTTONUP = 0x205;
        public const int WM_CAPTURECHANGED = 0x215;
        public const int WM_APP = 0x8000;
        /// <summary>
        /// WM_APP starts the range reserved for application-defined messages, so UM_ZOOMNCCALC is
        /// 0x8001 and cannot clash with system message ids.
        /// </summary>
        public const int UM_ZOOMNCCALC = WM_APP + 1;
        /// <summary>
        /// Comes with WM_SYSCOMMAND; the system uses the low four bits of wParam, so a comparison
        /// must mask wParam with 0xFFF0 first.
        /// </summary>
        public const int SC_MOVE = 0xF010;
        /// <summary>
        /// Edge and corner hit-test codes; returning them from WM_NCHITTEST lets a borderless
        /// window be resized from that edge or corner.
        /// </summary>
        public const int HTLEFT = 10;
        public const int HTRIGHT = 11;
        public const int HTTOP = 12;
        public const int HTTOPLEFT = 13;
        public const int HTTOPRIGHT = 14;
        public const int HTBOTTOM = 15;
        public const int HTBOTTOMLEFT = 16;
        public const int HTBOTTOMRIGHT = 17;


        /// <summary>
        /// A handler that returns nonzero for WM_ERASEBKGND without erasing skips the background
        /// erase, which avoids flicker when all painting happens in WM_PAINT.
        /// </summary>
        public const int WM_ERASEBKGND = 0x14;
        #endregion

        #region Window Styles
        /// <summary>
        /// Declared uint because WS_POPUP, 0x80000000, exceeds int.MaxValue; GetWindowLong and
        /// SetWindowLong below take and return uint to match.
        /// </summary>
        public const uint WS_VISIBLE = 0x10000000;
        public const uint WS_CHILD = 0x40000000;
        public const uint WS_POPUP = 0x80000000;
        public const uint WS_CLIPSIBLINGS = 0x04000000;
        public const uint WS_CLIPCHILDREN = 0x02000000;
        public const uint WS_SYSMENU = 0x00080000;
        public const uint WS_THICKFRAME = 0x00040000;
        public const uint WS_MINIMIZEBOX = 0x00020000;
        public const uint WS_MAXIMIZEBOX = 0x00010000;
        public const uint WS_BORDER = 0x00800000;
        public const uint WS_DLGFRAME = 0x00400000;
        /// <summary>
        /// Equals 0x00C00000; clearing both bits removes the title bar.
        /// </summary>
        public const uint WS_CAPTION = WS_BORDER | WS_DLGFRAME;
        /// <summary>
        /// WS_EX values are extended styles, set through CreateParams.ExStyle or the extended-style
        /// index, not through GWL_STYLE.
        /// </summary>
        public const uint WS_EX_TOPMOST = 0x00000008;
        public const uint WS_EX_MDICHILD = 0x00000040;
        public const uint WS_EX_TOOLWINDOW = 0x00000080;
        public const uint WS_EX_NOACTIVATE = 0x08000000;
        /// <summary>
        /// A window class style, set through CreateParams.ClassStyle rather than the window style.
        /// </summary>
        public const int CS_DROPSHADOW = 0x00020000;
        /// <summary>
        /// Index that makes GetWindowLong and SetWindowLong read or write the window style.
        /// </summary>
        public const int GWL_STYLE = (-16);
        #endregion
        #region AnimateWindow API 常量定义
        /// <summary>
        /// AnimateWindow flags combine with OR: AW_SLIDE and AW_BLEND choose the effect, the
        /// direction flags apply to roll and slide, AW_HIDE hides instead of shows, and AW_ACTIVATE
        /// activates a window being shown.
        /// </summary>
        public const int AW_HOR_POSITIVE = 0x00000001;
        public const int AW_HOR_NEGATIVE = 0x00000002;
        public const int AW_VER_POSITIVE = 0x00000004;
        public const int AW_VER_NEGATIVE = 0x00000008;
        public const int AW_CENTER = 0x00000010;
        public const int AW_HIDE = 0x00010000;
        public const int AW_ACTIVATE = 0x00020000;
        public const int AW_SLIDE = 0x00040000;
        public const int AW_BLEND = 0x00080000;
        #endregion

        /// <summary>
        /// Returns false on failure. SetLastError is not requested here, so
        /// Marshal.GetLastWin32Error holds nothing useful after this call.
        /// </summary>
        [DllImport(@"C:\\Windows\\System32\\user32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetWindowPos(
        IntPtr hWnd,             // Window to position
        int hWndInsertAfter, // placement-order handle -1 表示ALWAYTOP
        int X,              // horizontal position
        int Y,              // vertical position
        int cx,                // width
        int cy,                // height
        int uFlags             // window-positioning options
        );

        #region User32.dll
        /// <summary>
        /// The DWM functions return an HRESULT, where 0 means success; DwmIsCompositionEnabled
        /// writes a nonzero pfEnabled when composition is on.
        /// </summary>
        [DllImport(@"C:\Windows\System32\dwmapi.dll")]
        public static extern int DwmIsCompositionEnabled(ref int pfEnabled);
        /// <summary>
        /// attrSize must be the byte size of attrValue, which is 4 for an int.
        /// </summary>
        [DllImport(@"C:\Windows\System32\dwmapi.dll")]
        public static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);
        /// <summary>
        /// Margins of -1 on every side extend the frame over the whole window.
        /// </summary>
        [DllImport(@"C:\Windows\System32\dwmapi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);

        /// <summary>
        /// Field order is Left, Right, Top, Bottom, matching the native MARGINS and unlike RECT; C#
        /// structs are laid out sequentially by default, so the order carries over.
        /// </summary>
        public struct MARGINS
        {
            public int Left;
            public int Right;
            public int Top;
            public int Bottom;
        }
        /// <summary>
        /// Usually called just before sending WM_NCLBUTTONDOWN with HTCAPTION, so the system starts
        /// a drag of the window.
        /// </summary>
        [DllImport(@"C:\Windows\System32\user32.dll")]
        public static extern bool ReleaseCapture();
        [DllImport(@"C:\\Windows\\System32\\user32.dll", CharSet = CharSet.Auto, ExactSpelling = false)]
        public static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);
        /// <summary>
        /// lParam passes a RECT, as EM_SETRECT needs.
        /// </summary>
        [DllImport(@"C:\\Windows\\System32\\user32.dll", CharSet = CharSet.Auto, ExactSpelling = false)]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, ref RECT lParam);
        [DllImport(@"C:\Windows\System32\user32.dll", SetLastError = true)]
        public static extern int ShowWindow(IntPtr hWnd, uint nCmdShow);
        /// <summary>
        /// Returns the native thread id, which is not the same value as a managed thread's
        /// ManagedThreadId.
        /// </summary>
        [DllImport(@"C:\Windows\System32\kernel32.dll")]
        public static extern int GetCurrentThreadId();
        [DllImport(@"C:\Windows\System32\user32.dll", SetLastError = true)]
        public static extern uint GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport(@"C:\Windows\System32\user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);
        /// <summary>
        /// Pairs to keep: CreateCompatibleDC with DeleteDC, GetDC with ReleaseDC. SelectObject
        /// returns the previously selected object, which should be selected back before the DC or
        /// the new object is deleted.
        /// </summary>
        [DllImport(@"C:\Windows\System32\gdi32.dll", SetLastError = true, ExactSpelling = true)]
        public static extern IntPtr CreateCompatibleDC(IntPtr hDC);
        [DllImport(@"C:\Windows\System32\user32.dll", SetLastError = true, ExactSpelling = true)]
        public static extern IntPtr GetDC(IntPtr hWnd);
        [DllImport(@"C:\Windows\System32\gdi32.dll", ExactSpelling = true)]
        public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObj);
        [DllImport(@"C:\Windows\System32\user32.dll", ExactSpelling = true)]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
        [DllImport(@"C:\Windows\System32\gdi32.dll", SetLastError = true, ExactSpelling = true)]
        public static extern int DeleteDC(IntPtr hDC);
        [DllImport(@"C:\Windows\System32\gdi32.dll", SetLastError = true, ExactSpelling = true)]
        public static extern int DeleteObject(IntPtr hObj);
        [DllImport(@"C:\Windows\System32\user32")]
        public static extern bool HideCaret(IntPtr hWnd);
        /// <summary>
        /// Returns the region handle as an int, 0 on failure; x3 and y3 are the width and height of
        /// the corner ellipse.
        /// </summary>
        [DllImport(@"C:\Windows\System32\gdi32.dll")]
        public static extern int CreateRoundRectRgn(int x1, int y1, int x2, int y2, int x3, int y3);
        [DllImport(@"C:\Windows\System32\user32.dll")]
        public static extern int SetWindowRgn(IntPtr hwnd, int hRgn, bool bRedraw);

        /// <summary>
        /// Right and Bottom are coordinates, not sizes: width is Right - Left.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
        /// <summary>
        /// With WM_NCCALCSIZE and a nonzero wParam, the first rectangle holds the proposed window
        /// rectangle, and a handler replaces it with the client rectangle it wants.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NCCALCSIZE_PARAMS
        {
            public RECT rcNewWindow;
            public RECT rcOldWindow;
            public RECT rcClient;
        }
        /// <summary>
        /// Overload for region handles kept as int, such as the one CreateRoundRectRgn returns;
        /// SetFormRoundRectRgn uses it.
        /// </summary>
        [DllImport(@"C:\Windows\System32\gdi32.dll", CharSet = CharSet.Ansi)]
        public static extern int DeleteObject(int hObject);
        /// <summary>
        /// dwTime is the animation length in milliseconds; dwFlags takes the AW_ constants.
        /// </summary>
        [DllImport(@"C:\Windows\System32\user32.dll", CharSet = CharSet.Auto)]
        public static extern bool AnimateWindow(IntPtr hwnd, int dwTime, int dwFlags);
        #endregion

        /// <summary>
        /// The region comes from the control's size at call time, so after a resize the old clip
        /// stays until this is called again.
        /// </summary>
        public static void SetFormRoundRectRgn(System.Windows.Forms.Control control, int rgnRadius)
        {
            // 屏蔽窗体按钮失效
            int handleFrom = 0;
            // Example: a 300x200 control with rgnRadius 10 gets a region from 0,0 to 300,200 whose
            // corners are rounded with 10x10 ellipses.
            handleFrom = Win32.CreateRoundRectRgn(0, 0, control.Width, control.Height, rgnRadius, rgnRadius);
            // Touching Handle creates the window handle if it does not exist yet.
            // The window owns the region once SetWindowRgn succeeds, so the region is deleted
            // here only when the call fails.
            if (Win32.SetWindowRgn(control.Handle, handleFrom, true) == 0)
                Win32.DeleteObject(handleFrom);
        }
    }
}
