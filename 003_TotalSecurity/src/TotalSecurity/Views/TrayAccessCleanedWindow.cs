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
    public sealed class TrayAccessCleanedWindow : Window, IComponentConnector {
        internal TrayAccessCleanedWindow RootWindow;
        internal DoubleAnimation SlideAnimation;
        internal Button DismissButton;
        private bool _contentLoaded;
        public TrayAccessCleanedWindow () {
            InitializeComponent ();
            SlideAnimation.From = new Nullable<double> (SystemParameters.WorkArea.Width);
            SlideAnimation.To = new Nullable<double> (SystemParameters.WorkArea.Width - Width);
            Loaded += Window_Loaded;
        }
        private
        void Window_Loaded (object sender, System.Windows.RoutedEventArgs e)
        {
            Left = SystemParameters.WorkArea.Width - Width;
            Top = SystemParameters.WorkArea.Height - Height;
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
            System.Uri resourceLocator = new System.Uri ("/TotalSecurity;component/views/trayng/windowstrayonaccesscleaned.xaml", System.UriKind.Relative);
            Application.LoadComponent (this, resourceLocator);
        }
        [DebuggerNonUserCode]
        [GeneratedCode ("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable (EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect (int connectionId, object target) {
            switch (connectionId) {
                case 1: {
                        RootWindow = (TrayAccessCleanedWindow) target;
                        break;
                    }
                case 2: {
                        SlideAnimation = (DoubleAnimation) target;
                        break;
                    }
                case 3: {
                        DismissButton = (Button) target;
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
