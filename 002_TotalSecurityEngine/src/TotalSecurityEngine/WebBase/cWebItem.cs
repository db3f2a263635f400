namespace TotalSecurityEngine.WebBase
{
    /// <summary>
    /// What the extension scan found for one browser.
    /// </summary>
    [System.Serializable]
    public sealed class cWebItem
    {
        /// <summary>Whether the browser's extension needs the user's action.</summary>
        public bool IsIssue { get; set; }

        /// <summary>The browser.</summary>
        public eBrowserType ExtensionType { get; set; }

        /// <summary>Whether the browser itself is installed.</summary>
        public bool BrowserStatus { get; set; }

        /// <summary>State of the extension in that browser.</summary>
        public eExtensionStatus Status { get; set; }

        /// <summary>Text of the browser's action button.</summary>
        public string BtnStatus { get; set; }
    }
}
