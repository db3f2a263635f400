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
    public sealed class ActivateNowWindow : Window, IComponentConnector {
        internal static bool isInitialized;
        internal ActivateNowWindow RootWindow;
        internal Grid MainGrid;
        internal Button ActivateButton;
        internal TextBox KeyTextBox;
        internal Button CancelButton;
        internal Image StatusImage;
        private bool _contentLoaded;
        public ActivateNowWindow () {
            try {
                InitializeComponent ();
                base.Owner = App.mainWindow;
            }
            catch (Exception e) {
                RegionCatalog.Logger.LogError ("ucActivateNow|" + "ucActivateNow|", e);
            }
        }
        [GeneratedCode ("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        public
        void InitializeComponent ()
        {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocator = new System.Uri ("/TotalSecurity;component/views/uc/ucactivatenow.xaml", System.UriKind.Relative);
            Application.LoadComponent (this, resourceLocator);
        }
        [GeneratedCode ("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        [EditorBrowsable (EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect (int connectionId, object target) {
            switch (connectionId) {
                case 1: {
                        RootWindow = (ActivateNowWindow)target;
                        break;
                    }
                case 2: {
                        MainGrid = (Grid)target;
                        break;
                    }
                case 3: {
                        ActivateButton = (Button)target;
                        break;
                    }
                case 4: {
                        KeyTextBox = (TextBox)target;
                        break;
                    }
                case 5: {
                        CancelButton = (Button)target;
                        break;
                    }
                case 6: {
                        StatusImage = (Image)target;
                        break;
                    }
                default: {
                        _contentLoaded = true;
                        break;
                    }
            }
        }
    }
}
