using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using TotalSecurityEngine.Utility;
using Microsoft.Win32;
using System.Diagnostics;

    public static class RegionCatalog
    {
        /// <summary>
        /// Builds one RegionInfo per specific culture, sorted by English name; regions shared by
        /// several cultures appear more than once.
        /// </summary>
        public static List<RegionInfo> GetSortedRegions()
        {
            List<RegionInfo> countries = null;
            try
            {
                countries = new List<RegionInfo>();
                CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
                foreach (RegionInfo country in cultures.Select(ci => new RegionInfo(ci.LCID)))
                {
                    try
                    {
                        countries.Add(country);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }

                }
                // If creating a RegionInfo throws during the loop, the catch below returns the
                // partly filled list unsorted.
                return countries.OrderBy(i => i.EnglishName).ToList();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return countries;
            }
            finally
            {
                // Clearing the local in finally does not change the value already returned.
                countries = null;
            }
        }                          
}

public sealed partial class XmlFileStore
{
        /// <summary>
        /// Returns false and logs on any failure instead of throwing, so callers must check the
        /// result.
        /// </summary>
        public bool SaveDictionary<TKey, TValue>(SerializableDictionary<TKey, TValue> ser, string filename)
        {
            var result = false;
            try
            {

                var xfilename = filename;

                if (!Directory.Exists(Path.Combine(pathHelper.LocalPath(), StringTable.GetString2(1544443604))))
                {
                    Directory.CreateDirectory(Path.Combine(pathHelper.LocalPath(), StringTable.GetString2(1544443604)));
                }

                // Names without the marked text are placed under the local path, formatted into a
                // fixed pattern; others are used as given.
                if (!xfilename.Contains(StringTable.GetString2(1544442990)))
                {
                    xfilename = Path.Combine(pathHelper.LocalPath(), string.Format(StringTable.GetString2(1544432675), filename));
                }

                // A default extension is appended only when the name has none.
                if (string.IsNullOrEmpty(Path.GetExtension(xfilename)))
                {
                    xfilename += StringTable.GetString2(1544444230);
                }
                Trace.WriteLine(xfilename);
                var x2 = new XmlSerializer(typeof(SerializableDictionary<TKey, TValue>));
                // The writer is closed only on success; if serialization throws, it is not
                // disposed here and the file can stay open.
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

        public bool SaveObject<T>(T ser, string filename)
        {
            var result = false;
            try
            {


                var xfilename = filename;

                // Unlike SaveDictionary, this does not create the subfolder or apply the name
                // pattern, so the target folder must already exist.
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
                    // Writing without indentation or attribute line breaks keeps the output
                    // compact; the nested usings close both writers even when serialization
                    // throws.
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
            return result;
        }


 
}
