// Stand-in for the mshtml interop assembly, which no package serves here: only the type IEDom uses.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("626FC520-A41E-11CF-A731-00A0C9082637")]
    public interface IHTMLDocument
    {
    }
}
