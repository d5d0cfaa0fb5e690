// Stand-in for the Extended WPF Toolkit's DateTimeUpDown (not the real one, which is not served here):
// a DatePicker whose Value (two-way by default, as the real control's) is its selected date.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit;

public class DateTimeUpDown : DatePicker
{
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
        nameof(Value), typeof(DateTime?), typeof(DateTimeUpDown),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public DateTimeUpDown()
    {
        SetBinding(SelectedDateProperty, new Binding(nameof(Value)) { Source = this, Mode = BindingMode.TwoWay });
    }

    public DateTime? Value
    {
        get => (DateTime?)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }
}
