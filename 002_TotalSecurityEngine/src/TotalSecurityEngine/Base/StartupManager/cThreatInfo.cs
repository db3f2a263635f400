namespace TotalSecurityEngine.Base.StartupManager
{
    using System;

    /// <summary>
    /// The threat a startup item stands for in the startup manager: Uid is the item's Name, the
    /// key the startup manager keeps one item per.
    /// </summary>
    [Serializable]
    public struct cThreatInfo
    {
        public string Uid { get; set; }
    }
}
