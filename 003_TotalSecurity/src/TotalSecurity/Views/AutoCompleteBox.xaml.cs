/*
 * An editable combo box that shows suggestions as the user types and keeps watermark text in its
 * text box. Three dependency properties copy their values into the control: AutoCompleteItems into
 * ItemsSource, SelectedContent into selectedText and WatermarkText into watermark. OnApplyTemplate
 * hooks the editable text box. A key press sets isUserTyping, and each text change passes through
 * ShouldHandleTextChange. At idle time it then opens the dropdown over AutoCompleteItems and
 * writes the typed term to SelectedContent. The text box's own focus and mouse handlers set
 * ignoreLostFocus, so the combo-level lost-focus reset is skipped once.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace TotalSecurity.Views
{
    /// <summary>
    /// Interaction logic for AutoComplete.xaml
    /// </summary>
    public sealed partial class AutoCompleteComboBox
    {

        #region PropToUMC

        /// <summary>
        /// The default collection is created once at registration and shared by every instance that
        /// never assigns the property. The change callback does not run for that default, so
        /// ItemsSource stays unset until a value is assigned.
        /// </summary>
        public static readonly DependencyProperty AutoCompleteItemsProperty =
           DependencyProperty.Register("AutoCompleteItems", typeof(ObservableCollection<ResultEnvelope>),
               typeof(AutoCompleteComboBox),
               new UIPropertyMetadata(new ObservableCollection<ResultEnvelope>(), new PropertyChangedCallback(OnItemSourceChanged)));

        /// <summary>
        /// The items that will populate the combo as you type. The displayvalue itemsource will be bound to these items\
        /// and basically auto fill.
        /// </summary>
        public ObservableCollection<ResultEnvelope> AutoCompleteItems
        {
            get => (ObservableCollection<ResultEnvelope>)GetValue(AutoCompleteItemsProperty);
            set => SetValue(AutoCompleteItemsProperty, value);
        }

        /// <summary>
        /// Copies the new collection straight into ItemsSource; a null value clears it. A failed
        /// cast, or setting ItemsSource while Items is in direct use, is only traced.
        /// </summary>
        private static void OnItemSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteComboBox ctrlAutoCombo = null;

            try
            {
                ctrlAutoCombo = (AutoCompleteComboBox)d;
                ctrlAutoCombo.ItemsSource = (ObservableCollection<ResultEnvelope>)e.NewValue;
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception);
            }
            finally
            {
                ctrlAutoCombo = null;
            }
        }

        /// <summary>
        /// Its change callback mirrors the value into selectedText, which ShouldHandleTextChange
        /// compares against, so text equal to the current selection does not start another search.
        /// </summary>
        public static readonly DependencyProperty SelectedContentProperty =
            DependencyProperty.Register("SelectedContent", typeof(string), typeof(AutoCompleteComboBox),
                new UIPropertyMetadata(String.Empty, new PropertyChangedCallback(OnSelectedContentChanged)));

        /// <summary>
        /// A data binded value... gets the selected content from the combo
        /// </summary>
        public string SelectedContent
        {
            get => (string)GetValue(SelectedContentProperty);
            set => SetValue(SelectedContentProperty, value);
        }


        private static void OnSelectedContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteComboBox ctrlAutoCombo = null;

            try
            {
                ctrlAutoCombo = (AutoCompleteComboBox)d;
                ctrlAutoCombo.selectedText = (string)e.NewValue;
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception);
            }
            finally
            {
                ctrlAutoCombo = null;
            }
        }

        /// <summary>
        /// The callback only stores the value. The text box shows it when the template is applied
        /// and when it loses focus empty, so a later change does not appear at once.
        /// </summary>
        public static readonly DependencyProperty WatermarkTextProperty =
             DependencyProperty.Register("WatermarkText", typeof(string), typeof(AutoCompleteComboBox),
                  new UIPropertyMetadata(String.Empty, new PropertyChangedCallback(OnWatermarkTextChanged)));

        /// <summary>
        /// The text which appears initially in the combo's text box. Use this to inform the user what to type e.g. "Please enter a country".
        /// </summary>
        public string WatermarkText
        {
            get => (string)GetValue(WatermarkTextProperty);
            set => SetValue(WatermarkTextProperty, value);
        }

        private static void OnWatermarkTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteComboBox ctrlAutoCombo = null;

            try
            {
                ctrlAutoCombo = (AutoCompleteComboBox)d;
                ctrlAutoCombo.watermark = (string)e.NewValue;
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception);
            }
            finally
            {
                ctrlAutoCombo = null;
            }
        }

        #endregion

        #region Fields
        /// <summary>
        /// Set by the text box's lost-focus and mouse-down handlers. OnComboLostFocus skips its
        /// reset while the flag is true and clears it in finally, so each set suppresses one reset.
        /// </summary>
        private bool ignoreLostFocus;
        private bool isFiltering;
        /// <summary>
        /// Set on any key press in the text box and cleared by the combo's lost-focus reset. Text
        /// changes before the first key press, such as the watermark written at template apply,
        /// never open the dropdown.
        /// </summary>
        private bool isUserTyping;

        private string selectedText = "";
        private string watermark = "";

        private int maxResults = 20;

        private bool autoCompleteEnabled = true;
        private int minPrefixLength = 1;
        /// <summary>
        /// ShouldHandleTextChange ignores text whose length is at or below this value. With the
        /// default of 3, "abc" is ignored and "abcd" is searched.
        /// </summary>
        private int minSearchLength = 3;
        #endregion

        #region Constructors
        public AutoCompleteComboBox()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }
        #endregion

        public int GetMinPrefixLength()
        {
            return minPrefixLength;
        }

        public void SetMinPrefixLength(int value)
        {
            minPrefixLength = value;
        }

        public int GetMaxResults()
        {
            return maxResults;
        }

        public void SetMaxResults(int value)
        {
            maxResults = value;
        }

        public int GetMinSearchLength()
        {
            return minSearchLength;
        }

        public void SetMinSearchLength(int value)
        {
            minSearchLength = value;
        }

        public bool IsFiltering()
        {
            return isFiltering;
        }

        public void SetFiltering(bool value)
        {
            isFiltering = value;
        }

        protected TextBox GetEditableTextBox()
        {
            // Returns null before the template is applied or when the template has no part with
            // that name; most callers dereference the result inside a try block.
            return GetTemplateChild("PART_EditableTextBox") as TextBox;
        }

        /// <summary>
        /// Uses reflection to read the property named by DisplayMemberPath from the selected item.
        /// If that path names no public property, GetProperty returns null and the call throws.
        /// </summary>
        public string GetSelectedDisplayText()
        {
            if (SelectedIndex == -1)
            {
                return string.Empty;
            }

            return SelectedItem.GetType().GetProperty(DisplayMemberPath).GetValue(SelectedItem, null).ToString();
        }

        public bool IsAutoCompleteEnabled()
        {
            return autoCompleteEnabled;
        }

        public void SetAutoCompleteEnabled(bool value)
        {
            autoCompleteEnabled = value;
        }

        /// <summary>
        /// Unless suppressed, it closes the dropdown, replaces the typed text with the selection's
        /// display text (or empty when nothing is selected) and moves the caret to the start.
        /// </summary>
        private void OnComboLostFocus(object src, RoutedEventArgs e)
        {
            try
            {
                if (!ignoreLostFocus)
                {
                    isUserTyping = false;
                    IsDropDownOpen = false;

                    if (SelectedIndex == -1)
                    {
                        Text = String.Empty;
                    }
                    else
                    {
                        Text = GetSelectedDisplayText();
                    }

                    try
                    {
                        GetEditableTextBox().CaretIndex = 0;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }

            finally
            {
                ignoreLostFocus = false;
            }
        }


        /// <summary>
        /// Only the first added item is used. Its text goes into selectedText so that, when the
        /// combo writes the same text into the box, ShouldHandleTextChange ignores it.
        /// </summary>
        private void OnComboSelectionChanged(object src, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.AddedItems.Count > 0)
                {
                    ResultEnvelope item = (ResultEnvelope)e.AddedItems[0];
                    selectedText = item.Text();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }

        }

        /// <summary>
        /// Handlers and the watermark are applied only when the template has the editable text box;
        /// the watermark is written only when non-empty.
        /// </summary>
        public override void OnApplyTemplate()
        {
            try
            {
                base.OnApplyTemplate();

                if (null != GetEditableTextBox())
                {
                    GetEditableTextBox().PreviewKeyDown += OnTextBoxPreviewKeyDown;
                    GetEditableTextBox().TextChanged += OnTextBoxTextChanged;
                    GetEditableTextBox().MouseLeftButtonDown += OnTextBoxMouseLeftButtonDown;
                    GetEditableTextBox().LostFocus += OnTextBoxLostFocus;

                    if (!(string.IsNullOrEmpty(watermark)))
                    {
                        GetEditableTextBox().Text = watermark;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }



        /// <summary>
        /// Whitespace-only text counts as empty and is replaced by the watermark.
        /// </summary>
        private void OnTextBoxLostFocus(object src, RoutedEventArgs e)
        {
            ignoreLostFocus = true;

            if (GetEditableTextBox().Text.Trim().Length <= 0)
            {
                GetEditableTextBox().Text = watermark;
            }
        }

        /// <summary>
        /// Clears the box only when its text equals the watermark ignoring case, so clicking into
        /// real input keeps it.
        /// </summary>
        private void OnTextBoxMouseLeftButtonDown(object src, MouseButtonEventArgs e)
        {
            ignoreLostFocus = true;

            if (!(string.IsNullOrEmpty(watermark)) && GetEditableTextBox().Text.ToLower() == watermark.ToLower())
                GetEditableTextBox().Text = "";
        }

        private void OnTextBoxPreviewKeyDown(object src, KeyEventArgs e)
        {
            isUserTyping = true;
        }

        /// <summary>
        /// Empty text is let through by ShouldHandleTextChange and, while auto-complete is on,
        /// clears the list and both selection values instead of searching.
        /// </summary>
        private void OnTextBoxTextChanged(object src, TextChangedEventArgs e)
        {
            try
            {
                if (!ShouldHandleTextChange())
                    return;
                if (IsAutoCompleteEnabled() && string.IsNullOrEmpty(GetEditableTextBox().Text.Trim()))
                {
                    ItemsSource = null;
                    SelectedContent = string.Empty;
                    selectedText = string.Empty;
                    return;
                }

                if (isUserTyping)
                {
                    // Deferred to ApplicationIdle, so Text is read when the lambda runs, not when
                    // the change happened. When the term differs from the previous
                    // SelectedContent, writing it first updates selectedText through the callback.
                    // The TextChanged raised by writing Text back is then stopped by
                    // ShouldHandleTextChange, and the caret is placed after the last character.
                    Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                        {
                            var args = new AutoCompleteComboBox.SearchRequestEventArgs(Text);

                            SelectedContent = args.GetSearchTerm();
                            ItemsSource = AutoCompleteItems;
                            IsDropDownOpen = true;
                            Text = args.GetSearchTerm();
                            GetEditableTextBox().CaretIndex = args.GetSearchTerm().Length;
                        }));
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }


        /// <summary>
        /// The order matters. Empty text returns true so that clearing is handled. Then short text
        /// returns false; length is measured on the untrimmed text, so "ab  " has length 4 and
        /// passes. Text equal to the selection or the watermark, ignoring case, also returns false.
        /// Any exception, such as a missing text box, returns true.
        /// </summary>
        private bool ShouldHandleTextChange()
        {
            try
            {
                if (string.IsNullOrEmpty(GetEditableTextBox().Text.Trim()))
                    return true;
                if (GetEditableTextBox().Text.Length <= GetMinSearchLength())
                {
                    return false;
                }
                // selectedText becomes null when SelectedContent is bound to null, so it is
                // replaced with an empty string before ToLower.
                selectedText = selectedText ?? "";
                if (GetEditableTextBox().Text.ToLower() == selectedText.ToLower()) return false;
                if (!(string.IsNullOrEmpty(watermark)) && GetEditableTextBox().Text.ToLower() == watermark.ToLower()) return false;
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                return true;
            }
        }

        #region CustomEvents

        #region SearchRequestEventArgs
        /// <summary>
        /// Carries the text captured at idle time; OnTextBoxTextChanged reads it back through
        /// GetSearchTerm.
        /// </summary>
        public sealed class SearchRequestEventArgs : EventArgs
        {
            private string searchTerm;
            private IEnumerable dataSource;
            private bool cancelBinding;

            public SearchRequestEventArgs(string value)
            {
                searchTerm = value;
            }

            public string GetSearchTerm()
            {
                return searchTerm;
            }
        }
        #endregion
        #endregion
    }
}
