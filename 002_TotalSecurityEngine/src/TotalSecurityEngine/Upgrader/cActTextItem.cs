/*
 * Holds one language's texts for an action-center offer: a language code, then descriptions and
 * download-button texts. Each text comes in one variant for an installed product and one for a
 * product that is not installed. The properties are plain string accessors with no logic, so
 * whoever reads the object picks the variant and the language. Every string starts null and stays
 * null when its element is missing from the XML.
 */
namespace TotalSecurityEngine.Upgrader
{
    [global::System.Serializable]
    [global::System.Xml.Serialization.XmlTypeAttribute(TypeName = "ACTKV")]
    public class cActTextItem
    {
        private string langCode;

        private string installedDesc;

        private string notInstalledDesc;

        private string installedDesc2;

        private string notInstalledDesc2;

        private string dlBtnInstalledText;

        private string dlBtnNotInstalledText;

        private string dlBtnInstalledUrlText;

        private string dlBtnNotInstalledUrlText;

        public cActTextItem()
            : base()
        {
        }

        /// <summary>
        /// No format or uniqueness check; two entries with the same code in a
        /// cActCenterItem.TextDetails list both survive deserialization.
        /// </summary>
        public string LangCode
        {
            get
            {
                string result = langCode;
                return result;
            }

            set
            {
                langCode = value;
            }
        }

        public string InstalledDesc
        {
            get
            {
                string result = installedDesc;
                return result;
            }

            set
            {
                installedDesc = value;
            }
        }

        /// <summary>
        /// Counterpart of InstalledDesc for the not-installed case; the two are independent, so
        /// either can be null while the other is set.
        /// </summary>
        public string NotInstalledDesc
        {
            get
            {
                string result = notInstalledDesc;
                return result;
            }

            set
            {
                notInstalledDesc = value;
            }
        }

        /// <summary>
        /// A second installed-state description, kept alongside InstalledDesc rather than replacing
        /// it; NotInstalledDesc2 is its not-installed counterpart.
        /// </summary>
        public string InstalledDesc2
        {
            get
            {
                string result = installedDesc2;
                return result;
            }

            set
            {
                installedDesc2 = value;
            }
        }

        public string NotInstalledDesc2
        {
            get
            {
                string result = notInstalledDesc2;
                return result;
            }

            set
            {
                notInstalledDesc2 = value;
            }
        }

        /// <summary>
        /// Button strings come in four: a label and a URL text, each in an installed and a
        /// not-installed variant; this one is the installed label.
        /// </summary>
        public string DlBtnInstalledText
        {
            get
            {
                string result = dlBtnInstalledText;
                return result;
            }

            set
            {
                dlBtnInstalledText = value;
            }
        }

        public string DlBtnNotInstalledText
        {
            get
            {
                string result = dlBtnNotInstalledText;
                return result;
            }

            set
            {
                dlBtnNotInstalledText = value;
            }
        }

        /// <summary>
        /// The URL-side text for the installed case; like the others, it is stored exactly as
        /// given, with no link validation.
        /// </summary>
        public string DlBtnInstalledUrlText
        {
            get
            {
                string result = dlBtnInstalledUrlText;
                return result;
            }

            set
            {
                dlBtnInstalledUrlText = value;
            }
        }

        public string DlBtnNotInstalledUrlText
        {
            get
            {
                string result = dlBtnNotInstalledUrlText;
                return result;
            }

            set
            {
                dlBtnNotInstalledUrlText = value;
            }
        }
    }
}
