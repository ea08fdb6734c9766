using System;
using System.Runtime.InteropServices;
using System.Text;
using mshtml;

namespace Handle2HTML
{
    public class IEDom
    {
        public delegate int EnumChildProc(IntPtr hWnd, ref IntPtr lParam);
        public delegate IHTMLDocument IEDOMFromhWndDel(IntPtr x);

        [DllImport("User32.dll")]
        public static extern int FindWindow(string strClassName, string strWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter,
        [MarshalAs(UnmanagedType.LPTStr)] string lpszClass, [MarshalAs(UnmanagedType.LPTStr)] string lpszWindow);

        [DllImport("User32.dll")]
        public static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        [DllImport("User32.dll")]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32")]
        public static extern int EnumChildWindows(IntPtr hwndParent, EnumChildProc lpEnumFunc, ref IntPtr lParam);

        [DllImport("User32.dll")]
        public static extern int RegisterWindowMessage(string lpString);

        [DllImport("user32")]
        public static extern int SendMessageTimeout(IntPtr hwnd, int MSG, int wParam, int lParam, int fuFlags, int uTimeout, ref IntPtr lpdwResult);

        [DllImport("Oleacc.dll")]
        public static extern int ObjectFromLresult(IntPtr lResult, ref Guid riid, int wParam, [In, Out] ref IHTMLDocument ppvObject);

        [DllImport("User32.dll")]
        public static extern int SetWindowText(IntPtr hwnd, String lpString);

        public const int SMTO_ABORTIFHUNG = 0x2;

        public IHTMLDocument IEDOMFromhWnd(IntPtr hWnd)
        {
            Guid IID_IHTMLDocument = new Guid("626FC520-A41E-11CF-A731-00A0C9082637");

            IntPtr int_Async = IntPtr.Zero;
            int int_RType;
            int int_EResult;

            IHTMLDocument IHTMLDoc = null;

            if (hWnd != IntPtr.Zero)
            {
                if (!IsIEServerWindow(hWnd))
                {
                    // not found, search the child windows
                    EnumChildProc EnumChildDelegate = new EnumChildProc(EnumChild);
                    // The callback overwrites hWnd with the server window. If no child matches,
                    // hWnd keeps the handle passed in, and the message is sent to that window.
                    EnumChildWindows(hWnd, EnumChildDelegate, ref hWnd);
                }

                if (hWnd != IntPtr.Zero)
                {
                   int_RType = RegisterWindowMessage("WM_HTML_GETOBJECT");
                   // A hung or slow window (1000 ms) leaves int_Async at 0, and the method then
                   // returns null.
                   SendMessageTimeout(hWnd, int_RType, 0, 0, SMTO_ABORTIFHUNG, 1000, ref int_Async);

                    if (int_Async != IntPtr.Zero)
                    {
                        // A nonzero HRESULT is thrown with its number as the message.
                        int_EResult = ObjectFromLresult(int_Async, ref IID_IHTMLDocument, 0, ref IHTMLDoc);
                        if (int_EResult != 0)
                        {
                            throw new System.Runtime.InteropServices.COMException(int_EResult.ToString());
                        }
                    }                               
                }
            }
            return IHTMLDoc;
        }

        private int EnumChild(IntPtr hWnd, ref IntPtr lParam)
        {   // called for each child window
            if (IsIEServerWindow(hWnd))
            {
                lParam = hWnd;
                return 0; // found it, stop enumerating
            }
            else
                return 1; // keep looking
        }

        private bool IsIEServerWindow(IntPtr hWnd)
        {   // check class name to see if it's the "Internet Explorer_Server" window
            StringBuilder ClassName = new StringBuilder(100);
            GetClassName(hWnd, ClassName, ClassName.Capacity);
            return (ClassName.ToString() == "Internet Explorer_Server");
        }

        public IntPtr GetHandle()
        {
            IntPtr intp_HWND = (IntPtr)FindWindow("Outlook Express Browser Class", null);
            SendMessage(intp_HWND,0x111,40465,330134);

            // FindWindow takes the first matching top-level window, so only one compose window is
            // ever used.
            IntPtr intp_HWND1 = (IntPtr)FindWindow("ATH_Note",null);
            IntPtr intp_HWND2 = FindWindowEx(intp_HWND1,IntPtr.Zero,"ME_DocHost","");
            IntPtr intp_HWND3 = FindWindowEx(intp_HWND2,IntPtr.Zero,"##MimeEdit_Server","");
            IntPtr intp_HWND4 = FindWindowEx(intp_HWND3,IntPtr.Zero,"Internet Explorer_Server","");

            return intp_HWND4;
        }

        public void GetHandle11(string strTo, string strCC, string strSub)
        {
            IntPtr intp_HWND1 = (IntPtr)FindWindow("ATH_Note",null);
            IntPtr intp_HWND2 = FindWindowEx(intp_HWND1,IntPtr.Zero,"OE_Envelope",null);
            IntPtr intp_HWND3 = FindWindowEx(intp_HWND2, IntPtr.Zero, "RichEdit20W", null);

            // The callback reads these fields, because EnumChildWindows passes it only a handle.
            g_strTo = strTo;
            g_strCC = strCC;
            g_strSub = strSub;
            EnumChildProc EnumChildDelegate = new EnumChildProc(EnumChildP);
            EnumChildWindows(intp_HWND2, EnumChildDelegate, ref intp_HWND2);
        }

        public int EnumChildP(IntPtr hWnd, ref IntPtr lParam)
        {
            StringBuilder ClassName = new StringBuilder(100);
            GetClassName(hWnd, ClassName, ClassName.Capacity);
            // Only RichEdit20W children advance the counter. The first such child is skipped,
            // and the next three get To, CC and Subject, in enumeration order.
            if (ClassName.ToString() == "RichEdit20W")
            {
                if (g_int_Count == 1)
                {
                    // Clipboard calls need an STA thread, so this whole enumeration must run on
                    // one.
                    System.Windows.Forms.Clipboard.SetDataObject(g_strTo);
                    // 0x302 is WM_PASTE. The control inserts the clipboard text at its selection,
                    // and the user's previous clipboard content is lost.
                    SendMessage(hWnd,0x302,0,0);
                }
                if (g_int_Count == 2)
                {
                    System.Windows.Forms.Clipboard.SetDataObject(g_strCC);
                    SendMessage(hWnd,0x302,0,0);
                }
                if (g_int_Count == 3)
                {
                    System.Windows.Forms.Clipboard.SetDataObject(g_strSub);
                    SendMessage(hWnd,0x302,0,0);
                    g_int_Count = 0;
                    return 0;
                }
                g_int_Count++;
            }
            return 1;
        }
        /// <summary>
        /// This persists between calls on the same instance.
        /// </summary>
        public int g_int_Count = 0;
        public string g_strTo;
        public string g_strSub;
        public string g_strCC;
    }
}
