/*
 * Confirmation window that loads its markup in the constructor; the static isFirstLoad starts
 * false and, not being readonly, can be changed elsewhere in the assembly.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace TotalSecurity.Views
{
	public sealed partial class RestoreConfirmWindow : Window, IComponentConnector
	{
		static RestoreConfirmWindow()
		{
			RestoreConfirmWindow.isFirstLoad = false;
		}

        public RestoreConfirmWindow() : base()
		{
			this.InitializeComponent();
		}

        internal static bool isFirstLoad;
	}
}
