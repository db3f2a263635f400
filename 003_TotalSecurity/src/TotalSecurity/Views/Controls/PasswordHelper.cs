using System.Windows;

namespace TotalSecurity.Views.Controls
{
    /// <summary>
    /// A password box's password as a bindable (attached) property; the account window clears
    /// the validation of its binding.
    /// </summary>
    public static class PasswordHelper
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordHelper), new FrameworkPropertyMetadata(string.Empty));

        public static string GetPassword(DependencyObject target)
        {
            return (string)target.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject target, string value)
        {
            target.SetValue(PasswordProperty, value);
        }
    }
}
