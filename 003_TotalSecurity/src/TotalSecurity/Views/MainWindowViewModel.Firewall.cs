using System.Linq;

namespace TotalSecurity.Views
{
	public sealed partial class MainWindowViewModel
	{
		/// <summary>The firewall details window open from the main window (network connections, application setting).</summary>
		public FirewallDetailsScreen FirewallDetails { get; set; }

		/// <summary>
		/// A connection the firewall reports (NotificationService): listed under its application,
		/// one ConnectionNode per connection id, then handed to the registered handlers.
		/// </summary>
		public void AddNetworkConnection(ConnectionInfo connection)
		{
			AppEntry app = this.lstNetworkConnectionName.FirstOrDefault(e => e.AppName == connection.ImagePath);
			if (app == null)
			{
				app = new AppEntry(connection.ImagePath);
				this.lstNetworkConnectionName.Add(app);
			}
			ConnectionNode node = new ConnectionNode(connection.ConnectionId.ToString());
			node.lstConnection.Add(connection);
			app.Positions.Add(node);
			this.SendAppStatusResponse(connection);
		}

		/// <summary>The connection ended: its node goes, then applications left with none.</summary>
		public void RemoveNetworkConnection(ulong connectionId)
		{
			string id = connectionId.ToString();
			foreach (AppEntry app in this.lstNetworkConnectionName)
			{
				foreach (ConnectionNode node in app.Positions.Where(n => n.ConnectionID == id).ToList())
				{
					app.Positions.Remove(node);
				}
			}
			this.CloseTcpStatusResponse(connectionId);
			this.ClearEmptyFields();
		}
	}
}
