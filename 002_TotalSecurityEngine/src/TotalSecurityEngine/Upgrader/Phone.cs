/*
 * Holds one phone entry (a type label, a number and an on/off flag) in the shape XmlSerializer
 * reads and writes; each property stores or returns its field unchanged.
 */
namespace TotalSecurityEngine.Upgrader
{
    [global::System.Serializable]
    [global::System.Xml.Serialization.XmlTypeAttribute(TypeName = "PH")]
    public class Phone
    {
        private string typeValue;

        private string phoneNumber;

        private bool enablePhone;

        public Phone()
            : base()
        {
        }

        [global::System.Xml.Serialization.XmlElement(ElementName = "sType")]
        public string sType
        {
            get
            {
                string result = typeValue;
                return result;
            }

            set
            {
                typeValue = value;
            }
        }

        /// <summary>
        /// The lowercase property maps to the element &lt;Phone&gt;, so
        /// &lt;Phone&gt;…&lt;/Phone&gt; in the XML fills it, and a missing element leaves it null.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "Phone")]
        public string phone
        {
            get
            {
                string result = phoneNumber;
                return result;
            }

            set
            {
                phoneNumber = value;
            }
        }

        /// <summary>
        /// An absent &lt;EnablePhone&gt; element leaves the bool default, false.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "EnablePhone")]
        public bool EnablePhone
        {
            get
            {
                bool result = enablePhone;
                return result;
            }

            set
            {
                enablePhone = value;
            }
        }
    }
}
