/*
 * Code-behind for the after-clean window; its constructor only calls InitializeComponent, which
 * loads the XAML layout and its named elements.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TotalSecurity.Views
{
    /// <summary>
    /// Interaction logic for wafterclean.xaml
    /// </summary>
    public sealed partial class AfterCleanWindow : Window, System.Windows.Markup.IComponentConnector
    {
        public AfterCleanWindow()
        {
            InitializeComponent();
        }
    }
}
