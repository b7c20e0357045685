// Stand-in for DevExpress (not served by any registry here): the rich-edit control over a RichTextBox.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraSpellChecker;

namespace DevExpress.XtraRichEdit
{
    public enum RichEditViewType { Simple, Draft, PrintLayout }

    public partial class RichEditView
    {
        private readonly RichEditControl _owner;

        internal RichEditView(RichEditControl owner) { _owner = owner; }

        public float ZoomFactor { get => _owner.Zoom; set => _owner.Zoom = value; }
    }

    public partial class RichEditBarController : Component
    {
        public RichEditBarController() { }

        public RichEditBarController(IContainer container) { container?.Add(this); }

        public RichEditControl RichEditControl { get; set; }
    }

    public partial class RichEditControl : Control
    {
        private static readonly Color MarkColor = Color.FromArgb(255, 0, 1);
        internal readonly RichTextBox Box;
        private readonly Panel _page = new Panel { BackColor = Color.White };
        private readonly Timer _spellTimer = new Timer { Interval = 400 };
        private RichEditViewType _viewType = RichEditViewType.PrintLayout;
        private bool _marking, _marked;
        private float _zoom = 1f;
        private int _checkedLength;
        private static readonly FieldInfo DocField = typeof(TextBoxBase).GetField("document", BindingFlags.NonPublic | BindingFlags.Instance);

        public RichEditControl()
        {
            Box = new RichTextBox { BorderStyle = BorderStyle.None, Dock = DockStyle.Fill, HideSelection = false, AcceptsTab = true };
            _page.Controls.Add(Box);
            Controls.Add(_page);
            BackColor = Color.FromArgb(200, 200, 200);
            Document = new Document(Box) { GetRtf = CleanRtf };
            Document.SetRtf = rtf => { Box.Rtf = ScaleFonts(rtf, _zoom); DocumentFiles.TrimLastPar(Box); CheckSpelling(); };
            ActiveView = new RichEditView(this);
            Box.TextChanged += (s, e) => { if (!_marking) { ContentChanged?.Invoke(this, e); _spellTimer.Stop(); _spellTimer.Start(); } };
            Box.ModifiedChanged += (s, e) => { if (!_marking) ModifiedChanged?.Invoke(this, e); };
            Box.KeyDown += (s, e) => OnKeyDown(e);
            Box.KeyUp += (s, e) => OnKeyUp(e);
            Box.KeyPress += (s, e) => OnKeyPress(e);
            Box.MouseDown += (s, e) => OnMouseDown(e);
            Box.MouseUp += (s, e) => OnMouseUp(e);
            Box.MouseClick += (s, e) => OnMouseClick(e);
            Box.MouseDoubleClick += (s, e) => OnMouseDoubleClick(e);
            Box.MouseWheel += (s, e) => OnMouseWheel(e);
            Box.MouseUp += SpellMenu;
            _spellTimer.Tick += (s, e) => { _spellTimer.Stop(); CheckTyping(); };
            SpellChecker.Changed += SpellingChanged;
        }

        public event EventHandler ContentChanged;

        public event EventHandler ModifiedChanged;

        public Document Document { get; }

        public RichEditView ActiveView { get; }

        public override string Text { get => Box.Text; set => Box.Text = value; }

        public string RtfText { get => Document.RtfText; set => Document.RtfText = value; }

        public bool Modified { get => Box.Modified; set => Box.Modified = value; }

        public SpellChecker SpellChecker { get; set; }

        public RichEditViewType ActiveViewType
        {
            get => _viewType;
            set { _viewType = value; LayoutPage(); }
        }

        public void CreateNewDocument() { Box.Clear(); Box.Modified = false; }

        public void LoadDocument(string fileName, DocumentFormat format)
        {
            DocumentFiles.Load(Document, fileName, format);
            CheckSpelling();
            Box.Modified = false;
        }

        public void SaveDocument(string fileName, DocumentFormat format)
        {
            DocumentFiles.Save(Document, fileName, format);
            Box.Modified = false;
        }

        public void ScrollToCaret() => Box.ScrollToCaret();

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Box.Focus(); }

        protected override void OnLayout(LayoutEventArgs levent) { base.OnLayout(levent); LayoutPage(); }

        internal void LayoutPage()
        {
            if (_viewType != RichEditViewType.PrintLayout)
            {
                _page.Padding = Padding.Empty;
                _page.Bounds = ClientRectangle;
                return;
            }
            int margin = (int)(72 * _zoom), width = Math.Min(ClientSize.Width - 20, (int)(816 * _zoom));
            _page.Padding = new Padding(margin, margin / 2, margin, 0);
            _page.Bounds = new Rectangle(Math.Max(10, (ClientSize.Width - width) / 2), 10, Math.Max(width, 50), Math.Max(ClientSize.Height - 10, 20));
        }

        internal float Zoom
        {
            get => _zoom;
            set
            {
                if (value <= 0 || value == _zoom)
                    return;
                string rtf = CleanRtf();
                int start = Box.SelectionStart, length = Box.SelectionLength;
                bool modified = Box.Modified;
                _zoom = value;
                _marking = true;
                Box.Rtf = ScaleFonts(rtf, _zoom);
                DocumentFiles.TrimLastPar(Box);
                Box.Select(start, length);
                Box.Modified = modified;
                _marking = _marked = false;
                CheckSpelling();
                LayoutPage();
            }
        }

        private static string ScaleFonts(string rtf, float factor) => factor == 1f ? rtf :
            Regex.Replace(rtf, @"\\fs(\d+)", m => @"\fs" + Math.Max(1, (int)Math.Round(int.Parse(m.Groups[1].Value) * factor)));

        private string CleanRtf()
        {
            string rtf = Box.Rtf.Replace(@"\red255\green0\blue1;", @"\red0\green0\blue0;");
            return DocumentFiles.FixMonoRtf(ScaleFonts(rtf, 1f / _zoom));
        }

        private void SpellingChanged(object sender, EventArgs e)
        {
            if (IsHandleCreated && !IsDisposed)
                BeginInvoke((Action)CheckSpelling);
        }

        private void CheckSpelling() => CheckSpelling(0, int.MaxValue);

        private void CheckTyping()
        {
            string text = Box.Text;
            int caret = Math.Min(Box.SelectionStart, text.Length);
            if (text.Length == 0 || Math.Abs(text.Length - _checkedLength) > 100)
            {
                CheckSpelling();
                return;
            }
            int from = caret > 0 ? text.LastIndexOf('\n', caret - 1) : -1;
            from = from <= 0 ? 0 : text.LastIndexOf('\n', from - 1) + 1;
            int to = text.IndexOf('\n', caret);
            CheckSpelling(from, to < 0 ? text.Length : to);
        }

        private void Recalc(bool suspend)
        {
            var doc = DocField?.GetValue(Box);
            doc?.GetType().GetMethod(suspend ? "SuspendRecalc" : "ResumeRecalc", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(doc, suspend ? null : new object[] { true });
        }

        private void CheckSpelling(int from, int to)
        {
            bool check = SpellChecker != null && SpellChecker.SpellCheckMode == SpellCheckMode.AsYouType;
            if (!check && !_marked)
                return;
            _marking = true;
            int start = Box.SelectionStart, length = Box.SelectionLength;
            bool modified = Box.Modified;
            try
            {
                string text = Box.Text;
                to = Math.Min(to, text.Length);
                int pos = from = Math.Min(from, to);
                var errors = check ? SpellChecker.Check(text.Substring(from, to - from)) : new List<Tuple<int, int>>();
                var changes = new List<Tuple<int, int, Color>>();
                foreach (var err in errors)
                {
                    FindMarks(text, pos, from + err.Item1 - pos, changes);
                    Box.Select(from + err.Item1, err.Item2);
                    if (Box.SelectionColor.ToArgb() != MarkColor.ToArgb())
                        changes.Add(Tuple.Create(from + err.Item1, err.Item2, MarkColor));
                    pos = from + err.Item1 + err.Item2;
                }
                FindMarks(text, pos, to - pos, changes);
                if (changes.Count > 0)
                {
                    Recalc(true);
                    foreach (var c in changes)
                    {
                        Box.Select(c.Item1, c.Item2);
                        Box.SelectionColor = c.Item3;
                    }
                    Recalc(false);
                }
                _marked = errors.Count > 0 || (_marked && to - from < text.Length);
                _checkedLength = text.Length;
            }
            finally
            {
                Box.Select(start, length);
                Box.Modified = modified;
                _marking = false;
            }
        }

        private void FindMarks(string text, int start, int length, List<Tuple<int, int, Color>> changes)
        {
            if (length <= 0)
                return;
            int line = text.IndexOf('\n', start, length);
            if (line >= 0)
            {
                FindMarks(text, start, line - start, changes);
                FindMarks(text, line + 1, start + length - line - 1, changes);
                return;
            }
            Box.Select(start, length);
            var color = Box.SelectionColor;
            if (color.ToArgb() == MarkColor.ToArgb())
                changes.Add(Tuple.Create(start, length, Box.ForeColor));
            else if (color.IsEmpty && length > 1)
            {
                FindMarks(text, start, length / 2, changes);
                FindMarks(text, start + length / 2, length - length / 2, changes);
            }
        }

        private void SpellMenu(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || SpellChecker == null || SpellChecker.SpellCheckMode != SpellCheckMode.AsYouType)
                return;
            int at = Box.GetCharIndexFromPosition(e.Location);
            foreach (Match m in Regex.Matches(Box.Text, @"[\p{L}\p{M}\p{N}_]+(?:['’][\p{L}\p{M}]+)*"))
            {
                if (at < m.Index || at >= m.Index + m.Length || !SpellChecker.IsMisspelledWord(m.Value, SpellChecker.Culture))
                    continue;
                var menu = new ContextMenuStrip();
                foreach (var s in SpellChecker.Suggest(m.Value))
                    menu.Items.Add(s, null, (o, a) => { Box.Select(m.Index, m.Length); Box.SelectedText = s; });
                var custom = SpellChecker.CustomDictionary;
                if (custom != null)
                    menu.Items.Add("Add to Dictionary", null, (o, a) => custom.AddWord(m.Value));
                if (menu.Items.Count > 0)
                    menu.Show(Box, e.Location);
                return;
            }
        }

        public void ShowSearchForm()
        {
            var form = new Form { Text = "Find", FormBorderStyle = FormBorderStyle.FixedToolWindow, ClientSize = new Size(330, 90), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false };
            var find = new TextBox { Location = new Point(10, 10), Width = 220, Text = Box.SelectedText };
            var next = new Button { Text = "Find Next", Location = new Point(240, 8), Width = 80 };
            var matchCase = new CheckBox { Text = "Match case", Location = new Point(10, 40), AutoSize = true };
            var whole = new CheckBox { Text = "Whole word", Location = new Point(120, 40), AutoSize = true };
            var found = new Label { Location = new Point(10, 66), AutoSize = true };
            next.Click += (s, e) =>
            {
                var options = (matchCase.Checked ? SearchOptions.CaseSensitive : SearchOptions.None) | (whole.Checked ? SearchOptions.WholeWord : SearchOptions.None);
                int from = Box.SelectionStart + Box.SelectionLength;
                var search = Document.StartSearch(find.Text, options, SearchDirection.Forward, Document.CreateRange(from, Box.TextLength - from));
                bool hit = search.FindNext();
                if (!hit)
                {
                    search = Document.StartSearch(find.Text, options, SearchDirection.Forward, Document.Range);
                    hit = search.FindNext();
                }
                found.Text = hit ? "" : "The search item was not found.";
                if (hit)
                {
                    Document.Selection = search.CurrentResult;
                    Box.ScrollToCaret();
                }
            };
            form.AcceptButton = next;
            form.Controls.AddRange(new Control[] { find, next, matchCase, whole, found });
            form.Show(FindForm());
        }

        public void ShowPrintDialog()
        {
            using (var doc = new PrintDocument())
            using (var dialog = new PrintDialog { Document = doc, UseEXDialog = true })
            {
                string rest = Box.Text;
                doc.BeginPrint += (s, e) => rest = Box.Text;
                doc.PrintPage += (s, e) =>
                {
                    using (var font = new Font(Box.Font.FontFamily, Box.Font.Size))
                    {
                        e.Graphics.MeasureString(rest, font, e.MarginBounds.Size, StringFormat.GenericTypographic, out int chars, out int lines);
                        e.Graphics.DrawString(rest.Substring(0, chars = Math.Max(1, chars)), font, Brushes.Black, e.MarginBounds, StringFormat.GenericTypographic);
                        rest = rest.Substring(chars);
                        e.HasMorePages = rest.Length > 0;
                    }
                };
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                    doc.Print();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SpellChecker.Changed -= SpellingChanged;
                _spellTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
