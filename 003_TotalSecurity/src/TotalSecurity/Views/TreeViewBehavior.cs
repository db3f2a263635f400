namespace TotalSecurity.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Allows a TreeViewItem to be selected and have it's BringIntoView called on it
    /// </summary>
    public sealed class TreeViewBehavior
    {
        /// <summary>
        /// The callback fires only when the value changes. Setting it to true again while it is
        /// already true does not scroll; it must return to false first.
        /// </summary>
        public static readonly System.Windows.DependencyProperty BringIntoViewWhenSelectedProperty = System.Windows.DependencyProperty.RegisterAttached("BringIntoViewWhenSelected", typeof(bool), typeof(TreeViewBehavior), new System.Windows.UIPropertyMetadata(false, OnBringIntoViewWhenSelectedChanged));

        /// <summary>
        /// Gets the BringIntoViewWhenSelected property of a UIElement
        /// </summary>
        public static bool GetBringIntoViewWhenSelected(System.Windows.Controls.TreeViewItem treeViewItem)
        {
            return (bool)treeViewItem.GetValue(BringIntoViewWhenSelectedProperty);
        }

        /// <summary>
        /// Sets the BringIntoViewWhenSelected property of a UIElement
        /// </summary>
        public static void SetBringIntoViewWhenSelected(System.Windows.Controls.TreeViewItem treeViewItem, bool value)
        {
            treeViewItem.SetValue(BringIntoViewWhenSelectedProperty, value);
        }

        /// <summary>
        /// Handle the DependencyPropertyChangedEvent on a UI elment in order to BringIntoView the element
        /// </summary>
        private static void OnBringIntoViewWhenSelectedChanged(System.Windows.DependencyObject dependencyObject, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Attached to anything other than a TreeViewItem, it does nothing.
            System.Windows.Controls.TreeViewItem treeViewItem = dependencyObject as System.Windows.Controls.TreeViewItem;
            if (treeViewItem == null)
                return;
            if (!(e.NewValue is bool))
                return;
            // Only the change to true scrolls the item into view; clearing the flag has no effect.
            if ((bool)e.NewValue)
            {
                treeViewItem.BringIntoView();
            }
        }
    }
}
