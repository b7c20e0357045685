/*
 * Manages document tabs, each a rich-text editor for one tree item. DocumentPage's static helpers
 * hold the shared rules for loading RTF, saving only modified text, wiring editor events to the
 * main form and applying font, view and zoom; NotePanel reuses them. RichEditPages keeps the open
 * pages and tracks ActivePage as tabs are added, selected and closed. It also keeps the shared
 * ribbon bar controller pointed at a live editor. Font, zoom and layout changes are stored here
 * and then pushed to existing pages or applied to new ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AtomicBiz.View_Models;
using Core.Common;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraRichEdit;
using DevExpress.XtraSpellChecker;
using DevExpress.XtraTab;
using Scribbler.Forms;

namespace Scribbler.Code
{
    public class DocumentPage
    {
        private ScribblerForm _form;

        public DocumentPage(TreeItemViewModel item)
        {
            PageItemDetails = item;
            RichEdit = new RichEditControl { Dock = DockStyle.Fill };
            TabPage = new XtraTabPage { Text = item.Caption };
            TabPage.Controls.Add(RichEdit);
            WordProcessorHelper.AttachAutoCorrect(RichEdit);
        }

        public string FileName { get; set; }

        public XtraTabPage TabPage { get; }

        public RichEditControl RichEdit { get; }

        public TreeItemViewModel PageItemDetails { get; }

        public void DoFileLoad()
        {
            LoadRichEdit(RichEdit, FileName);
        }

        public static void LoadRichEdit(RichEditControl richEdit, string fileName)
        {
            // A missing file opens an empty document marked as modified, so the first save creates
            // the file.
            if (!File.Exists(fileName))
            {
                richEdit.CreateNewDocument();
                richEdit.Modified = true;
                return;
            }
            try
            {
                richEdit.LoadDocument(fileName, DevExpress.XtraRichEdit.DocumentFormat.Rtf);
            }
            catch (NotSupportedException ex)
            {
                // A NotSupportedException from the loader surfaces as Doc97Exception; other load
                // errors propagate unchanged.
                throw new Doc97Exception(ex.Message);
            }
        }

        public static bool SaveRichEdit(ScribblerForm form, RichEditControl richEdit, string fileName, TreeItemViewModel item)
        {
            try
            {
                // Unmodified text is not written but still reports true. The item's file date is
                // updated only after a write, and only when a form is set.
                if (richEdit.Modified)
                {
                    richEdit.SaveDocument(fileName, DevExpress.XtraRichEdit.DocumentFormat.Rtf);
                    form?.BookService.UpdateFileModifiedDate(item.ID);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Write errors are logged and reported as false rather than thrown.
                Logger.LogException(ex);
                return false;
            }
        }

        public bool Save()
        {
            return SaveRichEdit(_form, RichEdit, FileName, PageItemDetails);
        }

        public void SetMainForm(ScribblerForm form)
        {
            _form = form;
            Attach(form, RichEdit, PageItemDetails, this);
            // Mouse-down forwarding is added only for document tabs, not notes.
            RichEdit.MouseDown += (s, e) => form.RichEditMouseDown();
        }

        public static void Attach(ScribblerForm form, RichEditControl richEdit, TreeItemViewModel item, DocumentPage page)
        {
            richEdit.ContentChanged += (s, e) => form.textChangeEvent();
            richEdit.Enter += (s, e) =>
            {
                // Retargets the shared bar controller to the editor gaining focus, so ribbon
                // commands act on it; page is null for notes.
                if (WordProcessorHelper.RichEditBarController != null)
                {
                    WordProcessorHelper.RichEditBarController.RichEditControl = richEdit;
                }
                form.DoEnable();
                form.SwitchRibbon(SwitchRibbonAction.WordProcessor, page);
                form.MakeMeActive(item);
            };
        }

        public static void SetDefaults(RichEditControl richEdit, string fontName, float fontSize, bool printLayout)
        {
            // Each call creates a new Font; zoom always comes from WordProcessorHelper.ZoomFactor,
            // not from the caller.
            richEdit.Font = new Font(fontName, fontSize);
            richEdit.ActiveViewType = printLayout ? RichEditViewType.PrintLayout : RichEditViewType.Simple;
            richEdit.ActiveView.ZoomFactor = WordProcessorHelper.ZoomFactor;
        }
    }

    public class RichEditPages
    {
        private readonly XtraTabControl _tabControl;
        private readonly List<DocumentPage> _pages = new List<DocumentPage>();

        public RichEditPages(ScribblerForm form, XtraTabControl tabControl, RibbonControl ribbon)
        {
            _tabControl = tabControl;
        }

        public bool PrintLayout { get; set; }

        public string FontName { get; set; }

        public float FontSize { get; set; }

        public SpellChecker SpellChecker { get; set; }

        public int PageCount => _pages.Count;

        public DocumentPage ActivePage { get; private set; }

        public DocumentPage GetPage(string fileName) => _pages.FirstOrDefault(p => p.FileName == fileName);

        public DocumentPage GetPage(XtraTabPage tabPage) => _pages.FirstOrDefault(p => p.TabPage == tabPage);

        public DocumentPage CreateNewPage(TreeItemViewModel item, bool appLoading, bool startPageSelected)
        {
            var page = new DocumentPage(item);
            page.RichEdit.SpellChecker = SpellChecker;
            page.RichEdit.ActiveViewType = PrintLayout ? RichEditViewType.PrintLayout : RichEditViewType.Simple;
            page.RichEdit.ActiveView.ZoomFactor = WordProcessorHelper.ZoomFactor;
            // The page becomes ActivePage even though the tab control's selection is not changed
            // here, so a following SetFontForNewPage styles this new page.
            _pages.Add(page);
            _tabControl.TabPages.Add(page.TabPage);
            ActivePage = page;
            return page;
        }

        public void ClosePage(DocumentPage page)
        {
            if (page == null)
            {
                return;
            }
            // Removed from the list first, so the GetPage lookup below cannot return the closing
            // page.
            _pages.Remove(page);
            if (_tabControl.SelectedTabPage == page.TabPage)
            {
                // Selection moves to the first other visible tab, or to none if there is no such
                // tab.
                _tabControl.SelectedTabPage = _tabControl.TabPages.FirstOrDefault(p => p != page.TabPage && p.PageVisible);
            }
            _tabControl.TabPages.Remove(page.TabPage);
            if (ActivePage == page)
            {
                ActivePage = GetPage(_tabControl.SelectedTabPage);
            }
            // A bar controller still bound to the closed editor is moved to the new active editor,
            // or set to null.
            if (WordProcessorHelper.RichEditBarController?.RichEditControl == page.RichEdit)
            {
                WordProcessorHelper.RichEditBarController.RichEditControl = ActivePage?.RichEdit;
            }
            // Disposing the tab page also disposes its child editor.
            page.TabPage.Dispose();
        }

        public void ClosePage(int itemId)
        {
            // An id with no open page gives null, which the other overload ignores.
            ClosePage(_pages.FirstOrDefault(p => p.PageItemDetails.ID == itemId));
        }

        public bool DoSaveAll()
        {
            var saved = true;
            foreach (var page in _pages.Where(p => p.RichEdit.Modified))
            {
                // The &= runs every save even after one fails; the result is true only if all
                // succeed.
                saved &= page.Save();
            }
            return saved;
        }

        public bool DocumentModified() => _pages.Any(p => p.RichEdit.Modified);

        public void SetActivePage(XtraTabPage tabPage)
        {
            ActivePage = GetPage(tabPage);
        }

        public void SetActiveItem(int itemId)
        {
            // An id with no open page keeps the current ActivePage.
            ActivePage = _pages.FirstOrDefault(p => p.PageItemDetails.ID == itemId) ?? ActivePage;
        }

        /// <summary>
        /// Returns 0 when no page is active.
        /// </summary>
        public int ActiveItem() => ActivePage?.PageItemDetails.ID ?? 0;

        /// <summary>
        /// Ids come in tab order, skipping any tab not owned by a page.
        /// </summary>
        public List<int> GetOpenItemIds() => _tabControl.TabPages.Select(GetPage).Where(p => p != null).Select(p => p.PageItemDetails.ID).ToList();

        public void UpdateTabHeader(TreeItemViewModel item)
        {
            foreach (var page in _pages.Where(p => p.PageItemDetails.ID == item.ID))
            {
                page.TabPage.Text = item.Caption;
            }
        }

        public void SetFontForNewPage()
        {
            // Styles the active page, which is the newest one right after CreateNewPage.
            if (ActivePage != null)
            {
                DocumentPage.SetDefaults(ActivePage.RichEdit, FontName, FontSize, PrintLayout);
            }
        }

        public void SetDefaultsForRichEdit(TreeItemViewModel item)
        {
            var page = _pages.FirstOrDefault(p => p.PageItemDetails.ID == item.ID);
            if (page != null)
            {
                DocumentPage.SetDefaults(page.RichEdit, FontName, FontSize, PrintLayout);
            }
        }

        public void UpdateFont(string fontName, float fontSize)
        {
            // Only stores the values; SetFontForNewPage or SetDefaultsForRichEdit applies them to
            // a page.
            FontName = fontName;
            FontSize = fontSize;
        }

        public void UpdateZoomFactor(float zoom)
        {
            _pages.ForEach(p => p.RichEdit.ActiveView.ZoomFactor = zoom);
        }

        public void UpdatePrintLayout(bool printLayout)
        {
            // Also stored, so pages created later use the same view.
            PrintLayout = printLayout;
            _pages.ForEach(p => p.RichEdit.ActiveViewType = printLayout ? RichEditViewType.PrintLayout : RichEditViewType.Simple);
        }

        public void SetAutoCorrect()
        {
            WordProcessorHelper.SetAutoCorrect();
        }
    }
}
