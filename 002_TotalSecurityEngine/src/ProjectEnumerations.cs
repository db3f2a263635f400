/*
 * Holds seven static string-to-int dictionaries and two int-backed enums, one for update outcomes
 * and one for content filter flag values.
 */
using System.Collections.Generic;


internal sealed class LookupTables
{
    /// <summary>
    /// Static fields start null, and nothing here creates the dictionaries, so they must be
    /// assigned before any lookup.
    /// </summary>
    internal static Dictionary<string, int> LookupTable1;
    internal static Dictionary<string, int> LookupTable2;
    internal static Dictionary<string, int> LookupTable3;
    internal static Dictionary<string, int> LookupTable4;
    internal static Dictionary<string, int> LookupTable5;
    internal static Dictionary<string, int> LookupTable6;
    internal static Dictionary<string, int> LookupTable7;
}

public enum UpdateResult : int
{
    /// <summary>
    /// Values start at 1, so default(UpdateResult), which is 0, matches no named member.
    /// </summary>
    Success = 1,
    Error = 2,
    NoInternet = 3,
}

internal enum ContentFilterFlag : int
{
    CFP_FILTER_SSL = 0,
    CFP_FILTER_RAW = 1,
    CFP_HTML_STOP_WORD = 2,
    CFP_URL_STOP_WORD = 3,
    CFP_BLOCK_PAGE = 4,
    CFP_SKIP_DOMAIN = 5,
    CFP_BLOCK_IMAGES = 6,
    CFP_BLOCK_FLV = 7,
    CFP_BLOCK_ADDRESS = 8,
    CFP_MAIL_PREFIX = 9,
    CFP_BLOCK_ICQ_UIN = 10,
    CFP_BLOCK_ICQ_STRING = 11,
    CFP_BLOCK_ICQ_FILE_TRANSFERS = 12,
}
