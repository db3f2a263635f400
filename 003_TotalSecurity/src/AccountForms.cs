using System.Text.RegularExpressions;

namespace TotalSecurity.Model.Common
{
    /// <summary>The account page's sign-in form (AccountPageViewModel.oAccountSignIN).</summary>
    public class SignInModel : TotalSecurityEngine.Data.PropertyChanges
    {
        private string _Email;
        private string _Password;
        private string _ErrorMessage;
        private bool _ShowErrorMessage;

        /// <summary>Set by the page around a submit: an empty field, or an ill-formed one, then shows the form's error.</summary>
        public bool IsDataEmptyShowErrorMessage;
        public bool IsValidShowErrorMessage;

        public string Email
        {
            get { return _Email; }
            set
            {
                _Email = value;
                OnPropertyChanged("Email");
            }
        }

        public string Password
        {
            get { return _Password; }
            set
            {
                _Password = value;
                OnPropertyChanged("Password");
            }
        }

        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set
            {
                _ErrorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        public bool ShowErrorMessage
        {
            get { return _ShowErrorMessage; }
            set
            {
                _ShowErrorMessage = value;
                OnPropertyChanged("ShowErrorMessage");
            }
        }

        /// <summary>An e-mail and a password are given and the e-mail has the form name@domain.tld.</summary>
        public bool ValidEmailAndPwd()
        {
            if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Password))
            {
                ShowErrorMessage = IsDataEmptyShowErrorMessage;
                return false;
            }
            if (!Regex.IsMatch(Email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
            {
                ShowErrorMessage = IsValidShowErrorMessage;
                return false;
            }
            return true;
        }

        /// <summary>Refreshes the named field's binding (the password box on losing focus).</summary>
        public void ShowPassword(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }

    /// <summary>The account page's sign-up form (AccountPageViewModel.oAccountInfoError).</summary>
    public sealed class SignUpModel : SignInModel
    {
        private string _FirstName;
        private string _LastName;
        private bool _IsSendEmailAlert;
        private bool _IsAccpetPrivacyPolicy;

        public string FirstName
        {
            get { return _FirstName; }
            set
            {
                _FirstName = value;
                OnPropertyChanged("FirstName");
            }
        }

        public string LastName
        {
            get { return _LastName; }
            set
            {
                _LastName = value;
                OnPropertyChanged("LastName");
            }
        }

        public bool IsSendEmailAlert
        {
            get { return _IsSendEmailAlert; }
            set
            {
                _IsSendEmailAlert = value;
                OnPropertyChanged("IsSendEmailAlert");
            }
        }

        public bool IsAccpetPrivacyPolicy
        {
            get { return _IsAccpetPrivacyPolicy; }
            set
            {
                _IsAccpetPrivacyPolicy = value;
                OnPropertyChanged("IsAccpetPrivacyPolicy");
            }
        }

        /// <summary>Both names are given, then the e-mail and password checks of sign-in.</summary>
        public bool Authentications()
        {
            if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName))
            {
                ShowErrorMessage = IsDataEmptyShowErrorMessage;
                return false;
            }
            return ValidEmailAndPwd();
        }
    }
}
