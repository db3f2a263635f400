/*
 * Base enums whose members carry attribute text: DisplayText labels for actions taken, and
 * resource title keys for registration states.
 */
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;

namespace TotalSecurityEngine.Base
{
    #region eActionTakenType

    /// <summary>
    /// The TypeConverter lets bound UI show a member's label instead of its name.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum eActionTakenType : int
    {
        [DisplayText("Move to Quarantine")]MOVETOQUARANTINE,
        [DisplayText("Add to Exclusion")]EXCLUSION,
    
    }

    #endregion

    public enum eRegStats
    {
        /// <summary>
        /// Values start at 1, so a default value of 0 matches no named state.
        /// </summary>
        [TitleKey("IDS_TRIAL_VERSION")]Trial = 1,
        [TitleKey("IDS_REGISTERD")]Registered = 2,
        [TitleKey("IDS_TRIALEXPIRED")]TrialExpired = 3,
        [TitleKey("IDS_SUBSCRIPTIONEXPIRED")]SubscriptionExpired = 4,
    }
}
