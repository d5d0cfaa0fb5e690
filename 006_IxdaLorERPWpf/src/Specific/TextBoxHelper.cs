/*
 * Shows a hint in an empty TextBox by painting its Background with a VisualBrush of grey text.
 * Setting Watermark subscribes Refresh to TextChanged and runs it once, so the hint appears before
 * any typing. Non-TextBox elements are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IxdaLor.ERP.Wpf.Specific
{
    /// <summary>
    /// Attached <c>Watermark</c>: a grey hint drawn in a text box while it is empty.
    /// </summary>
    public static class TextBoxHelper
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.RegisterAttached(
            "Watermark", typeof(string), typeof(TextBoxHelper), new PropertyMetadata(null, OnWatermarkChanged));

        public static string GetWatermark(DependencyObject element) => (string)element.GetValue(WatermarkProperty);

        public static void SetWatermark(DependencyObject element, string value) => element.SetValue(WatermarkProperty, value);

        private static void OnWatermarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TextBox box)
                return;
            // Unsubscribing before subscribing leaves one handler however often the watermark
            // changes.
            box.TextChanged -= Refresh;
            box.TextChanged += Refresh;
            Refresh(box, null);
        }

        private static void Refresh(object sender, TextChangedEventArgs e)
        {
            var box = (TextBox)sender;
            var text = GetWatermark(box);
            // When the box has text, or the hint is null or empty, the local Background is cleared
            // rather than replaced. The styled background then returns, but a Background set
            // directly on the box is lost as well.
            if (string.IsNullOrEmpty(box.Text) && !string.IsNullOrEmpty(text))
                box.Background = new VisualBrush(new TextBlock { Text = text, Foreground = Brushes.Gray, Margin = new Thickness(4, 0, 4, 0) })
                {
                    Stretch = Stretch.None,
                    AlignmentX = AlignmentX.Left,
                };
            else
                box.ClearValue(Control.BackgroundProperty);
        }
    }
}
