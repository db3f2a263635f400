using System.Windows;
using System.Windows.Controls;

namespace TotalSecurity.Views
{
    /// <summary>
    /// The main window's action center screen; its view model is ActionCenterViewModel.
    /// </summary>
    public partial class ActionCenterControl : UserControl
    {
        public ActionCenterControl()
        {
            this.InitializeComponent();
        }

        /// <summary>Aligns the action center's items; any value other than Left or Right centres them.</summary>
        public void SetItemAlignment(ProtectionEnums.ItemAlignment alignment)
        {
            this.LayoutRoot.HorizontalAlignment = alignment == ProtectionEnums.ItemAlignment.Left ? HorizontalAlignment.Left : alignment == ProtectionEnums.ItemAlignment.Right ? HorizontalAlignment.Right : HorizontalAlignment.Center;
        }
    }
}
