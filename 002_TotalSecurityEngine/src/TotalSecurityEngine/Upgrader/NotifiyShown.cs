/*
 * Tracks how one Notifier has been displayed: when it was last shown, how many times, when it may
 * show next and whether it was dismissed. Each value sits in a private field that is reached only
 * through a Get/Set method pair. The setters store values without any checks, so the caller owns
 * every rule about counting and scheduling. Serializable marks the class for field-based runtime
 * serialization, which stores all five fields as they are.
 */
namespace TotalSecurityEngine.Upgrader
{
    [global::System.Serializable]
    public sealed class NotifiyShown
    {
        private Notifier notifier;

        /// <summary>
        /// Holds DateTime.MinValue, the default DateTime, until SetLastShownDate is called; nothing
        /// keeps it earlier than nextShowDate.
        /// </summary>
        private global::System.DateTime lastShownDate;

        /// <summary>
        /// Starts at 0; SetShownCount stores any int, negative values included.
        /// </summary>
        private int shownCount;

        private global::System.DateTime nextShowDate;

        private bool dismissed;

        public NotifiyShown()
            : base()
        {
        }

        public TotalSecurityEngine.Upgrader.Notifier GetNotifier()
        {
            TotalSecurityEngine.Upgrader.Notifier result = notifier;
            return result;
        }

        public void SetNotifier(TotalSecurityEngine.Upgrader.Notifier value)
        {
            notifier = value;
        }

        public global::System.DateTime GetLastShownDate()
        {
            global::System.DateTime result = lastShownDate;
            return result;
        }

        public void SetLastShownDate(global::System.DateTime value)
        {
            lastShownDate = value;
        }

        public int GetShownCount()
        {
            int result = shownCount;
            return result;
        }

        public void SetShownCount(int value)
        {
            shownCount = value;
        }

        public global::System.DateTime GetNextShowDate()
        {
            global::System.DateTime result = nextShowDate;
            return result;
        }

        public void SetNextShowDate(global::System.DateTime value)
        {
            nextShowDate = value;
        }

        public bool GetDismissed()
        {
            bool result = dismissed;
            return result;
        }

        public void SetDismissed(bool value)
        {
            dismissed = value;
        }
    }
}
