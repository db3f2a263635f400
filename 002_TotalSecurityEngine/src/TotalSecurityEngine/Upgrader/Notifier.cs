/*
 * Describes one notifier offer as XML-mapped data: the class serializes as an OFF type and extends
 * cUpgrade. It adds an id, display and offer types, install-path items, timing and impression
 * limits, view and click URLs with optional tracking URLs, source, OS and country lists, and
 * nested view settings. It holds values only. The empty constructor leaves every reference and
 * list null, so the XML or the caller must supply them before use.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace TotalSecurityEngine.Upgrader
{
    [XmlType("OFF")]
    [Serializable()]
    public class Notifier : cUpgrade
    {
        /// <summary>
        /// Kept for XmlSerializer, which needs a public parameterless constructor; unlike
        /// ScanResultData it creates no lists.
        /// </summary>
        public Notifier()
        {
        }

        private int intOfferId;
        [XmlElement("Id")]
        public int OfferId
        {
            get { return intOfferId; }
            set { intOfferId = value; }

        }

        /// <summary>
        /// Holds a single eNotifyDisplayType value, written under NotifierDisplayType.
        /// </summary>
        private Upgrader.eNotifyDisplayType arrNotifierPaths;
        [XmlElement("NotifierDisplayType")]
        public Upgrader.eNotifyDisplayType NotifierDisplayType
        {
            get { return arrNotifierPaths; }
            set { arrNotifierPaths = value; }

        }


        private List<Upgrader.cPathItem> arrNotifierPath;
        /// <summary>
        /// Each cPathItem is written as its own PHL element directly inside the notifier's element,
        /// with no wrapper; the string lists below use the same repeated-element form.
        /// </summary>
        [XmlElement("PHL")]
        public List<Upgrader.cPathItem> NotifierInstallLocation
        {
            get { return arrNotifierPath; }
            set { arrNotifierPath = value; }

        }

        private Boolean blnALLPATH;
        [XmlElement("CHKALLPT")]
        public Boolean CheckAllPath
        {
            get { return blnALLPATH; }
            set
            {
                blnALLPATH = value;

            }

        }


        /// <summary>
        /// No units are fixed here; both longs are stored and returned exactly as set.
        /// </summary>
        private long lngRepeatFreqency;
        [XmlElement("RepeatFreqency")]
        public long RepeatFreqency
        {
            get { return lngRepeatFreqency; }
            set { lngRepeatFreqency = value; }
        }


        private long lngDelayLoadIfFound;
        [XmlElement("DelayLoadIfFound")]
        public long DelayLoadIfFound
        {
            get { return lngDelayLoadIfFound; }
            set { lngDelayLoadIfFound = value; }
        }

        /// <summary>
        /// Defaults to 0 when the element is absent.
        /// </summary>
        private int intMaxNoOfImpressions;
        [XmlElement("MaxNoOfImpressions")]
        public int MaxNoOfImpressions
        {
            get { return intMaxNoOfImpressions; }
            set { intMaxNoOfImpressions = value; }

        }

        private Upgrader.eNotifyType arrShowInRegistered;
        /// <summary>
        /// The element name ShowInRegistered differs from the property name OfferType, and saved
        /// XML must use the element name.
        /// </summary>
        [XmlElement("ShowInRegistered")]
        public Upgrader.eNotifyType OfferType
        {
            get { return arrShowInRegistered; }
            set { arrShowInRegistered = value; }

        }

        private string strNotifierViewURL;
        [XmlElement("NotifierViewUrl")]
        public string NotifierViewUrl
        {
            get { return strNotifierViewURL; }
            set { strNotifierViewURL = value; }
        }

        private string strNotifierUrlOnClick;
        [XmlElement("NotifierUrlOnClick")]
        public string NotifierUrlOnClick
        {
            get { return strNotifierUrlOnClick; }
            set { strNotifierUrlOnClick = value; }
        }

        private string strParameters;
        /// <summary>
        /// IsNullable makes a null value write an element marked xsi:nil instead of leaving it out,
        /// so a reader sees the element either way.
        /// </summary>
        [XmlElement("params", IsNullable = true)]
        public string Parameters
        {
            get { return strParameters; }
            set { strParameters = value; }
        }

        private string strTrackViewURL;
        [XmlElement("TrackViewUrl", IsNullable = true)]
        public string TrackViewUrl
        {
            get { return strTrackViewURL; }
            set { strTrackViewURL = value; }
        }

        private string strTrackAcceptedURL;
        [XmlElement("TrackAcceptedUrl", IsNullable = true)]
        public string TrackAcceptedUrl
        {
            get { return strTrackAcceptedURL; }
            set { strTrackAcceptedURL = value; }
        }

        private Boolean? bAppendParams;
        /// <summary>
        /// A nullable bool with IsNullable, so three states survive serialization: true, false, and
        /// null written as an xsi:nil element.
        /// </summary>
        [XmlElement("AppendParams", IsNullable = true)]
        public Boolean? AppendParams
        {
            get { return bAppendParams; }
            set { bAppendParams = value; }
        }

        private int intshowAftInstDays;
        /// <summary>
        /// An int, so it stays 0 when the element is missing.
        /// </summary>
        [XmlElement("ShowAftInstDays")]
        public int ShowAfterIntallDays
        {
            get { return intshowAftInstDays; }
            set { intshowAftInstDays = value; }
        }


        private List<String> strIncSrc;
        /// <summary>
        /// Each string becomes a separate IncSrc element; an empty list and a null list both write
        /// nothing.
        /// </summary>
        [XmlElement("IncSrc")]
        public List<String> InclusioncSrc
        {
            get { return strIncSrc; }
            set { strIncSrc = value; }
        }

        private List<String> strExcSrc;
        [XmlElement("ExSrc")]
        public List<String> ExclusionSrc
        {
            get { return strExcSrc; }
            set { strExcSrc = value; }
        }

        private List<String> strosList;
        [XmlElement("oslist")]
        public List<String> LsOSList
        {
            get { return strosList; }
            set { strosList = value; }
        }

        private List<String> strcountryList;
        [XmlElement("cclist")]
        public List<String> LsCountrySList
        {
            get { return strcountryList; }
            set { strcountryList = value; }
        }

        /// <summary>
        /// Written as a nested ViewNotifySettings element containing whatever cViewNotifySettings
        /// itself maps; a null value leaves it out.
        /// </summary>
        private cViewNotifySettings objViewNotifySettings;
        [XmlElement("ViewNotifySettings")]
        public cViewNotifySettings ViewNotifySettings
        {
            get
            {
                return objViewNotifySettings;
            }
            set
            {
                objViewNotifySettings = value;
            }
        }
    }


}
