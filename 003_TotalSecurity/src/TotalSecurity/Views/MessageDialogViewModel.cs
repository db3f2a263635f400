using System;
using System.Windows;
using System.Windows.Input;

namespace TotalSecurity.Views
{
    /// <summary>
    /// ViewModel of messagebox
    /// </summary>
    public sealed class MessageDialogViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
        #region Variables

        private MessageButtons _oMessageDialogType;
        private string _Title;
        private string _Description;
        private string _Ok;
        private string _Yes;
        private string _No;
        private string _Cancel;
        private bool _IsIgnoreListEnable;
        private bool _IsIgnoreListVisible;

        /// <summary>
        /// Stays No on a fresh instance until a button sets it. If the window is closed any
        /// other way, such as the title bar or Esc, the caller reads No.
        /// </summary>
        internal DialogResult DialogResult = DialogResult.No;

        #endregion Variables

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public MessageDialogViewModel()
        {
            // Button captions are localized once, in this order. If one lookup throws, the error
            // is logged and the captions after it stay null.
            try
            {
                Ok = StringResources.GetString("IDS_OK");
                Cancel = StringResources.GetString("IDS_CANCEL");
                No = StringResources.GetString("IDS_NO");
                Yes = StringResources.GetString("IDS_YES");
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MessageDialogViewModel|MessageDialogViewModel|", ex);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Picks which buttons the view shows. The change event lets the view switch its layout
        /// when SetDialogType runs on a dialog that is already bound.
        /// </summary>
        public MessageButtons oMessageDialogType
        {
            get => _oMessageDialogType;
            set
            {
                _oMessageDialogType = value;
                OnPropertyChanged("oMessageDialogType");
            }
        }

        public string Title
        {
            get => _Title;
            set
            {
                _Title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Description
        {
            get => _Description;
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }

        public string Ok
        {
            get => _Ok;
            set
            {
                _Ok = value;
                OnPropertyChanged("Ok");
                OnPropertyChanged("Ok");
            }
        }

        public string Yes
        {
            get => _Yes;
            set
            {
                _Yes = value;
                OnPropertyChanged("Yes");
            }
        }

        public string No
        {
            get => _No;
            set
            {
                _No = value;
                OnPropertyChanged("No");
            }
        }

        public string Cancel
        {
            get => _Cancel;
            set
            {
                _Cancel = value;
                OnPropertyChanged("Cancel");
            }
        }

        public bool IsIgnoreListEnable
        {
            get => _IsIgnoreListEnable;
            set
            {
                _IsIgnoreListEnable = value;
                OnPropertyChanged("IsIgnoreListEnable");
            }
        }

        public bool IsIgnoreListVisible
        {
            get => _IsIgnoreListVisible;
            set
            {
                _IsIgnoreListVisible = value;
                OnPropertyChanged("IsIgnoreListVisible");
            }
        }
        #endregion Properties

        #region Commands

        /// <summary>
        /// if user click yes button method will execute
        /// </summary>
        public ICommand YesCommand
        {
            // Each command expects the dialog Window as its parameter. The base class's CanExecute
            // gates all four buttons.
            get => new DelegateCommand(obj => YesClicked(obj), obj => CanExecute);
        }

        /// <summary>
        /// if user click no button method will execute
        /// </summary>
        public ICommand NoCommand
        {
            get => new DelegateCommand(obj => NoClicked(obj), obj => CanExecute);
        }

        /// <summary>
        /// if user click cancel button method will execute
        /// </summary>
        public ICommand CancelCommand
        {
            get => new DelegateCommand(obj => CancelClicked(obj), obj => CanExecute);
        }

        /// <summary>
        /// if user click ok button method will execute
        /// </summary>
        public ICommand OkCommand
        {
            get => new DelegateCommand(obj => OkClicked(obj), obj => CanExecute);
        }

        #endregion Commands

        #region Methods

        /// <summary>
        /// Sets the title, the description and the button set together. If one setter throws, the
        /// error is logged and the properties after it keep their earlier values.
        /// </summary>
        internal void SetDialogType(string strTitle, string strDesc, MessageButtons messageDialogType)
        {
            try
            {
                Title = strTitle;
                Description = strDesc;
                oMessageDialogType = messageDialogType;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MessageDialogViewModel|SetDialogType|", ex);
            }
        }

        /// <summary>
        /// Yes_Clicked event
        /// </summary>
        /// <param name="obj"></param>
        private void YesClicked(object obj)
        {
            try
            {
                // A parameter that is not a Window does nothing: no result is set and nothing
                // closes. The result is set before Close, so code waiting on ShowDialog or on
                // Closed already sees Yes.
                if (obj is Window)
                {
                    DialogResult = DialogResult.Yes;
                    ((Window)obj).Close();
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MessageDialogViewModel|YesClicked|", ex);
            }
        }

        /// <summary>
        /// No_Clicked event
        /// </summary>
        /// <param name="obj"></param>
        private void NoClicked(object obj)
        {
            try
            {
                // Same rule as Yes: set No first, then close. A parameter that is not a Window
                // is ignored.
                if (obj is Window)
                {
                    DialogResult = DialogResult.No;
                    ((Window)obj).Close();
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MessageDialogViewModel|NoClicked|", ex);
            }
        }

        /// <summary>
        /// Cancel_Clicked event
        /// </summary>
        /// <param name="obj"></param>
        private void CancelClicked(object obj)
        {
            try
            {
                // Same rule as Yes: set Cancel first, then close. A parameter that is not a
                // Window is ignored.
                if (obj is Window)
                {
                    DialogResult = DialogResult.Cancel;
                    ((Window)obj).Close();
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MessageDialogViewModel|CancelClicked|", ex);
            }
        }

        /// <summary>
        /// Ok_Clicked event
        /// </summary>
        /// <param name="obj"></param>
        private void OkClicked(object obj)
        {
            try
            {
                // Same rule as Yes: set OK first, then close. A parameter that is not a Window
                // is ignored.
                if (obj is Window)
                {
                    DialogResult = DialogResult.OK;
                    ((Window)obj).Close();
                }
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("MessageDialogViewModel|OkClicked|", ex);
            }
        }
        #endregion Methods
    }
}
