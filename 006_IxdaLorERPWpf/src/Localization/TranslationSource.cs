using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace IxdaLor.ERP.Wpf.Localization
{
    /// <summary>
    /// The text of every UI key for the current culture, read from the key tables Strings.txt
    /// (all keys) and Strings.&lt;language&gt;.txt (the keys that differ in that language).
    /// Bindings to the indexer refresh when <see cref="Culture"/> changes.
    /// </summary>
    public class TranslationSource : INotifyPropertyChanged
    {
        public static TranslationSource Instance { get; } = new TranslationSource();

        private readonly Dictionary<string, string> _texts = Load("Strings.txt");
        private Dictionary<string, string> _cultureTexts = new();
        private CultureInfo _culture = CultureInfo.GetCultureInfo("ar");

        private TranslationSource()
        {
            _cultureTexts = Load($"Strings.{_culture.TwoLetterISOLanguageName}.txt");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The text of a key; an unknown key reads as itself.</summary>
        public string this[string key] =>
            key != null && (_cultureTexts.TryGetValue(key, out var text) || _texts.TryGetValue(key, out text)) ? text : key;

        public CultureInfo Culture
        {
            get => _culture;
            set
            {
                if (value == null || Equals(_culture, value)) return;
                _culture = value;
                _cultureTexts = Load($"Strings.{value.TwoLetterISOLanguageName}.txt");
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }

        private static Dictionary<string, string> Load(string name)
        {
            var texts = new Dictionary<string, string>();
            using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("IxdaLor.ERP.Wpf.Localization." + name);
            if (stream == null) return texts;
            using var reader = new StreamReader(stream);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var at = line.IndexOf('=');
                if (at <= 0 || line.StartsWith('#')) continue;
                texts[line[..at]] = line[(at + 1)..].Replace("\\n", "\n");
            }
            return texts;
        }
    }
}
