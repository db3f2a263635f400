/*
 * Phone holds one phone entry, with its type, number and an enable flag, under XML type PH.
 * cActCenterDetails wraps a list of cActCenterItem under type ACTDetails. LsItems has no
 * XmlElement, so XmlSerializer writes the items inside a single LsItems wrapper element, and the
 * list is null until it is assigned or read from XML.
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
using TotalSecurityEngine.Upgrader;
namespace TotalSecurityEngine.Upgrader
{
    [Serializable()]
    [XmlType("PH")]
    public class Phone
    {
       [XmlElement("sType")]
        public string sType { get; set; }

        [XmlElement("Phone")]
        public string phone { get; set; }
        
        [XmlElement("EnablePhone")]
        public bool EnablePhone { get; set; }
    }
    [Serializable()]
    [XmlType("ACTDetails")]
    public class cActCenterDetails
    {
        public List<cActCenterItem> LsItems { get; set; }
    }    
}
