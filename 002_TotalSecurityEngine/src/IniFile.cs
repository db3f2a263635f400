using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Reads an INI file: its section names, and each section's key=value lines.
/// </summary>
public sealed class IniFile
{
    private readonly string path;

    public IniFile(string path)
    {
        this.path = path;
    }

    /// <summary>The section names, in file order.</summary>
    public List<string> GetSectionNames()
    {
        List<string> sections = new List<string>();
        foreach (string line in File.ReadAllLines(this.path))
        {
            string text = line.Trim();
            if (text.StartsWith("[") && text.EndsWith("]"))
                sections.Add(text.Substring(1, text.Length - 2));
        }
        return sections;
    }

    /// <summary>The key=value lines of one section, in file order.</summary>
    public List<KeyValuePair<string, string>> GetSectionValues(string section)
    {
        List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
        bool inSection = false;
        foreach (string line in File.ReadAllLines(this.path))
        {
            string text = line.Trim();
            if (text.StartsWith("[") && text.EndsWith("]"))
                inSection = string.Equals(text.Substring(1, text.Length - 2), section, StringComparison.OrdinalIgnoreCase);
            else if (inSection && text.Contains("=") && !text.StartsWith(";"))
                values.Add(new KeyValuePair<string, string>(text.Substring(0, text.IndexOf('=')).Trim(), text.Substring(text.IndexOf('=') + 1).Trim()));
        }
        return values;
    }
}
