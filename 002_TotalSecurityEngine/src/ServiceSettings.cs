/*
 * Holds plain settings values behind Get/Set method pairs, plus three auto-properties for a
 * language's display names and flag image. No setter checks or changes its value, and the
 * constructor does nothing. Values never set therefore read as null, zero, false or the
 * LanguageCode default.
 */
using System.Xml.Serialization;

using static TotalSecurityEngine.Base.cEnumsAll;

/// <summary>
/// Holds a set of settings values.
/// </summary>
public sealed class ServiceSettings
{
    private string title;
    private string description;
    private string category;
    private string version;
    private string author;
    private string vendor;
    private int priority;
    private int retryCount;
    /// <summary>
    /// Typed by the LanguageCode enum, which the using static of cEnumsAll brings into scope. Until
    /// SetKind runs, it holds that enum's zero value.
    /// </summary>
    private LanguageCode kind;
    private bool enabled;
    private bool visible;
    private string path;
    private string label;

    #region Constructor

    /// <summary>
    /// Defining default Constructor.
    /// </summary>
    public ServiceSettings()
    {
    }
    #endregion

    #region Properties

    /// <summary>
    /// Each getter copies the field into a local and returns it, so a getter returns exactly what
    /// the last setter stored.
    /// </summary>
    public string GetTitle()
    {
        string value = title;
        return value;
    }

    public void SetTitle(string value)
    {
        title = value;
    }

    public string GetDescription()
    {
        string value = description;
        return value;
    }

    public void SetDescription(string value)
    {
        description = value;
    }

    public string GetCategory()
    {
        string value = category;
        return value;
    }

    public void SetCategory(string value)
    {
        category = value;
    }

    public string GetVersion()
    {
        string value = version;
        return value;
    }

    public void SetVersion(string value)
    {
        version = value;
    }

    public string GetAuthor()
    {
        string value = author;
        return value;
    }

    public void SetAuthor(string value)
    {
        author = value;
    }

    public string GetVendor()
    {
        string value = vendor;
        return value;
    }

    public void SetVendor(string value)
    {
        vendor = value;
    }

    public int GetPriority()
    {
        int value = priority;
        return value;
    }

    public void SetPriority(int value)
    {
        priority = value;
    }

    /// <summary>
    /// Any int is accepted here, including zero or negative counts.
    /// </summary>
    public int GetRetryCount()
    {
        int value = retryCount;
        return value;
    }

    public void SetRetryCount(int value)
    {
        retryCount = value;
    }

    public LanguageCode GetKind()
    {
        LanguageCode value = kind;
        return value;
    }

    public void SetKind(LanguageCode value)
    {
        kind = value;
    }

    public bool IsEnabled()
    {
        bool value = enabled;
        return value;
    }

    public void SetEnabled(bool value)
    {
        enabled = value;
    }

    public bool IsVisible()
    {
        bool value = visible;
        return value;
    }

    public void SetVisible(bool value)
    {
        visible = value;
    }

    public string GetPath()
    {
        string value = path;
        return value;
    }

    public void SetPath(string value)
    {
        path = value;
    }

    public string GetLabel()
    {
        string value = label;
        return value;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    /// <summary>The language's names and flag image as the UI's language list shows them.</summary>
    public string Name { get; set; }

    /// <summary>
    /// Like Name, these are auto-properties. A serializer that reads public properties, such as
    /// XmlSerializer, sees only these three, because every other value sits in a private field
    /// reached through methods.
    /// </summary>
    public string FullName { get; set; }

    public string FlagImagePath { get; set; }

    #endregion
}
