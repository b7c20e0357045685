// Stand-in for DevExpress (not served by any registry here): the rich-edit control's find dialog.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraRichEdit.API.Native;

namespace DevExpress.XtraRichEdit.Forms
{
    /// <summary>
    /// Searches forward only, with match case and whole word, and wraps to the start silently; the
    /// DevExpress dialog also has a Replace tab, direction and regular-expression options.
    /// </summary>
    public class SearchTextForm : XtraForm
    {
        private readonly RichEditControl _richEdit;
        private TextEdit findEdit;
        private CheckEdit matchCaseCheck, wholeWordCheck;
        private SimpleButton findButton;
        private LabelControl resultLabel;

        internal SearchTextForm(RichEditControl richEdit)
        {
            _richEdit = richEdit;
            InitializeComponent();
            findEdit.Text = richEdit.Document.GetText(richEdit.Document.Selection);
        }

        private void FindClick(object sender, EventArgs e)
        {
            var doc = _richEdit.Document;
            var options = (matchCaseCheck.Checked ? SearchOptions.CaseSensitive : SearchOptions.None) | (wholeWordCheck.Checked ? SearchOptions.WholeWord : SearchOptions.None);
            var from = doc.Selection.End.ToInt();
            var search = doc.StartSearch(findEdit.Text, options, SearchDirection.Forward, doc.CreateRange(from, doc.Range.Length - from));
            if (!search.FindNext())
            {
                search = doc.StartSearch(findEdit.Text, options, SearchDirection.Forward, doc.Range);
                search.FindNext();
            }
            resultLabel.Text = search.CurrentResult == null ? "The search item was not found." : string.Empty;
            if (search.CurrentResult != null)
            {
                doc.Selection = search.CurrentResult;
                _richEdit.ScrollToCaret();
            }
        }

        private void InitializeComponent()
        {
            this.findEdit = new TextEdit { Location = new System.Drawing.Point(12, 12), Width = 230 };
            this.findButton = new SimpleButton { Text = "Find Next", Location = new System.Drawing.Point(252, 10), Size = new System.Drawing.Size(90, 25) };
            this.matchCaseCheck = new CheckEdit { Text = "Match case", Location = new System.Drawing.Point(12, 42), AutoSize = true };
            this.wholeWordCheck = new CheckEdit { Text = "Whole word", Location = new System.Drawing.Point(130, 42), AutoSize = true };
            this.resultLabel = new LabelControl { Location = new System.Drawing.Point(12, 70) };
            this.SuspendLayout();
            this.findButton.Click += new EventHandler(this.FindClick);
            this.AcceptButton = this.findButton;
            this.ClientSize = new System.Drawing.Size(354, 94);
            this.Controls.AddRange(new Control[] { this.findEdit, this.findButton, this.matchCaseCheck, this.wholeWordCheck, this.resultLabel });
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) Close(); };
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Find";
            this.ResumeLayout(false);
        }
    }
}
