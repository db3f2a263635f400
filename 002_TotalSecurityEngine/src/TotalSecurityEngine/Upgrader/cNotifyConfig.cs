/*
 * Holds the notification setup read from XML: two starting day counts, a list of date-range
 * settings and a list of Notifier entries. It has no logic; every property only stores or returns
 * its field. Its XML type name NCCONF and its child element names (ISD, IRSD, LSDTR, LSNOTI) match
 * cNotifyInfo exactly, so both classes describe the same XML shape.
 */
namespace TotalSecurityEngine.Upgrader
{
    [global::System.Serializable]
    [global::System.Xml.Serialization.XmlTypeAttribute(TypeName = "NCCONF")]
    public class cNotifyConfig
    {
        private int initStartDays;

        private int initRegUserStartDays;

        private global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cDateRangeConfig> dateRangeConfig;

        private global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.Notifier> notifications;

        public cNotifyConfig()
            : base()
        {
        }

        [global::System.Xml.Serialization.XmlElement(ElementName = "ISD")]
        public int InitStartDays
        {
            get
            {
                int result = initStartDays;
                return result;
            }

            set
            {
                initStartDays = value;
            }
        }

        /// <summary>
        /// Separate from InitStartDays, and both read 0 when their elements are absent; nothing
        /// here picks between them.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "IRSD")]
        public int InitRegUserStartDays
        {
            get
            {
                int result = initRegUserStartDays;
                return result;
            }

            set
            {
                initRegUserStartDays = value;
            }
        }

        /// <summary>
        /// XmlElement on a list drops the wrapper: each cDateRangeConfig is its own &lt;LSDTR&gt;
        /// element. For example, three ranges appear as three sibling &lt;LSDTR&gt; elements and
        /// load in document order; with none, the list stays null rather than empty.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "LSDTR")]
        public global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cDateRangeConfig> DateRangeConfig
        {
            get
            {
                global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cDateRangeConfig> result = dateRangeConfig;
                return result;
            }

            set
            {
                dateRangeConfig = value;
            }
        }

        /// <summary>
        /// Flattened the same way, with one &lt;LSNOTI&gt; element per Notifier.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "LSNOTI")]
        public global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.Notifier> LsNotifications
        {
            get
            {
                global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.Notifier> result = notifications;
                return result;
            }

            set
            {
                notifications = value;
            }
        }
    }
}
