/*
 * Holds five integer settings for one date range of the notification schedule, read from and
 * written to XML under the short element names SDR, EDR, IMP, FST and NXST. cNotifyConfig and
 * cNotifyInfo each keep a list of these. The accessors store any int with no range check, so
 * nothing keeps StartDayRange at or below EndDayRange.
 */
namespace TotalSecurityEngine.Upgrader
{
    [global::System.Serializable]
    [global::System.Xml.Serialization.XmlTypeAttribute(TypeName = "DTCONF")]
    public class cDateRangeConfig
    {
        private int startDayRange;

        private int endDayRange;

        private int impressions;

        private int firstShowTime;

        private int nextShowTime;

        public cDateRangeConfig()
            : base()
        {
        }

        /// <summary>
        /// An absent &lt;SDR&gt; leaves 0, and &lt;SDR&gt;7&lt;/SDR&gt; gives 7; non-integer text
        /// makes deserialization throw InvalidOperationException.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "SDR")]
        public int StartDayRange
        {
            get
            {
                int result = startDayRange;
                return result;
            }

            set
            {
                startDayRange = value;
            }
        }

        [global::System.Xml.Serialization.XmlElement(ElementName = "EDR")]
        public int EndDayRange
        {
            get
            {
                int result = endDayRange;
                return result;
            }

            set
            {
                endDayRange = value;
            }
        }

        /// <summary>
        /// A plain count with no lower bound; 0 and negative values pass through unchanged.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "IMP")]
        public int Impressions
        {
            get
            {
                int result = impressions;
                return result;
            }

            set
            {
                impressions = value;
            }
        }

        [global::System.Xml.Serialization.XmlElement(ElementName = "FST")]
        public int FirstShowTime
        {
            get
            {
                int result = firstShowTime;
                return result;
            }

            set
            {
                firstShowTime = value;
            }
        }

        /// <summary>
        /// Independent of FirstShowTime; no member relates or orders the two values.
        /// </summary>
        [global::System.Xml.Serialization.XmlElement(ElementName = "NXST")]
        public int NextShowTime
        {
            get
            {
                int result = nextShowTime;
                return result;
            }

            set
            {
                nextShowTime = value;
            }
        }
    }
}
