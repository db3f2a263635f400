using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

/// <summary>
/// Infrastructure
/// </summary>
internal sealed class DateSegmentEditor
{
    internal DatePickerTextBox EditorBox;

    private List<DatePart> _dateParts;

    private string _text;

    private DatePart _current;

    private int _selectedIndex;

    private EventHandler _valueChanged;

    /// <summary>
    /// Longer tokens are listed before their prefixes so "yyyy" is found before "yy" or "y".
    /// FindParts zeroes each match, so a shorter token cannot match inside a longer one.
    /// </summary>
    private string[] _formatTokens = new string[] { "yyyy", "MMMM", "dddd", "yyy", "MMM", "ddd", "yy", "MM", "dd", "y", "M", "d", "HH", "H", "hh", "h", "mm", "m", "ss", "s", "tt", "t", "fff", "ff", "f", "K", "g" };

    /// <summary>
    /// The format string becomes the display text, and every token in it is replaced by zeros of
    /// the same length.
    /// </summary>
    public DateSegmentEditor(DatePickerTextBox editorBox, string format)
    {
        EditorBox = editorBox;
        _text = format;
        EditorBox.LostFocus += new RoutedEventHandler(CheckCurrent);
        _dateParts = new List<DatePart>();
        Initialize();
    }

    public void AddValueChanged(EventHandler handler)
    {
        _valueChanged += handler;
    }

    public void RemoveValueChanged(EventHandler handler)
    {
        _valueChanged -= handler;
    }

    private void Initialize()
    {
        foreach (string token in _formatTokens)
        {
            _dateParts.AddRange(FindParts(token));
        }
        // Parts are collected token by token, so they are sorted by position to make MoveNext and
        // MovePrevious follow the text. The format must contain at least one token, or
        // _dateParts[0] throws.
        _dateParts = _dateParts.OrderBy(part => part.GetSelectionStart()).ToList();
        _current = _dateParts[0];
        ApplyText();
    }

    /// <summary>
    /// Renders all date parts into the text box and reselects the current part.
    /// </summary>
    internal void ApplyText()
    {
        int offset = 0;
        StringBuilder builder = new StringBuilder(_text);
        foreach (DatePart part in _dateParts)
        {
            part.WriteTo(ref offset, builder);
        }
        _text = builder.ToString();
        EditorBox.TextBox.Text = _text;
        SelectDatePart(_current);
    }

    private List<DatePart> FindParts(string token)
    {
        List<DatePart> parts = new List<DatePart>();
        int index = -1;
        while ((index = _text.IndexOf(token, index + 1)) > -1)
        {
            parts.Add(new DatePart(this, token, index));
        }
        // For example, "dd.MM.yyyy" becomes "dd.MM.0000" after "yyyy", and ends as "00.00.0000".
        // Keeping the length keeps the stored part positions valid.
        _text = _text.Replace(token, "0".PadRight(token.Length, '0'));
        return parts;
    }

    /// <summary>
    /// Sets the value of the current date part and applies it.
    /// </summary>
    internal void AdjustCurrentSegment(int value)
    {
        _current.SetValue(value);
        ApplyCurrentValue(_current.GetValue(), false);
    }

    /// <summary>
    /// Applies the value to the current date part of the editor's date,
    /// raising the value changed notification when notify is set.
    /// </summary>
    internal void ApplyCurrentValue(int value, bool notify)
    {
        // AdjustCurrentSegment passes false, so typing raises no notification. Listeners hear only
        // when the selected part changes or focus is lost.
        EditorBox.Value = _current.ApplyTo(EditorBox.GetDate(), value, notify);
        if (notify)
        {
            OnValueChanged();
        }
        ApplyText();
    }

    /// <summary>
    /// Navigates to the next datepart, if there is one.
    /// </summary>
    internal void MoveNext()
    {
        if (_selectedIndex + 1 < _dateParts.Count)
        {
            SelectPartAt(_selectedIndex + 1);
        }
    }

    /// <summary>
    /// Navigates to the previous datepart, if there is one.
    /// </summary>
    internal void MovePrevious()
    {
        if (_selectedIndex > 0)
        {
            SelectPartAt(_selectedIndex - 1);
        }
    }

    private void CheckCurrent(object source, System.Windows.RoutedEventArgs e)
    {
        OnValueChanged();
    }

    protected void OnValueChanged()
    {
        EventHandler handler = _valueChanged;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Checks to see which date part is at the caret,
    /// and selects it.
    /// </summary>
    internal void SelectSegmentAtCaret()
    {
        foreach (DatePart part in _dateParts)
        {
            // The end bound is inclusive, so a caret just after a part still selects it. A caret
            // outside every part selects the nearest part before it, or the first part.
            if (part.GetSelectionStart() <= EditorBox.TextBox.SelectionStart && part.GetSelectionStart() + part.GetLength() >= EditorBox.TextBox.SelectionStart)
            {
                SelectDatePart(part);
                return;
            }
        }
        DatePart part_last = (_dateParts.Where((DatePart current) => current.GetSelectionStart() < EditorBox.TextBox.SelectionStart)).LastOrDefault();
        if (part_last == null)
        {
            SelectPartAt(0);
        }
        else
        {
            SelectDatePart(part_last);
        }
    }

    private void SelectPartAt(int index)
    {
        if (_dateParts.Count > index)
        {
            SelectDatePart(_dateParts[index]);
        }
    }

    private void SelectDatePart(DatePart newPart)
    {
        // Moving to a different part raises value changed before the selection moves.
        if (_current != newPart)
        {
            OnValueChanged();
        }
        _selectedIndex = _dateParts.IndexOf(newPart);
        _current = newPart;
        EditorBox.TextBox.Select(newPart.GetSelectionStart(), newPart.GetLength());
    }
}
