using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Handle2HTML.Example
{
    class Program
    {
        [DllImport("user32")]
        static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32")]
        static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, StringBuilder lParam);

        // usage: example TO CC SUBJECT
        [STAThread]
        static void Main(string[] args)
        {
            IEDom iedom = new IEDom();
            IntPtr intp_Body = iedom.GetHandle();
            Console.WriteLine("body window: " + intp_Body);
            // args must hold at least three values, taken as To, CC and Subject; fewer throws
            // IndexOutOfRangeException.
            iedom.GetHandle11(args[0], args[1], args[2]);

            // Looked up only after GetHandle, which the tests treat as opening the message; the
            // envelope is a child of this window.
            IntPtr intp_Note = (IntPtr)IEDom.FindWindow("ATH_Note", null);
            IntPtr intp_Envelope = FindWindowEx(intp_Note, IntPtr.Zero, "OE_Envelope", null);
            // the envelope's fields after the account box: To, CC, Subject
            IntPtr intp_Field = FindWindowEx(intp_Envelope, IntPtr.Zero, "RichEdit20W", null);
            foreach (string str_Name in new[] { "To", "CC", "Subject" })
            {
                // Each search starts after the previous field, so the names follow the fields'
                // order among the envelope's children.
                intp_Field = FindWindowEx(intp_Envelope, intp_Field, "RichEdit20W", null);
                StringBuilder Text = new StringBuilder(256);
                // 0x000D is WM_GETTEXT; a capacity of 256 copies at most 255 characters plus the
                // terminating null.
                SendMessage(intp_Field, 0x000D, Text.Capacity, Text);
                Console.WriteLine(str_Name + ": " + Text);
            }

            Console.WriteLine("document of the message window: " + (iedom.IEDOMFromhWnd(intp_Note) != null));
            Console.WriteLine("document of the body window: " + (iedom.IEDOMFromhWnd(intp_Body) != null));
            Console.WriteLine("document of the envelope: " + (iedom.IEDOMFromhWnd(intp_Envelope) != null));
        }
    }
}
