// Stand-in for MahApps.Metro's controls (not the real library, which is not served here): a MetroWindow
// is a plain Window, a TransitioningContentControl a ContentControl that swaps its content without an
// animation, and TextBoxHelper's attached properties only hold their values (the real library's
// templates draw the clear button and the floating watermark; this one has none).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls;

public class MetroWindow : Window
{
}

public enum TransitionType
{
    Normal
}

public class TransitioningContentControl : ContentControl
{
    public static readonly DependencyProperty TransitionProperty = DependencyProperty.Register(
        nameof(Transition), typeof(TransitionType), typeof(TransitioningContentControl), new PropertyMetadata(TransitionType.Normal));

    public TransitionType Transition
    {
        get => (TransitionType)GetValue(TransitionProperty);
        set => SetValue(TransitionProperty, value);
    }
}

public static class TextBoxHelper
{
    public static readonly DependencyProperty ClearTextButtonProperty = DependencyProperty.RegisterAttached(
        "ClearTextButton", typeof(bool), typeof(TextBoxHelper), new PropertyMetadata(false));

    public static readonly DependencyProperty UseFloatingWatermarkProperty = DependencyProperty.RegisterAttached(
        "UseFloatingWatermark", typeof(bool), typeof(TextBoxHelper), new PropertyMetadata(false));

    public static bool GetClearTextButton(DependencyObject element) => (bool)element.GetValue(ClearTextButtonProperty);

    public static void SetClearTextButton(DependencyObject element, bool value) => element.SetValue(ClearTextButtonProperty, value);

    public static bool GetUseFloatingWatermark(DependencyObject element) => (bool)element.GetValue(UseFloatingWatermarkProperty);

    public static void SetUseFloatingWatermark(DependencyObject element, bool value) => element.SetValue(UseFloatingWatermarkProperty, value);
}
