/*
 * Code-behind for the tray notifier window; it only loads the XAML-defined content and adds no
 * behaviour of its own.
 */
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Threading;
using TotalSecurity.Views;
using Microsoft.Win32;

namespace TotalSecurity.Views
{
    public sealed partial class TrayNotifierWindow : Window
    {
        public TrayNotifierWindow()
        {
            InitializeComponent();
        }
    }
}
