// Stand-in for DevExpress (not served by any registry here): the Spelling bar item and its spelling form (with Options...).
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;

namespace DevExpress.XtraRichEdit.UI
{
    public partial class CheckSpellingItem : BarButtonItem
    {
        internal RichEditBarController Controller;

        public CheckSpellingItem() { ItemClick += (s, e) => ShowForm(); }

        private void ShowForm()
        {
            var edit = Controller?.RichEditControl;
            var checker = edit?.SpellChecker;
            if (checker == null) return;
            var box = edit.Box;
            using (var form = new Form { Text = "Spelling", FormBorderStyle = FormBorderStyle.FixedDialog, ClientSize = new Size(400, 210), StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
            {
                var word = new TextBox { Location = new Point(10, 28), Width = 260 };
                var list = new ListBox { Location = new Point(10, 60), Size = new Size(260, 140) };
                // Only these five buttons exist here; the DevExpress spelling form also offers
                // Ignore All, Change All and Delete.
                var buttons = new[] { "Ignore", "Change", "Add to Dictionary", "Options...", "Close" }.Select((t, i) => new Button { Text = t, Location = new Point(280, 26 + i * 34), Width = 110 }).ToArray();
                form.Controls.AddRange(new Control[] { new Label { Text = "Not in dictionary:", Location = new Point(10, 8), AutoSize = true }, word, list });
                form.Controls.AddRange(buttons);
                form.CancelButton = buttons[4];
                int at = 0, start = -1, length = 0;
                void Next()
                {
                    var error = checker.Check(box.Text).FirstOrDefault(t => t.Item1 >= at);
                    if (error == null)
                    {
                        MessageBox.Show(form, "The spelling check is complete.", "Spelling");
                        form.Close();
                        return;
                    }
                    start = error.Item1;
                    length = error.Item2;
                    box.Select(start, length);
                    word.Text = box.SelectedText;
                    list.Items.Clear();
                    list.Items.AddRange(checker.Suggest(word.Text).ToArray<object>());
                }
                list.SelectedIndexChanged += (s, e) => { if (list.SelectedItem != null) word.Text = list.SelectedItem.ToString(); };
                buttons[0].Click += (s, e) => { at = start + length; Next(); };
                buttons[1].Click += (s, e) => { box.Select(start, length); box.SelectedText = word.Text; at = start + word.Text.Length; Next(); };
                buttons[2].Click += (s, e) => { checker.CustomDictionary?.AddWord(box.Text.Substring(start, length)); at = start + length; Next(); };
                buttons[3].Click += (s, e) => { checker.ShowSpellingOptionsForm(); Next(); };
                buttons[4].Click += (s, e) => form.Close();
                form.Shown += (s, e) => Next();
                form.ShowDialog(box.FindForm());
            }
        }
    }
}
