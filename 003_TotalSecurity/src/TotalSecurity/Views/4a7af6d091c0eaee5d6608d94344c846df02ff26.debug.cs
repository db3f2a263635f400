/*
 * Holds one connection ID with a bindable list of ConnectionInfo items and an expanded flag that
 * starts true; each setter stores its value, then raises a change notice named after the property.
 */
namespace TotalSecurity.Views
{
    public sealed class ConnectionNode : TotalSecurityEngine.Data.PropertyChanges
    {
        private System.Collections.ObjectModel.ObservableCollection<ConnectionInfo> connections;
        private string connectionId;
        private bool isExpanded = true;
        public ConnectionNode(string e)
        {
            ConnectionID = e;
            // Replacing the list raises "lstConnection", but adding items to it raises only the
            // collection's own events.
            connections = new System.Collections.ObjectModel.ObservableCollection<ConnectionInfo>();
        }
        public System.Collections.ObjectModel.ObservableCollection<ConnectionInfo> lstConnection
        {
            get
            {
                return connections;
            }
            set
            {
                connections = value;
                OnPropertyChanged("lstConnection");
            }
        }
        public string ConnectionID
        {
            get
            {
                return connectionId;
            }
            set
            {
                connectionId = value;
                // The notice string must match the property name exactly, or bound views won't
                // refresh.
                OnPropertyChanged("ConnectionID");
            }
        }
        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }
    }
}
