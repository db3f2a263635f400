using System;
using TotalSecurityEngine.Base;

namespace TotalSecurity.ViewModel.NG
{
    /// <summary>
    /// The model of the in-app purchase view (ucPurchaseNag): the buyer's name and address it
    /// binds, and the purchase the main window opens it for.
    /// </summary>
    public sealed class WindowPurchaseNagViewModel : TotalSecurityEngine.Data.PropertyChanges
    {
        /// <summary>The main window's handler for this view's events.</summary>
        public EventHandler MainWindowHandler;
        private string firstName;
        private string lastName;
        private string emailAddress;
        private cEnumsAll.DisplayMode freeTrailInAPPPriceType;

        public cEnums.DiscountLevel DiscountLevel;
        public cEnumsAll.ScreenId ScreenId;
        public string OrderId;
        public string CountryCode;

        public string FirstName
        {
            get { return firstName; }
            set { firstName = value; OnPropertyChanged("FirstName"); }
        }

        public string LastName
        {
            get { return lastName; }
            set { lastName = value; OnPropertyChanged("LastName"); }
        }

        public string EmailAddress
        {
            get { return emailAddress; }
            set { emailAddress = value; OnPropertyChanged("EmailAddress"); }
        }

        /// <summary>Shown when the half-price plan is on offer.</summary>
        public cEnumsAll.DisplayMode FreeTrailInAPPPriceType
        {
            get { return freeTrailInAPPPriceType; }
            set { freeTrailInAPPPriceType = value; OnPropertyChanged("FreeTrailInAPPPriceType"); }
        }

        public void RegisterMainWindowHandler(EventHandler handler)
        {
            MainWindowHandler = handler;
        }

        public void ResetInApp(cEnums.DiscountLevel discountLevel, cEnumsAll.ScreenId screenId, string orderId)
        {
            DiscountLevel = discountLevel;
            ScreenId = screenId;
            OrderId = orderId;
        }

        public void LoadInAPPSDKFreeTrail(string email, string orderId, string countryCode)
        {
            EmailAddress = email;
            OrderId = orderId;
            CountryCode = countryCode;
        }

        /// <summary>Drops the purchase the view was opened for (the main window closes it on exit).</summary>
        public void InAppClose(object sender)
        {
            ResetInApp(cEnums.DiscountLevel.Unknown, default(cEnumsAll.ScreenId), "");
        }
    }
}
