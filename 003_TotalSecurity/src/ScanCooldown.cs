/*
 * Reports whether the last scan happened within the past 24 hours. When the premium flag is set,
 * that check only counts if the registration status reads Registered; otherwise the result is
 * false.
 */
using System;

public class ScanCooldown
    {
        public TotalSecurityEngine.Settings.cLastScanSettings LastScanSettings;
        private DateTime lastScanTime = DateTime.MinValue;

        public ScanCooldown()
        {
        }

        public bool WithinCooldown(bool bPremiumSubscribed)
        {
            if (bPremiumSubscribed)
            {
                if (RegionCatalog.Registration.GetDetails().GetRegStatus() == TotalSecurityEngine.Base.eRegStats.Registered)
                {
                    DateTime now = DateTime.Now;
                    TimeSpan timeSpan = now.Subtract(lastScanTime);
                    double totalHours = timeSpan.TotalHours;
                    // The bound is inclusive, so exactly 24.0 hours still returns true. While
                    // lastScanTime holds its DateTime.MinValue start, the elapsed hours are huge
                    // and the result is false.
                    if (totalHours <= 24.0)
                        return true;
                }
            }
            else
            {
                DateTime now = DateTime.Now;
                TimeSpan timeSpan = now.Subtract(lastScanTime);
                double totalHours = timeSpan.TotalHours;
                if (totalHours <= 24.0)
                    return true;
        }
        return false;
    }
}
