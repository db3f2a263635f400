/*
 * Notifier extends cUpgrade with the settings of one notification offer. These cover its ID and
 * display type, install-location paths, repeat and delay values, impression limit, offer type,
 * view, click and tracking URLs, install-day threshold, source, OS and country lists, and view
 * settings. NotifiyShown keeps one notifier together with two times, an impression count and a
 * flag, all reached through Get/Set method pairs.
 */
using System;
using System.Data.SQLite;
using System.Timers;
using System.Xaml;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.Engine;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Settings;
using TotalSecurityEngine.Updator;
using TotalSecurityEngine.IPC;


namespace TotalSecurityEngine.Upgrader
{
    [XmlType("OFF")]
    [Serializable()]
    public class Notifier : cUpgrade
    {

        [XmlElement("Id")]
        public Int32 OfferId { get; set; }

        [XmlElement("NotifierDisplayType")]
        public eNotifyDisplayType NotifierDisplayType { get; set; }

        /// <summary>
        /// XmlElement on a list writes each entry as its own PHL element with no wrapper. The other
        /// list properties below work the same way, and since nothing initializes them, a list
        /// stays null when no matching element is read.
        /// </summary>
        [XmlElement("PHL")]
        public List<cPathItem> NotifierInstallLocation { get; set; }

        [XmlElement("CHKALLPT")]
        public bool CheckAllPath { get; set; }

        [XmlElement("RepeatFreqency")]
        public Int64 RepeatFreqency { get; set; }

        [XmlElement("DelayLoadIfFound")]
        public Int64 DelayLoadIfFound { get; set; }


        [XmlElement("MaxNoOfImpressions")]
        public Int32 MaxNoOfImpressions { get; set; }

        /// <summary>
        /// The element name ShowInRegistered maps to the property OfferType, so search the XML by
        /// the element name rather than the property name.
        /// </summary>
        [XmlElement("ShowInRegistered")]
        public eNotifyType OfferType { get; set; }
                

        [XmlElement("NotifierViewUrl")]
        public String NotifierViewUrl { get; set; }

        [XmlElement("NotifierUrlOnClick")]
        public String NotifierUrlOnClick { get; set; }
        
        /// <summary>
        /// IsNullable = true makes a null value appear as an empty element marked xsi:nil instead
        /// of being left out.
        /// </summary>
        [XmlElement("params",IsNullable = true)]
        public String Parameters { get; set; }

        [XmlElement("TrackViewUrl", IsNullable = true)]
        public String TrackViewUrl { get; set; }

        [XmlElement("TrackAcceptedUrl", IsNullable = true)]
        public String TrackAcceptedUrl { get; set; }

        /// <summary>
        /// AppendParams is nullable, so null is kept distinct from false.
        /// </summary>
        [XmlElement("AppendParams", IsNullable = true)]
        public Boolean? AppendParams { get; set; }

        [XmlElement("ShowAftInstDays")]
        public Int32 ShowAfterIntallDays { get; set; }

        [XmlElement("IncSrc")]
        public List<String> InclusioncSrc { get; set; }

        [XmlElement("ExSrc")]
        public List<String> ExclusionSrc { get; set; }

        [XmlElement("oslist")]
        public List<String> LsOSList { get; set; }

        [XmlElement("cclist")]
        public List<String> LsCountrySList { get; set; }

        [XmlElement("ViewNotifySettings")]
        public cViewNotifySettings ViewNotifySettings { get; set; }
    }

    /// <summary>
    /// Tracking Purpose
    /// </summary>
    [Serializable()]
    public sealed class NotifiyShown
    {
        /// <summary>
        /// The accessors and fields are paired across names: Get/SetShownTime use
        /// m_LastRepitionTime, Get/SetLastShownTime use m_ShowFirstTime, and Get/SetIsShown use
        /// m_isClosed. Pair calls by method name, not by field name.
        /// </summary>
        private Notifier m_VInstalledItems;
        private DateTime m_LastRepitionTime;
        private Int32 m_TotalImpression;
        private DateTime m_ShowFirstTime;
        private Boolean m_isClosed;

        public Notifier GetNotifier()
        {
            return m_VInstalledItems;
        }

        public void SetNotifier(Notifier value)
        {
            m_VInstalledItems = value;
        }

        public DateTime GetShownTime()
        {
            return m_LastRepitionTime;
        }

        public void SetShownTime(DateTime value)
        {
            m_LastRepitionTime = value;
        }

        /// <summary>
        /// The count starts at 0 and SetCount stores any value, so any increment is done by the
        /// caller reading GetCount and writing back the new value.
        /// </summary>
        public Int32 GetCount()
        {
            return m_TotalImpression;
        }

        public void SetCount(Int32 value)
        {
            m_TotalImpression = value;
        }

        public DateTime GetLastShownTime()
        {
            return m_ShowFirstTime;
        }

        public void SetLastShownTime(DateTime value)
        {
            m_ShowFirstTime = value;
        }

        public Boolean GetIsShown()
        {
            return m_isClosed;
        }

        public void SetIsShown(Boolean value)
        {
            m_isClosed = value;
        }

    }     
}
