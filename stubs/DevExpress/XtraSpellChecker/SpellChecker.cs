// Stand-in for DevExpress (not served by any registry here): the spell checker and its dictionaries (WeCantSpell.Hunspell).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraSpellChecker.Forms;
using WeCantSpell.Hunspell;

namespace DevExpress.XtraSpellChecker
{
    public enum SpellCheckMode { OnDemand, AsYouType }

    public partial class FormShowingEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void FormShowingEventHandler(object sender, FormShowingEventArgs e);

    public abstract partial class SpellCheckerDictionaryBase
    {
        public string DictionaryPath { get; set; }

        public CultureInfo Culture { get; set; }

        public abstract void Load();

        public abstract bool Contains(string word);

        internal virtual IEnumerable<string> Suggest(string word) => Enumerable.Empty<string>();
    }

    public partial class HunspellDictionary : SpellCheckerDictionaryBase
    {
        private WordList _words;

        public string GrammarPath { get; set; }

        public override void Load() => _words = WordList.CreateFromFiles(DictionaryPath, GrammarPath);

        public override bool Contains(string word) => _words != null && _words.Check(word);

        internal override IEnumerable<string> Suggest(string word) => _words?.Suggest(word) ?? Enumerable.Empty<string>();
    }

    public partial class SpellCheckerCustomDictionary : SpellCheckerDictionaryBase
    {
        private readonly HashSet<string> _words = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public override void Load()
        {
            _words.Clear();
            if (File.Exists(DictionaryPath))
                _words.UnionWith(File.ReadAllLines(DictionaryPath).Select(w => w.Trim()).Where(w => w.Length > 0));
        }

        public void AddWord(string word)
        {
            if (_words.Add(word) && DictionaryPath != null)
                File.AppendAllText(DictionaryPath, word + Environment.NewLine);
            SpellChecker.RaiseChanged();
        }

        public override bool Contains(string word) => _words.Contains(word);
    }

    public partial class DictionaryCollection : Collection<SpellCheckerDictionaryBase>
    {
        protected override void InsertItem(int index, SpellCheckerDictionaryBase item) { base.InsertItem(index, item); SpellChecker.RaiseChanged(); }

        protected override void ClearItems() { base.ClearItems(); SpellChecker.RaiseChanged(); }
    }

    public partial class SharedDictionaryStorage : Component
    {
        internal static readonly List<SharedDictionaryStorage> All = new List<SharedDictionaryStorage>();

        public SharedDictionaryStorage() { lock (All) All.Add(this); }

        public SharedDictionaryStorage(IContainer container) : this() { container?.Add(this); }

        public DictionaryCollection Dictionaries { get; } = new DictionaryCollection();

        protected override void Dispose(bool disposing)
        {
            lock (All) All.Remove(this);
            base.Dispose(disposing);
        }
    }

    public partial class OptionsSpelling
    {
        private readonly DefaultBoolean[] _values = { DefaultBoolean.Default, DefaultBoolean.Default, DefaultBoolean.Default, DefaultBoolean.Default, DefaultBoolean.Default, DefaultBoolean.Default };

        private DefaultBoolean Set(int i, DefaultBoolean value) { if (_values[i] != value) { _values[i] = value; SpellChecker.RaiseChanged(); } return value; }

        public DefaultBoolean IgnoreUpperCaseWords { get => _values[0]; set => Set(0, value); }

        public DefaultBoolean IgnoreMixedCaseWords { get => _values[1]; set => Set(1, value); }

        public DefaultBoolean IgnoreUri { get => _values[2]; set => Set(2, value); }

        public DefaultBoolean IgnoreEmails { get => _values[3]; set => Set(3, value); }

        public DefaultBoolean IgnoreRepeatedWords { get => _values[4]; set => Set(4, value); }

        public DefaultBoolean IgnoreWordsWithNumbers { get => _values[5]; set => Set(5, value); }
    }

    public partial class SpellCheckerFormsManager
    {
        private readonly SpellChecker _checker;

        internal SpellCheckerFormsManager(SpellChecker checker) { _checker = checker; }

        public SpellingOptionsForm OptionsForm => new SpellingOptionsForm(_checker);
    }

    public partial class SpellChecker : Component
    {
        internal static readonly Regex WordRx = new Regex(@"[\p{L}\p{M}\p{N}_]+(?:['’][\p{L}\p{M}]+)*");
        private static readonly Regex UriRx = new Regex(@"\b(?:[a-z][a-z0-9+.-]*://|www\.)\S*[\w/]", RegexOptions.IgnoreCase);
        private static readonly Regex EmailRx = new Regex(@"[\w.+-]+@[\w-]+(?:\.[\w-]+)+");
        internal static event EventHandler Changed;
        private SpellCheckMode _mode;
        private CultureInfo _culture = new CultureInfo("en-US");

        public SpellChecker() { FormsManager = new SpellCheckerFormsManager(this); }

        public SpellChecker(IContainer container) : this() { container?.Add(this); }

        public event FormShowingEventHandler OptionsFormShowing;

        public SpellCheckMode SpellCheckMode { get => _mode; set { _mode = value; RaiseChanged(); } }

        public CultureInfo Culture { get => _culture; set { _culture = value; RaiseChanged(); } }

        public OptionsSpelling OptionsSpelling { get; } = new OptionsSpelling();

        public DictionaryCollection Dictionaries { get; } = new DictionaryCollection();

        public SpellCheckerFormsManager FormsManager { get; }

        internal static void RaiseChanged() => Changed?.Invoke(null, EventArgs.Empty);

        public void ShowSpellingOptionsForm()
        {
            var e = new FormShowingEventArgs();
            OptionsFormShowing?.Invoke(this, e);
            if (!e.Handled)
                using (var form = FormsManager.OptionsForm)
                    form.ShowDialog();
        }

        internal List<SpellCheckerDictionaryBase> AllDictionaries()
        {
            lock (SharedDictionaryStorage.All)
                return SharedDictionaryStorage.All.SelectMany(s => s.Dictionaries).Concat(Dictionaries).ToList();
        }

        private IEnumerable<SpellCheckerDictionaryBase> DictionariesFor(CultureInfo culture) => AllDictionaries().Where(d => d.Culture != null && d.Culture.Name == (culture ?? Culture).Name);

        private static bool On(DefaultBoolean b) => b != DefaultBoolean.False;

        public bool IsMisspelledWord(string word, CultureInfo culture)
        {
            word = word.Replace('’', '\'');
            if (word.All(char.IsDigit) || (On(OptionsSpelling.IgnoreWordsWithNumbers) && word.Any(char.IsDigit)))
                return false;
            if (word.Length > 1 && word.All(c => !char.IsLower(c)) && On(OptionsSpelling.IgnoreUpperCaseWords))
                return false;
            if (word.Skip(1).Any(char.IsUpper) && word.Any(char.IsLower) && On(OptionsSpelling.IgnoreMixedCaseWords))
                return false;
            if ((On(OptionsSpelling.IgnoreUri) && UriRx.IsMatch(word)) || (On(OptionsSpelling.IgnoreEmails) && EmailRx.IsMatch(word)))
                return false;
            var dictionaries = DictionariesFor(culture).ToList();
            return dictionaries.Count > 0 && !dictionaries.Any(d => d.Contains(word));
        }

        internal List<string> Suggest(string word) => DictionariesFor(null).SelectMany(d => d.Suggest(word.Replace('’', '\''))).Distinct().Take(6).ToList();

        internal SpellCheckerCustomDictionary CustomDictionary => DictionariesFor(null).OfType<SpellCheckerCustomDictionary>().FirstOrDefault();

        internal List<Tuple<int, int>> Check(string text)
        {
            var skip = new List<Match>();
            if (On(OptionsSpelling.IgnoreUri)) skip.AddRange(UriRx.Matches(text).Cast<Match>());
            if (On(OptionsSpelling.IgnoreEmails)) skip.AddRange(EmailRx.Matches(text).Cast<Match>());
            var errors = new List<Tuple<int, int>>();
            Match prev = null;
            foreach (Match m in WordRx.Matches(text))
            {
                if (skip.Any(s => m.Index >= s.Index && m.Index < s.Index + s.Length))
                    continue;
                bool repeated = prev != null && !On(OptionsSpelling.IgnoreRepeatedWords) && string.Equals(prev.Value, m.Value, StringComparison.OrdinalIgnoreCase)
                    && text.Substring(prev.Index + prev.Length, m.Index - prev.Index - prev.Length).All(c => c == ' ');
                if (repeated || IsMisspelledWord(m.Value, null))
                    errors.Add(Tuple.Create(m.Index, m.Length));
                prev = m;
            }
            return errors;
        }
    }
}
