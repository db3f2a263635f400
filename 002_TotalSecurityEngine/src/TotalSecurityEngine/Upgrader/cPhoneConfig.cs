/*
 * Holds phone-number settings from XML: a default number plus two lists of Phone entries, one
 * named for countries and one for sources. The properties only store and return their fields, so
 * picking a number from these lists is left to the caller.
 */
namespace TotalSecurityEngine.Upgrader
{
    [global::System.Serializable]
    [global::System.Xml.Serialization.XmlTypeAttribute(TypeName = "PHCONF")]
    public class cPhoneConfig
    {
        private string defaultPhone;

        private global::System.Collections.Generic.List<global::TotalSecurityEngine.Upgrader.Phone> countryPhones;

        private global::System.Collections.Generic.List<global::TotalSecurityEngine.Upgrader.Phone> sourcePhones;

        public cPhoneConfig()
            : base()
        {
        }

        /// <summary>
        /// A single string outside the lists; it stays null when &lt;DefaultPhone&gt; is absent.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "DefaultPhone")]
        public string DefaultPhone
        {
            get
            {
                string result = defaultPhone;
                return result;
            }

            set
            {
                defaultPhone = value;
            }
        }

        /// <summary>
        /// Written flat: each Phone is its own &lt;CPhones&gt; element with sType, Phone and
        /// EnablePhone children. For example, two entries give two sibling &lt;CPhones&gt;
        /// elements; with none, the list stays null.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "CPhones")]
        public global::System.Collections.Generic.List<global::TotalSecurityEngine.Upgrader.Phone> CountryPhones
        {
            get
            {
                global::System.Collections.Generic.List<global::TotalSecurityEngine.Upgrader.Phone> result = countryPhones;
                return result;
            }

            set
            {
                countryPhones = value;
            }
        }

        /// <summary>
        /// Same flat layout, one &lt;SPhones&gt; element per Phone, kept separate from
        /// CountryPhones.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "SPhones")]
        public global::System.Collections.Generic.List<global::TotalSecurityEngine.Upgrader.Phone> SourcePhones
        {
            get
            {
                global::System.Collections.Generic.List<global::TotalSecurityEngine.Upgrader.Phone> result = sourcePhones;
                return result;
            }

            set
            {
                sourcePhones = value;
            }
        }
    }
}
