using System;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace Handle2HTML.Tests
{
    // One class, so that the tests run one at a time against the stand-in's one set of windows.
    public class IEDomTests
    {
        [DllImport("user32")]
        static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32")]
        static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, StringBuilder lParam);

        IEDom iedom = new IEDom();
        IntPtr intp_Body;

        /// <summary>
        /// xUnit builds a new instance for every test, so GetHandle runs again before each one.
        /// </summary>
        public IEDomTests()
        {
            intp_Body = iedom.GetHandle();
        }

        static IntPtr Envelope()
        {
            return FindWindowEx((IntPtr)IEDom.FindWindow("ATH_Note", null), IntPtr.Zero, "OE_Envelope", null);
        }

        // the text of the envelope's To, CC and Subject fields, after its account box
        static string[] Fields()
        {
            IntPtr intp_Envelope = Envelope();
            // The first RichEdit20W child is the account box, used only as the starting point for
            // the next search.
            IntPtr intp_Field = FindWindowEx(intp_Envelope, IntPtr.Zero, "RichEdit20W", null);
            string[] Texts = new string[3];
            for (int i = 0; i < 3; i++)
            {
                intp_Field = FindWindowEx(intp_Envelope, intp_Field, "RichEdit20W", null);
                StringBuilder Text = new StringBuilder(256);
                SendMessage(intp_Field, 0x000D, Text.Capacity, Text);
                Texts[i] = Text.ToString();
            }
            return Texts;
        }

        [Fact]
        public void GetHandle_OpensMessageAndReturnsItsBodyWindow()
        {
            StringBuilder ClassName = new StringBuilder(100);
            IEDom.GetClassName(intp_Body, ClassName, ClassName.Capacity);
            Assert.Equal("Internet Explorer_Server", ClassName.ToString());
        }

        [Fact]
        public void GetHandle11_PastesEachValueIntoItsOwnField_CallAfterCall()
        {
            // Fields are read first because earlier tests leave text in the same windows, so
            // expectations are relative to it.
            string[] Before = Fields();
            iedom.GetHandle11("a1", "c1", "s1");
            iedom.GetHandle11("a2", "c2", "s2");
            // The second call adds after the first instead of replacing it, so each field ends
            // with both values in call order.
            Assert.Equal(new[] { Before[0] + "a1a2", Before[1] + "c1c2", Before[2] + "s1s2" }, Fields());
        }

        [Fact]
        public void GetHandle11_EmptyCCLeavesItsFieldAsItWas()
        {
            string[] Before = Fields();
            iedom.GetHandle11("to", "", "sub");
            // An empty CC pastes nothing, so that field keeps its earlier text while the other two
            // still grow.
            Assert.Equal(new[] { Before[0] + "to", Before[1], Before[2] + "sub" }, Fields());
        }

        [Fact]
        public void IEDOMFromhWnd_FindsTheDocumentOfAWindowOrOfTheBrowserInside()
        {
            Assert.NotNull(iedom.IEDOMFromhWnd(intp_Body));
            // The message window is not the body window, so its document has to be found in the
            // browser inside it.
            Assert.NotNull(iedom.IEDOMFromhWnd((IntPtr)IEDom.FindWindow("ATH_Note", null)));
        }

        [Fact]
        public void IEDOMFromhWnd_GivesNullForNoWindowOrNoBrowser()
        {
            Assert.Null(iedom.IEDOMFromhWnd(IntPtr.Zero));
            // The envelope has no browser inside, so the search ends in null rather than an
            // exception.
            Assert.Null(iedom.IEDOMFromhWnd(Envelope()));
        }
    }
}
