// Stand-in for DevExpress.Xpf.SpellChecker.SpellChecker: checks a control's text word by word against its
// dictionaries (those of its culture) and, for each word none of them holds, asks in a small window:
// change it (to a suggestion or a typed word), ignore it once or always, add it to the custom dictionary,
// or stop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using DevExpress.XtraSpellChecker;
using DevExpress.XtraSpellChecker.Native;

namespace DevExpress.Xpf.SpellChecker
{
    public class SpellChecker
    {
        public CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;
        public List<SpellCheckerDictionaryBase> Dictionaries { get; } = new List<SpellCheckerDictionaryBase>();

        IEnumerable<SpellCheckerDictionaryBase> InUse
        {
            get
            {
                return Dictionaries.Where(d => d.Culture == null || Equals(d.Culture, CultureInfo.InvariantCulture)
                    || Equals(Culture, CultureInfo.InvariantCulture) || Equals(d.Culture, Culture));
            }
        }

        public void Check(object control)
        {
            ISpellCheckTextController text = SpellCheckTextControllersManager.Default.CreateController(control);
            if (text == null) return;
            List<SpellCheckerDictionaryBase> dictionaries = InUse.ToList();
            string alphabet = dictionaries.Select(d => d.Alphabet).FirstOrDefault(a => !string.IsNullOrEmpty(a));
            string letter = alphabet == null ? @"\p{L}"
                : "[" + string.Concat((alphabet.ToLowerInvariant() + alphabet.ToUpperInvariant()).Where(char.IsLetter).Select(c => "\\u" + ((int)c).ToString("x4"))) + "]";
            var word = new Regex(letter + "+(?:'" + letter + "+)*");
            var ignored = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            Window owner = control is DependencyObject o ? Window.GetWindow(o) : null;
            int from = 0;
            for (Match m = word.Match(text.Text, 0); m.Success; m = word.Match(text.Text, Math.Min(from, text.Text.Length)))
            {
                from = m.Index + m.Length;
                if (ignored.Contains(m.Value) || dictionaries.Any(d => d.Contains(m.Value))) continue;
                text.Select(m.Index, m.Length);
                var ask = new SpellingWindow(m.Value, dictionaries.SelectMany(d => d.Suggest(m.Value)).Distinct().Take(10)) { Owner = owner };
                if (ask.ShowDialog() != true) return;
                if (ask.Choice == "Change")
                {
                    text.Replace(m.Index, m.Length, ask.NewWord);
                    from = m.Index + ask.NewWord.Length;
                }
                else if (ask.Choice == "Ignore All") ignored.Add(m.Value);
                else if (ask.Choice == "Add") dictionaries.OfType<SpellCheckerCustomDictionary>().FirstOrDefault()?.AddWord(m.Value);
            }
            MessageBox.Show("The spelling check is complete.", "Spelling");
        }
    }

    class SpellingWindow : Window
    {
        readonly TextBox change = new TextBox { Margin = new Thickness(4) };

        public string Choice { get; private set; }
        public string NewWord { get { return change.Text; } }

        public SpellingWindow(string word, IEnumerable<string> suggestions)
        {
            Title = "Spelling";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            var list = new ListBox { Height = 120, Margin = new Thickness(4), ItemsSource = suggestions.ToList() };
            list.SelectionChanged += (s, e) => { if (list.SelectedItem != null) change.Text = (string)list.SelectedItem; };
            change.Text = list.Items.Count > 0 ? (string)list.Items[0] : word;
            var panel = new StackPanel { Margin = new Thickness(8), Width = 320 };
            panel.Children.Add(new Label { Content = "Not in dictionary: " + word });
            panel.Children.Add(new Label { Content = "Change to:" });
            panel.Children.Add(change);
            panel.Children.Add(new Label { Content = "Suggestions:" });
            panel.Children.Add(list);
            var buttons = new WrapPanel { HorizontalAlignment = HorizontalAlignment.Right };
            foreach (string choice in new[] { "Change", "Ignore", "Ignore All", "Add", "Cancel" })
            {
                var b = new Button { Content = choice, Margin = new Thickness(4), Padding = new Thickness(8, 2, 8, 2) };
                b.Click += (s, e) => { Choice = choice; DialogResult = choice != "Cancel"; };
                buttons.Children.Add(b);
            }
            panel.Children.Add(buttons);
            Content = panel;
        }
    }
}
