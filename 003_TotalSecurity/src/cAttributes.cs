using Microsoft.Win32;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceProcess;

/// <summary>
/// Attribute used to provide a description for enumerated item values
/// </summary>
internal sealed class LabelAttribute2 : Attribute
{
    string szDescription;

    public LabelAttribute2(string szDescription)
    {
        this.szDescription = szDescription;
    }
    public string GetDescription()
    {
        return szDescription;
    }
}
/// <summary>Provides helper functions that retrieve the Product Guid and Product Name.</summary>
public static class AssemblyInfoHelper
{
    /// <summary>Returns the product Guid from the GuidAttribute in the entry assembly.</summary>
    /// <returns>A string value representing the product Guid.</returns>
    public static string GetAssemblyGuid()
    {
        // GetEntryAssembly returns null when the process was started from unmanaged code; this
        // method assumes a managed entry assembly.
        object[] guidAttr = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(GuidAttribute), false);
        if (guidAttr.Length == 0)
        {
            // Without a GuidAttribute the result is an empty string, not null.
            return String.Empty;
        }
        return ((GuidAttribute)guidAttr[0]).Value;
    }
    /// <summary>Returns the Product Name from the AssemblyTitleAttribute set in AssemblyInfo.cs. If not defined, the entry assembly's file name without extension will be returned.</summary>
    /// <returns>The product name as defined in AssemblyInfo.cs.</returns>
    public static string GetAssemblyTitle()
    {
        object[] titleAttr = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
        if (titleAttr.Length > 0)
        {
            AssemblyTitleAttribute title = (AssemblyTitleAttribute)titleAttr[0];
            // An empty title falls back to the file name.
            if (title.Title != "")
            {
                return title.Title;
            }
        }
        return System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetEntryAssembly().CodeBase);
    }
}
