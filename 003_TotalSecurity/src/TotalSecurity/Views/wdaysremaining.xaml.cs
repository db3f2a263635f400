/*
 * Code-behind for the days-remaining window: it loads the XAML layout and lets the user drag the
 * window by its header grid.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Windows.Input;
using TotalSecurity.Views;


namespace TotalSecurity.Views
{
    public sealed partial class DaysRemainingWindow : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DaysRemainingWindow()
        {
            try
            {
                InitializeComponent();
                HeaderGrid.MouseLeftButtonDown += HeaderGrid_MouseLeftButtonDown;
            }
            catch (Exception ex) { RegionCatalog.Logger.LogError("wDaysRemaining|wDaysRemaining|", ex); }
        }
        /// <summary>
        /// DragMove works only while the left mouse button is held, which this event ensures; any
        /// exception it throws is logged here instead of escaping.
        /// </summary>
        private void HeaderGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try { DragMove(); }
            catch (Exception ex) { RegionCatalog.Logger.LogError("wDaysRemaining|grdHeader_MouseLeftButtonDown|", ex); }
        }
    }
}
