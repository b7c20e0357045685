/*
 * Dialog for adding or editing a web bookmark. The two-argument constructor fills in the address
 * and title and retitles the form for editing. OK closes with DialogResult.OK only when the
 * trimmed address is not empty, and Cancel closes with Cancel. Url is returned trimmed, while
 * Title is returned as typed.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Scribbler.Forms
{
    public class BookmarkDlg : XtraForm
    {
        private LabelControl labelControl1;
        private LabelControl labelControl2;
        private TextEdit urlEdit;
        private TextEdit titleEdit;
        private SimpleButton okButton;
        private SimpleButton cancelButton;

        public BookmarkDlg()
        {
            InitializeComponent();
        }

        public BookmarkDlg(string url, string title) : this()
        {
            urlEdit.Text = url;
            titleEdit.Text = title;
            Text = "Edit Bookmark";
        }

        public string Url => urlEdit.Text.Trim();

        public string Title => titleEdit.Text;

        private void OkClick(object sender, EventArgs e)
        {
            if (Url.Length == 0)
            {
                XtraMessageBox.Show("Enter the web address of the bookmark.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.labelControl1 = new LabelControl();
            this.labelControl2 = new LabelControl();
            this.urlEdit = new TextEdit();
            this.titleEdit = new TextEdit();
            this.okButton = new SimpleButton();
            this.cancelButton = new SimpleButton();
            this.SuspendLayout();
            this.labelControl1.Location = new System.Drawing.Point(16, 19);
            this.labelControl1.Text = "Web address:";
            this.urlEdit.Location = new System.Drawing.Point(110, 16);
            this.urlEdit.Size = new System.Drawing.Size(300, 22);
            this.labelControl2.Location = new System.Drawing.Point(16, 51);
            this.labelControl2.Text = "Title:";
            this.titleEdit.Location = new System.Drawing.Point(110, 48);
            this.titleEdit.Size = new System.Drawing.Size(300, 22);
            this.okButton.Location = new System.Drawing.Point(224, 86);
            this.okButton.Size = new System.Drawing.Size(90, 25);
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.OkClick);
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(320, 86);
            this.cancelButton.Size = new System.Drawing.Size(90, 25);
            this.cancelButton.Text = "Cancel";
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(426, 124);
            this.Controls.AddRange(new Control[] { this.labelControl1, this.urlEdit, this.labelControl2, this.titleEdit, this.okButton, this.cancelButton });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Add Bookmark";
            this.ResumeLayout(false);
        }
    }
}
