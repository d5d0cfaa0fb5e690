/*
 * Keeps a nullable date dependency property and a text box in step. Sync writes the bound value
 * out as formatted text, weekday, placeholder and tooltip, and Commit reads the typed text back
 * through SmartDateParser when focus leaves or Enter is pressed. Arrow keys, the mouse wheel, the
 * calendar popup and its shortcut buttons change the date by assigning SelectedDate, whose change
 * callback runs Sync. The _syncing flag stops the text box's own change event from reacting to
 * Sync's writes, and a short timer holds the error border after a rejected entry.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace IxdaLor.ERP.Wpf.Controls.DateInput;

/// <summary>
/// Date field for the whole application: one validated text box, a calendar
/// popup for picking, and a read-only weekday so a date typed by hand
/// is never ambiguous. <see cref="SelectedDate"/> is a two-way bound value.
/// </summary>
public partial class SmartDateBox : UserControl
{
    /// <summary>
    /// Space kept between the date text and the weekday when FitWeekDay works out whether both fit.
    /// </summary>
    private const double DateTextPadding = 8;

    /// <summary>
    /// Border colours for the idle, focused and rejected states. Every instance shares them, which
    /// is why CreateBrush freezes them.
    /// </summary>
    private static readonly Brush IdleBorderBrush = CreateBrush(0xC9, 0xCD, 0xD6);
    private static readonly Brush FocusBorderBrush = CreateBrush(0x1B, 0x7A, 0x5A);
    private static readonly Brush ErrorBorderBrush = CreateBrush(0xD1, 0x3B, 0x3B);

    /// <summary>
    /// Help text shown in the tooltip. Sync puts the long date description above it when there is a
    /// value.
    /// </summary>
    private const string KeyboardHint =
        "اكتب: 5 · 5/3 · 5/3/2026 · 05032026 · +3 · -7 · اليوم · أمس\n" +
        "↑ ↓ يوم · PgUp/PgDn شهر · Ctrl+↑ ↓ سنة · F4 التقويم";

    /// <summary>
    /// Two-way by default, so a plain binding writes picked or typed dates back to its source.
    /// Every change runs Sync through OnSelectedDateChanged.
    /// </summary>
    public static readonly DependencyProperty SelectedDateProperty =
        DependencyProperty.Register(nameof(SelectedDate), typeof(DateTime?), typeof(SmartDateBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnSelectedDateChanged));

    public static readonly DependencyProperty WatermarkProperty =
        DependencyProperty.Register(nameof(Watermark), typeof(string), typeof(SmartDateBox),
            new PropertyMetadata(string.Empty, (d, _) => ((SmartDateBox)d).Sync()));

    /// <summary>
    /// Has no change callback. Only Commit reads it, when the text is blank, to decide whether
    /// blank text clears the value or restores it.
    /// </summary>
    public static readonly DependencyProperty AllowEmptyProperty =
        DependencyProperty.Register(nameof(AllowEmpty), typeof(bool), typeof(SmartDateBox),
            new PropertyMetadata(false));

    public static readonly DependencyProperty ShowWeekDayProperty =
        DependencyProperty.Register(nameof(ShowWeekDay), typeof(bool), typeof(SmartDateBox),
            new PropertyMetadata(true, (d, _) => ((SmartDateBox)d).Sync()));

    /// <summary>
    /// _errorTimer ends the red border after a failed Commit. _syncing marks Sync's own writes to
    /// the text box. _popupJustClosed is true from the popup's Closed event until the dispatcher
    /// reaches input priority.
    /// </summary>
    private readonly DispatcherTimer _errorTimer;
    private bool _syncing;
    private bool _popupJustClosed;

    public SmartDateBox()
    {
        InitializeComponent();
        // Holds the error border for 1.4 seconds. Commit restarts the timer, so repeated failures
        // extend the time.
        _errorTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1400) };
        // The tick runs once: it stops itself and puts back the focus or idle border, depending on
        // where keyboard focus is at that moment.
        _errorTimer.Tick += (_, _) =>
        {
            _errorTimer.Stop();
            FieldBorder.BorderBrush = Input.IsKeyboardFocusWithin ? FocusBorderBrush : IdleBorderBrush;
        };
        // A null default raises no property-changed callback, so this first call is what fills the
        // placeholder and tooltip.
        Sync();
    }

    public DateTime? SelectedDate
    {
        get => (DateTime?)GetValue(SelectedDateProperty);
        set => SetValue(SelectedDateProperty, value);
    }

    public string Watermark
    {
        get => (string)GetValue(WatermarkProperty);
        set => SetValue(WatermarkProperty, value);
    }

    public bool AllowEmpty
    {
        get => (bool)GetValue(AllowEmptyProperty);
        set => SetValue(AllowEmptyProperty, value);
    }

    public bool ShowWeekDay
    {
        get => (bool)GetValue(ShowWeekDayProperty);
        set => SetValue(ShowWeekDayProperty, value);
    }

    public void FocusInput()
    {
        // Selecting all lets the next keystroke replace the whole date rather than insert into it.
        Input.Focus();
        Input.SelectAll();
    }

    private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((SmartDateBox)d).Sync();
    }

    private static Brush CreateBrush(byte r, byte g, byte b)
    {
        var brush = new SolidColorBrush(Color.FromRgb(r, g, b));
        brush.Freeze();
        return brush;
    }

    /// <summary>Pushes <see cref="SelectedDate"/> into the text, weekday and marks.</summary>
    private void Sync()
    {
        // Setting Input.Text raises TextChanged synchronously. The flag tells Input_TextChanged to
        // ignore that event and makes any nested Sync return at once.
        if (_syncing) return;
        _syncing = true;

        var value = SelectedDate;
        // The text is always the canonical dd/MM/yyyy form, so after a commit a short entry such
        // as "5" is rewritten as the full date.
        Input.Text = value.HasValue ? SmartDateParser.Format(value.Value) : string.Empty;
        WeekDayText.Text = ShowWeekDay && value.HasValue ? SmartDateParser.DayName(value.Value) : string.Empty;
        PlaceholderText.Text = Watermark;
        PlaceholderText.Visibility = value.HasValue ? Visibility.Collapsed : Visibility.Visible;
        FieldBorder.ToolTip = value.HasValue
            ? $"{SmartDateParser.Describe(value.Value)}\n{KeyboardHint}"
            : KeyboardHint;

        _syncing = false;
        // Runs after the new date and weekday texts are set, because the fit depends on their
        // widths.
        FitWeekDay();
    }

    private void FieldBorder_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        FitWeekDay();
    }

    /// <summary>
    /// Hides the weekday line when the field is too narrow to show the date and
    /// the weekday side by side. Rendering only — the property is untouched.
    /// </summary>
    private void FitWeekDay()
    {
        var fieldWidth = FieldBorder.ActualWidth;
        // Width is zero before the first layout. The SizeChanged handler calls this again once the
        // field has a size.
        if (fieldWidth <= 0) return;

        // Before the button is measured its ActualWidth is 0, so its declared Width is used
        // instead.
        var buttonWidth = CalendarButton.ActualWidth > 0 ? CalendarButton.ActualWidth : CalendarButton.Width;
        // Example: a 200-wide field with 1-unit borders, a 28-wide button, 70-wide date text and 8
        // padding leaves 92. A 60-wide weekday with 4+4 margins needs 68, so the weekday stays
        // visible.
        var available = fieldWidth - FieldBorder.BorderThickness.Left - FieldBorder.BorderThickness.Right
                        - buttonWidth - TextWidth(Input.Text, Input.FontFamily, Input.FontSize, Input.FontWeight)
                        - DateTextPadding;
        var needed = TextWidth(WeekDayText.Text, WeekDayText.FontFamily, WeekDayText.FontSize, WeekDayText.FontWeight)
                     + WeekDayText.Margin.Left + WeekDayText.Margin.Right;

        WeekDayText.Visibility = available >= needed ? Visibility.Visible : Visibility.Collapsed;
    }

    private double TextWidth(string text, FontFamily family, double size, FontWeight weight)
    {
        // Empty text measures as zero. An empty date therefore leaves all the space to the
        // weekday, and an empty weekday needs only its margins.
        if (string.IsNullOrEmpty(text)) return 0;
        var typeface = new Typeface(family, FontStyles.Normal, weight, FontStretches.Normal);
        // Measured with the control's DPI scale so the result is in the same units as ActualWidth.
        // The brush has no effect on width.
        var formatted = new FormattedText(
            text,
            CultureInfo.CurrentUICulture,
            FlowDirection.LeftToRight,
            typeface,
            size,
            Brushes.Black,
            VisualTreeHelper.GetDpi(this).PixelsPerDip);
        return formatted.Width;
    }

    /// <summary>Applies the current text to the bound value, or restores the last good one.</summary>
    private void Commit()
    {
        // Blank text clears the value only when AllowEmpty is set and there is a value to clear;
        // otherwise Sync puts the last good date back. Clearing goes through the property
        // callback, which syncs the display itself.
        if (string.IsNullOrWhiteSpace(Input.Text))
        {
            if (AllowEmpty && SelectedDate.HasValue)
            {
                SelectedDate = null;
                return;
            }
            Sync();
            return;
        }

        // Today is read fresh on each commit, so relative entries such as "+3" or "5" resolve
        // against the current date.
        if (SmartDateParser.TryParse(Input.Text, DateTime.Now.Date, out var parsed))
        {
            // Only the date parts are compared. If the text names the date already held, assigning
            // it would raise no change callback, so Sync is called directly to reformat the text.
            if (SelectedDate is null || SelectedDate.Value.Date != parsed.Date)
                SelectedDate = parsed;
            else
                Sync();
            return;
        }

        // A rejected entry turns the border red and restarts the timer so the red lasts a full
        // interval. Sync then replaces the bad text with the previous value.
        FieldBorder.BorderBrush = ErrorBorderBrush;
        _errorTimer.Stop();
        _errorTimer.Start();
        Sync();
    }

    /// <summary>
    /// Keyboard date arithmetic: shifts the current value (or today) by whole
    /// units.
    /// </summary>
    private void Shift(int days = 0, int months = 0, int years = 0)
    {
        // The basis is the bound value, not the text in the box. With no value, today is the
        // basis.
        var basis = SelectedDate ?? DateTime.Now.Date;
        // Adds years, then months, then days. AddMonths clamps to the month's end, so PgUp on
        // 31/01/2026 gives 28/02/2026, and Ctrl+↑ on 29/02/2028 gives 28/02/2029.
        var moved = basis.AddYears(years).AddMonths(months).AddDays(days);
        SelectedDate = moved;
        // The property callback rewrites the text, so the whole date is selected again here and
        // the next keystroke replaces it.
        Input.SelectAll();
    }

    private void TogglePopup()
    {
        // If the popup closed during this same input, such as the click on the calendar button
        // that dismissed it, the flag blocks reopening and the popup stays closed.
        if (CalendarPopup.IsOpen || _popupJustClosed)
        {
            CalendarPopup.IsOpen = false;
            return;
        }

        var basis = SelectedDate ?? DateTime.Now.Date;
        // The calendar opens on the month of the current value, or today's month when there is
        // none, with the current value selected.
        PickerCalendar.DisplayDate = basis;
        PickerCalendar.SelectedDate = SelectedDate;
        CalendarPopup.IsOpen = true;
    }

    // ---- Events ----------------------------------------------------------------

    private void Input_GotFocus(object sender, RoutedEventArgs e)
    {
        FieldBorder.BorderBrush = FocusBorderBrush;
        // The border is thicker while focused; Input_LostFocus sets it back to 1.
        FieldBorder.BorderThickness = new Thickness(2);
        Input.SelectAll();
    }

    private void Input_LostFocus(object sender, RoutedEventArgs e)
    {
        // Commit runs first because it may start the error timer. The idle brush is applied only
        // if the timer is not running, leaving the red border for the tick to clear.
        Commit();
        FieldBorder.BorderThickness = new Thickness(1);
        if (!_errorTimer.IsEnabled)
            FieldBorder.BorderBrush = IdleBorderBrush;
    }

    private void Input_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (_syncing) return;
        // Hides the placeholder as soon as the user types, before any commit. Sync's own writes
        // are skipped by the guard, because Sync sets the visibility itself.
        PlaceholderText.Visibility = string.IsNullOrEmpty(Input.Text)
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    /// <summary>
    /// Keyboard arithmetic on the focused field: arrows move a day, Ctrl+arrows
    /// a year, paging moves a month; Alt+arrow or F4 opens the picker instead.
    /// </summary>
    private void Input_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // With Alt held, WPF reports Key.System and puts the real key in SystemKey.
        var key = e.Key == Key.System ? e.SystemKey : e.Key;
        var modifiers = Keyboard.Modifiers;
        var alt = modifiers.HasFlag(ModifierKeys.Alt);
        var ctrl = modifiers.HasFlag(ModifierKeys.Control);

        // The Alt-guarded cases come before the plain Up and Down cases, so Alt+arrow opens the
        // picker instead of shifting the date. Alt+F4 matches no case and stays unhandled.
        switch (key)
        {
            case Key.Up when alt:
            case Key.Down when alt:
            case Key.F4 when !alt:
                TogglePopup();
                e.Handled = true;
                break;
            case Key.PageUp:
                Shift(months: 1);
                e.Handled = true;
                break;
            case Key.PageDown:
                Shift(months: -1);
                e.Handled = true;
                break;
            case Key.Up:
                // Ctrl turns the day step into a year step: Ctrl+↑ on 10/06/2026 gives 10/06/2027.
                Shift(days: ctrl ? 0 : 1, years: ctrl ? 1 : 0);
                e.Handled = true;
                break;
            case Key.Down:
                Shift(days: ctrl ? 0 : -1, years: ctrl ? -1 : 0);
                e.Handled = true;
                break;
            case Key.Escape:
                // Escape is consumed only when it closes the popup; otherwise it keeps routing
                // onward.
                if (CalendarPopup.IsOpen)
                {
                    CalendarPopup.IsOpen = false;
                    e.Handled = true;
                }
                break;
            case Key.Enter:
                // Enter commits but is not marked handled, so it still travels further along the
                // route.
                Commit();
                break;
        }
    }

    private void Input_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Only the focused field reacts, so scrolling over an unfocused form leaves its dates
        // alone. Each notch moves one day whatever the size of the delta.
        if (!Input.IsKeyboardFocused) return;
        Shift(days: e.Delta > 0 ? 1 : -1);
        e.Handled = true;
    }

    /// <summary>
    /// The popup closes on the same mouse press that would reopen it, so the
    /// toggle button must not see it as "closed" and immediately open it again.
    /// </summary>
    private void CalendarButton_Click(object sender, RoutedEventArgs e)
    {
        TogglePopup();
    }

    private void CalendarPopup_Closed(object sender, EventArgs e)
    {
        // The flag stays true until queued work at Input priority runs. That covers the click that
        // closed the popup but clears the flag before the next user input.
        _popupJustClosed = true;
        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
            new Action(() => _popupJustClosed = false));
    }

    private void PickerCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
    {
        // A cleared selection is ignored, leaving the bound value as it was.
        if (PickerCalendar.SelectedDate is not { } picked) return;
        SelectedDate = picked.Date;
        CalendarPopup.IsOpen = false;
        Input.Focus();
    }

    private void Shortcut_Click(object sender, RoutedEventArgs e)
    {
        var today = DateTime.Now.Date;
        // Each shortcut button carries its choice in Tag as "yesterday", "monthStart" or
        // "monthEnd". Any other tag, or a sender that isn't a Button, picks today. monthEnd uses
        // DaysInMonth, so in February 2028 it gives the 29th.
        var date = ((sender as Button)?.Tag as string) switch
        {
            "yesterday" => today.AddDays(-1),
            "monthStart" => new DateTime(today.Year, today.Month, 1),
            "monthEnd" => new DateTime(today.Year, today.Month, DateTime.DaysInMonth(today.Year, today.Month)),
            _ => today,
        };
        SelectedDate = date;
        CalendarPopup.IsOpen = false;
        Input.Focus();
    }
}
