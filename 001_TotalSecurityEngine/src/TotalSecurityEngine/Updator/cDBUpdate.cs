/*
 * Describes one downloadable database update: its kind, version number, file name, hash, download
 * URL and size, read and written as XML under the element names given. UpdateType lists the three
 * kinds of update, each with a fixed number.
 */
using System;
using System.ServiceProcess;
using System.Data.SQLite;
using System.Timers;
using System.Xaml;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.Engine;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Settings;
using TotalSecurityEngine.IPC;

namespace TotalSecurityEngine.Updator
{
    public sealed class cDBUpdate
    {
        private UpdateType m_vUpdateType;
        private Int32 m_vVersion;
        private string m_vFileName;
        private string m_vHash;
        private string m_vDownloadURL;
        /// <summary>
        /// All fields start at 0 or null, and nothing here compares the hash or size with a
        /// downloaded file.
        /// </summary>
        private long m_vSize;

        /// <summary>
        /// XmlSerializer writes enums by member name, so UpdateKind appears as text such as
        /// MergeUpdate. Renaming an UpdateType member makes existing XML that uses the old name
        /// fail to deserialize.
        /// </summary>
        [XmlElement(ElementName = "UpdateType")]
        public UpdateType UpdateKind
        {
            get
            {
                return m_vUpdateType;
            }
            set
            {
                m_vUpdateType = value;
            }
        }
        /// <summary>
        /// Version is an Int32 while Size is a long, so sizes above 2,147,483,647 bytes still fit.
        /// </summary>
        [XmlElement(ElementName = "Version")]
        public int Version
        {
            get
            {
                return m_vVersion;
            }
            set
            {
                m_vVersion = value;
            }
        }
        [XmlElement(ElementName = "FileName")]
        public string FileName
        {
            get
            {
                return m_vFileName;
            }
            set
            {
                m_vFileName = value;
            }
        }
        [XmlElement(ElementName = "Hash")]
        public string Hash
        {
            get
            {
                return m_vHash;
            }
            set
            {
                m_vHash = value;
            }
        }
        [XmlElement(ElementName = "DownloadURL")]
        public string DownloadUrl
        {
            get
            {
                return m_vDownloadURL;
            }
            set
            {
                m_vDownloadURL = value;
            }
        }
        [XmlElement(ElementName = "Size")]
        public long Size
        {
            get
            {
                return m_vSize;
            }
            set
            {
                m_vSize = value;
            }
        }
    }
}

namespace TotalSecurityEngine.Updator {
// Types
public enum UpdateType : int {

	// Fields
	CompleteDatabase = 0,
	/// <summary>
	/// The explicit numbers fix each kind's integer value for casts and storage, so adding a member
	/// does not shift them.
	/// </summary>
	MergeUpdate = 1,
	DailyUpdate = 2
}

}
