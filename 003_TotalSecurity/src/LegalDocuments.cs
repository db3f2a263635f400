using System.Diagnostics;
using TotalSecurityEngine.Base;

/// <summary>
/// The web pages the UI opens in the browser (licence documents, money-back and cancel policies,
/// plans), the notifier windows (Notifications) and the short display texts of the scan lists.
/// The pages' own links are not in the sources: each is a path under the product's web service
/// (registry value serviceurl, RegionCatalog.GetServiceUrl), as AppHost's other pages are.
/// </summary>
public static class LegalDocuments
{
    public static readonly NotificationManager Notifications = new NotificationManager();

    public static void OpenEula()
    {
        OpenPage("eula");
    }

    public static void OpenPrivacyPolicy()
    {
        OpenPage("privacy");
    }

    public static void OpenUninstallInstructions()
    {
        OpenPage("uninstall");
    }

    public static void OpenCancelPolicy(string source, cEnums.DiscountLevel discount, ResultKind result)
    {
        OpenPage("cancelpolicy");
    }

    public static void OpenMoneyBackGuarantee(string source, cEnums.DiscountLevel discount, ResultKind result)
    {
        OpenPage("moneyback");
    }

    /// <summary>The plans page (the Personal and Corporate plans).</summary>
    public static void OpenPlanPage(string source, cEnums.DiscountLevel discount, ResultKind result)
    {
        OpenPage("plans");
    }

    /// <summary>The product page the Team plan and a missing password manager lead to.</summary>
    public static void OpenProductPage(string source, cEnums.DiscountLevel discount, ResultKind result)
    {
        OpenPage("product");
    }

    private static void OpenPage(string path)
    {
        Process.Start(RegionCatalog.GetServiceUrl() + path);
    }

    /// <summary>The text cut to its first maxLength characters.</summary>
    public static string TrimText(string text, int maxLength)
    {
        if (string.IsNullOrEmpty(text) || text.Length <= maxLength)
        {
            return text;
        }
        return text.Substring(0, maxLength);
    }
}
