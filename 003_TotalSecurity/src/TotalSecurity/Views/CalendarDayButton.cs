using System.Windows;
using System.Windows.Controls;

namespace TotalSecurity.Views
{
    /// <summary>
    /// Button that represents a single day of a calendar.
    /// </summary>
    public sealed class CalendarDayButton : System.Windows.Controls.Button
    {
        /// <summary>
        /// The value for the IsSelected dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsSelectedProperty;

        /// <summary>
        /// The value for the IsBlackOut dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsBlackOutProperty;
        /// <summary>
        /// The value for the IsCurrentMonth dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsCurrentMonthProperty;

        /// <summary>
        ///  True indicate that this instance is selected. 
        /// <para>The selection is displayed to the user by a change on background color on the element.</para>
        /// </summary>
        public bool IsSelected
        {
            // Registered as bool with a default of false, so an unset value reads false.
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// True indicates that this day is blacked out.
        /// </summary>
        public bool IsBlackOut
        {
            get { return (bool)GetValue(IsBlackOutProperty); }
            set { SetValue(IsBlackOutProperty, value); }
        }

        /// <summary>
        /// True indicates that this day belongs to the current month.
        /// </summary>
        public bool IsCurrentMonth
        {
            // Unset, this reads true, unlike the other three flags.
            get { return (bool)GetValue(IsCurrentMonthProperty); }
            set { SetValue(IsCurrentMonthProperty, value); }
        }

        /// <summary>
        /// The value for the IsTodaysDate dependency property.
        /// </summary>
        public static readonly DependencyProperty IsTodaysDateProperty;
        /// <summary>
        /// Gets or sets a value indicating if this day represents today's date.
        /// </summary>
        /// <value>true if is today.</value>
        public bool IsTodaysDate
        {
            get { return (bool)GetValue(IsTodaysDateProperty); }
            set { SetValue(IsTodaysDateProperty, value); }
        }

        /// <summary>
        /// Registers all four properties before any instance or wrapper can use them. Each name
        /// passed to Register must match its CLR wrapper for XAML and bindings to resolve it.
        /// </summary>
        static CalendarDayButton()
        {
            System.Windows.PropertyMetadata isSelectedMetadata = new System.Windows.PropertyMetadata
            {
                DefaultValue = false
            };
            IsSelectedProperty = System.Windows.DependencyProperty.Register("IsSelected", typeof(bool), typeof(CalendarDayButton), isSelectedMetadata);

            System.Windows.PropertyMetadata isTodaysDateMetadata = new System.Windows.PropertyMetadata
            {
                DefaultValue = false
            };
            IsTodaysDateProperty = System.Windows.DependencyProperty.Register("IsTodaysDate", typeof(bool), typeof(CalendarDayButton), isTodaysDateMetadata);

            System.Windows.PropertyMetadata isBlackOutMetadata = new System.Windows.PropertyMetadata
            {
                DefaultValue = false
            };
            IsBlackOutProperty = System.Windows.DependencyProperty.Register("IsBlackOut", typeof(bool), typeof(CalendarDayButton), isBlackOutMetadata);

            // Defaults to true, so a day counts as in the current month unless it is marked
            // otherwise.
            System.Windows.PropertyMetadata isCurrentMonthMetadata = new System.Windows.PropertyMetadata
            {
                DefaultValue = true
            };
            IsCurrentMonthProperty = System.Windows.DependencyProperty.Register("IsCurrentMonth", typeof(bool), typeof(CalendarDayButton), isCurrentMonthMetadata);
        }
    }
}
