/*
 * Looks up a password manager under one fixed Software key in the 32-bit registry view. It can
 * report the manager's state into an IdentityProtectionInfo, or launch its executable and fall
 * back to a product page. ReadRegistryValue is the read path that GetIdentityProtection and
 * OpenPasswordManager share. Every method catches any exception and logs its message rather than
 * throwing.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

public static class PasswordManagerHelper
{
    private static bool IsProductInstalled()
    {
        // Stays false when the lookup throws, so a failed registry access reads the same as an
        // absent product.
        bool result = false;
        try
        {
            string extension = "Software\\" + "AdvancedPasswordManager" + "\\" + "Advanced PasswordManager";
            result = RegistryAccess.eqc(RegistryAccess.eqa, extension, RegistryAccess.RegistryView.KEY_WOW64_32KEY);
        }
        catch (Exception exception)
        {
            RegionCatalog.Logger.LogInfo("cUIManageOtherTabs|CheckIsProductExist|", exception.Message);
        }
        return result;
    }

    public static IdentityProtectionInfo GetIdentityProtection()
    {
        // Stays null only if the constructor itself throws; any later failure returns the object
        // as filled so far.
        IdentityProtectionInfo info = null;
        try
        {
            info = new IdentityProtectionInfo();
            if (PasswordManagerHelper.IsProductInstalled())
            {
                string text = "Software\\" + "AdvancedPasswordManager" + "\\" + "Advanced PasswordManager";
                // Convert.ToInt32 throws on text it cannot parse, and the catch then returns info
                // without the second value set.
                info.bup(Convert.ToInt32(PasswordManagerHelper.ReadRegistryValue(text, "")));
                info.bup(PasswordManagerHelper.ConvertApmDate(PasswordManagerHelper.ReadRegistryValue(text, "")));
            }
            else
            {
                // Zero and an empty string are set so that an absent product still yields a
                // populated object.
                info.bup(0);
                info.bup(string.Empty);
            }
        }
        catch (Exception exception)
        {
            RegionCatalog.Logger.LogInfo("cUIManageOtherTabs|ManageIdentityProtection|", exception.Message);
        }
        return info;
    }

    public static string ReadRegistryValue(string keyPath, string valueName)
    {
        // Any exception leaves this empty default, which OpenPasswordManager treats as no stored
        // location.
        string result = string.Empty;
        try
        {
            result = RegistryAccess.eqc(RegistryAccess.eqa, keyPath, RegistryAccess.RegistryView.KEY_WOW64_32KEY, valueName);
        }
        catch (Exception exception)
        {
            RegionCatalog.Logger.LogInfo("cUIManageOtherTabs|GetReistryValue|", exception.Message);
        }
        return result;
    }

    public static void OpenPasswordManager()
    {
        try
        {
            string extension = "Software\\" + "AdvancedPasswordManager" + "\\" + "Advanced PasswordManager";
            string text = PasswordManagerHelper.ReadRegistryValue(extension, "");
            if (string.IsNullOrEmpty(text))
            {
                LegalDocuments.OpenProductPage("", TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown, ResultKind.Unknown);
            }
            else
            {
                // The stored value is used as a folder, and the executable is started only if that
                // file exists there.
                string text2 = Path.Combine(text, "apmui.exe");
                if (File.Exists(text2))
                {
                    Process.Start(text2);
                }
                else
                {
                    LegalDocuments.OpenProductPage("", TotalSecurityEngine.Base.cEnums.DiscountLevel.Unknown, ResultKind.Unknown);
                }
            }
        }
        catch (Exception exception)
        {
            RegionCatalog.Logger.LogInfo("cUIManageOtherTabs|OpenAPM|", exception.Message);
        }
    }

    public static string ConvertApmDate(string date)
    {
        string result = string.Empty;
        try
        {
            // TryParse overwrites value with DateTime.MinValue when parsing fails, so bad or empty
            // input returns MinValue's text, not the current time.
            DateTime value = DateTime.Now;
            // A new DateTimeFormatInfo is culture-invariant, so parsing follows its month/day/year
            // short pattern whatever the machine culture, while ToString formats in the current
            // culture.
            DateTimeFormatInfo dateTimeFormatInfo = new DateTimeFormatInfo();
            dateTimeFormatInfo.ShortDatePattern = "M/d/yyyy";
            DateTime.TryParse(date, dateTimeFormatInfo, DateTimeStyles.AdjustToUniversal, out value);
            result = value.ToString();
        }
        catch (Exception exception)
        {
            RegionCatalog.Logger.LogInfo("cUIManageOtherTabs|ConvertAPMDate|", exception.Message);
        }
        return result;
    }
}
