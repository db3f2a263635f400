namespace TotalSecurityEngine.WebBase
{
    /// <summary>
    /// What the extension scan found for one browser.
    /// </summary>
    public sealed class cWebItem
    {
        /// <summary>Whether the browser's extension needs the user's action.</summary>
        public bool IsIssue { get; set; }
    }
}
