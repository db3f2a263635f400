/*
 * Holds a scan's total file count and a list of directories, written to XML as TFC and DTR,
 * starting at zero and an empty list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace TotalSecurityEngine.Data
{
    [XmlType(TypeName = "ScanData")]
    [Serializable()]
    public class cScanData
    {
        [XmlElement("TFC")]
        public Int64 nTotalFileCount = 0;

        [XmlElement("DTR")]
        public List<String> nDirecroty = new List<String>();
    }
}
