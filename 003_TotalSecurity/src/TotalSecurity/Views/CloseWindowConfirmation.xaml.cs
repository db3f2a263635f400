using System;
using System.Windows;
using System.Windows.Controls;

namespace TotalSecurity.Views
{
    /// <summary>
    /// Interaction logic for wafterupdate.xaml
    /// </summary>
    public sealed class AfterUpdateWindow : Window, System.Windows.Markup.IComponentConnector
    {
        internal AfterUpdateWindow ContentWindow;
        internal System.Windows.Controls.Grid MainGrid;

        private bool _contentLoaded;

        public AfterUpdateWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/TotalSecurity;component/views/ng/wafterupdate.xaml", System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.ContentWindow = ((AfterUpdateWindow)(target));
                    return;
                case 2:
                    this.MainGrid = ((System.Windows.Controls.Grid)(target));
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
