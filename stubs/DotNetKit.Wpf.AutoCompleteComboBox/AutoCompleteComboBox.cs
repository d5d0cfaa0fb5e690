// Stand-in for DotNetKit's AutoCompleteComboBox (not the real library, which is not served here): an
// editable ComboBox that, the Setting's Delay after the user types, filters its items with the
// Setting's filter on each item's text (TextSearch.TextPath, else DisplayMemberPath, else ToString),
// keeps at most MaxSuggestionCount of them and opens the drop-down.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;

namespace DotNetKit.Windows.Controls;

public class AutoCompleteComboBoxSetting
{
    public virtual Predicate<object> GetFilter(string query, Func<object, string> stringFromItem)
        => item => (stringFromItem(item) ?? string.Empty).Contains(query, StringComparison.CurrentCultureIgnoreCase);

    public virtual int MaxSuggestionCount => 100;

    public virtual TimeSpan Delay => TimeSpan.FromMilliseconds(300);
}

public class AutoCompleteComboBox : ComboBox
{
    private static readonly AutoCompleteComboBoxSetting DefaultSetting = new();
    private readonly DispatcherTimer _timer = new();
    private bool _suggesting;

    public AutoCompleteComboBox()
    {
        IsEditable = true;
        IsTextSearchEnabled = false;
        _timer.Tick += (_, _) =>
        {
            _timer.Stop();
            Suggest();
        };
        AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnTextChanged));
    }

    public AutoCompleteComboBoxSetting Setting { get; set; }

    private void OnTextChanged(object sender, TextChangedEventArgs e)
    {
        // Text written by the filter or by choosing an item is no query.
        if (_suggesting || (SelectedItem != null && TextOf(SelectedItem) == Text))
            return;
        _timer.Stop();
        _timer.Interval = (Setting ?? DefaultSetting).Delay;
        _timer.Start();
    }

    private void Suggest()
    {
        var setting = Setting ?? DefaultSetting;
        string text = Text;
        _suggesting = true;
        try
        {
            if (string.IsNullOrEmpty(text))
            {
                Items.Filter = null;
                return;
            }

            var filter = setting.GetFilter(text, TextOf);
            int count = 0;
            Items.Filter = item => filter(item) && count++ < setting.MaxSuggestionCount;
            // Filtering can drop the selection and with it the typed text: the text stays as typed.
            if (Text != text)
                Text = text;
            if (GetTemplateChild("PART_EditableTextBox") is TextBox box)
                box.CaretIndex = text.Length;
            IsDropDownOpen = !Items.IsEmpty;
        }
        finally
        {
            _suggesting = false;
        }
    }

    private string TextOf(object item)
    {
        var path = TextSearch.GetTextPath(this);
        if (string.IsNullOrEmpty(path))
            path = DisplayMemberPath;
        if (item == null || string.IsNullOrEmpty(path))
            return item?.ToString();

        var probe = new TextProbe();
        BindingOperations.SetBinding(probe, TextProbe.ValueProperty, new Binding(path) { Source = item, Mode = BindingMode.OneTime });
        return probe.GetValue(TextProbe.ValueProperty)?.ToString();
    }

    private sealed class TextProbe : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(TextProbe));
    }
}
