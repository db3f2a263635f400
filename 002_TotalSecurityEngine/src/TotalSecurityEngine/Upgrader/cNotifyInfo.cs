/*
 * Carries the same notification data as cNotifyConfig: two starting day counts, a list of date
 * ranges and a list of Notifier entries. It also uses the same XML type name and element names, so
 * XML written from one class reads into the other. Members are plain field accessors and the
 * constructor sets nothing, so the counts start at 0 and the lists at null.
 */
namespace TotalSecurityEngine.Upgrader
{
    [global::System.Serializable]
    [global::System.Xml.Serialization.XmlTypeAttribute(TypeName = "NCCONF")]
    public class cNotifyInfo
    {
        private int initStartDays;

        private int initRegUserStartDays;

        private global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.cDateRangeConfig> dateRangeConfig;

        private global::System.Collections.Generic.List<TotalSecurityEngine.Upgrader.Notifier> notifications;

        public cNotifyInfo()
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
        /// Kept apart from InitStartDays; nothing here chooses between the two, and both read 0
        /// when their elements are absent.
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
        /// Items are written without a wrapper, one &lt;LSDTR&gt; per cDateRangeConfig in list
        /// order; on reading, they are added to a new list in document order.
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
        /// Same flat layout: each Notifier becomes an &lt;LSNOTI&gt; element, and an empty list
        /// writes nothing, so it reads back as null.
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
