/*
 * Imports either a folder tree or a Page Four notebook into the book section through the book
 * service, showing progress text as it goes. The work starts when the form is shown, and the form
 * closes itself afterward whether or not the import succeeded. Each created folder and document is
 * appended to the caller's content tree. RootItem holds the new top folder, or stays null if the
 * import failed before that folder was made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using AtomicBiz.View_Models;
using AtomicService.Interface;
using Core.Common;
using DevExpress.XtraEditors;
using Scribbler.Code;

namespace Scribbler.Forms
{
    public class ImportDlg : XtraForm
    {
        private readonly IBookService _bookService;
        private readonly string _folder;
        private readonly List<TreeItemViewModel> _contentTree;
        private readonly bool _pageFour;
        private LabelControl labelControl1;

        public ImportDlg(IBookService bookService, string folder, List<TreeItemViewModel> contentTree, bool pageFour)
        {
            _bookService = bookService;
            _folder = folder;
            _contentTree = contentTree;
            _pageFour = pageFour;
            InitializeComponent();
        }

        public TreeItemViewModel RootItem { get; private set; }

        private void ImportShown(object sender, EventArgs e)
        {
            try
            {
                // Lets the dialog paint before the import blocks the UI thread.
                Application.DoEvents();
                // The new top folder goes after the existing top-level items. For example, three
                // children of the root give position 3.
                var position = _contentTree.Count(a => a.ParentId == StaticHelper.RootDocumentId);
                RootItem = _pageFour ? ImportPageFour(position) : ImportFolder(_folder, StaticHelper.RootDocumentId, position);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                XtraMessageBox.Show($"Unable to import: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Runs after both success and failure, so callers should check RootItem.
            Close();
        }

        private TreeItemViewModel AddFolder(string name, int parentId, int position)
        {
            var item = _bookService.CreateFolder(ItemSection.Book, name, parentId, position);
            // A message with any non-zero type counts as failure. The exception ends the whole
            // import and is caught in ImportShown.
            var error = item.Messages.FirstOrDefault(m => m.Type != 0);
            if (error != null)
            {
                throw new InvalidOperationException(error.Text);
            }
            _contentTree.Add(item);
            return item;
        }

        private TreeItemViewModel ImportFolder(string folder, int parentId, int position)
        {
            // The trailing separator is trimmed so that GetFileName returns the folder's own name.
            var item = AddFolder(Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar)), parentId, position);
            // One counter numbers the subfolders and then the documents. For example, two
            // subfolders and one document take positions 0, 1 and 2.
            var i = 0;
            // Subfolders whose names start with '.' are skipped, and the rest are imported
            // recursively in sorted order.
            foreach (var sub in Directory.GetDirectories(folder).Where(d => !Path.GetFileName(d).StartsWith(".")).OrderBy(d => d))
            {
                ImportFolder(sub, item.ID, i++);
            }
            foreach (var file in Directory.GetFiles(folder).Where(GeneralHelper.FileIsDocument).OrderBy(f => f))
            {
                ImportFile(file, item.ID, i++, Path.GetFileNameWithoutExtension(file));
            }
            return item;
        }

        private TreeItemViewModel ImportPageFour(int position)
        {
            var root = AddFolder(Path.GetFileName(_folder.TrimEnd(Path.DirectorySeparatorChar)), StaticHelper.RootDocumentId, position);
            var done = new HashSet<string>();
            var xml = XDocument.Load(Path.Combine(_folder, AtomicConst.PageFourNotebookFile));
            foreach (var element in xml.Descendants())
            {
                // Each element's attribute values, plus its text if it has no child elements, are
                // tried as paths relative to the notebook folder, both as given and with the Page
                // Four extension added. The first candidate that exists and ends in that extension
                // is used.
                var file = element.Attributes().Select(a => a.Value).Concat(element.HasElements ? new string[0] : new[] { element.Value })
                    .Where(v => !string.IsNullOrWhiteSpace(v) && v.IndexOfAny(Path.GetInvalidPathChars()) < 0)
                    .SelectMany(v => new[] { Path.Combine(_folder, v.Trim()), Path.Combine(_folder, v.Trim() + AtomicConst.P4Ext) })
                    .FirstOrDefault(f => File.Exists(f) && f.EndsWith(AtomicConst.P4Ext, StringComparison.OrdinalIgnoreCase));
                // done stops a file referenced by several elements from being imported twice. Its
                // count after the add gives the position, so the first file gets 0.
                if (file != null && done.Add(file))
                {
                    // The title comes from the name, title or caption attribute, in that order,
                    // and falls back to the file name.
                    var title = (string)element.Attribute("name") ?? (string)element.Attribute("title") ?? (string)element.Attribute("caption");
                    ImportFile(file, root.ID, done.Count - 1, string.IsNullOrWhiteSpace(title) ? Path.GetFileNameWithoutExtension(file) : title.Trim());
                }
            }
            // Files the XML did not reference are appended next in sorted order. Where(done.Add)
            // records each file and keeps only the new ones.
            foreach (var file in Directory.GetFiles(_folder, "*" + AtomicConst.P4Ext).OrderBy(f => f).Where(done.Add))
            {
                ImportFile(file, root.ID, done.Count - 1, Path.GetFileNameWithoutExtension(file));
            }
            return root;
        }

        private void ImportFile(string file, int parentId, int position, string title)
        {
            labelControl1.Text = $"Importing {Path.GetFileName(file)}";
            Application.DoEvents();
            var source = file;
            // A file that is not a document is copied to the temp folder under its base name with
            // the FileRtf extension. That copy is what gets imported, and it is deleted afterward.
            if (!GeneralHelper.FileIsDocument(file))
            {
                source = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(file) + AtomicConst.FileRtf);
                File.Copy(file, source, true);
            }
            var item = _bookService.ImportDocument(ItemSection.Book, source, parentId);
            if (source != file)
            {
                File.Delete(source);
            }
            // A failed document is logged and skipped, and the rest of the import continues.
            if (item == null)
            {
                Logger.Log($"Unable to import document: {file}", Logtype.Error);
                return;
            }
            // The local caption changes only when the service reports that the rename succeeded.
            if (item.Caption != title && _bookService.RenameItem(item.ID, title))
            {
                item.Caption = title;
            }
            item.TreePosition = position;
            _contentTree.Add(item);
        }

        private void InitializeComponent()
        {
            this.labelControl1 = new LabelControl();
            this.SuspendLayout();
            this.labelControl1.Location = new System.Drawing.Point(20, 24);
            this.labelControl1.Text = "Importing...";
            this.ClientSize = new System.Drawing.Size(380, 70);
            this.Controls.Add(this.labelControl1);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Import";
            this.Shown += new EventHandler(this.ImportShown);
            this.ResumeLayout(false);
        }
    }
}
