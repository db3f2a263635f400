/*
 * Saves and loads objects as XML through XmlSerializer, and loads objects from DES-encrypted
 * BinaryFormatter files. Plain dictionaries are wrapped in SerializableDictionary when saved and
 * copied back out when loaded, because XmlSerializer cannot write types that implement
 * IDictionary. The name-based loaders treat a name without ':' as relative to ScanEnvironment's
 * application data directory and append .xml when no extension is given. The save methods resolve
 * names against its LocalPath instead. Most public methods catch exceptions and return false or an
 * empty string rather than throwing, and a ref argument is assigned only when deserialization
 * completes.
 */
using System.Diagnostics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;
using TotalSecurityEngine.Data;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;

/// <summary>
/// The serializer.
/// </summary>
public sealed partial class XmlFileStore
{
    #region Attrib Decl

    /// <summary>
    /// The paths.
    /// </summary>
    private ScanEnvironment pathHelper = new ScanEnvironment();

    #endregion

    #region Public Methods Decl

    /// <summary>
    /// The write dict xml.
    /// </summary>
    /// <param name="dictionary">
    /// The dictionary.
    /// </param>
    /// <param name="fileName">
    /// The file name.
    /// </param>
    /// <returns>
    /// The <see cref="bool"/>.
    /// </returns>
    public bool SaveDictionary<TKey, TValue>(Dictionary<TKey, TValue> dictionary, string fileName)
    {
        // Copies the entries into the wrapper because XmlSerializer cannot write a plain
        // Dictionary; the result of the save call is returned unchanged.
        TotalSecurityEngine.Utility.SerializableDictionary<TKey, TValue> dict = new TotalSecurityEngine.Utility.SerializableDictionary<TKey, TValue>(dictionary);

        return this.SaveDictionary<TKey, TValue>(dict, fileName);
    }

    /// <summary>
    /// The read dict xml.
    /// </summary>
    /// <param name="dictionary">
    /// The dictionary.
    /// </param>
    /// <param name="fileName">
    /// The file name.
    /// </param>
    /// <returns>
    /// The <see cref="bool"/>.
    /// </returns>
    public bool LoadDictionary<TKey, TValue>(ref Dictionary<TKey, TValue> dictionary, string fileName)
    {
        TotalSecurityEngine.Utility.SerializableDictionary<TKey, TValue> dict = null;

        if (this.TryLoadDictionary<TKey, TValue>(ref dict, fileName))
        {
            // On success the caller's reference is replaced by a new Dictionary built from the
            // loaded entries. On failure it is left as it was, so values set before the call
            // survive.
            dictionary = new Dictionary<TKey, TValue>(dict);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The read dict xml.
    /// </summary>
    /// <param name="dictionary">
    /// The dictionary.
    /// </param>
    /// <param name="fileName">
    /// The file name.
    /// </param>
    /// <returns>
    /// The <see cref="bool"/>.
    /// </returns>
    public bool TryLoadDictionary<TKey, TValue>(ref TotalSecurityEngine.Utility.SerializableDictionary<TKey, TValue> dictionary, string fileName)
    {
        string strFullName;

        bool isDeserialzed = false;

        try
        {
            strFullName = fileName;

            // A ':' is taken to mean a rooted path such as C:\data\rules.xml, which is used as
            // given. Any other name, even one with subfolders, is combined with the application
            // data directory. For example, 'settings' becomes settings.xml in that directory after
            // the next step.
            if (!(strFullName.Contains(":")))
            {
                strFullName = Path.Combine(pathHelper.GetAppDataDirectory(), fileName);
            }

            // Add extension if none exists
            if (string.IsNullOrEmpty(Path.GetExtension(strFullName)))
            {
                // Only added when GetExtension finds nothing, so 'rules.dat' is kept while 'rules'
                // becomes 'rules.xml'.
                strFullName += ".xml";
            }

            using (TextReader sr = new StreamReader(strFullName))
            {
                XmlReaderSettings settings = new XmlReaderSettings();

                // With character checking off, the reader accepts character references outside the
                // XML character range instead of throwing.
                settings.CheckCharacters = false;

                using (XmlReader reader = XmlReader.Create(sr, settings))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(TotalSecurityEngine.Utility.SerializableDictionary<TKey, TValue>));
                    dictionary = (TotalSecurityEngine.Utility.SerializableDictionary<TKey, TValue>)ser.Deserialize(reader);
                }
            }

            // Reached only when deserialization finished. Any exception, including a missing file
            // or malformed XML, jumps to the catch and the method returns false.
            isDeserialzed = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(String.Format("Deserialize Exception In {0} : ", this), ex);
        }

        return isDeserialzed;
    }

    /// <summary>
    /// The deserialize.
    /// </summary>
    /// <typeparam name="T">
    /// The
    /// <typeparam name="T">T Type</typeparam>.
    /// </typeparam>
    /// <param name="xml">
    /// The xml text.
    /// </param>
    /// <returns>
    /// The <typeparamref name="T"/>.
    /// </returns>
    private static T DeserializeFromString<T>(string xml)
    {
        // Unlike the public loaders, this helper has no try/catch, so a malformed string throws
        // straight to the caller.
        TextReader txtWriter;
        XmlReader xmlWritter;

        XmlReaderSettings settings = new XmlReaderSettings();

        settings.CheckCharacters = false;

        using (txtWriter = new StringReader(xml))
        {
            using (xmlWritter = XmlReader.Create(txtWriter, settings))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(xmlWritter);
            }
        }
    }

    /// <summary>
    /// THe serialize.
    /// </summary>
    /// <typeparam name="T">
    /// The
    /// <typeparam name="T">T type</typeparam>.
    /// </typeparam>
    /// <param name="data">
    /// The data.
    /// </param>
    /// <param name="includeDeclaration">
    /// The include Declaration.
    /// </param>
    /// <returns>
    /// The <see cref="string"/>.
    /// </returns>
    public string SerializeToString<T>(T data, bool includeDeclaration)
    {
        XmlWriter xmlWritter;
        XmlWriterSettings settings;
        StringWriter txtWriter;
        string xmlWritterString = string.Empty;

        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (txtWriter = new StringWriter())
            {
                settings = new XmlWriterSettings();

                settings.Indent = false;

                settings.NewLineOnAttributes = false;

                // When includeDeclaration is false, the output starts at the root element with no
                // XML declaration line.
                settings.OmitXmlDeclaration = !includeDeclaration;

                using (xmlWritter = XmlWriter.Create(txtWriter, settings))
                {
                    if (!includeDeclaration)
                    {
                        // Mapping the empty prefix to the empty namespace stops XmlSerializer from
                        // adding its default xsi and xsd namespace attributes to the root element.
                        XmlSerializerNamespaces publicNamespaces = new XmlSerializerNamespaces();

                        publicNamespaces.Add(string.Empty, string.Empty);

                        serializer.Serialize(xmlWritter, data, publicNamespaces);
                    }
                    else
                    {
                        serializer.Serialize(xmlWritter, data);
                    }
                }

                // This is read only after the XmlWriter's using block has ended, which flushes the
                // writer; reading inside that block could return incomplete text.
                xmlWritterString = txtWriter.ToString();
            }
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(string.Format("Serialize Exception In {0} : ", this), ex);
        }

        // Stays string.Empty if serialization threw, so an empty result marks failure.
        return xmlWritterString;
    }

    /// <summary>
    /// The serialize the data into xml.
    /// </summary>
    /// <param name="data">
    /// The data.
    /// </param>
    /// <param name="filePath">
    /// The file path.
    /// </param>
    /// <param name="stylesheetPath">
    /// The stylesheet path.
    /// </param>
    /// <returns>
    /// The <see cref="bool"/>.
    /// </returns>
    public bool SaveXmlFile<T>(T data, string filePath, string stylesheetPath)
    {
        XmlWriter xmlWritter;

        XmlWriterSettings settings;

        bool isSerializableFile = false;

        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            // StreamWriter with only a path creates the file or overwrites an existing one.
            using (StreamWriter txtWriter = new StreamWriter(filePath))
            {
                settings = new XmlWriterSettings();

                settings.Indent = false;

                settings.NewLineOnAttributes = false;

                settings.CheckCharacters = false;

                using (xmlWritter = XmlWriter.Create(txtWriter, settings))
                {
                    // Written before the root element, so the file begins with an xml-stylesheet
                    // instruction whose href is stylesheetPath exactly as passed. An XSLT-aware
                    // viewer can use it to render the data.
                    xmlWritter.WriteProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"" + stylesheetPath + "\"");

                    serializer.Serialize(xmlWritter, data);

                    xmlWritter.Close();
                }

                txtWriter.Dispose();
            }

            // Set only after both writers have been closed, so true means the whole document
            // reached the file.
            isSerializableFile = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Serialize Exception : ", ex);
        }

        return isSerializableFile;
    }

    /// <summary>
    /// The serialize.
    /// </summary>
    /// <typeparam name="T">
    /// The
    /// <typeparam name="T">T Type</typeparam>.
    /// </typeparam>
    /// <param name="data">
    /// The data.
    /// </param>
    /// <param name="filePath">
    /// The file path.
    /// </param>
    /// <param name="isCompact">
    /// The is Compact.
    /// </param>
    /// <returns>
    /// The <see cref="bool"/>.
    /// </returns>
    public bool SaveXmlFileIndented<T>(T data, string filePath, bool isCompact)
    {
        XmlWriter xmlWritter;

        XmlWriterSettings settings;

        bool isSerializableFile = false;

        try
        {
            string outputFilePath = filePath;

            // Uses the runtime type of data rather than T, so an instance passed as its base type
            // is written as its actual type. A null data throws here, and the method returns
            // false.
            XmlSerializer serializer = new XmlSerializer(data.GetType());

            using (StreamWriter txtWriter = new StreamWriter(outputFilePath))
            {
                settings = new XmlWriterSettings();

                // isCompact switches three settings together. When true, the output is unindented
                // and unchecked. When false, it is indented with each attribute on its own line,
                // and invalid characters throw, which the catch turns into false.
                settings.Indent = !isCompact;

                settings.NewLineOnAttributes = !isCompact;

                settings.CheckCharacters = !isCompact;

                using (xmlWritter = XmlWriter.Create(txtWriter, settings))
                {
                    serializer.Serialize(xmlWritter, data);
                }
            }


            isSerializableFile = true;

        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Serialize Exception : ", ex);
        }

        return isSerializableFile;
    }

    /// <summary>
    /// The deserialize.
    /// </summary>
    /// <typeparam name="T">
    /// The
    /// <typeparam name="T">T Type</typeparam>.
    /// </typeparam>
    /// <param name="data">
    /// The data.
    /// </param>
    /// <param name="filePath">
    /// The file path.
    /// </param>
    /// <returns>
    /// The <see cref="bool"/>.
    /// </returns>
    public bool TryLoadXmlFile<T>(ref T data, string filePath)
    {
        bool lResult = false;

        try
        {
            // A missing file returns false without logging. The path is used exactly as given,
            // with no data-directory lookup or extension, unlike TryLoadXmlFromPath.
            if (!File.Exists(filePath))
            {
                return lResult;
            }
            string objXMLFileName = filePath;

            XmlReaderSettings settings = new XmlReaderSettings();

            settings.CheckCharacters = false;

            using (TextReader sr = new StreamReader(objXMLFileName))
            {
                using (XmlReader reader = XmlReader.Create(sr, settings))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(T));
                    // The cast to T follows the serializer built for typeof(T), so a file whose
                    // root does not match T throws and is logged with its path.
                    data = (T)ser.Deserialize(reader);
                   
                }
            }

            lResult = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(string.Format("Deserialize Exception In {0} : ", filePath), ex);
        }


        return lResult;
    }

    /// <summary>
    /// The deserialize.
    /// </summary>
    /// <typeparam name="T">
    /// The
    /// <typeparam name="T">T Type</typeparam>.
    /// </typeparam>
    /// <param name="data">
    /// The data.
    /// </param>
    /// <param name="fileName">
    /// The file name.
    /// </param>
    /// <returns>
    /// The <see cref="bool"/>.
    /// </returns>
    public bool TryLoadXmlFromPath<T>(ref T data, string fileName)
    {
        string strFullName;

        bool isDeserialzed = false;

        try
        {
            strFullName = fileName;

            // Resolves the name the same way TryLoadDictionary does, but deserializes any T
            // instead of the dictionary wrapper.
            if (!(strFullName.Contains(":")))
            {
                strFullName = Path.Combine(pathHelper.GetAppDataDirectory(), fileName);
            }

            // Add extension if none exists
            if (string.IsNullOrEmpty(Path.GetExtension(strFullName)))
            {
                strFullName += ".xml";
            }

            using (TextReader sr = new StreamReader(strFullName))
            {
                XmlReaderSettings settings = new XmlReaderSettings();

                settings.CheckCharacters = false;

                using (XmlReader reader = XmlReader.Create(sr, settings))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(T));
                    data = (T)ser.Deserialize(reader);
                }
            }

            // data changes only if Deserialize returned; after any exception it keeps the value
            // passed in.
            isDeserialzed = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(String.Format("Deserialize Exception In {0} : ", this), ex);
        }

        return isDeserialzed;
    }

    /// <summary>
    /// De serialize.
    /// </summary>
    /// <typeparam name="T">
    /// The
    /// <typeparam name="T">T Type</typeparam>.
    /// </typeparam>
    /// <param name="data">
    /// The data.
    /// </param>
    /// <param name="filePath">
    /// The file path.
    /// </param>
    /// <returns>
    /// The <see cref="bool"/>.
    /// </returns>
    public bool TryLoadEncryptedBinary<T>(ref T data, string filePath)
    {
        bool lResult = false;

        try
        {
            // Null or empty paths and missing files return false before any cipher is set up.
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            if (!File.Exists(filePath))
            {
                return false;
            }

            using (DESCryptoServiceProvider desCrypto = new DESCryptoServiceProvider())
            {
                // Decrypt Key  
                desCrypto.Key = System.Text.Encoding.ASCII.GetBytes(StringTable.GetString2(1544463070));
                // DES needs an 8-byte key and IV, so the ASCII encoding of the string-table entry
                // must be exactly 8 bytes. Any other length throws on assignment, and the method
                // returns false.
                desCrypto.IV = System.Text.Encoding.ASCII.GetBytes(StringTable.GetString2(1544463070));

                // FileShare.ReadWrite lets other handles keep the file open for reading or writing
                // while it is decrypted here.
                using (Stream mstream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    lock (mstream)
                    {
                        using (CryptoStream cstream = new CryptoStream(mstream, desCrypto.CreateDecryptor(), CryptoStreamMode.Read))
                        {

                            BinaryFormatter serializer;

                            serializer = new BinaryFormatter();

                            // Type resolution during deserialization goes through
                            // ServiceTypeBinder instead of the formatter's default lookup.
                            serializer.Binder = new ServiceTypeBinder();

                            // The decrypted stream is read as one BinaryFormatter object graph and
                            // cast to T. A wrong key, bad padding or a type mismatch throws and is
                            // handled below.
                            data = (T)serializer.Deserialize(cstream);
                        }
                    }

                    mstream.Dispose();
                }

                lResult = true;

                desCrypto.Clear();
            }

        }
        catch (Exception)
        {
            // Unlike the XML loaders, this method does not log failures; the caller sees only
            // false, and data keeps its earlier value.
            lResult = false;
        }

        // Runs after the try completes or throws, but not on the early returns for an empty path
        // or a missing file.
        GC.Collect();

        return lResult;
    }

    /// <summary>
    /// The deserialize.
    /// </summary>
    /// <typeparam name="T">
    /// The
    /// <typeparam name="T">T Type</typeparam>.
    /// </typeparam>
    /// <param name="data">
    /// The data.
    /// </param>
    /// <param name="filePath">
    /// The file path.
    /// </param>
    /// <returns>
    /// The <see cref="bool"/>.
    /// </returns>
    public bool TryReadXmlFile<T>(ref T data, string filePath)
    {
        bool lResult = false;

        try
        {
            // Behaves like TryLoadXmlFile: a missing file returns false silently, and the path is
            // used unchanged.
            if (!File.Exists(filePath))
            {
                return lResult;
            }
            string objXMLFileName = filePath;

            XmlReaderSettings settings = new XmlReaderSettings();

            settings.CheckCharacters = false;

            using (TextReader sr = new StreamReader(objXMLFileName))
            {
                using (XmlReader reader = XmlReader.Create(sr, settings))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(T));
                    data = (T)ser.Deserialize(reader);
                   
                }
            }

            lResult = true;
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError(string.Format("Deserialize Exception In {0} : ", filePath), ex);
        }


        return lResult;
    }

    #endregion
}

public sealed partial class XmlFileStore
{
        /// <summary>
        /// A second save path for dictionaries. It creates a folder under LocalPath if needed,
        /// builds the target path from LocalPath and string-table pieces, and writes the wrapper
        /// with XmlSerializer.
        /// </summary>
        public bool SaveDictionary<TKey, TValue>(SerializableDictionary<TKey, TValue> ser, string filename)
        {
            var result = false;
            try
            {

                var xfilename = filename;

                // The folder named by the string-table entry is created under LocalPath when it
                // does not yet exist, before any write is attempted.
                if (!Directory.Exists(Path.Combine(pathHelper.LocalPath(), StringTable.GetString2(1544443604))))
                {
                    Directory.CreateDirectory(Path.Combine(pathHelper.LocalPath(), StringTable.GetString2(1544443604)));
                }

                // Names containing the string-table marker are used as given. Other names are
                // formatted through a string-table pattern and combined with LocalPath.
                if (!xfilename.Contains(StringTable.GetString2(1544442990)))
                {
                    xfilename = Path.Combine(pathHelper.LocalPath(), string.Format(StringTable.GetString2(1544432675), filename));
                }

                if (string.IsNullOrEmpty(Path.GetExtension(xfilename)))
                {
                    // Appended only when the resolved name has no extension.
                    xfilename += StringTable.GetString2(1544444230);
                }
                // Sends the resolved path to any attached trace listeners.
                Trace.WriteLine(xfilename);
                var x2 = new XmlSerializer(typeof(SerializableDictionary<TKey, TValue>));
                // Creates the file or overwrites an existing one; nothing is appended.
                TextWriter writer = new StreamWriter(xfilename);
                x2.Serialize(writer, ser);
                writer.Close();
                writer.Dispose();
                result = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format(StringTable.GetString2(1544461693), this), ex);
            }
            return result;
        }

        /// <summary>
        /// Writes any T as compact XML. Names without the string-table marker go directly under
        /// LocalPath, an extension is appended when missing, and no directory is created first.
        /// </summary>
        public bool SaveObject<T>(T ser, string filename)
        {
            var result = false;
            try
            {


                var xfilename = filename;

                if (!xfilename.Contains(StringTable.GetString2(1544442990)))
                {
                    xfilename = Path.Combine(pathHelper.LocalPath(), filename);
                }

                if (string.IsNullOrEmpty(Path.GetExtension(xfilename)))
                {
                    xfilename += StringTable.GetString2(1544444230);
                }

                Trace.WriteLine(xfilename);
                var x2 = new XmlSerializer(typeof(T));
                using (var writer = new StreamWriter(xfilename))
                {
                    // Indenting and attribute line breaks are off, so the whole document is
                    // written on one line.
                    using (var xw = XmlWriter.Create(writer, new XmlWriterSettings {Indent = false, NewLineOnAttributes = false}))
                    {
                        x2.Serialize(xw, ser);
                    }
                }

                result = true;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError(string.Format(StringTable.GetString2(1544461777), this), ex);
            }
            // False means path resolution, file creation or serialization threw, and the error was
            // logged.
            return result;
        }


 
}
