/*
 * Code-behind for the account form. It clears validation errors on the username, email, phone,
 * password and confirm fields at start-up and whenever the clear handlers fire. It also copies the
 * masked password into a revealed text box in the password box's template, swallows Space in a key
 * handler, reports a bound command as unavailable, and sets a flag on the main window's view model
 * when the form loads. Each handler catches its own errors and logs them with the type name and
 * method name.
 */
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
    public sealed partial class AccountWindow : Window, System.Windows.Markup.IComponentConnector
    {
        public AccountWindow()
        {
            try
            {
                // Must run first, because it assigns the named boxes used below; before it runs
                // they are null, and the calls below would throw into the catch.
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
                // The log tag is built from the runtime type name and the current method name, so
                // it follows renames without edits.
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
            // Uses the routed event's source rather than the sender, so one handler placed on a
            // container can serve every PasswordBox beneath it.
            PasswordBox pwd = (PasswordBox)eventArgs.Source;
            if (pwd != null)
            {
                // Looks up a TextBox named RevealedPassword inside this box's control template; if
                // the template has no such element, nothing is updated.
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
                // Clears only the four account fields; the confirm pair is cleared separately by
                // OnClearConfirmValidation, so either group can be reset without touching the
                // other.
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
                // Resets only the confirm text box and the confirm password box.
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
            // Sets isPrimaryScanRunning on the main window's view model to true as soon as this
            // window loads; if the main window or its DataContext is missing or of another type,
            // the exception is logged.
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
                // Marking Space as handled in the tunnelling preview stage stops it before the
                // control processes it, so no space is typed; all other keys pass through.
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
                // Whatever command this handler is attached to is reported as unavailable, and
                // Handled stops the query from routing further, so no other handler can enable it.
                e.CanExecute = false;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError($"{this.GetType().Name}|{System.Reflection.MethodBase.GetCurrentMethod().Name}|", ex);
            }
        }
    }
}
