// Stand-in for the MSHTML interop assembly's (Microsoft.mshtml) event object interface, which
// is not available here; only the type name is used.
namespace mshtml
{
    public interface IHTMLEventObj
    {
    }
}
