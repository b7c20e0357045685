// Stand-in for the product's Project Manager (AtomicScribbler.exe): lists the recent projects and opens one with Scribbler.exe.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using AtomicBiz;
using AtomicService.Implementation;
using Core.Common;

namespace ProjectManager
{
    public class ProjectManagerForm : Form
    {
        private readonly ListView recentList = new ListView();
        private readonly Button openButton = new Button();
        private List<AtomicFile> _books;

        public ProjectManagerForm()
        {
            recentList.View = View.Details;
            recentList.FullRowSelect = true;
            recentList.MultiSelect = false;
            recentList.Dock = DockStyle.Fill;
            recentList.Columns.Add("Project", 220);
            recentList.Columns.Add("Words", 80);
            recentList.Columns.Add("Modified", 140);
            recentList.Columns.Add("Location", 320);
            recentList.DoubleClick += OpenClick;
            openButton.Text = "Open";
            openButton.Dock = DockStyle.Bottom;
            openButton.Click += OpenClick;
            Controls.Add(recentList);
            Controls.Add(openButton);
            Text = "Atomic Scribbler - Project Manager";
            ClientSize = new System.Drawing.Size(800, 400);
            Load += FormLoad;
        }

        private void FormLoad(object sender, EventArgs e)
        {
            try
            {
                _books = new BookService().GetRecentBooks();
                foreach (var book in _books)
                    recentList.Items.Add(new ListViewItem(new[] { book.BookName, book.WordCount.ToString(),
                        book.DateModified.ToLocalTime().ToString("g"), Path.GetDirectoryName(book.FileName) }));
                if (recentList.Items.Count > 0)
                    recentList.Items[0].Selected = true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void OpenClick(object sender, EventArgs e)
        {
            if (recentList.SelectedIndices.Count == 0)
                return;
            try
            {
                var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scribbler.exe");
                Process.Start(exe, "\"" + _books[recentList.SelectedIndices[0]].FileName + "\"");
                Close();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                MessageBox.Show("Unable to start Atomic Scribbler", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new ProjectManagerForm());
        }
    }
}
