/*
 * Pairs a threat name with a location string, written to XML as TRT and VNA.
 */
using System;
using System.Xml.Serialization;

namespace TotalSecurityEngine.Data
{
    [XmlType(TypeName = "VirusData")]
    [Serializable()]
    public class cVirusData
    {
        [XmlElement("TRT")]
        public String nThreatname;

        [XmlElement("VNA")]
        public String nVirusLocation;
    }
}
