/*
 * Builds the activation window from its markup and makes the application's main window its owner.
 * Any exception during that setup is logged and not rethrown, so the constructor still returns a
 * window.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
namespace TotalSecurity.Views {
    public sealed partial class ActivateNowWindow : Window, IComponentConnector {
        internal static bool isInitialized;
        public ActivateNowWindow () {
            try {
                InitializeComponent ();
                // The owner is assigned only after InitializeComponent succeeds; if loading the
                // markup throws, the owner stays unset.
                base.Owner = App.mainWindow;
            }
            catch (Exception e) {
                RegionCatalog.Logger.LogError ("ucActivateNow|" + "ucActivateNow|", e);
            }
        }
    }
}
