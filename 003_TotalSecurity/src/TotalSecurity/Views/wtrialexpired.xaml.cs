/*
 * Code-behind for the trial-expired window; the constructor just loads the layout defined in XAML,
 * with no further logic here.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using Microsoft.Win32;
using TotalSecurity.Views;


namespace TotalSecurity.Views
{
    public sealed partial class TrialExpiredWindow : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TrialExpiredWindow()
        {
            InitializeComponent();
        }
       
    
    }
}
