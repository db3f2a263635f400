namespace TotalSecurityEngine.WebBase
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using TotalSecurityEngine.Base;

    /// <summary>
    /// Result from each website being scanned
    /// </summary>
    [Serializable]
    public sealed class WebScanResult
    {
        #region Public Properties

        /// <summary>
        /// Browser scanned
        /// </summary>
        public eBrowserType wbType { get; set; }

        /// <summary>
        /// State of the extension the scan found (the screen shows it, and the issue count reads it)
        /// </summary>
        public eExtensionStatus Status { get; set; }

        /// <summary>
        /// Category Being Scanned
        /// </summary>
        private Base.cEnums.eSubTypes _esubCat = Base.cEnums.eSubTypes.None;

        /// <summary>
        /// Get / SET For Scan Result Category
        /// </summary>
        public Base.cEnums.eSubTypes GetSubCategory()
        {
            // These are methods, not properties, so XmlSerializer does not write the category or
            // the web item.
            return _esubCat;
        }
        public void SetSubCategory(Base.cEnums.eSubTypes value)
        {
            _esubCat = value;
            // This is raised on every call, even when the value is unchanged. Handlers must match
            // the name "SubCategory", which is not a property of this class.
            RaisePropertyChanged("SubCategory");
        }

        /// <summary>
        /// Web Site Scaned Info
        /// </summary>
        private cWebItem _OWebItem;


        /// <summary>
        /// Get/ Set for Web Site Scaned Info
        /// </summary>

        public cWebItem GetWebItem()
        {
            return _OWebItem;
        }
        /// <summary>
        /// Gets Get/ Set for Web Site Scaned Info
        /// </summary>
        public void SetWebItem(cWebItem value)
        {
            // No change notification is raised here, unlike SetSubCategory.
            _OWebItem = value;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Property Change Handling Method
        /// </summary>
        private PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Add Update Handler
        /// </summary>
        public void AddPropertyChangedHandler(PropertyChangedEventHandler value)
        {
            // Adding the same handler twice makes it run twice, and each removal takes off one
            // copy.
            PropertyChanged += value;
        }
        /// <summary>
        /// Remove Update Handler
        /// </summary>
        public void RemovePropertyChangedHandler(PropertyChangedEventHandler value)
        {
            PropertyChanged -= value;
        }
        #endregion

        #region Event Hadling Methods
        private void RaisePropertyChanged(string sPropertyChanged)
        {
            // Copying to a local keeps the null check and the call on the same delegate, even if a
            // handler is removed in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(sPropertyChanged));
            }
        }

        #endregion

    }/// End Class

}/// End Namespace
