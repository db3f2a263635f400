/*
 * Code-behind for the after-update window; its constructor only calls InitializeComponent, which
 * loads the XAML layout and its named elements.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TotalSecurity.Views
{
    /// <summary>
    /// Interaction logic for wafterupdate.xaml
    /// </summary>
    public sealed partial class AfterUpdateWindow : Window, System.Windows.Markup.IComponentConnector
    {
        public AfterUpdateWindow()
        {
            InitializeComponent();
        }
    }
}
