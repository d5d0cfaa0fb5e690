using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace IxdaLor.ERP.Wpf.Controls;

/// <summary>
/// In-box numeric spinner drawn inside the edge of a focused NumericTextBox — up/down
/// chevrons. Hover highlight and press-and-hold repeat; press routes to StepBy, the same
/// path as Up/Down and the wheel, so there is one increment code path.
/// </summary>
internal sealed class NumericSpinnerAdorner : Adorner
{
    /// <summary>
    /// Width reserved inside the textbox border for the two-button spinner, shared with
    /// NumericTextBox so its text padding opens up on the spinner side while editing.
    /// </summary>
    internal const double SpinnerWidth = 15;

    // Theme palette — plain frozen brushes.
    private static readonly Brush GlyphBrush;
    private static readonly Brush HoverBrush;
    private static readonly Brush SeparatorBrush;

    static NumericSpinnerAdorner()
    {
        GlyphBrush = new SolidColorBrush(Color.FromRgb(27, 122, 90));
        HoverBrush = new SolidColorBrush(Color.FromRgb(220, 234, 225));
        SeparatorBrush = new SolidColorBrush(Color.FromRgb(216, 226, 219));
        // Frozen brushes are immutable, so every spinner instance can share them without change
        // tracking.
        GlyphBrush.Freeze(); HoverBrush.Freeze(); SeparatorBrush.Freeze();
    }

    private readonly VisualCollection _visuals;
    private readonly Border _root;
    private readonly DispatcherTimer _repeat;
    private readonly bool _rtl;

    private Action _repeating;

    internal NumericSpinnerAdorner(NumericTextBox owner) : base(owner)
    {
        _visuals = new VisualCollection(this);
        // Flow direction is read once. The adorner is rebuilt on each focus, so a change shows on
        // the next focus.
        _rtl = owner.FlowDirection == System.Windows.FlowDirection.RightToLeft;
        // The first repeat comes 90 ms after the initial step, then every 90 ms while the button
        // is held.
        _repeat = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(90) };
        // After StopRepeat clears the action, a tick that was already queued does nothing.
        _repeat.Tick += (_, _) => _repeating?.Invoke();

        var grid = new Grid();
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        var up = BuildButton("▲", () => owner.StepBy(owner.Step));
        var down = BuildButton("▼", () => owner.StepBy(-owner.Step));
        Grid.SetRow(down, 1);
        grid.Children.Add(up);
        grid.Children.Add(down);

        _root = new Border { BorderBrush = SeparatorBrush };
        // Separator line on one side of the spinner, chosen by flow direction.
        _root.BorderThickness = _rtl
            ? new Thickness(1, 0, 0, 0)
            : new Thickness(0, 0, 1, 0);
        _root.Child = grid;
        // Follows the owner's Background, so the spinner strip matches the box even when the
        // background changes.
        _root.SetBinding(Border.BackgroundProperty,
            new System.Windows.Data.Binding("Background") { Source = owner });

        _visuals.Add(_root);
    }

    private FrameworkElement BuildButton(string glyph, Action onPress)
    {
        var border = new Border
        {
            Background = Brushes.Transparent,
            Cursor = Cursors.Hand,
            Child = new TextBlock
            {
                Text = glyph,
                FontSize = 7,
                Foreground = GlyphBrush,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            }
        };
        border.MouseEnter += (_, _) => border.Background = HoverBrush;
        border.MouseLeave += (_, _) => border.Background = Brushes.Transparent;
        border.MouseLeftButtonDown += (_, e) =>
        {
            e.Handled = true;   // keep the owner's focus while spinning
            onPress();
            // Classic press-and-hold repeat after the initial step.
            _repeating = onPress;
            _repeat.Start();
            // Capture keeps the button-up routed here when the pointer drifts off the button, so
            // the repeat still stops.
            border.CaptureMouse();
        };
        border.MouseLeftButtonUp += (_, e) =>
        {
            e.Handled = true;
            StopRepeat(border);
        };
        // Capture lost elsewhere, or released by StopRepeat itself, ends the repeat. StopRepeat
        // tolerates this re-entry.
        border.LostMouseCapture += (_, _) => StopRepeat(null);
        return border;
    }

    private void StopRepeat(Border border)
    {
        _repeat.Stop();
        _repeating = null;
        border?.ReleaseMouseCapture();
    }

    /// <summary>Stop the repeat timer — called when the adorner is removed.</summary>
    internal void Detach() => StopRepeat(null);

    protected override int VisualChildrenCount => _visuals.Count;
    protected override Visual GetVisualChild(int index) => _visuals[index];

    protected override Size MeasureOverride(Size constraint)
    {
        _root.Measure(constraint);
        // Claims the whole textbox area. The spinner strip itself is placed in ArrangeOverride.
        return AdornedElement.RenderSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var h = AdornedElement.RenderSize.Height;
        var w = AdornedElement.RenderSize.Width;
        // 1.5 px inset inside the textbox border.
        var x = _rtl ? Math.Max(0, w - SpinnerWidth - 1.5) : 1.5;
        // Example: a 100 x 24 box gives a 15 x 21 strip at x 1.5, or at x 83.5 right to left.
        _root.Arrange(new Rect(x, 1.5, SpinnerWidth, Math.Max(0, h - 3)));
        return finalSize;
    }
}
