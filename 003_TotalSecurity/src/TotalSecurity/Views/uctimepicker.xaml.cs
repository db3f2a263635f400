/*
 * A keyboard-driven time picker keeps its time in dtmDatetime and exposes it as the string
 * CustomDateTime, converting between the two with BinarySerializer. Each change to CustomDateTime
 * parses the string back into dtmDatetime and redraws the hour, minute and second texts, in
 * 12-hour form with an AM/PM segment or in 24-hour form, depending on blIsAmPm. Four toggle
 * buttons mark the segment being edited, and the Checked handlers keep one of them selected, with
 * focus moved there later at ContextIdle. Digit keys type into the selected segment, Left and
 * Right move between segments with wrap-around, and Up and Down step it. Every edit serializes
 * dtmDatetime back into CustomDateTime, which triggers the redraw. Exceptions are written to Trace
 * and swallowed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace TotalSecurity.Views
{
    /// <summary>
    /// Interaction logic for uctimepicker.xaml
    /// </summary>
    public sealed partial class TimePickerControl : UserControl
    {
        #region Properties

        /// <summary>
        /// This picker's own time. The constructor sets it to now, and each CustomDateTime change
        /// overwrites it.
        /// </summary>
        private DateTime dtmDatetime = DateTime.Now;
        /// <summary>
        /// This picker's own IsAmPm value. It decides the display mode and the Left/Right wrap.
        /// </summary>
        private bool blIsAmPm = true;
        /// <summary>
        /// Labels written to ampmText; hours 12 to 23 show PmString.
        /// </summary>
        private static string AmString = "AM";
        private static string PmString = "PM";

        #region DependencyProperty
        /// <summary>
        /// The default is true, so a picker starts in 12-hour mode unless the property is set.
        /// </summary>
        public static DependencyProperty IsAmPmProperty =
            DependencyProperty.Register("IsAmPm", typeof(bool), typeof(TimePickerControl),
                new UIPropertyMetadata(true, new PropertyChangedCallback(IsAmPmPropertyChanged)));
        
        public bool IsAmPm
        {
            get { return (bool)GetValue(IsAmPmProperty); }
            set { SetValue(IsAmPmProperty, value); }
        }
        
        private static void IsAmPmPropertyChanged(DependencyObject editor, DependencyPropertyChangedEventArgs e)
        {
            TimePickerControl source = null;
            try
            {
                source = (TimePickerControl)editor;
                // Writing back the value the property already holds is not a change, so WPF does
                // not run this callback again.
                source.IsAmPm = (bool)e.NewValue;
                // Copying into the field takes effect on screen only at the next CustomDateTime
                // change, which is where ampmGrid visibility is applied.
                source.blIsAmPm = source.IsAmPm;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
            finally
            {
                source = null;
            }
        }

        /// <summary>
        /// The default string is built from DateTime.Now once, when the property is registered, and
        /// not again for each control.
        /// </summary>
        public static DependencyProperty CustomDateTimeProperty =
            DependencyProperty.Register("CustomDateTime", typeof(String), typeof(TimePickerControl),
                new UIPropertyMetadata(DateTime.Now.ToString(), new PropertyChangedCallback(CustomDateTimePropertyChanged)));
        
        public String CustomDateTime
        {
            get { return (String)GetValue(CustomDateTimeProperty); }
            set { SetValue(CustomDateTimeProperty, value); }
        }

        private static void CustomDateTimePropertyChanged(DependencyObject editor, DependencyPropertyChangedEventArgs e)
        {
            TimePickerControl source = null;
            try
            {
                source = (TimePickerControl)editor;
                source.CustomDateTime = (String)e.NewValue;
                // Every route that sets CustomDateTime, including the control's own edits, passes
                // through here, so this is where dtmDatetime and the texts are brought back in
                // line.
                source.dtmDatetime = BinarySerializer.StringToDateTime(source.CustomDateTime);
                if (source.blIsAmPm)
                {
                    source.ampmGrid.Visibility = Visibility.Visible;
                    // "hh" gives the 12-hour value 01 to 12. For 13:05:09 it gives "01", and for
                    // 00:30 it gives "12"; converting to an integer and back with "00" keeps two
                    // digits.
                    source.hourText.Text = Convert.ToInt32(source.dtmDatetime.ToString("hh")).ToString("00");
                    source.minuteText.Text = Convert.ToInt32(source.dtmDatetime.ToString("mm")).ToString("00");
                    source.secondText.Text = Convert.ToInt32(source.dtmDatetime.ToString("ss")).ToString("00");
                    // The AM/PM label comes from the 24-hour Hour value, so 12:00 to 23:59 show PM
                    // and 00:00 to 11:59 show AM.
                    if (source.dtmDatetime.Hour >= 12)
                        source.ampmText.Text = PmString;
                    else
                        source.ampmText.Text = AmString;
                }
                else
                {
                    // Hidden still reserves the segment's layout space, so the other fields do not
                    // shift when the mode changes.
                    source.ampmGrid.Visibility = Visibility.Hidden;
                    // In 24-hour mode the raw Hour is shown, for example 00 for midnight and 23
                    // for 11 PM.
                    source.hourText.Text = source.dtmDatetime.Hour.ToString("00");
                    source.minuteText.Text = source.dtmDatetime.Minute.ToString("00");
                    source.secondText.Text = source.dtmDatetime.Second.ToString("00");
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
            finally
            {
                source = null;
            }
        }
        #endregion
        #endregion

        #region Init
        public TimePickerControl()
        {
            try
            {
                InitializeComponent();
                // Only the field is set here. The texts are drawn the first time CustomDateTime
                // changes.
                dtmDatetime = DateTime.Now;
                KeyDown += new KeyEventHandler(this.UserControl1_KeyDown);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }
        #endregion

        #region Event
        private void UserControl1_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Top-row digits and numeric-pad digits are both accepted, and the switch below
                // maps each pair to the same value.
                Boolean isNumeric = (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9);
                if (isNumeric)
                {
                    switch (e.Key)
                    {
                        case Key.D0:
                        case Key.NumPad0:
                            this.UserControl1_KeyDown(0);
                            break;
                        case Key.D1:
                        case Key.NumPad1:
                            this.UserControl1_KeyDown(1);
                            break;
                        case Key.D2:
                        case Key.NumPad2:
                            this.UserControl1_KeyDown(2);
                            break;
                        case Key.D3:
                        case Key.NumPad3:
                            this.UserControl1_KeyDown(3);
                            break;
                        case Key.D4:
                        case Key.NumPad4:
                            this.UserControl1_KeyDown(4);
                            break;
                        case Key.D5:
                        case Key.NumPad5:
                            this.UserControl1_KeyDown(5);
                            break;
                        case Key.D6:
                        case Key.NumPad6:
                            this.UserControl1_KeyDown(6);
                            break;
                        case Key.D7:
                        case Key.NumPad7:
                            this.UserControl1_KeyDown(7);
                            break;
                        case Key.D8:
                        case Key.NumPad8:
                            this.UserControl1_KeyDown(8);
                            break;
                        case Key.D9:
                        case Key.NumPad9:
                            this.UserControl1_KeyDown(9);
                            break;
                    }
                }
                //Left
                else if (e.Key == Key.Left)
                {
                    // Left moves one segment back. From hour it wraps to the AM/PM segment in
                    // 12-hour mode, or to seconds in 24-hour mode.
                    if (hourToggle.IsChecked == true)
                    {
                        if (blIsAmPm)
                            toggleButtonAmPm_Checked(null, null);
                        else
                            toggleButtonSS_Checked(null, null);
                    }
                    else if (minuteToggle.IsChecked == true)
                    {
                        toggleButtonHH_Checked(null, null);
                    }
                    else if (secondToggle.IsChecked == true)
                    {
                        toggleButtonMM_Checked(null, null);
                    }
                    else if (ampmToggle.IsChecked == true)
                    {
                        toggleButtonSS_Checked(null, null);
                    }
                }
                else if (e.Key == Key.Right)
                {
                    // Right moves one segment forward. Seconds go on to AM/PM in 12-hour mode or
                    // wrap to hour in 24-hour mode, and AM/PM wraps to hour.
                    if (hourToggle.IsChecked == true)
                    {
                        toggleButtonMM_Checked(null, null);
                    }
                    else if (minuteToggle.IsChecked == true)
                    {
                        toggleButtonSS_Checked(null, null);
                    }
                    else if (secondToggle.IsChecked == true)
                    {
                        if (blIsAmPm)
                            toggleButtonAmPm_Checked(null, null);
                        else
                            toggleButtonHH_Checked(null, null);
                    }
                    else if (ampmToggle.IsChecked == true)
                    {
                        toggleButtonHH_Checked(null, null);
                    }
                }
                else if (e.Key == Key.Up)
                {
                    // Up and Down reuse the button handlers with null arguments, and those
                    // handlers do not read them.
                    UpButton_Click(null, null);
                }
                else if (e.Key == Key.Down)
                {
                    DownButton_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        /// <summary>
        /// Applies one typed digit to the selected segment. If the segment already holds two
        /// digits, or if appending would go past its maximum, the digit starts the segment over;
        /// otherwise it is appended. The result is always written back through CustomDateTime.
        /// </summary>
        private void UserControl1_KeyDown(Int32 inputValue)
        {
            try
            {
                Int32 intValue;
                if (hourToggle.IsChecked == true)
                {
                    // An hour of 10 or more counts as full, so the digit replaces it. For example,
                    // 14 followed by 7 gives 7.
                    if (dtmDatetime.Hour > 9)
                    {
                        dtmDatetime = ConvertToDateTime(dtmDatetime.Year, dtmDatetime.Month, dtmDatetime.Day, inputValue, dtmDatetime.Minute, dtmDatetime.Second);
                    }
                    else
                    {
                        // Appends to a one-digit hour. Hour 2 followed by 3 gives 23, while hour 2
                        // followed by 5 would give 25, which is over 23, so the hour becomes 5.
                        // The value is the 24-hour Hour even in 12-hour mode.
                        intValue = dtmDatetime.Hour * 10 + inputValue;
                        if (intValue > 23)
                            dtmDatetime = ConvertToDateTime(dtmDatetime.Year, dtmDatetime.Month, dtmDatetime.Day, inputValue, dtmDatetime.Minute, dtmDatetime.Second);
                        else
                            dtmDatetime = ConvertToDateTime(dtmDatetime.Year, dtmDatetime.Month, dtmDatetime.Day, intValue, dtmDatetime.Minute, dtmDatetime.Second);
                    }
                    // Focus is queued at ContextIdle, so the hour toggle takes focus after the
                    // dispatcher's higher-priority work and further digits go on to the same
                    // segment.
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, toggleButtonHH_Focus);
                }
                else if (minuteToggle.IsChecked == true)
                {
                    if (dtmDatetime.Minute > 9)
                        dtmDatetime = ConvertToDateTime(dtmDatetime.Year, dtmDatetime.Month, dtmDatetime.Day, dtmDatetime.Hour, inputValue, dtmDatetime.Second);
                    else
                    {
                        // Minute 5 followed by 8 gives 58, while minute 6 followed by 4 gives 64,
                        // which is over 59, so the minute becomes 4.
                        intValue = dtmDatetime.Minute * 10 + inputValue;
                        if (intValue > 59)
                            dtmDatetime = ConvertToDateTime(dtmDatetime.Year, dtmDatetime.Month, dtmDatetime.Day, dtmDatetime.Hour, inputValue, dtmDatetime.Second);
                        else
                            dtmDatetime = ConvertToDateTime(dtmDatetime.Year, dtmDatetime.Month, dtmDatetime.Day, dtmDatetime.Hour, intValue, dtmDatetime.Second);
                    }
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, toggleButtonMM_Focus);
                }
                else if (secondToggle.IsChecked == true)
                {
                    if (dtmDatetime.Second > 9)
                        dtmDatetime = ConvertToDateTime(dtmDatetime.Year, dtmDatetime.Month, dtmDatetime.Day, dtmDatetime.Hour, dtmDatetime.Minute, inputValue);
                    else
                    {
                        // Same rule for seconds: 3 followed by 2 gives 32, while 7 followed by 1
                        // gives 71, so the second becomes 1.
                        intValue = dtmDatetime.Second * 10 + inputValue;
                        if (intValue > 59)
                            dtmDatetime = ConvertToDateTime(dtmDatetime.Year, dtmDatetime.Month, dtmDatetime.Day, dtmDatetime.Hour, dtmDatetime.Minute, inputValue);
                        else
                            dtmDatetime = ConvertToDateTime(dtmDatetime.Year, dtmDatetime.Month, dtmDatetime.Day, dtmDatetime.Hour, dtmDatetime.Minute, intValue);
                    }
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, toggleButtonSS_Focus);
                }
                // This also runs when only the AM/PM segment is selected. Assigning a string equal
                // to the current one raises no change, so no redraw happens then.
                CustomDateTime = BinarySerializer.DateTimeToString(dtmDatetime);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If no segment is selected, hour is selected first, so the hour branch below
                // handles this press.
                CheckValue();
                if (hourToggle.IsChecked == true)
                {
                    // AddHours moves across midnight into the date part. 23:00 plus one hour
                    // becomes 00:00 on the next day, and the same happens with minutes and seconds
                    // at their limits.
                    dtmDatetime = dtmDatetime.AddHours(1);
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, toggleButtonHH_Focus);
                }
                else if (minuteToggle.IsChecked == true)
                {
                    dtmDatetime = dtmDatetime.AddMinutes(1);
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, toggleButtonMM_Focus);
                }
                else if (secondToggle.IsChecked == true)
                {
                    dtmDatetime = dtmDatetime.AddSeconds(1);
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, toggleButtonSS_Focus);
                }
                else if (ampmToggle.IsChecked == true && blIsAmPm)
                {
                    // Adding 12 hours swaps AM and PM and keeps the clock time. 09:15 becomes
                    // 21:15, and 21:15 becomes 09:15 on the next day.
                    dtmDatetime = dtmDatetime.AddHours(12);
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, toggleButtonAmPm_Focus);
                }
                CustomDateTime = BinarySerializer.DateTimeToString(dtmDatetime);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.CheckValue();
                if (hourToggle.IsChecked == true)
                {
                    // Subtracting moves back across midnight. 00:00 minus one hour becomes 23:00
                    // on the previous day.
                    dtmDatetime = dtmDatetime.AddHours(-1);
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, toggleButtonHH_Focus);
                }
                else if (minuteToggle.IsChecked == true)
                {
                    dtmDatetime = dtmDatetime.AddMinutes(-1);
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, toggleButtonMM_Focus);
                }
                else if (secondToggle.IsChecked == true)
                {
                    dtmDatetime = dtmDatetime.AddSeconds(-1);
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, toggleButtonSS_Focus);
                }
                else if (ampmToggle.IsChecked == true && blIsAmPm)
                {
                    // Subtracting 12 hours also swaps AM and PM. 21:15 becomes 09:15, and 09:15
                    // becomes 21:15 on the previous day.
                    dtmDatetime = dtmDatetime.AddHours(-12);
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, toggleButtonAmPm_Focus);
                }
                CustomDateTime = BinarySerializer.DateTimeToString(dtmDatetime);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        void toggleButtonHH_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The other three toggles are cleared before this one is set, so a single segment
                // is marked whether the user clicked it or a Left or Right key moved here.
                minuteToggle.IsChecked = false;
                secondToggle.IsChecked = false;
                ampmToggle.IsChecked = false;
                hourToggle.IsChecked = true;
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, toggleButtonHH_Focus);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        void toggleButtonMM_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same pattern as the hour handler: the others are cleared, then minutes is
                // selected and focused.
                hourToggle.IsChecked = false;
                secondToggle.IsChecked = false;
                ampmToggle.IsChecked = false;
                minuteToggle.IsChecked = true;
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, toggleButtonMM_Focus);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        void toggleButtonSS_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same pattern for the seconds segment.
                hourToggle.IsChecked = false;
                minuteToggle.IsChecked = false;
                ampmToggle.IsChecked = false;
                secondToggle.IsChecked = true;
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, toggleButtonSS_Focus);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        void toggleButtonAmPm_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same pattern for the AM/PM segment. This handler does not check blIsAmPm itself;
                // the Left and Right keys call it only in 12-hour mode.
                hourToggle.IsChecked = false;
                minuteToggle.IsChecked = false;
                secondToggle.IsChecked = false;
                ampmToggle.IsChecked = true;
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, toggleButtonAmPm_Focus);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }
        #endregion

        #region Function
        /// <summary>
        /// Makes sure a segment is selected before Up or Down acts. In 24-hour mode the AM/PM
        /// toggle does not count as a selection; if nothing counts, hour is selected.
        /// </summary>
        private void CheckValue()
        {
            try
            {
                Boolean Check = false;
                if (blIsAmPm)
                {
                    Check = Convert.ToBoolean(hourToggle.IsChecked);
                    if (Check == false) Check = Convert.ToBoolean(minuteToggle.IsChecked);
                    if (Check == false) Check = Convert.ToBoolean(secondToggle.IsChecked);
                    if (Check == false) Check = Convert.ToBoolean(ampmToggle.IsChecked);
                }
                else
                {
                    Check = Convert.ToBoolean(hourToggle.IsChecked);
                    if (Check == false) Check = Convert.ToBoolean(minuteToggle.IsChecked);
                    if (Check == false) Check = Convert.ToBoolean(secondToggle.IsChecked);
                }
                if (Check == false)
                {
                    hourToggle.IsChecked = true;
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, toggleButtonHH_Focus);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        /// <summary>
        /// The DateTime constructor throws for out-of-range parts. The digit rules cap hours at 23
        /// and minutes and seconds at 59, and any exception is caught and traced by the calling
        /// handler.
        /// </summary>
        private DateTime ConvertToDateTime(Int32 yy, Int32 mm, Int32 dd, Int32 hh, Int32 mi, Int32 ss)
        {
            return new DateTime(yy, mm, dd, hh, mi, ss);
        }

        /// <summary>
        /// These focus helpers are queued through Dispatcher.BeginInvoke at ContextIdle after a
        /// segment is selected or edited.
        /// </summary>
        private void toggleButtonHH_Focus()
        {
            this.hourToggle.Focus();
        }

        private void toggleButtonMM_Focus()
        {
            this.minuteToggle.Focus();
        }

        private void toggleButtonSS_Focus()
        {
            this.secondToggle.Focus();
        }

        private void toggleButtonAmPm_Focus()
        {
            this.ampmToggle.Focus();
        }
        #endregion
    }
}
