/*
 * Builds a string array from an exception: index 0 holds its message, followed by each stack-trace
 * line containing obj's runtime namespace, in original order.
 */
using System.Linq;

public static class ExceptionHelper
{
    public static string[] GetExceptionStackLines(object obj, System.Exception ex)
    {
        string stackTrace = ex.StackTrace;
        string[] stack = stackTrace.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        int count = 0;
        foreach (string str in stack)
        {
            // Plain substring test, so namespace Foo also keeps lines from Foo.Bar or FooBar.
            if (str.Contains(obj.GetType().Namespace))
            {
                count++;
            }
        }
        string[] st = new string[count + 1];
        st[0] = ex.Message;
        int index = 0;
        foreach (string str in stack)
        {
            if (str.Contains(obj.GetType().Namespace))
            {
                st[++index] = str;
            }
        }
        return st;
    }
}
