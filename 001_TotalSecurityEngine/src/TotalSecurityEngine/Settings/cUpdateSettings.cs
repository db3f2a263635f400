/*
 * Holds update connection settings: auto update, proxy use, authentication, detection of IE
 * settings, proxy address and port, user name, password and a retry count. Values are reached
 * through Get/Set method pairs that only read or write the fields, with no validation.
 */
using System;
using System.Data.SQLite;
using System.Timers;
using System.Xaml;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.Engine;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Settings;
using TotalSecurityEngine.Updator;
using TotalSecurityEngine.IPC;
namespace TotalSecurityEngine.Settings
{
    [Serializable()]
    public sealed class cUpdateSettings
    {
        public cUpdateSettings()
        {
        }

        #region Fields

        /// <summary>
        /// Every field except m_FailedRetry starts at its type default: false, null or 0.
        /// </summary>
        private bool m_AutoUpdate;
        private bool m_UseProxy;
        private bool m_UseAuthenication;
        private bool m_AutoDetectIESettings;

        private string m_IPAddress;
        private int m_Port;
        private string m_UserName;
        /// <summary>
        /// Because the class is marked Serializable, binary serialization includes private fields,
        /// so this string is carried with the object exactly as it was set.
        /// </summary>
        private string m_Passoword;
        /// <summary>
        /// m_FailedRetry is public and defaults to 3, so it can be changed directly as well as
        /// through SetFailedRetry. Nothing here rejects 0 or negative values.
        /// </summary>
        public int m_FailedRetry = 3;
        #endregion

        #region Accessors

        public bool GetAutoUpdate()
        {
            return m_AutoUpdate;
        }

        public void SetAutoUpdate(bool value)
        {
            m_AutoUpdate = value;
        }

        public bool GetUseProxy()
        {
            return m_UseProxy;
        }

        public void SetUseProxy(bool value)
        {
            m_UseProxy = value;
        }

        public bool GetUseAuthentication()
        {
            return m_UseAuthenication;
        }

        public void SetUseAuthentication(bool value)
        {
            m_UseAuthenication = value;
        }

        public bool GetAutoDetectIESettings()
        {
            return m_AutoDetectIESettings;
        }

        public void SetAutoDetectIESettings(bool value)
        {
            m_AutoDetectIESettings = value;
        }

        public string GetIPAddress()
        {
            return m_IPAddress;
        }

        public void SetIPAddress(string value)
        {
            m_IPAddress = value;
        }

        public int GetPort()
        {
            return m_Port;
        }

        /// <summary>
        /// Any int is stored, including values outside the TCP port range of 0 to 65535.
        /// </summary>
        public void SetPort(int value)
        {
            m_Port = value;
        }

        public string GetUserName()
        {
            return m_UserName;
        }

        public void SetUserName(string value)
        {
            m_UserName = value;
        }

        public string GetPassword()
        {
            return m_Passoword;
        }

        public void SetPassword(string value)
        {
            m_Passoword = value;
        }

        public int GetFailedRetry()
        {
            return m_FailedRetry;
        }

        public void SetFailedRetry(int value)
        {
            m_FailedRetry = value;
        }
        #endregion
    }
}
