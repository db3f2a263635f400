/*
 * Resolves display strings from RegionCatalog.resourceData and fills in placeholders for product
 * name, support phone and support email, whose token text comes from StringTable. ResolveString
 * does the substitution; on a missing key it writes a trace message and returns a fixed
 * StringTable string. GetStringOrEmpty returns the stored text as it is, or empty.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;

    public sealed partial class CacheLoader
    {
        
        public  static string ResolveString(string key)
        {
            // This key is answered directly by RegionCatalog.GetProductName() without looking up
            // resourceData.
            if (key == StringTable.GetString2(1544449386))
            {
                return RegionCatalog.GetProductName();
            }
            else if (RegionCatalog.resourceData.ContainsKey(key))
            {
                var value = RegionCatalog.resourceData[key];
                // Each token is replaced in turn, so one value can hold several placeholders. The
                // product token here is the same StringTable entry that is compared with key
                // above.
                if (value.Contains(StringTable.GetString2(1544449213)))
                {
                    value = value.Replace(StringTable.GetString2(1544449213), RegionCatalog.GetSupportPhoneNumber());
                }
                if (value.Contains(StringTable.GetString2(1544449386)))
                {
                    value = value.Replace(StringTable.GetString2(1544449386), RegionCatalog.GetProductName());
                }
                if (value.Contains(StringTable.GetString2(1544449400)))
                {
                    value = value.Replace(StringTable.GetString2(1544449400), RegionCatalog.GetSupportEmail());
                }
                if (value.Contains(StringTable.GetString2(1544449425)))
                {
                    // This second token also maps to the support email, so either form in stored
                    // text gives the same result.
                    value = value.Replace(StringTable.GetString2(1544449425), RegionCatalog.GetSupportEmail());
                }
                return value.Trim();
            }
            else
            {
                Trace.WriteLine(StringTable.GetString2(1544449455) + key);
                return StringTable.GetString2(1544449478);
            }
        }

        /// <summary>
        /// Unlike ResolveString, this does no substitution or trimming, and a missing key returns
        /// an empty string without writing a trace message.
        /// </summary>
        private static string GetStringOrEmpty(string key)
        {
            var str = string.Empty;
            try
            {
                if (RegionCatalog.resourceData.ContainsKey(key))
                {
                    str = RegionCatalog.resourceData[key];
                }
            }
            catch (Exception)
            {
                
                // Only an exception is traced, and it uses the same message prefix as the
                // missing-key path in ResolveString.
                Trace.WriteLine(StringTable.GetString2(1544449455) + key);
            
}
            return str;
        }
        
 }
