/// <summary>
/// The firewall service's hidden strings. Their table is not part of this source, and nothing here
/// decodes one: each id reads back as its own number, so that the code around it still runs.
/// </summary>
public static class StringTable
{
    public static string GetString2(int id)
    {
        return id.ToString();
    }
}
