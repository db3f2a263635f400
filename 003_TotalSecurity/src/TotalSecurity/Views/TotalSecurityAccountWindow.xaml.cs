using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using TotalSecurity.Views.Controls;

namespace TotalSecurity.Views
{
    /// <summary>
    /// Interaction logic for ucaccount.xaml
    /// </summary>
    public sealed class AccountWindow : Window, System.Windows.Markup.IComponentConnector
    {
        internal AccountWindow RootWindow;
        internal System.Windows.Controls.Button ActionButton;
        internal System.Windows.Controls.Image LogoImage;
        internal System.Windows.Controls.Grid LoginGrid;
        internal System.Windows.Controls.Grid ContentGrid;
        internal System.Windows.Controls.TextBox UsernameTextBox;
        internal System.Windows.Controls.TextBox EmailTextBox;
        internal System.Windows.Controls.TextBox PhoneTextBox;
        internal System.Windows.Controls.PasswordBox NewPasswordBox;
        internal System.Windows.Controls.TextBlock PasswordHintText;
        internal System.Windows.Controls.Grid PasswordGrid;
        internal System.Windows.Controls.TextBox ConfirmTextBox;
        internal System.Windows.Controls.PasswordBox ConfirmPasswordBox;
        internal System.Windows.Controls.TextBlock ConfirmHintText;
        internal System.Windows.Controls.Button SaveButton;

        private bool _contentLoaded;

        public AccountWindow()
        {
            try
            {
                InitializeComponent();

                // Clear any existing validation errors

                Validation.ClearInvalid(UsernameTextBox.GetBindingExpression(TextBox.TextProperty));
                Validation.ClearInvalid(EmailTextBox.GetBindingExpression(TextBox.TextProperty));
                Validation.ClearInvalid(PhoneTextBox.GetBindingExpression(TextBox.TextProperty));
                Validation.ClearInvalid(NewPasswordBox.GetBindingExpression(PasswordHelper.PasswordProperty));
                Validation.ClearInvalid(ConfirmTextBox.GetBindingExpression(TextBox.TextProperty));
                Validation.ClearInvalid(ConfirmPasswordBox.GetBindingExpression(PasswordHelper.PasswordProperty));
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError($"{this.GetType().Name}|{System.Reflection.MethodBase.GetCurrentMethod().Name}|", ex);
            }
        }

        /// <summary>
        /// Use this function to update the revealed password textbox whenever the masked password is changing. 
        /// This uncouples updating the RevealedPassword and Password properties from each other and avoids
        /// recursive events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnPasswordChanged(object sender, RoutedEventArgs eventArgs)
        {
            PasswordBox pwd = (PasswordBox)eventArgs.Source;
            if (pwd != null)
            {
                TextBox tb = pwd.Template.FindName("RevealedPassword", pwd) as TextBox;
                if (tb != null)
                {
                    tb.Text = pwd.Password;
                }
            }
        }

        private void OnClearAccountValidation(object sender, RoutedEventArgs ev)
        {
            try
            {
                Validation.ClearInvalid(UsernameTextBox.GetBindingExpression(TextBox.TextProperty));
                Validation.ClearInvalid(EmailTextBox.GetBindingExpression(TextBox.TextProperty));
                Validation.ClearInvalid(PhoneTextBox.GetBindingExpression(TextBox.TextProperty));
                Validation.ClearInvalid(NewPasswordBox.GetBindingExpression(PasswordHelper.PasswordProperty));
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError($"{this.GetType().Name}|{System.Reflection.MethodBase.GetCurrentMethod().Name}|", e);
            }
        }

        private void OnClearConfirmValidation(object sender, RoutedEventArgs ev)
        {
            try
            {
                Validation.ClearInvalid(ConfirmTextBox.GetBindingExpression(TextBox.TextProperty));
                Validation.ClearInvalid(ConfirmPasswordBox.GetBindingExpression(PasswordHelper.PasswordProperty));
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError($"{this.GetType().Name}|{System.Reflection.MethodBase.GetCurrentMethod().Name}|", e);
            }
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs ev)
        {
            try
            {
                ((MainWindowViewModel)App.mainWindow.DataContext).isPrimaryScanRunning = true;
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError($"{this.GetType().Name}|{System.Reflection.MethodBase.GetCurrentMethod().Name}|", e);
            }
        }

        private void OnPasswordPreviewKeyDown(object sender, KeyEventArgs ev)
        {
            try
            {
                if (ev.Key == System.Windows.Input.Key.Space)
                {
                    ev.Handled = true;
                }
            }
            catch (Exception e)
            {
                RegionCatalog.Logger.LogError($"{this.GetType().Name}|{System.Reflection.MethodBase.GetCurrentMethod().Name}|", e);
            }
        }

        private void OnPasswordCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = false;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError($"{this.GetType().Name}|{System.Reflection.MethodBase.GetCurrentMethod().Name}|", ex);
            }
        }


        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;

            System.Uri resourceLocater = new System.Uri("/TotalSecurity;component/views/uc/ucaccount.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal System.Delegate CreateEventHandler(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.RootWindow = ((AccountWindow)(target));
                    this.RootWindow.Loaded += new System.Windows.RoutedEventHandler(this.OnWindowLoaded);
                    return;
                case 2:
                    this.ActionButton = ((System.Windows.Controls.Button)(target));
                    return;
                case 3:
                    this.LogoImage = ((System.Windows.Controls.Image)(target));
                    return;
                case 4:
                    this.LoginGrid = ((System.Windows.Controls.Grid)(target));
                    return;
                case 5:
                    this.ContentGrid = ((System.Windows.Controls.Grid)(target));
                    return;
                case 6:
                    this.UsernameTextBox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 7:
                    this.EmailTextBox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 8:
                    this.PhoneTextBox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 9:
                    this.NewPasswordBox = ((System.Windows.Controls.PasswordBox)(target));
                    this.NewPasswordBox.PasswordChanged += new System.Windows.RoutedEventHandler(this.OnPasswordChanged);
                    this.NewPasswordBox.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnPasswordPreviewKeyDown);
                    return;
                case 10:
                    ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.OnPasswordCommandCanExecute);
                    return;
                case 11:
                    this.PasswordHintText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 12:
                    ((System.Windows.Documents.Hyperlink)(target)).Click += new System.Windows.RoutedEventHandler(this.OnClearAccountValidation);
                    return;
                case 13:
                    ((System.Windows.Documents.Hyperlink)(target)).Click += new System.Windows.RoutedEventHandler(this.OnClearAccountValidation);
                    return;
                case 14:
                    this.PasswordGrid = ((System.Windows.Controls.Grid)(target));
                    return;
                case 15:
                    this.ConfirmTextBox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 16:
                    this.ConfirmPasswordBox = ((System.Windows.Controls.PasswordBox)(target));
                    this.ConfirmPasswordBox.PasswordChanged += new System.Windows.RoutedEventHandler(this.OnPasswordChanged);
                    this.ConfirmPasswordBox.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnPasswordPreviewKeyDown);
                    return;
                case 17:
                    ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.OnPasswordCommandCanExecute);
                    return;
                case 18:
                    this.ConfirmHintText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 19:
                    this.SaveButton = ((System.Windows.Controls.Button)(target));
                    return;
                case 20:
                    ((System.Windows.Documents.Hyperlink)(target)).Click += new System.Windows.RoutedEventHandler(this.OnClearConfirmValidation);
                    return;
                case 21:
                    ((System.Windows.Documents.Hyperlink)(target)).Click += new System.Windows.RoutedEventHandler(this.OnClearConfirmValidation);
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
