using System;
using System.Collections.Generic;
using System.Linq;
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Base.StartupManager;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The threats the screens remove: the startup items the engine's startup manager lists, one
    /// per Uid (the item's Name).
    /// </summary>
    public sealed class ScanResultModel
    {
        StartupManager2 startupManager;

        /// <summary>Reads the startup items again.</summary>
        public cEnums.eErrorCodes Initialize()
        {
            try
            {
                startupManager = new StartupManager2(true);
                startupManager.LoadStartupDetails(false);
                return cEnums.eErrorCodes.SUCCESS;
            }
            catch (Exception ex)
            {
                RegionCatalog.Logger.LogError("ScanResultModel|Initialize|", ex);
                return cEnums.eErrorCodes.FAILED;
            }
        }

        /// <summary>Removes the startup entry of the threat; false when no item has its Uid.</summary>
        public bool RemoveThreat(cThreatInfo threat)
        {
            cStartupItem item = startupManager.startupItems.FirstOrDefault(x => x.ThreatInfo.Uid == threat.Uid);
            return startupManager.CleanStartupItem(item);
        }

        /// <summary>The threats with this Uid still in the startup items, read again.</summary>
        public List<cThreatInfo> GetThreats(string uid)
        {
            startupManager.LoadStartupDetails(false);
            return startupManager.startupItems.Where(x => x.ThreatInfo.Uid == uid).Select(x => x.ThreatInfo).ToList();
        }
    }
}
