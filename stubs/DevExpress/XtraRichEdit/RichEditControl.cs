// Stand-in for DevExpress (not served by any registry here): the rich-edit control over a RichTextBox.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Forms;
using DevExpress.XtraRichEdit.UI;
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

        private DXCollection<BarItem> _barItems;

        /// <summary>
        /// Only ShowLineSpacingFormItem and CheckSpellingItem get this controller when added,
        /// whereas DevExpress binds every rich-edit bar item in the collection to the
        /// RichEditControl.
        /// </summary>
        public DXCollection<BarItem> BarItems => _barItems ?? (_barItems = new DXCollection<BarItem> { Added = i => { if (i is ShowLineSpacingFormItem f) f.Controller = this; if (i is CheckSpellingItem c) c.Controller = this; } });
    }

    public partial class RichEditControl : ContainerControl
    {
        /// <summary>
        /// Misspellings are marked by coloring their text with this near-red color rather than the
        /// wavy underline DevExpress draws; CleanRtf maps the color back to black before the RTF
        /// leaves the control.
        /// </summary>
        private static readonly Color MarkColor = Color.FromArgb(255, 0, 1);
        private static readonly Dictionary<Keys, FontStyle> StyleKeys = new Dictionary<Keys, FontStyle> { [Keys.Control | Keys.B] = FontStyle.Bold, [Keys.Control | Keys.I] = FontStyle.Italic, [Keys.Control | Keys.U] = FontStyle.Underline };
        internal readonly RichTextBox Box;
        private readonly Panel _page = new Panel { BackColor = Color.White };
        private readonly Timer _spellTimer = new Timer { Interval = 400 };
        private RichEditViewType _viewType = RichEditViewType.PrintLayout;
        private bool _marking;
        private float _zoom = 1f;
        private int _checkedLength;
        private Font _typingFont;
        private int _typingAt;
        private int _typingRun;

        public RichEditControl()
        {
            Box = new RichTextBox { BorderStyle = BorderStyle.None, Dock = DockStyle.Fill, HideSelection = false, AcceptsTab = true, Font = DocumentFiles.DocumentFont };
            _page.Controls.Add(Box);
            Controls.Add(_page);
            _ = Box.Handle;
            BackColor = Color.FromArgb(200, 200, 200);
            Document = new Document(Box) { GetRtf = CleanRtf };
            Document.SetRtf = rtf => { Box.Rtf = ScaleFonts(rtf, _zoom); DocumentFiles.TrimLastPar(Box); CheckSpelling(); };
            ActiveView = new RichEditView(this);
            Box.TextChanged += (s, e) => { _typingFont = null; if (!_marking) { ContentChanged?.Invoke(this, e); _spellTimer.Stop(); _spellTimer.Start(); } };
            Box.KeyDown += (s, e) =>
            {
                OnKeyDown(e);
                if (e.Handled)
                    return;
                if (e.KeyData == (Keys.Control | Keys.F))
                    ShowSearchForm();
                else if (StyleKeys.TryGetValue(e.KeyData, out FontStyle style))
                    ToggleStyle(style);
                else
                    return;
                e.Handled = e.SuppressKeyPress = true;
            };
            Box.KeyUp += (s, e) => OnKeyUp(e);
            Box.KeyPress += (s, e) =>
            {
                OnKeyPress(e);
                Font font = _typingFont;
                int at = Box.SelectionStart;
                if (e.Handled || font == null || at != _typingAt || Box.SelectionLength > 0 || char.IsControl(e.KeyChar))
                    return;
                Box.SelectedText = e.KeyChar.ToString();
                Box.Select(_typingRun, at + 1 - _typingRun);
                Box.SelectionFont = font;
                Box.Select(at + 1, 0);
                _typingFont = font;
                _typingAt = at + 1;
                e.Handled = true;
            };
            Box.MouseDown += (s, e) => OnMouseDown(e);
            Box.MouseUp += (s, e) => OnMouseUp(e);
            Box.MouseClick += (s, e) => OnMouseClick(e);
            Box.MouseDoubleClick += (s, e) => OnMouseDoubleClick(e);
            Box.MouseUp += SpellMenu;
            _spellTimer.Tick += (s, e) => { _spellTimer.Stop(); CheckTyping(); };
            SpellChecker.Changed += SpellingChanged;
        }

        public event EventHandler ContentChanged;

        public Document Document { get; }

        public RichEditView ActiveView { get; }

        public override string Text { get => Box.Text; set => Box.Text = value; }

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
            Box.Modified = false;
        }

        public void SaveDocument(string fileName, DocumentFormat format)
        {
            DocumentFiles.Save(Document, fileName, format);
            Box.Modified = false;
        }

        public void ScrollToCaret() => Box.ScrollToCaret();

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Box.Focus(); }

        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); Box.Font = new Font(Font.FontFamily, Font.Size * _zoom, Font.Style); }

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

        /// <summary>
        /// Unlike DevExpress, which only scales the display, zoom here reloads the RTF with every
        /// \fs size scaled and rounded to an even value, and CleanRtf divides them back: at 1.5,
        /// \fs24 becomes \fs36 and returns to \fs24.
        /// </summary>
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
                OnFontChanged(EventArgs.Empty);
                Document.SetRtf(rtf);
                Box.Select(start, length);
                Box.Modified = modified;
                _marking = false;
                LayoutPage();
            }
        }

        private static string ScaleFonts(string rtf, float factor) => factor == 1f ? rtf :
            Regex.Replace(rtf, @"\\fs(\d+)", m => @"\fs" + Math.Max(2, 2 * (int)Math.Round(int.Parse(m.Groups[1].Value) * factor / 2)));

        private string CleanRtf()
        {
            string rtf = Box.Rtf.Replace(@"\red255\green0\blue1;", @"\red0\green0\blue0;");
            return DocumentFiles.FixMonoRtf(Box, ScaleFonts(rtf, 1f / _zoom));
        }

        private void ToggleStyle(FontStyle style)
        {
            int start = Box.SelectionStart, end = start + Box.SelectionLength;
            Font current = start == end && _typingFont != null && _typingAt == start ? _typingFont : Box.SelectionFont ?? Box.Font;
            bool add = !current.Style.HasFlag(style);
            Func<Font, Font> restyle = f => new Font(f, add ? f.Style | style : f.Style & ~style);
            if (start == end)
            {
                _typingFont = restyle(current);
                _typingAt = _typingRun = start;
            }
            for (int from = start, to; from < end; from = to)
            {
                Box.Select(from, 1);
                Font font = Box.SelectionFont;
                for (to = from + 1; to < end; to++)
                {
                    Box.Select(to, 1);
                    if (!font.Equals(Box.SelectionFont))
                        break;
                }
                Box.Select(from, to - from);
                Box.SelectionFont = restyle(font);
            }
            Box.Select(start, end - start);
            MarkChanged();
        }

        internal void MarkChanged()
        {
            Box.Modified = true;
            ContentChanged?.Invoke(this, EventArgs.Empty);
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
            var doc = DocumentFiles.DocField?.GetValue(Box);
            doc?.GetType().GetMethod(suspend ? "SuspendRecalc" : "ResumeRecalc", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(doc, suspend ? null : new object[] { true });
        }

        private void CheckSpelling(int from, int to)
        {
            bool check = SpellChecker != null && SpellChecker.SpellCheckMode == SpellCheckMode.AsYouType;
            _marking = true;
            int start = Box.SelectionStart, length = Box.SelectionLength;
            bool modified = Box.Modified;
            try
            {
                string text = Box.Text;
                to = Math.Min(to, text.Length);
                from = Math.Min(from, to);
                var errors = new HashSet<Tuple<int, int>>(check ? SpellChecker.Check(text.Substring(from, to - from)).Select(e => Tuple.Create(from + e.Item1, e.Item2)) : new Tuple<int, int>[0]);
                var red = new List<int[]>();
                var doc = DocumentFiles.DocField.GetValue(Box);
                for (int i = Box.GetLineFromCharIndex(from), at; (at = Box.GetFirstCharIndexFromLine(i)) >= 0 && at <= to; i++)
                    for (var tag = DocumentFiles.Get(DocumentFiles.GetLine(doc, i + 1), "tags"); tag != null; tag = DocumentFiles.Get(tag, "Next"))
                    {
                        int a = at + (int)DocumentFiles.Get(tag, "Start") - 1, n = Math.Min((int)DocumentFiles.Get(tag, "Length"), text.Length - a);
                        if (n <= 0 || ((Color)DocumentFiles.Get(tag, "Color")).ToArgb() != MarkColor.ToArgb())
                            continue;
                        if (red.Count > 0 && red[red.Count - 1][0] + red[red.Count - 1][1] == a)
                            red[red.Count - 1][1] += n;
                        else
                            red.Add(new[] { a, n });
                    }
                var changes = red.Where(r => !errors.Remove(Tuple.Create(r[0], r[1]))).Select(r => Tuple.Create(r[0], r[1], Box.ForeColor)).ToList();
                changes.AddRange(errors.Select(e => Tuple.Create(e.Item1, e.Item2, MarkColor)));
                if (changes.Count > 0)
                {
                    Recalc(true);
                    foreach (var c in changes.Where(c => c.Item2 > 0))
                    {
                        Box.Select(c.Item1, c.Item2);
                        Box.SelectionColor = c.Item3;
                    }
                    Recalc(false);
                }
                _checkedLength = text.Length;
            }
            finally
            {
                Box.Select(start, length);
                Box.Modified = modified;
                _marking = false;
            }
        }

        private void SpellMenu(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || SpellChecker == null || SpellChecker.SpellCheckMode != SpellCheckMode.AsYouType)
                return;
            int at = Box.GetCharIndexFromPosition(e.Location);
            foreach (Match m in SpellChecker.WordRx.Matches(Box.Text))
            {
                if (at < m.Index || at >= m.Index + m.Length || !SpellChecker.IsMisspelledWord(m.Value, SpellChecker.Culture))
                    continue;
                // Offers only the suggestions and Add to Dictionary, while the DevExpress
                // misspelling menu also has Ignore and Ignore All.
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
            Application.OpenForms.OfType<SearchTextForm>().FirstOrDefault()?.Close();
            new SearchTextForm(this).Show(FindForm());
        }

        /// <summary>
        /// Prints Box.Text as plain text in the control's Font, page by page until the string runs
        /// out, so formatting is lost, unlike DevExpress, which prints the laid-out document.
        /// </summary>
        public void ShowPrintDialog()
        {
            using (var doc = new PrintDocument())
            using (var dialog = new PrintDialog { Document = doc })
            {
                string rest = Box.Text;
                doc.BeginPrint += (s, e) => rest = Box.Text;
                doc.PrintPage += (s, e) =>
                {
                    e.Graphics.MeasureString(rest, Font, e.MarginBounds.Size, StringFormat.GenericTypographic, out int chars, out int lines);
                    e.Graphics.DrawString(rest.Substring(0, chars = Math.Max(1, chars)), Font, Brushes.Black, e.MarginBounds, StringFormat.GenericTypographic);
                    rest = rest.Substring(chars);
                    e.HasMorePages = rest.Length > 0;
                };
                try
                {
                    if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                        doc.Print();
                }
                catch (InvalidPrinterException ex)
                {
                    XtraMessageBox.Show(ex.Message, "Print", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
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
