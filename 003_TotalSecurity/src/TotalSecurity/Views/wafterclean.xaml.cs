using System;
using System.Windows;
using System.Windows.Controls;

namespace TotalSecurity.Views
{
    /// <summary>
    /// Interaction logic for wafterclean.xaml
    /// </summary>
    public sealed class AfterCleanWindow : Window, System.Windows.Markup.IComponentConnector
    {
        internal AfterCleanWindow ContentWindow;
        internal System.Windows.Controls.Button CloseButton;
        internal System.Windows.Controls.Image StatusImage;

        /// <summary>
        /// Set by the first InitializeComponent call, so the XAML is loaded at most once per
        /// instance.
        /// </summary>
        private bool _contentLoaded;
        public AfterCleanWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/TotalSecurity;component/views/ng/wafterclean.xaml", System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal System.Delegate CreateEventHandler(System.Type delegateType, string handler)
        {
            // Binds a handler by method name on this instance; a name with no matching method
            // throws ArgumentException.
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            // Ids follow the order of named elements in the XAML; each known id stores its element
            // and returns.
            switch (connectionId)
            {
                case 1:
                    this.ContentWindow = ((AfterCleanWindow)(target));
                    return;
                case 2:
                    this.CloseButton = ((System.Windows.Controls.Button)(target));
                    return;
                case 3:
                    this.StatusImage = ((System.Windows.Controls.Image)(target));
                    return;
            }
            // Reached only for an id that has no case above.
            this._contentLoaded = true;
        }
    }
}
