/*
 * Provides a picker for a range of two dates. StartDate and EndDate are bindable dependency
 * properties whose change callbacks keep the start no later than the end and rebuild a summary on
 * the presets button. Preset buttons in a popup compute a range from today. They set both dates
 * with the change callbacks muted, then show the preset's caption as the summary. Labels default
 * to translated text and are translated again on language changes while the control is loaded. A
 * short-lived flag stops a click that closed the popup from reopening it at once.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.Controls.DateInput
{
    public partial class DateRangeBox : UserControl
    {
        /// <summary>
        /// Two-way by default, so a plain binding writes picked dates back to its source; the
        /// callback clamps the range and refreshes the summary.
        /// </summary>
        public static readonly DependencyProperty StartDateProperty =
            DependencyProperty.Register(
                nameof(StartDate),
                typeof(DateTime?),
                typeof(DateRangeBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnStartDateChanged));

        public static readonly DependencyProperty EndDateProperty =
            DependencyProperty.Register(
                nameof(EndDate),
                typeof(DateTime?),
                typeof(DateRangeBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEndDateChanged));

        public static readonly DependencyProperty StartLabelProperty =
            DependencyProperty.Register(nameof(StartLabel), typeof(string), typeof(DateRangeBox), new PropertyMetadata(null));

        public static readonly DependencyProperty EndLabelProperty =
            DependencyProperty.Register(nameof(EndLabel), typeof(string), typeof(DateRangeBox), new PropertyMetadata(null));

        public static readonly DependencyProperty AllowEmptyProperty =
            DependencyProperty.Register(nameof(AllowEmpty), typeof(bool), typeof(DateRangeBox), new PropertyMetadata(false));

        /// <summary>
        /// The callback resizes the labels row and hides or shows all three label texts, the
        /// presets label included.
        /// </summary>
        public static readonly DependencyProperty ShowLabelsProperty =
            DependencyProperty.Register(
                nameof(ShowLabels),
                typeof(bool),
                typeof(DateRangeBox),
                new PropertyMetadata(true, (d, e) => ((DateRangeBox)d).ApplyLabelsVisibility((bool)e.NewValue)));

        /// <summary>
        /// The callback hides the presets button, its label and its column together.
        /// </summary>
        public static readonly DependencyProperty ShowPresetsProperty =
            DependencyProperty.Register(
                nameof(ShowPresets),
                typeof(bool),
                typeof(DateRangeBox),
                new PropertyMetadata(true, (d, e) => ((DateRangeBox)d).ApplyPresetsVisibility((bool)e.NewValue)));

        /// <summary>
        /// True only while Preset_Click assigns both dates, so the date callbacks neither clamp a
        /// half-applied range nor clear the preset caption.
        /// </summary>
        private bool _applyingPreset;
        /// <summary>
        /// Set by the popup's Closed event and cleared once the dispatcher reaches Input priority;
        /// while it is set, a presets button click only closes.
        /// </summary>
        private bool _popupJustClosed;
        /// <summary>
        /// Caption of the preset last applied; any later date change sets it back to null, so the
        /// summary falls back to the day count.
        /// </summary>
        private string _activePreset;

        public DateRangeBox()
        {
            // Labels and summary are filled right after InitializeComponent because both write to
            // named elements it creates.
            InitializeComponent();
            ApplyDefaultLabels();
            RefreshSummary();
            // Re-applies default labels after a language switch while loaded; the handler is
            // detached on unload so the shared instance does not keep this control referenced.
            Loaded += (_, _) =>
            {
                // Removing before adding keeps a control that is loaded several times from
                // subscribing more than once.
                TranslationSource.Instance.PropertyChanged -= OnTranslationChanged;
                TranslationSource.Instance.PropertyChanged += OnTranslationChanged;
                ApplyDefaultLabels();
            };
            Unloaded += (_, _) => TranslationSource.Instance.PropertyChanged -= OnTranslationChanged;
        }

        private void OnTranslationChanged(object sender, PropertyChangedEventArgs e)
        {
            ApplyDefaultLabels();
        }

        private void ApplyDefaultLabels()
        {
            // Only labels with no local value are filled with translated text, so a label or
            // binding supplied by the caller is left alone.
            if (ReadLocalValue(StartLabelProperty) == DependencyProperty.UnsetValue)
            {
                SetCurrentValue(StartLabelProperty, TranslationSource.Instance["DateRangeFromLabel"]);
            }
            if (ReadLocalValue(EndLabelProperty) == DependencyProperty.UnsetValue)
            {
                SetCurrentValue(EndLabelProperty, TranslationSource.Instance["DateRangeToLabel"]);
            }
        }

        public DateTime? StartDate
        {
            get => (DateTime?)GetValue(StartDateProperty);
            set => SetValue(StartDateProperty, value);
        }

        public DateTime? EndDate
        {
            get => (DateTime?)GetValue(EndDateProperty);
            set => SetValue(EndDateProperty, value);
        }

        public string StartLabel
        {
            get => (string)GetValue(StartLabelProperty);
            set => SetValue(StartLabelProperty, value);
        }

        public string EndLabel
        {
            get => (string)GetValue(EndLabelProperty);
            set => SetValue(EndLabelProperty, value);
        }

        public bool AllowEmpty
        {
            get => (bool)GetValue(AllowEmptyProperty);
            set => SetValue(AllowEmptyProperty, value);
        }

        public bool ShowLabels
        {
            get => (bool)GetValue(ShowLabelsProperty);
            set => SetValue(ShowLabelsProperty, value);
        }

        public bool ShowPresets
        {
            get => (bool)GetValue(ShowPresetsProperty);
            set => SetValue(ShowPresetsProperty, value);
        }

        /// <summary>
        /// Example: with EndDate on the 5th, picking StartDate on the 9th sets EndDate to the 9th.
        /// That assignment re-enters OnEndDateChanged, which finds the range valid and refreshes
        /// the summary again.
        /// </summary>
        private static void OnStartDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (DateRangeBox)d;
            if (ctl._applyingPreset) return;
            ctl._activePreset = null;
            if (ctl.StartDate.HasValue && ctl.EndDate.HasValue && ctl.StartDate.Value > ctl.EndDate.Value)
            {
                ctl.EndDate = ctl.StartDate;
            }
            ctl.RefreshSummary();
        }

        /// <summary>
        /// Mirror of the start handler: an end before the start pulls the start down to it, so a
        /// start on the 10th and an end set to the 4th leave both on the 4th.
        /// </summary>
        private static void OnEndDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (DateRangeBox)d;
            if (ctl._applyingPreset) return;
            ctl._activePreset = null;
            if (ctl.StartDate.HasValue && ctl.EndDate.HasValue && ctl.EndDate.Value < ctl.StartDate.Value)
            {
                ctl.StartDate = ctl.EndDate;
            }
            ctl.RefreshSummary();
        }

        private void ApplyLabelsVisibility(bool visible)
        {
            LabelsRow.Height = visible ? GridLength.Auto : new GridLength(0);
            var labelVis = visible ? Visibility.Visible : Visibility.Collapsed;
            StartLabelText.Visibility = labelVis;
            EndLabelText.Visibility = labelVis;
            PresetsLabelText.Visibility = labelVis;
        }

        private void ApplyPresetsVisibility(bool visible)
        {
            var vis = visible ? Visibility.Visible : Visibility.Collapsed;
            PresetsButton.Visibility = vis;
            // The presets label needs both flags, because ApplyLabelsVisibility may have hidden
            // it.
            PresetsLabelText.Visibility = visible && ShowLabels ? Visibility.Visible : Visibility.Collapsed;
            PresetsColumn.Width = visible ? GridLength.Auto : new GridLength(0);
        }

        /// <summary>
        /// Button text comes first from the active preset caption, then from the day count when
        /// both dates exist, and otherwise from a generic caption. The tooltip describes the range
        /// only when both dates are set.
        /// </summary>
        private void RefreshSummary()
        {
            if (_activePreset != null)
            {
                PresetsButtonText.Text = _activePreset;
            }
            else if (StartDate.HasValue && EndDate.HasValue)
            {
                // Inclusive count on the date parts only: the 1st to the 7th gives 6 + 1 = 7, and
                // equal dates give 1.
                var days = (EndDate.Value.Date - StartDate.Value.Date).Days + 1;
                PresetsButtonText.Text = SmartDateParser.DurationText(days);
            }
            else
            {
                PresetsButtonText.Text = TranslationSource.Instance["DateRangePresetsButton"];
            }

            PresetsButton.ToolTip = StartDate.HasValue && EndDate.HasValue
                ? string.Format(
                    TranslationSource.Instance["DateRangePresetsTooltipWithRange"],
                    SmartDateParser.Describe(StartDate.Value),
                    SmartDateParser.Describe(EndDate.Value))
                : TranslationSource.Instance["DateRangePresetsTooltip"];
        }

        private void PresetsButton_Click(object sender, RoutedEventArgs e)
        {
            // An open popup and one that has just closed both lead to a close, so the click that
            // dismissed the popup does not reopen it.
            if (PresetsPopup.IsOpen || _popupJustClosed)
            {
                PresetsPopup.IsOpen = false;
                return;
            }
            PresetsPopup.IsOpen = true;
        }

        private void PresetsPopup_Closed(object sender, EventArgs e)
        {
            _popupJustClosed = true;
            // The reset is queued at Input priority, so the flag stays set until the dispatcher
            // reaches that priority.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() => { _popupJustClosed = false; }));
        }

        private void Preset_Click(object sender, RoutedEventArgs e)
        {
            // Preset buttons carry their range key in Tag; a sender that is not a button, or a Tag
            // that is not a string, is ignored.
            if (sender is not Button btn || btn.Tag is not string key) return;
            // Taking the Date part drops the time, so every preset boundary falls at local
            // midnight.
            var today = DateTime.Now.Date;
            var (start, end) = Compute(key, today);
            // Both dates are written with the callbacks muted. Without this, a start later than
            // the old end would clamp the end and clear the caption.
            _applyingPreset = true;
            StartDate = start;
            EndDate = end;
            _applyingPreset = false;
            // Content that is not a string gives null, so the summary then shows the day count.
            _activePreset = btn.Content as string;
            RefreshSummary();
            PresetsPopup.IsOpen = false;
        }

        /// <summary>
        /// Ranges are inclusive. On March 15, last7 gives March 9 to 15 (seven days), last30 gives
        /// thirty days ending today, and thisMonth gives March 1 to 15. Any key not listed yields
        /// today to today.
        /// </summary>
        private static (DateTime, DateTime) Compute(string key, DateTime today)
        {
            switch (key)
            {
                case "yesterday":   { var y = today.AddDays(-1); return (y, y); }
                case "last7":       return (today.AddDays(-6), today);
                case "last30":      return (today.AddDays(-29), today);
                case "thisMonth":   return (new DateTime(today.Year, today.Month, 1), today);
                case "lastMonth":   return LastMonth(today);
                case "thisYear":    return (new DateTime(today.Year, 1, 1), today);
                case "lastYear":    return (new DateTime(today.Year - 1, 1, 1), new DateTime(today.Year - 1, 12, 31));
                default:            return (today, today);
            }
        }

        /// <summary>
        /// From March 15, the first of this month is March 1, one month back is February 1, and a
        /// month on less a day is February 28 or 29. In January, AddMonths crosses into December of
        /// the previous year.
        /// </summary>
        private static (DateTime, DateTime) LastMonth(DateTime today)
        {
            var firstOfThisMonth = new DateTime(today.Year, today.Month, 1);
            var lastMonthStart = firstOfThisMonth.AddMonths(-1);
            var lastMonthEnd = lastMonthStart.AddMonths(1).AddDays(-1);
            return (lastMonthStart, lastMonthEnd);
        }
    }
}
