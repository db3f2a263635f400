using System;
using System.Collections.Generic;
using System.Text;
using TotalSecurityEngine.Utility;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Public methods never let exceptions escape. They report failure as false, or as an empty string
/// from SerializeObjectToString, and every failure except those in LoadEncryptedObject is written
/// to RegionCatalog.Logger.
/// </summary>
public sealed class DataSerializer
{
    ScanUtils m_AppInfo = new ScanUtils();
    public DataSerializer()
    { }

    //Tpt for KeyValue
    public bool SaveDictionary<TKey, TValue>(Dictionary<TKey, TValue> p_ktOrg, string sPath)
    {
        // XmlSerializer is given the SerializableDictionary type, so the plain dictionary is
        // wrapped before saving.
        SerializableDictionary<TKey, TValue> ktTarget = new SerializableDictionary<TKey, TValue>(p_ktOrg);

        return SaveDictionaryToXml<TKey, TValue>(ktTarget, sPath);
    }

    // Dictionary to XML
    public bool SaveDictionaryToXml<TKey, TValue>(SerializableDictionary<TKey, TValue> p_ktTarget, string sPath)
    {
        string sTarget;

        bool bResult = false;// 결과 값

        XmlSerializer oSerializer;
        TextWriter oWriter;

        try
        {
            sTarget = sPath;

            // The logs folder is created on every call, even when sPath is a full path that will
            // not use it.
            if (!Directory.Exists(Path.Combine(m_AppInfo.GetLogDirectory(), "logs")))
            {
                Directory.CreateDirectory(Path.Combine(m_AppInfo.GetLogDirectory(), "logs"));
            }

            // Check File Validation
            if (!sTarget.Contains("\\")) // Just filename
                sTarget = Path.Combine(m_AppInfo.GetLogDirectory(), string.Format("logs\\{0}", sPath));

            // A path with no backslash goes under the logs folder, and a missing extension becomes
            // .xml. For example, "rules" is saved as <log directory>\logs\rules.xml, while
            // "C:\data\rules.cfg" is used unchanged.
            if (string.IsNullOrEmpty(Path.GetExtension(sTarget))) // without extention
                sTarget += ".xml";

            oSerializer = new XmlSerializer(typeof(SerializableDictionary<TKey, TValue>));

            // StreamWriter truncates an existing file, so a failure during Serialize leaves a
            // partial file rather than the previous contents.
            oWriter = new StreamWriter(@sTarget);

            oSerializer.Serialize(oWriter, p_ktTarget);
            oWriter.Close();

            oWriter.Dispose();


            bResult = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(string.Format("Error in {0} - SerializeToXML {1}", this, ex.Message), ex);
        }
        return bResult;
    }

    //Tpt for KeyValue
    public bool LoadDictionary<TKey, TValue>(ref Dictionary<TKey, TValue> p_ktOrg, string sPath)
    {
        SerializableDictionary<TKey, TValue> ktTarget = null;

        // If loading fails, p_ktOrg is left untouched. On success it is replaced by a new
        // Dictionary built from the loaded entries.
        if (LoadDictionaryFromXml<TKey, TValue>(ref ktTarget, sPath))
        {
            p_ktOrg = new Dictionary<TKey, TValue>(ktTarget);
            return true;
        }
        else
            return false;

    }

    // XML to Dictionary
    public bool LoadDictionaryFromXml<TKey, TValue>(ref SerializableDictionary<TKey, TValue> p_ktTarget, string sPath)
    {
        string sTarget;

        bool bResult = false;// 결과 값

        XmlReader oReader;
        StreamReader oFileReader;
        XmlReaderSettings oSettingsReader = new XmlReaderSettings();
        XmlSerializer oSerializer;

        try
        {


            // Paths are resolved exactly as in SaveDictionaryToXml, so a bare name saved there
            // loads here. Unlike the save path, this one does not create the logs folder. A
            // missing file throws, is logged, and returns false with p_ktTarget unchanged.
            sTarget = sPath;

            //Check File Validation
            if (!sTarget.Contains("\\")) // Just filename
                sTarget = Path.Combine(m_AppInfo.GetLogDirectory(), string.Format("logs\\{0}", sPath));

            if (string.IsNullOrEmpty(Path.GetExtension(sTarget))) // without extention
                sTarget += ".xml";


            // Character checking is off so that character references that a writer with
            // CheckCharacters off can emit still parse.
            oSettingsReader.CheckCharacters = false;

            oFileReader = new StreamReader(sTarget);

            try
            {
                oReader = XmlReader.Create(oFileReader, oSettingsReader);

                try
                {
                    oSerializer = new XmlSerializer(typeof(SerializableDictionary<TKey, TValue>));
                    p_ktTarget = (SerializableDictionary<TKey, TValue>)oSerializer.Deserialize(oReader);
                }
                finally
                {
                    if (oReader != null)
                        oReader.Dispose();
                }
            }
            finally
            {
                if (oFileReader != null)
                    oFileReader.Dispose();
            }

            bResult = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(string.Format("Error in {0} - DeserializeFromXML {1}", this, ex.Message), ex);
        }

        return bResult;
    }

    /// <summary>
    /// This method deserializes an object from an xml string.
    /// </summary>
    /// <typeparam name="T"> The type of object that will be produced from the xml string.</typeparam>
    /// <param name="xml"> The xml string to deserialize.</param>
    /// <returns> Returns an object of type T produced from the xml string</returns>
    private static T FromXML<T>(String xml)
    {
        XmlReaderSettings oSettingsReader = new XmlReaderSettings();
        oSettingsReader.CheckCharacters = false;

        using (StringReader stringReader = new StringReader(xml))
        {
            using (XmlReader xmr = XmlReader.Create(stringReader, oSettingsReader))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(xmr);
            }
        }
    }


    /// <summary>
    /// This method converts an object to XML and writes it to a file.
    /// </summary>
    /// <typeparam name="T"> The type of object that will be serialized</typeparam>
    /// <param name="objectToBeSerialized"> Specifies the object that will be serialized.</param>
    /// <param name="sPath"> Specifies the filename the object will be serialized into</param>
    /// <returns>Returns TRUE if the serialization succeeds. Otherwise FALSE is returned.</returns>
    public bool SaveObjectToXml<T>(T objectToBeSerialized, string sPath)
    {
        string sTarget;
        bool bResult = false;
        try
        {
            sTarget = sPath;

            // Check File Validation
            if (!sTarget.Contains("\\")) // Just filename
                sTarget = Path.Combine(m_AppInfo.GetLogDirectory(), sPath);

            if (string.IsNullOrEmpty(Path.GetExtension(sTarget))) // without extention
                sTarget += ".xml";

            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (StreamWriter output = new StreamWriter(@sTarget))
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(output, new XmlWriterSettings() { Indent = false, NewLineOnAttributes = false }))
                {
                    serializer.Serialize(xmlWriter, objectToBeSerialized);
                }
            }

            bResult = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(string.Format("Error in {0} - SerializeObjectToXML {1}", this, ex.Message), ex);
        }

        return bResult;
    }

    /// <summary>
    /// Returns string.Empty on failure. If bEmptyNameSpace is false, the XML declaration is omitted
    /// and the xsi/xsd namespace declarations are suppressed by the empty namespace entry. If it is
    /// true, both are kept. The declaration reports utf-16 because the text goes to a StringWriter.
    /// </summary>
    public string SerializeObjectToString<T>(T objectToBeSerialized, bool bEmptyNameSpace)
    {
        string sTarget = string.Empty;

        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (StringWriter output = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(output, new XmlWriterSettings() { Indent = false, NewLineOnAttributes = false, OmitXmlDeclaration = !bEmptyNameSpace }))
                {
                    if (!bEmptyNameSpace)
                    {
                        XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                        ns.Add("", "");
                        serializer.Serialize(xmlWriter, objectToBeSerialized, ns);
                    }
                    else
                        serializer.Serialize(xmlWriter, objectToBeSerialized);

                    sTarget = output.ToString();

                }


            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(string.Format("Error in {0} - SerializeObjectToXML {1}", this, ex.Message), ex);
        }

        return sTarget;
    }


    /// <summary>
    /// This method serializes an object to xml.
    /// </summary>
    /// <typeparam name="T">The type of object that will be serialized.</typeparam>
    /// <param name="objectToBeSerialized">The object to serialize.</param>
    /// <param name="filename">The file that the xml will be serialized to.</param>
    /// <param name="xsltType">The type of xslt to include in the xml data.</param>
    /// <returns>Returns true if the object was serialized sucessfully, otherwise false.</returns>
    public bool SaveObjectWithStylesheet<T>(T objectToBeSerialized, string filename, string xsltType)
    {
        // The filename is used as given, with no log-directory lookup and no added extension.
        // xsltType is inserted verbatim into the href attribute.
        bool success = false;

        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (StreamWriter output = new StreamWriter(filename))
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(output, new XmlWriterSettings() { Indent = false, NewLineOnAttributes = false, CheckCharacters = false }))
                {
                    // The processing instruction must be written before Serialize so that it
                    // precedes the root element.
                    xmlWriter.WriteProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"" + xsltType + "\"");
                    serializer.Serialize(xmlWriter, objectToBeSerialized);
                    xmlWriter.Close();
                }

                output.Dispose();
            }

            success = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(string.Format("cSerializeData|SerializeObjToXML(T)|error :"), ex);
        }

        return success;
    }

    public bool SaveObjectToXmlFile<T>(T objectToBeSerialized, string filename, bool bConvertWhitespace)
    {
        bool success = false;

        String sFilename = filename;

        try
        {
            // The runtime type is used instead of T, so a derived instance is written with its own
            // members. A null object throws here, is logged, and returns false.
            XmlSerializer serializer = new XmlSerializer(objectToBeSerialized.GetType());

            using (StreamWriter output = new StreamWriter(sFilename))
            {
                // When bConvertWhitespace is true, output is compact and characters are not
                // checked. When it is false, output is indented, each attribute goes on its own
                // line, and invalid characters throw.
                using (XmlWriter xmlWriter = XmlWriter.Create(output, new XmlWriterSettings()
                {
                    Indent = !bConvertWhitespace,
                    NewLineOnAttributes = !bConvertWhitespace,
                    CheckCharacters = !bConvertWhitespace
                }))
                {
                    serializer.Serialize(xmlWriter, objectToBeSerialized);
                }
            }

            success = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(string.Format("cSerializeData|SerializeObjToXML(T)|error :"), ex);
        }

        return success;
    }

    /// <summary>
    /// This method converts an object from XML to its native object type.
    /// </summary>
    /// <typeparam name="T">The type of object that resulted from the xml parsing.</typeparam>
    /// <param name="t"> The variable that will be assigned the object.</param>
    /// <param name="filename">The file that the xml will be deserialized from.</param>
    /// <returns>Returns TRUE if the object was converted successfully, otherwise FALSE.</returns>
    public bool TryLoadObjectFromXml<T>(ref T t, string filename)
    {
        bool success = false;

        // A missing file returns false without logging and leaves t unchanged.
        if (File.Exists(filename))
        {
            try
            {
                String sFilename = filename;

                XmlReaderSettings oSettingsReader = new XmlReaderSettings();

                oSettingsReader.CheckCharacters = false;
                using (StreamReader input = new StreamReader(sFilename))
                {
                    using (XmlReader xmr = XmlReader.Create(input, oSettingsReader))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(T));
                        t = (T)serializer.Deserialize(xmr);
                    }
                }

                success = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format("cSerializeData|DeserializeObjectFromXML(T)|filename :{0}\terror :", filename), ex);
            }
        }

        return success;
    }


    /// <summary>
    /// A bare name resolves to the log directory plus .xml, matching SaveObjectToXml. A missing
    /// file is logged as an error.
    /// </summary>
    public bool LoadObjectFromXml<T>(ref T t, string filename)
    {

        string sTarget;

        bool bResult = false;// 결과 값
        
        XmlReader oReader;
        StreamReader oFileReader;
        XmlReaderSettings oSettingsReader = new XmlReaderSettings();
        XmlSerializer oSerializer;

        try
        {


            sTarget = filename;

            //Check File Validation
            if (!sTarget.Contains("\\")) // Just filename
                sTarget = Path.Combine(m_AppInfo.GetLogDirectory(), filename);

            if (string.IsNullOrEmpty(Path.GetExtension(sTarget))) // without extention
                sTarget += ".xml";


            oSettingsReader.CheckCharacters = false;

            oFileReader = new StreamReader(sTarget);

            try
            {
                oReader = XmlReader.Create(oFileReader, oSettingsReader);

                try
                {
                    oSerializer = new XmlSerializer(typeof(T));
                    t = (T)oSerializer.Deserialize(oReader);
                }
                finally
                {
                    if (oReader != null)
                        oReader.Dispose();
                }
            }
            finally
            {
                if (oFileReader != null)
                    oFileReader.Dispose();
            }

            bResult = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(string.Format("Error in {0} - DeserializeObjectFromXML {1}", this, ex.Message), ex);
        }

        return bResult;
    }

    /// <summary>
    /// This method takes a serialized object from file, deserializes it, and returns the object.
    /// </summary>
    /// <typeparam name="T">The type of object that will be deserialized from the file.</typeparam>
    /// <param name="t">The variable to return.</param>
    /// <param name="filename">The file that will be deserialized.</param>
    /// <returns>Returns true if the object was deserialized succesfully, otherwise false.</returns>
    public bool LoadEncryptedObject<T>(ref T t, string filename)
    {
        bool success = false;

        try
        {
            // These early returns skip the GC.Collect at the end, which only runs once an open has
            // been attempted.
            if (string.IsNullOrEmpty(filename))
                return false;

            if (!File.Exists(filename))
                return false;

            using (DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider())
            {
                desProvider.Key = Encoding.ASCII.GetBytes("CHANGEME");
                desProvider.IV = Encoding.ASCII.GetBytes("CHANGEME");

                // FileShare.ReadWrite lets the file be read while another process still has it
                // open for writing.
                using (FileStream stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    lock (stream)
                    {
                        using (CryptoStream encStream = new CryptoStream(stream, desProvider.CreateDecryptor(), CryptoStreamMode.Read))
                        {
                            BinaryFormatter formatter = new BinaryFormatter
                            {
                                Binder = new TypeNameBinder()
                            };

                            t = (T)(formatter.Deserialize(encStream));
                        }
                    }

                    stream.Dispose();
                }

                success = true;

                desProvider.Clear();
            }
        }
        catch (Exception)
        {
            success = false;
        }

        // clean up
        GC.Collect();

        return success;
    }

    /// <summary>
    /// This method reads an object from an XML file and logs any failure with the file name.
    /// </summary>
    /// <typeparam name="T">The type of object that resulted from the xml parsing.</typeparam>
    /// <param name="t"> The variable that will be assigned the object.</param>
    /// <param name="filename">The file that the xml will be deserialized from.</param>
    /// <returns>Returns TRUE if the object was converted successfully, otherwise FALSE.</returns>
    public bool LoadObjectFromXmlLogged<T>(ref T t, string filename)
    {
        bool loaded = false;

        // A missing file returns false silently. Other failures are logged with the file name. The
        // path is used exactly as given.
        if (!File.Exists(filename))
            return loaded;

        try
        {
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.CheckCharacters = false;

            using (StreamReader fileReader = new StreamReader(filename))
            using (XmlReader xmlReader = XmlReader.Create(fileReader, readerSettings))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                t = (T)serializer.Deserialize(xmlReader);
            }

            loaded = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(string.Format("cSerializeData|DeserializeObjectFromXML(T)|filename :{0}\terror :", filename), ex);
        }

        return loaded;
    }

}
