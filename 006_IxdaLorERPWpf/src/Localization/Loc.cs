using System.Windows.Data;
using System.Windows.Markup;

namespace IxdaLor.ERP.Wpf.Localization
{
    /// <summary>XAML <c>{lex:Loc Key}</c>: a binding to the key's text that follows the language.</summary>
    public class Loc : MarkupExtension
    {
        public Loc() { }

        public Loc(string key) => Key = key;

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider) =>
            new Binding($"[{Key}]") { Source = TranslationSource.Instance, Mode = BindingMode.OneWay }.ProvideValue(serviceProvider);
    }
}
