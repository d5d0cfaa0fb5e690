/*
 * Keeps the text either a number with at most three decimals or, when formulas are allowed, an
 * arithmetic expression, by filtering typed characters, keys and text changes. Up/Down,
 * PageUp/PageDown, the wheel and the spinner adorner all call StepBy, which reads CurrentValue
 * (formula result, then an invariant parse, then the _lastValidValue fallback), clamps it to
 * Minimum/Maximum and writes it back through FormatValue. Gaining keyboard focus snapshots
 * _lastValidValue and shows the spinner, which widens the padding. Losing focus hides it and
 * restores the padding. It also evaluates any formula and reformats the text to "0.000" or "0".
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace IxdaLor.ERP.Wpf.Controls;

/// <summary>
/// A text box for number entry: digit (and decimal-separator) filtering, numeric
/// Up/Down, PageUp/PageDown and wheel stepping of the value with optional decimal
/// support (three places), a formula mode (1+5*3.7), and an in-box numeric spinner
/// shown while focused.
/// </summary>
public class NumericTextBox : System.Windows.Controls.TextBox
{
    /// <summary>
    /// Defaults to false. It decides whether StepBy rounds its delta to a whole number and whether
    /// FormatValue writes zero or three decimal places.
    /// </summary>
    public bool IsDecimalAllowed
    {
        get { return (bool)(GetValue(IsDecimalAllowedProperty)); }
        set { SetValue(IsDecimalAllowedProperty, value); }
    }

    public static string FormattedValue { get; set; }

    /// <summary>
    /// Typed text equal to this value is handled as the decimal separator in OnPreviewTextInput.
    /// ',' and the two Arabic separator characters are turned into '.' before that comparison is
    /// made.
    /// </summary>
    public string DecimalSeparator { get; set; } = ".";

    /// <summary>
    /// Optional leading minus, any digits, then optionally '.' with one to three digits. "-12.5"
    /// and "" match; "12." and "1.2345" do not, which is why OnPreviewKeyDown also tries the text
    /// with a trailing '.' trimmed.
    /// </summary>
    private static readonly Regex _regex = new Regex(@"^-?\d*(\.\d{1,3})?$");
    /// <summary>
    /// Allows only digits, + - * /, parentheses, '.' and whitespace. It is only consulted after
    /// NumericExpression.LooksLikeExpression has accepted the text.
    /// </summary>
    private static readonly Regex _formulaRegex = new Regex(@"^[\d+\-*/().\s]*$");
    /// <summary>
    /// With AllowFormula on, a single typed character from this set is inserted directly by
    /// InsertFormulaText instead of passing the numeric filter.
    /// </summary>
    private const string OperatorChars = "+-*/()";

    private bool periodFlag = false;

    // ---- Numeric stepping -----------------------------------------------------

    public int Scale
    {
        get { return (int)GetValue(ScaleProperty); }
        set { SetValue(ScaleProperty, value); }
    }

    /// <summary>
    /// Default 1. It is used by plain Up/Down, by every wheel notch and by both spinner buttons.
    /// </summary>
    public decimal Step
    {
        get { return (decimal)GetValue(StepProperty); }
        set { SetValue(StepProperty, value); }
    }

    /// <summary>Ctrl+Up/Down step amount (fine adjust).</summary>
    public decimal SmallStep
    {
        get { return (decimal)GetValue(SmallStepProperty); }
        set { SetValue(SmallStepProperty, value); }
    }

    /// <summary>PageUp / PageDown step amount (coarse adjust).</summary>
    public decimal LargeStep
    {
        get { return (decimal)GetValue(LargeStepProperty); }
        set { SetValue(LargeStepProperty, value); }
    }

    /// <summary>
    /// Defaults are decimal.MinValue and decimal.MaxValue. StepBy and the formula commit in
    /// OnLostFocus clamp to these bounds.
    /// </summary>
    public decimal Minimum
    {
        get { return (decimal)GetValue(MinimumProperty); }
        set { SetValue(MinimumProperty, value); }
    }

    public decimal Maximum
    {
        get { return (decimal)GetValue(MaximumProperty); }
        set { SetValue(MaximumProperty, value); }
    }

    /// <summary>
    /// Read only when the spinner is about to be shown, so changing it while focused takes effect
    /// on the next focus.
    /// </summary>
    public bool ShowSpinButtons
    {
        get { return (bool)GetValue(ShowSpinButtonsProperty); }
        set { SetValue(ShowSpinButtonsProperty, value); }
    }

    public bool AllowMouseWheel
    {
        get { return (bool)GetValue(AllowMouseWheelProperty); }
        set { SetValue(AllowMouseWheelProperty, value); }
    }

    /// <summary>Accept formulas (e.g. 1+5*3.7); off gives plain restricted entry.</summary>
    public bool AllowFormula
    {
        get { return (bool)GetValue(AllowFormulaProperty); }
        set { SetValue(AllowFormulaProperty, value); }
    }

    /// <summary>
    /// The metadata defaults are: decimals off, Scale 0, Step 1, SmallStep 0.1, LargeStep 10, an
    /// unbounded range, and spinner, wheel and formulas on.
    /// </summary>
    public static readonly DependencyProperty IsDecimalAllowedProperty =
        DependencyProperty.Register("IsDecimalAllowed", typeof(bool), typeof(NumericTextBox), new PropertyMetadata(false));
    public static readonly DependencyProperty ScaleProperty =
        DependencyProperty.Register("Scale", typeof(int), typeof(NumericTextBox), new PropertyMetadata(0));
    public static readonly DependencyProperty StepProperty =
        DependencyProperty.Register("Step", typeof(decimal), typeof(NumericTextBox), new PropertyMetadata(1m));
    public static readonly DependencyProperty SmallStepProperty =
        DependencyProperty.Register("SmallStep", typeof(decimal), typeof(NumericTextBox), new PropertyMetadata(0.1m));
    public static readonly DependencyProperty LargeStepProperty =
        DependencyProperty.Register("LargeStep", typeof(decimal), typeof(NumericTextBox), new PropertyMetadata(10m));
    public static readonly DependencyProperty MinimumProperty =
        DependencyProperty.Register("Minimum", typeof(decimal), typeof(NumericTextBox), new PropertyMetadata(decimal.MinValue));
    public static readonly DependencyProperty MaximumProperty =
        DependencyProperty.Register("Maximum", typeof(decimal), typeof(NumericTextBox), new PropertyMetadata(decimal.MaxValue));
    public static readonly DependencyProperty ShowSpinButtonsProperty =
        DependencyProperty.Register("ShowSpinButtons", typeof(bool), typeof(NumericTextBox), new PropertyMetadata(true));
    public static readonly DependencyProperty AllowMouseWheelProperty =
        DependencyProperty.Register("AllowMouseWheel", typeof(bool), typeof(NumericTextBox), new PropertyMetadata(true));
    public static readonly DependencyProperty AllowFormulaProperty =
        DependencyProperty.Register("AllowFormula", typeof(bool), typeof(NumericTextBox), new PropertyMetadata(true));

    // ---- In-box spinner -------------------------------------------------------

    private NumericSpinnerAdorner _spinner;
    /// <summary>
    /// Remembers the layer the adorner was added to, so HideSpinner removes it from that same
    /// layer.
    /// </summary>
    private AdornerLayer _spinnerLayer;
    /// <summary>
    /// Null means the padding is not shifted. DependencyProperty.UnsetValue means no local Padding
    /// existed, so hiding clears the value instead of pinning one.
    /// </summary>
    private object _savedPadding;   // local Padding (or sentinel) captured pre-shift

    public NumericTextBox()
    {
        Unloaded += (_, _) => HideSpinner(); // never leak the adorner into the adorner layer
    }

    /// <summary>
    /// Numeric step entry point shared by Up/Down, the wheel and the spinner — same
    /// clamp/format path everywhere. The integer guard keeps plain-numeric boxes
    /// integer-only after a step (the value is formatted "0" on the way out).
    /// </summary>
    internal void StepBy(decimal delta)
    {
        // Read-only or disabled boxes ignore every step source, and a zero delta is a no-op that
        // leaves the selection alone.
        if (IsReadOnly || !IsEnabled || delta == 0m)
            return;
        // Rounds away from zero, so Ctrl+Up with SmallStep 0.1 steps an integer box by 1 and
        // Ctrl+Down by -1.
        if (!IsDecimalAllowed)
            delta = delta < 0 ? Math.Floor(delta) : Math.Ceiling(delta);
        decimal current = CurrentValue();
        decimal next;
        // The bound is compared as (Maximum - delta) < current rather than computing current +
        // delta first, so stepping near decimal.MaxValue or MinValue does not overflow. For
        // example, with current 95, Maximum 100 and delta 10, 90 < 95 gives 100.
        if (delta > 0)
            next = (Maximum - delta) < current ? Maximum : current + delta;
        else
            next = (Minimum - delta) > current ? Minimum : current + delta;
        // Writing Text runs OnTextChanged. SelectAll lets the next typed digit replace the stepped
        // value.
        Text = FormatValue(next);
        SelectAll();
    }

    private decimal CurrentValue()
    {
        // A formula is tried first, then a plain invariant parse that allows a sign and a '.' but
        // no grouping. Text that fits neither, such as "" or an unfinished expression, steps from
        // the focus-time snapshot.
        if (AllowFormula && NumericExpression.LooksLikeExpression(Text)
            && NumericExpression.TryEvaluate(Text, out decimal formulaValue))
            return formulaValue;
        if (decimal.TryParse(Text, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign,
            CultureInfo.InvariantCulture, out decimal value))
            return value;
        return _lastValidValue;
    }

    /// <summary>
    /// Invariant formatting: plain-numeric boxes commit "0" (never "0.000");
    /// decimal boxes round to 3 places.
    /// </summary>
    private string FormatValue(decimal value)
    {
        // Midpoints round away from zero. In a decimal box 2.3456 becomes "2.346"; in an integer
        // box 2.5 becomes "3" and -2.5 becomes "-3".
        decimal rounded = Math.Round(value, IsDecimalAllowed ? 3 : 0, MidpointRounding.AwayFromZero);
        return rounded.ToString(IsDecimalAllowed ? "0.000" : "0",
            CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Set when keyboard focus arrives and again after each commit in OnLostFocus.
    /// </summary>
    private decimal _lastValidValue;   // fallback when the text does not evaluate

    private bool IsFormulaMode()
    {
        return AllowFormula && NumericExpression.LooksLikeExpression(Text);
    }

    private bool IsEditableText(string text)
    {
        // Either the plain number pattern or, when formulas are allowed, an expression made only
        // of formula characters.
        return _regex.IsMatch(text) ||
            (AllowFormula && NumericExpression.LooksLikeExpression(text) && _formulaRegex.IsMatch(text));
    }

    private void InsertFormulaText(string str)
    {
        // Replaces the selection, or inserts at the caret when nothing is selected. The result is
        // then put in the caret position after the inserted text.
        int selectionStart = SelectionStart;
        string newText = Text.Remove(selectionStart, SelectionLength).Insert(selectionStart, str);
        // A MaxLength of 0 means no limit, so only a positive limit can reject the insert.
        if (MaxLength > 0 && newText.Length > MaxLength)
            return;

        // Assigning Text skips the numeric regex filter in OnPreviewTextInput, though
        // OnTextChanged still runs.
        Text = newText;
        CaretIndex = selectionStart + str.Length;
    }

    private bool HandleStepKeys(KeyEventArgs e)
    {
        if (IsReadOnly)
            return false;
        // Ctrl only switches Up/Down to SmallStep; PageUp/PageDown always use LargeStep.
        bool small = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
        switch (e.Key)
        {
            case Key.Up: StepBy(small ? SmallStep : Step); break;
            case Key.Down: StepBy(-(small ? SmallStep : Step)); break;
            case Key.PageUp: StepBy(LargeStep); break;
            case Key.PageDown: StepBy(-LargeStep); break;
            default: return false;
        }
        // Marking the key handled keeps the TextBox from also moving the caret or scrolling.
        e.Handled = true;
        return true;
    }

    protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
    {
        // Without focus the wheel scrolls the surrounding screen; once focused it
        // steps like a real spin control.
        if (!AllowMouseWheel || IsReadOnly || !IsKeyboardFocused)
        {
            base.OnPreviewMouseWheel(e);
            return;
        }
        // Each event moves one Step whatever the size of e.Delta, so a high-resolution wheel steps
        // once per event.
        StepBy(e.Delta > 0 ? Step : -Step);
        e.Handled = true;
    }

    protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
        base.OnGotKeyboardFocus(e);
        // Taken after base processing, from whatever the text evaluates to at that moment.
        _lastValidValue = CurrentValue();   // snapshot for the fallback
        ShowSpinner();
    }

    protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
        base.OnLostKeyboardFocus(e);
        HideSpinner();
    }

    /// <summary>Attach the spinner adorner and shift the padding (idempotent).</summary>
    private void ShowSpinner()
    {
        // A second focus while already shown changes nothing. Read-only boxes never get a spinner.
        if (_spinner != null || !ShowSpinButtons || IsReadOnly)
            return;
        var layer = AdornerLayer.GetAdornerLayer(this);   // null when no adorner layer exists
        if (layer == null)
            return;
        _spinner = new NumericSpinnerAdorner(this);
        _spinnerLayer = layer;
        layer.Add(_spinner);
        // The padding is shifted only after the adorner is actually in a layer. A box with no
        // adorner layer keeps its padding untouched.
        ShiftPaddingForSpinner(true);
    }

    private void HideSpinner()
    {
        if (_spinner == null)
            return;
        // Stops the press-and-hold timer before removal, so a held button cannot keep stepping a
        // box that has lost focus.
        _spinner.Detach();
        _spinnerLayer?.Remove(_spinner);
        _spinner = null;
        _spinnerLayer = null;
        ShiftPaddingForSpinner(false);
    }

    /// <summary>
    /// Open up the text padding on the spinner side while the spinner shows, and
    /// restore the original local value when it hides.
    /// </summary>
    private void ShiftPaddingForSpinner(bool open)
    {
        if (open)
        {
            if (_savedPadding != null)
                return;
            // The early return above keeps a second open from saving the already shifted padding
            // as the original.
            _savedPadding = ReadLocalValue(PaddingProperty);
            var p = Padding;
            // Adds 17 units, the 15-wide spinner plus 2. A padding of 2 becomes 19 on the Left
            // side in left-to-right flow, or on the Right side in right-to-left flow.
            double extra = NumericSpinnerAdorner.SpinnerWidth + 2;
            Padding = FlowDirection == System.Windows.FlowDirection.RightToLeft
                ? new Thickness(p.Left, p.Top, p.Right + extra, p.Bottom)
                : new Thickness(p.Left + extra, p.Top, p.Right, p.Bottom);
        }
        else
        {
            if (_savedPadding == null)
                return;
            // Clearing rather than writing back lets a style or default Padding apply again after
            // the spinner hides.
            if (_savedPadding == DependencyProperty.UnsetValue)
                ClearValue(PaddingProperty);
            else
                Padding = (Thickness)_savedPadding;
            _savedPadding = null;
        }
    }

    protected override void OnGotFocus(RoutedEventArgs e)
    {
        // Focus selects the whole text, so typing replaces the value.
        SelectAll();
        e.Handled = false;
        base.OnGotFocus(e);
    }

    protected override void OnLostFocus(RoutedEventArgs e)
    {
        // A formula is committed as its evaluated value. If evaluation fails, the focus-time value
        // is used instead. The value is then clamped and formatted.
        if (AllowFormula && NumericExpression.LooksLikeExpression(Text))
        {
            decimal value = NumericExpression.TryEvaluate(Text, out decimal formulaValue)
                ? formulaValue
                : _lastValidValue;
            if (value < Minimum) value = Minimum;
            if (value > Maximum) value = Maximum;
            Text = FormatValue(value);
        }

        // The committed value becomes the fallback for the next edit session.
        _lastValidValue = CurrentValue();

        // Parses with AllowDecimalPoint only, so signed text such as "-5" does not parse here and
        // keeps its current text.
        bool isNum = double.TryParse(Text, NumberStyles.AllowDecimalPoint,
                                          CultureInfo.CreateSpecificCulture("en-US"),
                                          out double num);
        if (IsDecimalAllowed)
        {
            if (isNum)
            {
                string outString = "{0:0.000}";
                var outText = string.Format(CultureInfo.InvariantCulture, outString, num);
                Text = outText;
                e.Handled = false;
            }
        }
        else if (isNum)
        {
            string outString = "{0:0}";
            var outText = string.Format(CultureInfo.InvariantCulture, outString, num);
            Text = outText;
            e.Handled = false;
        }
        base.OnLostFocus(e);
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        if (HandleStepKeys(e))
            return;

        // Only in decimal boxes outside formula mode: the '.' cannot be deleted. Delete with the
        // caret just before it, Backspace with the caret just after it, or Backspace over a
        // selection containing it is swallowed. In "12.500", Delete at caret 2 does nothing.
        if (IsDecimalAllowed && Text.Contains(".") && !IsFormulaMode())
        {
            if (e.Key == Key.Delete)
            {
                var index = CaretIndex;
                var decimalIndex = Text.IndexOf('.');
                if (index == decimalIndex)
                {
                    e.Handled = true;
                    return;
                }
            }
            if (e.Key == Key.Back)
            {
                var index = CaretIndex;
                var decimalIndex = Text.IndexOf('.');
                if (index == decimalIndex + 1 || SelectedText.Contains("."))
                {
                    e.Handled = true;
                    return;
                }
            }
        }
        // If the current text, apart from a trailing separator, fits neither pattern, every key is
        // swallowed here.
        if (!IsEditableText(Text) && !IsEditableText(Text.TrimEnd('.')))
        {
            e.Handled = true;
            return;
        }
        base.OnPreviewKeyDown(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
    }

    protected override void OnPreviewKeyUp(KeyEventArgs e)
    {
        // An integer box whose text was emptied shows "0" again as soon as the key is released.
        if (!IsDecimalAllowed)
        {
            if (string.IsNullOrWhiteSpace(Text))
                Text = "0";
        }
        base.OnPreviewKeyUp(e);
    }

    protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e)
    {
        // Marking the event handled keeps TextChanged from reaching handlers; the text itself
        // stays as it is.
        if (!IsEditableText(Text))
        {
            e.Handled = true;
            return;
        }
        base.OnTextChanged(e);
    }

    protected override void OnPreviewTextInput(TextCompositionEventArgs e)
    {
        string str = e.Text;

        // Normalize locale decimal characters to the canonical '.'
        if (str == "\u066B" || str == "\u060C" || str == ",")
            str = ".";

        string selectedText = SelectedText;
        int selectionIndex = CaretIndex;

        // Operators always take the formula path. Digits and '.' take it only once the text
        // already looks like an expression. A '-' into an empty box falls through so "-5" is typed
        // as a plain number.
        if (AllowFormula && str.Length == 1 && (OperatorChars.Contains(str) || (IsFormulaMode() && (char.IsDigit(str[0]) || str[0] == '.'))))
        {
            if (str == "-" && Text.Length == 0)
            {
                // A leading minus goes through the normal numeric filter.
            }
            else
            {
                InsertFormulaText(str);
                e.Handled = true;
                return;
            }
        }

        // Both the current text and the typed string must fit the number pattern, so letters or
        // typing into non-matching text are swallowed. The separator alone is let through for the
        // branches below.
        if (!_regex.IsMatch(Text) || !_regex.IsMatch(str))
        {
            if (str != DecimalSeparator)
            {
                e.Handled = true;
                return;
            }
        }

        // If a selection spans the '.', a typed digit replaces the whole text. In "12.500" with
        // "2.5" selected, typing 7 leaves "7".
        if (IsDecimalAllowed && SelectedText.Contains(".") && str != DecimalSeparator)
        {
            SelectAll();
            e.Handled = false;
            base.OnPreviewTextInput(e);
            return;
        }
        // When all three decimals are filled and the caret is after the point with no selection,
        // further digits are dropped. "1.250" with the caret at the end ignores a typed 3.
        if (IsDecimalAllowed && str != DecimalSeparator)
        {
            var textArray = Text.Split('.');
            if (textArray.Length > 1)
            {
                var whole = Text.IndexOf('.');
                int dec = textArray[1].Length;

                if (selectionIndex > whole && dec == 3 && selectedText.Count() == 0)
                {
                    e.Handled = true;
                    return;
                }
            }
        }
        if (IsDecimalAllowed)
        {
            // The separator never inserts a character. If a '.' exists, the three decimals after
            // it are selected. Otherwise a valid number is reformatted, so "12" becomes "12.000"
            // with "000" selected and the next digits overwrite it. Empty text just swallows it.
            if (str == DecimalSeparator)
            {
                if (Text.Contains(DecimalSeparator))
                {
                    int decimalIndex = Text.IndexOf(DecimalSeparator);
                    Select(decimalIndex + 1, 3);
                    e.Handled = true;
                }
                else if (!string.IsNullOrWhiteSpace(Text) && _regex.IsMatch(Text))
                {
                    double.TryParse(Text, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign,
                                                      CultureInfo.CreateSpecificCulture("en-US"),
                                                      out double num);
                    string outString = "{0:0.000}";
                    var outText = string.Format(CultureInfo.InvariantCulture, outString, num);
                    Text = outText;
                    int decimalIndex = Text.IndexOf(DecimalSeparator);
                    Select(decimalIndex + 1, 3);
                    e.Handled = true;
                }
                else
                {
                    e.Handled = true;
                }
            }
            else if (!string.IsNullOrWhiteSpace(Text) && _regex.IsMatch(Text))
            {
                // When the current value and the typed digit are both zero, the text is first
                // rewritten to "0.000" and the keystroke then continues to the base handler.
                double.TryParse(Text, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign,
                                                  CultureInfo.CreateSpecificCulture("en-US"),
                                                  out double num);
                double.TryParse(str, NumberStyles.AllowDecimalPoint,
                                                  CultureInfo.CreateSpecificCulture("en-US"),
                                                  out double typedNum);
                if (num == 0 && typedNum == 0)
                {
                    string outString = "{0:0.000}";
                    var outText = string.Format(CultureInfo.InvariantCulture, outString, num);
                    Text = outText;
                    e.Handled = false;
                }
            }
        }
        else
        {
            // Integer-only box: no separator allowed.
            if (str == DecimalSeparator)
            {
                e.Handled = true;
                return;
            }
        }

        // Input that survived every branch above is inserted by the standard TextBox handling.
        base.OnPreviewTextInput(e);
    }
}
