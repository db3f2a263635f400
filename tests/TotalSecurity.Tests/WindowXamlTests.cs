using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using TotalSecurity.Views;
using Xunit;

namespace TotalSecurity.Tests
{
    /// <summary>The windows that load their XAML by URI find it in the built assembly.</summary>
    public class WindowXamlTests
    {
        [Fact]
        public void WindowXamlIsBuiltAtTheUriItsCodeLoads()
        {
            List<string> names = new List<string>();
            using (Stream stream = typeof(TrayAccessCleanedViewModel).Assembly.GetManifestResourceStream("TotalSecurity.g.resources"))
            using (ResourceReader reader = new ResourceReader(stream))
            {
                foreach (DictionaryEntry entry in reader)
                {
                    names.Add((string)entry.Key);
                }
            }
            foreach (string uri in new[] { "views/uc/ucrestoreconfirm", "views/uc/ucupdator", "views/uc/wintialupdate", "views/ng/wafterclean", "views/ng/wafterupdate", "views/trayng/windowstrayonaccesscleaned", "views/trayng/windowtrayfreetrailactivate", "views/trayng/windowtraypostreg", "views/trayng/windowtraypostcarddetails" })
            {
                Assert.Contains(uri + ".baml", names);
            }
        }
    }
}
