/*
 * Holds the seven texts of an action-center footer as an XML-serializable record: an icon, a title
 * and its description, three detail lines and a left image. Each property returns or replaces its
 * string field without checks. The constructor sets none of them, so unset or absent elements read
 * as null. Inside cActCenterItem it appears as an <ActFooterItem> element whose children are named
 * exactly like the properties, for example <FooterTitle>.
 */
namespace TotalSecurityEngine.Upgrader
{
    [global::System.Serializable]
    [global::System.Xml.Serialization.XmlTypeAttribute(TypeName = "ACTFTR")]
    public class cActFooterItem
    {
        private string footerIcon;

        private string footerTitle;

        private string footerTitleDesc;

        private string footerDtl1;

        private string footerDtl2;

        private string footerDtl3;

        private string footerLeftImage;

        public cActFooterItem()
            : base()
        {
        }

        public string FooterIcon
        {
            get
            {
                string result = footerIcon;
                return result;
            }

            set
            {
                footerIcon = value;
            }
        }

        public string FooterTitle
        {
            get
            {
                string result = footerTitle;
                return result;
            }

            set
            {
                footerTitle = value;
            }
        }

        public string FooterTitleDesc
        {
            get
            {
                string result = footerTitleDesc;
                return result;
            }

            set
            {
                footerTitleDesc = value;
            }
        }

        /// <summary>
        /// The three detail lines are separate properties rather than a list, so adding a fourth
        /// line needs a new member here and a matching element in the XML.
        /// </summary>
        public string FooterDtl1
        {
            get
            {
                string result = footerDtl1;
                return result;
            }

            set
            {
                footerDtl1 = value;
            }
        }

        public string FooterDtl2
        {
            get
            {
                string result = footerDtl2;
                return result;
            }

            set
            {
                footerDtl2 = value;
            }
        }

        public string FooterDtl3
        {
            get
            {
                string result = footerDtl3;
                return result;
            }

            set
            {
                footerDtl3 = value;
            }
        }

        /// <summary>
        /// A plain string like the rest; no check is made that it names an existing image.
        /// </summary>
        public string FooterLeftImage
        {
            get
            {
                string result = footerLeftImage;
                return result;
            }

            set
            {
                footerLeftImage = value;
            }
        }
    }
}
