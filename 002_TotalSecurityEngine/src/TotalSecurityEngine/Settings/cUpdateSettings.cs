/*
 * Holds update options: whether to update automatically, proxy use with an address, port and
 * credentials, a flag to detect IE settings, and a retry count, each as a plain field behind a
 * property.
 */
using System;

namespace TotalSecurityEngine.Settings
{
    [Serializable]
    public class cUpdateSettings
    {
        private bool m_AutoUpdate;
        private bool m_UseProxy;
        /// <summary>
        /// The authentication and proxy flags are independent bools; nothing here requires UserName
        /// or IPAddress to be set when they are true.
        /// </summary>
        private bool m_UseAuthenication;
        private bool m_AutoDetectIESettings;
        private string m_IPAddress;
        private int m_Port;
        private string m_UserName;
        private string m_Passoword;
        /// <summary>
        /// Public and initialised to 3, so a new instance starts with three retries; the
        /// FailedRetry property reads and writes this same field.
        /// </summary>
        public int m_FailedRetry=3;
        public bool AutoUpdate
        {
            get { return m_AutoUpdate; }
            set { m_AutoUpdate = value; }
        }
        public bool UseProxy
        {
            get { return m_UseProxy; }
            set { m_UseProxy = value; }
        }
        public bool UseAuthenication
        {
            get { return m_UseAuthenication; }
            set { m_UseAuthenication = value; }
        }
        public bool AutoDetectIESettings
        {
            get { return m_AutoDetectIESettings; }
            set { m_AutoDetectIESettings = value; }
        }
        public string IPAddress
        {
            get { return m_IPAddress; }
            set { m_IPAddress = value; }
        }
        /// <summary>
        /// Defaults to 0 until set, and no range is checked here.
        /// </summary>
        public int Port
        {
            get { return m_Port; }
            set { m_Port = value; }
        }
        public string UserName
        {
            get { return m_UserName; }
            set { m_UserName = value; }
        }
        public string Passoword
        {
            get { return m_Passoword; }
            set { m_Passoword = value; }
        }

        public int FailedRetry
        {
            get { return m_FailedRetry; }
            set { m_FailedRetry = value; }
        }
    }
}
