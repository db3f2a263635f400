/*
 * Describes one product offer for the action center as an XML-serializable record: identity, icon
 * and web links, install details, per-language texts, prices and footer content. Every member is a
 * plain property over a field, or an auto-property, with no logic, so values come only from
 * deserialization or from callers. The constructor sets nothing, so strings and lists start null,
 * ints at 0, bools at false and enums at their zero member. Each of these stays at that default
 * when its element is absent from the XML. In cActCenterDetails lists, each instance is written as
 * an <ACTitem> element.
 */
namespace TotalSecurityEngine.Upgrader
{
    [global::System.Serializable]
    [global::System.Xml.Serialization.XmlTypeAttribute(TypeName = "ACTitem")]
    public class cActCenterItem
    {
        private int productId;

        private string productName;

        private string iconUrl;

        /// <summary>
        /// Holds the zero member of eNotifyType until it is set.
        /// </summary>
        private TotalSecurityEngine.Upgrader.eNotifyType notifierType;

        private global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cPriceDetail> priceDetails;

        private string downloadUrl;

        private string exeParams;

        private bool downloadUrlIsWeb;

        private bool buyNowUrlIsWeb;

        private string buyNowUrl;

        private global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cActTextItem> textDetails;

        private string installedPath;

        private int installTypeReg;

        private string trackUrl;

        private string productEula;

        private string productPrivacy;

        private string websiteUrl;

        private TotalSecurityEngine.Upgrader.cActFooterItem actFooterItem;

        private global::System.Collections.Generic.List<string> appExePathList;

        public cActCenterItem()
            : base()
        {
        }

        public int ProductID
        {
            get
            {
                int result = productId;
                return result;
            }

            set
            {
                productId = value;
            }
        }

        public string ProductName
        {
            get
            {
                string result = productName;
                return result;
            }

            set
            {
                productName = value;
            }
        }

        public string IconUrl
        {
            get
            {
                string result = iconUrl;
                return result;
            }

            set
            {
                iconUrl = value;
            }
        }

        /// <summary>
        /// Written by enum member name; XML naming a member that eNotifyType lacks makes
        /// deserialization throw InvalidOperationException.
        /// </summary>
        public TotalSecurityEngine.Upgrader.eNotifyType oNotiferType
        {
            get
            {
                TotalSecurityEngine.Upgrader.eNotifyType result = notifierType;
                return result;
            }

            set
            {
                notifierType = value;
            }
        }

        /// <summary>
        /// With no XmlElement, the list gets a wrapper: &lt;LsPriceDetails&gt; holds one
        /// &lt;ACTPD&gt; element per cPriceDetail, named from that type's XmlType attribute.
        /// </summary>
        public global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cPriceDetail> LsPriceDetails
        {
            get
            {
                global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cPriceDetail> result = priceDetails;
                return result;
            }

            set
            {
                priceDetails = value;
            }
        }

        public string DownloadURL
        {
            get
            {
                string result = downloadUrl;
                return result;
            }

            set
            {
                downloadUrl = value;
            }
        }

        public string ExeParams
        {
            get
            {
                string result = exeParams;
                return result;
            }

            set
            {
                exeParams = value;
            }
        }

        /// <summary>
        /// Stored independently of DownloadURL; no member here checks that the flag and the URL
        /// agree.
        /// </summary>
        public bool DownloadURLIsWeb
        {
            get
            {
                bool result = downloadUrlIsWeb;
                return result;
            }

            set
            {
                downloadUrlIsWeb = value;
            }
        }

        public bool BuyNowUrlIsWeb
        {
            get
            {
                bool result = buyNowUrlIsWeb;
                return result;
            }

            set
            {
                buyNowUrlIsWeb = value;
            }
        }

        /// <summary>
        /// Like DownloadURL, this is a raw string with no format check; BuyNowUrlIsWeb is a
        /// separate flag, and nothing ties the two together.
        /// </summary>
        public string BuyNowUrl
        {
            get
            {
                string result = buyNowUrl;
                return result;
            }

            set
            {
                buyNowUrl = value;
            }
        }

        /// <summary>
        /// Wrapped like LsPriceDetails: &lt;TextDetails&gt; holds one &lt;ACTKV&gt; per
        /// cActTextItem, and nothing enforces a single entry per LangCode.
        /// </summary>
        public global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cActTextItem> TextDetails
        {
            get
            {
                global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cActTextItem> result = textDetails;
                return result;
            }

            set
            {
                textDetails = value;
            }
        }

        public string InstalledPath
        {
            get
            {
                string result = installedPath;
                return result;
            }

            set
            {
                installedPath = value;
            }
        }

        /// <summary>
        /// A plain int with no range check; XML text that is not an integer makes deserialization
        /// fail.
        /// </summary>
        public int InstallTypeReg
        {
            get
            {
                int result = installTypeReg;
                return result;
            }

            set
            {
                installTypeReg = value;
            }
        }

        public string TrackUrl
        {
            get
            {
                string result = trackUrl;
                return result;
            }

            set
            {
                trackUrl = value;
            }
        }

        public string ProductEula
        {
            get
            {
                string result = productEula;
                return result;
            }

            set
            {
                productEula = value;
            }
        }

        public string ProductPrivacy
        {
            get
            {
                string result = productPrivacy;
                return result;
            }

            set
            {
                productPrivacy = value;
            }
        }

        public string WebsiteUrl
        {
            get
            {
                string result = websiteUrl;
                return result;
            }

            set
            {
                websiteUrl = value;
            }
        }

        /// <summary>
        /// Written as a nested &lt;ActFooterItem&gt; element whose children are the footer fields.
        /// When that element is absent, the reference stays null, so reads of footer values need a
        /// null check first.
        /// </summary>
        public TotalSecurityEngine.Upgrader.cActFooterItem ActFooterItem
        {
            get
            {
                TotalSecurityEngine.Upgrader.cActFooterItem result = actFooterItem;
                return result;
            }

            set
            {
                actFooterItem = value;
            }
        }

        /// <summary>
        /// XmlElement on a list removes the wrapper: each path becomes its own &lt;exepaths&gt;
        /// element directly inside the item. For example, two paths give two sibling
        /// &lt;exepaths&gt; elements, which load into this list in document order.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "exepaths")]
        public global::System.Collections.Generic.List<string> AppExePathList
        {
            get
            {
                global::System.Collections.Generic.List<string> result = appExePathList;
                return result;
            }

            set
            {
                appExePathList = value;
            }
        }

        /// <summary>Risk of the offer; the action center lists the highest first.</summary>
        public TotalSecurityEngine.Upgrader.Warning Warning { get; set; }

        /// <summary>Whether the offer's card is shown.</summary>
        public bool CardVisibility { get; set; }

        /// <summary>
        /// An auto-property serialized as &lt;IsInstalled&gt;; like Warning and CardVisibility, it
        /// has no backing field among those above, and it reads false for a new instance or for XML
        /// lacking the element.
        /// </summary>
        public bool IsInstalled { get; set; }
    }
}
