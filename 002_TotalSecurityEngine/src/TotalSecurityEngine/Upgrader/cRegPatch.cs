/*
 * Describes one registry value to write: the hive and key path as text, the value name, the value
 * data and its RegistryValueKind, plus flags stored under RegCreateNew and RegView. Each property
 * stores or returns its field without checks. Turning the hive string into a registry root and
 * applying the value is left to the code that consumes the patch. Lists of these are carried in
 * cPatching.
 */
namespace TotalSecurityEngine.Upgrader
{
    [global::System.Serializable]
    [global::System.Xml.Serialization.XmlTypeAttribute(TypeName = "REGPATCH")]
    public class cRegPatch
    {
        private string regHive;

        private string regKey;

        private string regValueName;

        private object regValueData;

        private global::Microsoft.Win32.RegistryValueKind registryValueKind;

        private bool isCreateNew;

        private bool is32BitView;

        public cRegPatch()
            : base()
        {
        }

        /// <summary>
        /// The hive arrives as free text, and no member validates it against the registry's root
        /// key names.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "RegHive")]
        public string sRegHive
        {
            get
            {
                string result = regHive;
                return result;
            }

            set
            {
                regHive = value;
            }
        }

        /// <summary>
        /// A key path stored as given; it is not split into parts, and no separator rules are
        /// applied here.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "RegKey")]
        public string sRegKey
        {
            get
            {
                string result = regKey;
                return result;
            }

            set
            {
                regKey = value;
            }
        }

        [global::System.Xml.Serialization.XmlElement(ElementName = "RegValue")]
        public string sRegValueName
        {
            get
            {
                string result = regValueName;
                return result;
            }

            set
            {
                regValueName = value;
            }
        }

        /// <summary>
        /// Typed as object, so XmlSerializer writes the runtime type as an xsi:type attribute and
        /// restores that type on read. The data has to suit oRegistryValueKind, for instance an int
        /// for DWord or a string for String, or RegistryKey.SetValue with that kind throws.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "RegData")]
        public object oRegValueData
        {
            get
            {
                object result = regValueData;
                return result;
            }

            set
            {
                regValueData = value;
            }
        }

        /// <summary>
        /// Written by enum member name, as in &lt;RegKind&gt;DWord&lt;/RegKind&gt;; when the
        /// element is absent, the value is 0, which is RegistryValueKind.Unknown.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "RegKind")]
        public global::Microsoft.Win32.RegistryValueKind oRegistryValueKind
        {
            get
            {
                global::Microsoft.Win32.RegistryValueKind result = registryValueKind;
                return result;
            }

            set
            {
                registryValueKind = value;
            }
        }

        /// <summary>
        /// A bool stored under &lt;RegCreateNew&gt;; it is false when the element is absent.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "RegCreateNew")]
        public bool IsCreateNew
        {
            get
            {
                bool result = isCreateNew;
                return result;
            }

            set
            {
                isCreateNew = value;
            }
        }

        /// <summary>
        /// Stored only as a flag under &lt;RegView&gt;; it is false when the element is absent.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "RegView")]
        public bool Is32BitView
        {
            get
            {
                bool result = is32BitView;
                return result;
            }

            set
            {
                is32BitView = value;
            }
        }
    }
}
