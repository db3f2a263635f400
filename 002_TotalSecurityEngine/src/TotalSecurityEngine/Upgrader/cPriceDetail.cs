/*
 * Holds localized sale-price texts keyed by language and country code, plus a Warning level and an
 * integer Value. cActCenterItem.LsPriceDetails and cActCenterDetails.ColorDetails both hold lists
 * of it, where each entry is written as an <ACTPD> item. All members are plain accessors without
 * checks.
 */
namespace TotalSecurityEngine.Upgrader
{
    [global::System.Serializable]
    [global::System.Xml.Serialization.XmlTypeAttribute(TypeName = "ACTPD")]
    public class cPriceDetail
    {
        private string salePriceDesc;

        private string salePriceFoundDesc;

        private string langcode;

        private string countryCode;

        public cPriceDetail()
            : base()
        {
        }

        public string SalePriceDesc
        {
            get
            {
                string result = salePriceDesc;
                return result;
            }

            set
            {
                salePriceDesc = value;
            }
        }

        public string SalePriceFoundDesc
        {
            get
            {
                string result = salePriceFoundDesc;
                return result;
            }

            set
            {
                salePriceFoundDesc = value;
            }
        }

        /// <summary>
        /// Langcode and CountryCode are separate strings with no format check; each is null when
        /// its element is absent.
        /// </summary>
        public string Langcode
        {
            get
            {
                string result = langcode;
                return result;
            }

            set
            {
                langcode = value;
            }
        }

        public string CountryCode
        {
            get
            {
                string result = countryCode;
                return result;
            }

            set
            {
                countryCode = value;
            }
        }

        /// <summary>Risk level of an action-center colour entry.</summary>
        public TotalSecurityEngine.Upgrader.Warning Warning { get; set; }

        /// <summary>
        /// A plain int defaulting to 0; nothing here relates it to Warning, whose default is
        /// Unknown, the enum's first member.
        /// </summary>
        public int Value { get; set; }
    }
}
