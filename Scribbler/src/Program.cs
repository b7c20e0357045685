/*
 * Starts the application: it sets up WinForms rendering and the AutoMapper configuration, creates
 * the book and settings services, and chooses a project file to open. The main form runs only when
 * a file is found. An exception thrown during startup or the form's message loop is logged rather
 * than left unhandled. GetBook treats a command-line argument as a project folder, creating a
 * project there if none exists. With no argument, it opens the first recent project whose file
 * still exists, after setting up a sample book on first launch.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AtomicService.Implementation;
using AtomicService.Interface;
using Core.Common;
using DevExpress.XtraEditors;
using Scribbler.Forms;

namespace Scribbler
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                AtomicService.Packages.AutoMapperConfiguration.Initialise();

                IBookService bookService = new BookService();
                ISettingsService settingsService = new SettingsService();
                var book = GetBook(args, bookService);
                if (book != null)
                {
                    Application.Run(new ScribblerForm(bookService, settingsService, book));
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        private static string GetBook(string[] args, IBookService bookService)
        {
            if (args.Length > 0)
            {
                var path = Path.GetFullPath(args[0]);
                // The argument may name either the folder or its AtomicFolderFile marker. For
                // example, "…\Novel\" followed by that file name becomes "…\Novel", and any other
                // path is used as the folder itself.
                var folder = Path.GetFileName(path) == AtomicConst.AtomicFolderFile ? Path.GetDirectoryName(path) : path;
                if (!bookService.BookExists(folder))
                {
                    if (!bookService.CanCreateBook(folder, out var message))
                    {
                        XtraMessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return null;
                    }

                    var root = bookService.CreateBook(folder, Path.GetFileName(folder));
                    // A returned message whose Type is nonzero counts as a creation failure, and
                    // its text is shown. A null root shows the generic text instead.
                    var error = root?.Messages.FirstOrDefault(m => m.Type != 0);
                    if (root == null || error != null)
                    {
                        XtraMessageBox.Show(error?.Text ?? "Unable to create the project.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return null;
                    }

                    // Reached only after CreateBook succeeded with no nonzero-type messages.
                    bookService.CreateDefaultsForNewBook();
                }

                // Returns the marker file path inside the folder, for a project that already
                // existed or one just created.
                return Path.Combine(folder, AtomicConst.AtomicFolderFile);
            }

            if (bookService.IsFirstTimeAppOpened())
            {
                bookService.SetUpSampleBook();
            }

            // Recent entries whose file no longer exists on disk are skipped. The first remaining
            // one, in the order GetRecentBooks returns them, is opened.
            var recent = bookService.GetRecentBooks().FirstOrDefault(b => File.Exists(b.FileName));
            if (recent == null)
            {
                XtraMessageBox.Show("There is no recent project. Start Atomic Scribbler with a project folder.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }

            return recent.FileName;
        }
    }
}
