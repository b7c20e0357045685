/*
 * Lets the user pick one of the given notebook folders by its name. List entries match the folders
 * by index, and SelectedFolder maps the selected index back to the full path, or returns null when
 * nothing is selected. Double-clicking an entry or pressing Import closes the dialog with OK.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Scribbler.Forms
{
    public class PageFourListDlg : XtraForm
    {
        private readonly List<string> _folders;
        private LabelControl labelControl1;
        private ListBox notebookList;
        private SimpleButton okButton;
        private SimpleButton cancelButton;

        public PageFourListDlg(List<string> folders)
        {
            _folders = folders;
            InitializeComponent();
            foreach (var folder in folders)
            {
                notebookList.Items.Add(Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar)));
            }
            // The first notebook starts selected, which requires folders to be non-empty.
            notebookList.SelectedIndex = 0;
        }

        public string SelectedFolder()
        {
            return notebookList.SelectedIndex >= 0 ? _folders[notebookList.SelectedIndex] : null;
        }

        private void InitializeComponent()
        {
            this.labelControl1 = new LabelControl();
            this.notebookList = new ListBox();
            this.okButton = new SimpleButton();
            this.cancelButton = new SimpleButton();
            this.SuspendLayout();
            this.labelControl1.Location = new System.Drawing.Point(16, 14);
            this.labelControl1.Text = "Choose a Page Four notebook to import:";
            this.notebookList.Location = new System.Drawing.Point(16, 38);
            this.notebookList.Size = new System.Drawing.Size(300, 180);
            this.notebookList.DoubleClick += (s, e) => this.DialogResult = DialogResult.OK;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(130, 228);
            this.okButton.Size = new System.Drawing.Size(90, 25);
            this.okButton.Text = "Import";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(226, 228);
            this.cancelButton.Size = new System.Drawing.Size(90, 25);
            this.cancelButton.Text = "Cancel";
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(332, 266);
            this.Controls.AddRange(new Control[] { this.labelControl1, this.notebookList, this.okButton, this.cancelButton });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Page Four Import";
            this.ResumeLayout(false);
        }
    }
}
