// Stand-in for DevExpress (not served by any registry here): the spelling options dialog.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DevExpress.XtraSpellChecker.Forms
{
    public partial class SpellingOptionsForm : Form
    {
        private readonly SpellChecker _checker;
        private readonly CheckEdit chkUpperCase, chkMixedCase, chkNumbers, chkEmails, chkRepeated, chkWebSites;
        private readonly ComboBox cbLanguage;
        private readonly CultureInfo[] _cultures;

        public SpellingOptionsForm(SpellChecker checker)
        {
            _checker = checker;
            Text = "Spelling Options";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, 400);

            var root = new Panel { Dock = DockStyle.Fill };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(222, 362) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(310, 362) };
            var note = new Label { Text = "Changes apply to this project.", Location = new Point(12, 367), AutoSize = true };
            var options = new Panel { Location = new Point(12, 12), Size = new Size(376, 340) };
            var inner = new Panel { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };
            var panel = new Panel { Location = new Point(0, 0), Size = new Size(374, 184), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            var panel2 = new Panel { Location = new Point(0, 190), Size = new Size(374, 64) };
            var panel3 = new Panel { Location = new Point(0, 260), Size = new Size(374, 70) };

            panel.Controls.Add(new Label { Text = "General options", Location = new Point(10, 8), AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            var boxes = new[] {
                chkUpperCase = Check("chkUpperCase", "Ignore words in UPPERCASE", checker.OptionsSpelling.IgnoreUpperCaseWords),
                chkMixedCase = Check("chkMixedCase", "Ignore words in MiXeD case", checker.OptionsSpelling.IgnoreMixedCaseWords),
                chkNumbers = Check("chkNumbers", "Ignore words with numbers", checker.OptionsSpelling.IgnoreWordsWithNumbers),
                chkEmails = Check("chkEmails", "Ignore e-mail addresses", checker.OptionsSpelling.IgnoreEmails),
                chkRepeated = Check("chkRepeated", "Ignore repeated words", checker.OptionsSpelling.IgnoreRepeatedWords),
                chkWebSites = Check("chkWebSites", "Ignore Internet and file addresses", checker.OptionsSpelling.IgnoreUri) };
            for (int i = 0; i < boxes.Length; i++)
            {
                boxes[i].Location = new Point(20, 32 + i * 24);
                boxes[i].Width = 330;
                panel.Controls.Add(boxes[i]);
            }

            _cultures = checker.AllDictionaries().OfType<HunspellDictionary>()
                .Select(d => d.Culture).Concat(new[] { checker.Culture }).Where(c => c != null).GroupBy(c => c.Name).Select(g => g.First()).ToArray();
            cbLanguage = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(20, 30), Width = 330 };
            cbLanguage.Items.AddRange(_cultures.Select(c => (object)c.DisplayName).ToArray());
            cbLanguage.SelectedIndex = Array.FindIndex(_cultures, c => c.Name == checker.Culture.Name);
            panel2.Controls.Add(new Label { Text = "Language", Location = new Point(10, 8), AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            panel2.Controls.Add(cbLanguage);

            panel3.Controls.Add(new Label { Text = "Custom dictionary", Location = new Point(10, 8), AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            // The custom dictionary is shown only as a file-name label here, unlike the DevExpress
            // spelling options dialog, which offers a button to edit that dictionary.
            panel3.Controls.Add(new Label { Text = checker.CustomDictionary == null ? "None loaded." : Path.GetFileName(checker.CustomDictionary.DictionaryPath), Location = new Point(20, 32), AutoSize = true });

            inner.Controls.AddRange(new Control[] { panel, panel2, panel3 });
            options.Controls.Add(inner);
            root.Controls.AddRange(new Control[] { ok, cancel, note, options });
            Controls.Add(root);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private static CheckEdit Check(string name, string text, DefaultBoolean value) => new CheckEdit { Name = name, Text = text, Checked = value != DefaultBoolean.False };

        private static DefaultBoolean Value(CheckBox box) => box.Checked ? DefaultBoolean.True : DefaultBoolean.False;

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (DialogResult != DialogResult.OK)
                return;
            var o = _checker.OptionsSpelling;
            o.IgnoreUpperCaseWords = Value(chkUpperCase);
            o.IgnoreMixedCaseWords = Value(chkMixedCase);
            o.IgnoreWordsWithNumbers = Value(chkNumbers);
            o.IgnoreEmails = Value(chkEmails);
            o.IgnoreRepeatedWords = Value(chkRepeated);
            o.IgnoreUri = Value(chkWebSites);
            if (cbLanguage.SelectedIndex >= 0 && _cultures[cbLanguage.SelectedIndex].Name != _checker.Culture.Name)
                _checker.Culture = _cultures[cbLanguage.SelectedIndex];
        }
    }
}
