using System.Windows;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The message dialog DialogNotifier shows; its view model is MessageDialogViewModel, whose
    /// buttons set the answer and close the window.
    /// </summary>
    public partial class MessageDialog : Window
    {
        private readonly MessageDialogViewModel model = new MessageDialogViewModel();

        public MessageDialog(string title, string message, MessageButtons buttons)
        {
            this.InitializeComponent();
            this.model.SetDialogType(title, message, buttons);
            this.DataContext = this.model;
            // Yes and No for a question; OK for the other kinds.
            this.btnYes.Visibility = this.btnNo.Visibility = buttons == MessageButtons.YesNo ? Visibility.Visible : Visibility.Collapsed;
            this.btnOk.Visibility = buttons == MessageButtons.YesNo ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>modal is not read: the callers always show the dialog with ShowDialog.</summary>
        public MessageDialog(string title, string message, MessageButtons buttons, bool modal, bool topmost) : this(title, message, buttons)
        {
            this.Topmost = topmost;
        }

        public MessageDialog(string title, string message, MessageButtons buttons, bool centered) : this(title, message, buttons)
        {
            if (centered)
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        /// <summary>The button the user chose; No when the window was closed another way.</summary>
        public global::DialogResult DialogMessageResult
        {
            get { return this.model.DialogResult; }
        }
    }
}
