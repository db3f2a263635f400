/*
 * Builds a list of countries and regions, with one RegionInfo for each specific .NET culture,
 * sorted by English name. Several cultures can name the same region, as en-US and es-US both give
 * US, so the list can hold duplicates.
 */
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

    public static partial class RegionCatalog
    {
        public static List<RegionInfo> GetSortedRegions()
        {
            List<RegionInfo> countries = null;
            try
            {
                countries = new List<RegionInfo>();
                CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
                foreach (CultureInfo ci in cultures)
                {
                    try
                    {
                        // A culture whose LCID cannot produce a RegionInfo throws here, and the
                        // loop goes on to the next culture.
                        countries.Add(new RegionInfo(ci.LCID));
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }

                }
                // A culture whose RegionInfo cannot be created is logged and skipped; the catch
                // below returns the partly filled list unsorted only on other failures.
                return countries.OrderBy(i => i.EnglishName).ToList();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return countries;
            }
            finally
            {
                // The return value is already computed when this runs, so clearing the local does
                // not change what the caller receives.
                countries = null;
            }
        }                          
}
