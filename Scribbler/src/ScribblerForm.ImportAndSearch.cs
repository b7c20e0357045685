/*
 * Part of the main Scribbler form covering the start-page recent list, ribbon switching, custom
 * painting and sizing of the left-hand trees, links to help pages, importing folders, documents
 * and images, exporting the active page, and find-in-files search. Imports save the manuscript
 * tree's view state, add items under the root document, refresh the tree, restore the state and
 * then select the new node. Search clears three result lists bound to three result trees and hands
 * itself to the book service as the progress view. That service calls SearchResult and
 * SearchProgress back, while _stopSearch, passed by reference, lets the stop button end the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using Scribbler.Code;
using DevExpress.XtraSpellChecker;
using Core.Common;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using AtomicBiz;
using System.Drawing;
using static Scribbler.Code.WordProcessorHelper;
using DevExpress.XtraTreeList.ViewInfo;
using Core.Engine;
using System.IO;
using DevExpress.XtraRichEdit.API.Native;
using Scribbler.Code.Interfaces;

namespace Scribbler.Forms
{
    public partial class ScribblerForm : RibbonForm, IProgressView
    {
        /// <summary>
        /// Puts the recent-project controls on the start-page panel in one column from (462, 80),
        /// each placed directly below the one before. With three items 30 pixels high, their tops
        /// are 80, 110 and 140.
        /// </summary>
        private void RedrawRecentStartPageList()
        {
            // The old controls are removed before RebuildList replaces the collection; after the
            // rebuild they could no longer be reached, and they would stay on the panel.
            foreach (RecentItem control in _recentListStartPage.RecentItems)
            {
                panelControl9.Controls.Remove(control);
            }
            _recentListStartPage.RebuildList(_viewModel.RecentTree, DarkTheme);
            int top = 80;
            int left = 462;
            foreach (RecentItem control in _recentListStartPage.RecentItems)
            {
                control.Top = top;
                control.Left = left;
                top += control.Height;
                panelControl9.Controls.Add(control);
            }
            // The "recent" heading is shown only when at least one item was added.
            recentLabel.Visible = _recentListStartPage.RecentItems.Count > 0;
        }
    
        /// <summary>
        /// Picks the ribbon page that matches the kind of content that now has focus, then records
        /// the active document page and refreshes command states. While the smart-edit page is
        /// selected the method returns at once, so neither _activePage nor the enabled states
        /// change.
        /// </summary>
        public void SwitchRibbon(SwitchRibbonAction ribbon, DocumentPage activePage)
        {
            if (ribbonControl1.SelectedPage == ribbonPageSmartEdit)
                return;
            if (ribbon == SwitchRibbonAction.WordProcessor)
            {
                if (ribbonControl1.SelectedPage != homeRibbonPageWP)
                    ribbonControl1.SelectedPage = homeRibbonPageWP;
            }
            else if (ribbon == SwitchRibbonAction.Project)
            {
                if (ribbonControl1.SelectedPage != ribbonPageProject)
                    ribbonControl1.SelectedPage = ribbonPageProject;
            }
            // _activePage is what SaveAsaClick exports; TreeEnter passes null here, so once a tree
            // has focus there is no page to export.
            _activePage = activePage;
            DoEnable();
        }
        private void TreeEnter(object sender, EventArgs e)
        {
            try
            {
                SwitchRibbon(SwitchRibbonAction.Project, null);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        private void FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            try
            {
                DoEnable();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Background for root rows: fixed greys in the dark theme, and in the light theme white,
        /// or the tree's own focused-row colour when the row is focused.
        /// </summary>
        private Color GetRootColorForTree(TreeList tree, bool focused)
        {
            if (!focused)
            {
                return DarkTheme ? Color.FromArgb(54, 54, 54) : Color.White;
            }
            return DarkTheme ? Color.FromArgb(48, 48, 48) : tree.ViewInfo.PaintAppearance.FocusedRow.BackColor;
        }
        /// <summary>
        /// The focused flag is not used; the text colour depends only on the theme.
        /// </summary>
        private Color GetRootFontColorForTree(TreeList tree, bool focused)
        {
            return DarkTheme ? Color.FromArgb(218, 218, 218) : Color.FromArgb(48, 48, 48);
        }
        /// <summary>
        /// Gives level-0 nodes the larger font and the theme colours from the two helpers above;
        /// deeper nodes keep the tree's default appearance.
        /// </summary>
        private void NodeCellStyleEv(object sender, GetCustomNodeCellStyleEventArgs e)
        {
            try
            {
                if (e.Node.Level == 0)
                {
                    TreeList tree = (TreeList)sender;
                    Color c = GetRootColorForTree(tree, e.Node.Focused);
                    Color fc = GetRootFontColorForTree(tree, e.Node.Focused);
                    // The 12-point font is built once, from the family of the first root cell
                    // styled, and is reused for every later root row.
                    e.Appearance.Font = _rootNodeFont ?? (_rootNodeFont = new Font(e.Appearance.Font.FontFamily, 12));
                    e.Appearance.BackColor = c;
                    e.Appearance.ForeColor = fc;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Fills a root node's image area with the row background and marks the event handled, so
        /// no image is drawn for root nodes and the area matches the row colour.
        /// </summary>
        private void CustomDrawNodeImages(object sender, CustomDrawNodeImagesEventArgs e)
        {
            try
            {
                if (e.Node.Level == 0)
                {
                    TreeList tree = (TreeList)sender;
                    SolidBrush brush = new SolidBrush(GetRootColorForTree(tree, e.Node.Focused));
                    e.Graphics.FillRectangle(brush, e.Bounds);
                    brush.Dispose();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Root rows are 40 pixels high so the larger font and separator line fit; every other row
        /// is 23 pixels.
        /// </summary>
        private void CalcNodeHeight(object sender, CalcNodeHeightEventArgs e)
        {
            try
            {
                if (e.Node.Level == 0)
                {
                    e.NodeHeight = 40;
                }
                else
                {
                    e.NodeHeight = 23;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Child rows that have focus are painted with the tree's focused-row colour. In the light
        /// theme, root rows get a grey separator along the bottom of the cell content, from x = 0
        /// to the content's right edge.
        /// </summary>
        private void CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            try
            {
                if (e.Node.Level != 0)
                {
                    TreeListViewInfo info = ((TreeList)sender).ViewInfo;
                    if (e.Node.Focused)
                    {
                        e.Appearance.BackColor = info.PaintAppearance.FocusedRow.BackColor;
                    }
                }
                else
                {
                    if (!DarkTheme)
                    {
                        Point lineLeft = new Point(0, e.EditViewInfo.ContentRect.Bottom);
                        Point lineRight = new Point(e.EditViewInfo.ContentRect.Left + e.EditViewInfo.ContentRect.Width, e.EditViewInfo.ContentRect.Bottom);
                        e.Graphics.DrawLine(e.Cache.GetPen(Color.FromArgb(171, 171, 171)), lineLeft, lineRight);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Root nodes cannot be collapsed, so each section heading always shows its children.
        /// </summary>
        private void BeforeCollapseEv(object sender, BeforeCollapseEventArgs e)
        {
            try
            {
                if (e.Node.Level == 0)
                {
                    e.CanCollapse = false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Changing the left tab expands whichever tree is now active.
        /// </summary>
        private void LeftTabChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
        {
            try
            {
                ForceTreeExpand(GetActiveLeftTree());
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// The start page may have been hidden, so it is made visible before it is selected in the
        /// word-processor tab control.
        /// </summary>
        private void homeClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                xtraTabStartPage.PageVisible = true;
                xtraTabControlWordProcessor.SelectedTabPage = xtraTabStartPage;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        private void ProjectManagerClick(object sender, EventArgs e)
        {
            OpenProjectManager();
        }
        /// <summary>
        /// The web-link handlers pass a fixed address to GeneralHelper.OpenUrl; any failure is
        /// logged and not shown to the user.
        /// </summary>
        private void WebsiteClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                GeneralHelper.OpenUrl("https://www.writing-studio.example");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Shared by the ribbon help button so the help address is opened from one place.
        /// </summary>
        private void OpenHelpWebsite()
        {
            try
            {
                GeneralHelper.OpenUrl("https://www.writing-studio.example/Home/GetHelp/");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        private void GetHelpClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            OpenHelpWebsite();
        }
        private void ForumsClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                GeneralHelper.OpenUrl("https://forum.writing-studio.example");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Overloads with a plain EventArgs signature serve controls that raise ordinary click
        /// events, as opposed to ribbon item clicks.
        /// </summary>
        private void ForumsClick(object sender, EventArgs e)
        {
            try
            {
                GeneralHelper.OpenUrl("https://forum.writing-studio.example");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        private void GetHelpClick(object sender, EventArgs e)
        {
            try
            {
                GeneralHelper.OpenUrl("https://www.writing-studio.example/Home/GetHelp/");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        private void BlogClick(object sender, EventArgs e)
        {
            try
            {
                GeneralHelper.OpenUrl("https://www.writing-studio.example/Blog/");
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        private void AboutClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                ShowAboutDialog();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Shows the About box modally and centred on this form. The CheckForUpdates flag is read
        /// only after the dialog closes, and the dialog is disposed only after that read.
        /// </summary>
        private void ShowAboutDialog()
        {
            Core.Forms.About aboutDlg = new Core.Forms.About();
            aboutDlg.StartPosition = FormStartPosition.CenterParent;
            aboutDlg.ShowDialog(this);
            if (aboutDlg.CheckForUpdates)
            {
                DoCheckForUpdates(false);
            }
            aboutDlg.Dispose();
        }
        /// <summary>
        /// A node's ID in these trees is the item's index in the list the tree is bound to, so the
        /// lookup goes through IndexOf on that list; callers check the result for null before using
        /// it.
        /// </summary>
        private TreeListNode GetNodeForItem(AtomicBiz.View_Models.TreeItemViewModel dataItem, TreeList tree)
        {
            int ind = GetModelForTree(tree).IndexOf(dataItem);
            return tree.FindNodeByID(ind);
        }
        /// <summary>
        /// Looks for subfolders of the PageFourDataFolder location that contain a filesini.xml file
        /// and offers only those in PageFourListDlg. Nothing is shown when the location is empty,
        /// missing, or has no such subfolder.
        /// </summary>
        private void P4ImportClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                string source = Core.Common.GeneralHelper.PageFourDataFolder();
                if (!string.IsNullOrEmpty(source) && Directory.Exists(source))
                {
                    var folders = Directory.GetDirectories(source);
                    List<string> goodFolders = new List<string>();
                    foreach (string folder in folders)
                    {
                        // The path is built by joining the folder and the file name with a
                        // backslash.
                        if (File.Exists(string.Format("{0}\\{1}", folder, "filesini.xml")))
                        {
                            goodFolders.Add(folder);
                        }
                    }
                    if (goodFolders.Count > 0)
                    {
                        PageFourListDlg dlg = new PageFourListDlg(goodFolders);
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            string selected = dlg.SelectedFolder();
                            DoFolderImport(true, selected);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Lets the user choose a folder to import, starting from the last import folder, which is
        /// written back to settings only when it changed. A folder inside the current project is
        /// refused with a message and a log entry.
        /// </summary>
        private void ImportFoldersClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                AtomicBiz.AppSettings settings = _settingsService.LoadAppSettings();
                folderBrowserDialog1.Description = "Choose a folder to import";
                folderBrowserDialog1.SelectedPath = settings.ImportFolder;
                if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                {
                    // The new folder is saved even when the import is then refused, so the next
                    // dialog opens there.
                    if (folderBrowserDialog1.SelectedPath != settings.ImportFolder)
                    {
                        settings.ImportFolder = folderBrowserDialog1.SelectedPath;
                        _settingsService.SaveAppSettings(settings);
                    }
                    if (_bookService.FolderInsideBook(folderBrowserDialog1.SelectedPath.Trim()))
                    {
                        XtraMessageBox.Show("You cannot import documents from within the project", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Logger.Log(string.Format("Trying to import from within the project: {0}", folderBrowserDialog1.SelectedPath));
                    }
                    else
                    {
                        DoFolderImport(false, folderBrowserDialog1.SelectedPath);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Runs the import dialog against the content tree and then shows the result in the
        /// manuscript tree. The caller passes true for a PageFourDataFolder import, which also
        /// fully expands the tree afterwards.
        /// </summary>
        private void DoFolderImport(bool pageFour, string folder)
        {
            // The expansion state is saved before the import changes the tree, and is restored
            // after the refresh so existing nodes keep their layout.
            _docsTreeViewState.SaveState();
            ImportDlg importForm = new ImportDlg(_bookService, folder.Trim(), _viewModel.ContentTree, pageFour);
            importForm.ShowDialog();
            if (importForm.RootItem != null)
            {
                AtomicBiz.View_Models.TreeItemViewModel importItem = importForm.RootItem;
                // The position is the number of items whose parent is the root document at this
                // moment; with three such items the import gets TreePosition 3.
                int position = _viewModel.ContentTree.Count(a => a.ParentId == StaticHelper.RootDocumentId);
                importItem.TreePosition = position;
            }
            // Switches to the manuscript tab and shows the left panel so the imported items are
            // visible.
            xtraTabControlLeft.SelectedTabPage = xtraTabPage1;
            MakeLeftPanelVisible();
            treeListManuscript.RefreshDataSource();
            _docsTreeViewState.LoadState();
            if (pageFour)
            {
                DoExpandForTree(treeListManuscript);
            }
            // The imported root node is selected and expanded after the view state is restored, so
            // the restore cannot collapse it again.
            if (importForm.RootItem != null)
            {
                TreeListNode node = GetNodeForItem(importForm.RootItem, treeListManuscript);
                if (node != null)
                {
                    node.Selected = true;
                    node.ExpandAll();
                }
            }
            importForm.Dispose();
        }

        /// <summary>
        /// Imports one file into the Book section under the root document. Filter index 6 is the
        /// last entry, "All files", because FilterIndex counts from 1.
        /// </summary>
        private void ImportDocumentClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                AtomicBiz.AppSettings settings = _settingsService.LoadAppSettings();
                openFileDialog1.FileName = string.Empty;
                openFileDialog1.InitialDirectory = settings.ImportFolder;
                openFileDialog1.Filter = "Word document (*.docx)|*.docx|Rich text file(*.rtf)|*.rtf|Text file (*.txt)|*.txt|Open Office file (*.odt)|*.odt|Old Word document (*.doc)|*.doc|All files (*.*)|*.*";
                openFileDialog1.Title = "Choose a document to import";
                openFileDialog1.FilterIndex = 6;
                openFileDialog1.Multiselect = false;
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // The folder of the chosen file becomes the next starting folder, and settings
                    // are written only when it changed.
                    string folder = System.IO.Path.GetDirectoryName(openFileDialog1.FileName);
                    if (folder != settings.ImportFolder)
                    {
                        settings.ImportFolder = folder;
                        _settingsService.SaveAppSettings(settings);
                    }
                    if (File.Exists(openFileDialog1.FileName))
                    {
                        _docsTreeViewState.SaveState();
                        // A null result means the service could not import the file; that case
                        // ends in the error message below.
                        AtomicBiz.View_Models.TreeItemViewModel tModel = _bookService.ImportDocument(ItemSection.Book, openFileDialog1.FileName, StaticHelper.RootDocumentId);
                        if (tModel != null)
                        {
                            xtraTabControlLeft.SelectedTabPage = xtraTabPage1;
                            MakeLeftPanelVisible();
                            // The position is counted before the new item is added to ContentTree;
                            // with three top-level items the new item gets 3.
                            int position = _viewModel.ContentTree.Count(a => a.ParentId == StaticHelper.RootDocumentId);
                            tModel.TreePosition = position;
                            // The item is added to the bound list before RefreshDataSource, so the
                            // refreshed tree includes it and GetNodeForItem can find its index.
                            _viewModel.ContentTree.Add(tModel);
                            treeListManuscript.RefreshDataSource();
                            _docsTreeViewState.LoadState();
                            TreeListNode node = GetNodeForItem(tModel, treeListManuscript);
                            if (node != null)
                            {
                                node.Selected = true;
                            }
                        }
                        else
                        {
                            XtraMessageBox.Show("Unable to import document", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            Logger.Log(string.Format("Unable to import document: {0}", openFileDialog1.FileName));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        private void autoBackupClick(object sender, EventArgs e)
        {
            try
            {
                OpenSettingsDialog(1);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Exports the active page to a file the user picks. The file name comes from the page
        /// caption, made valid for the file system, and the folder and format start from the last
        /// export settings.
        /// </summary>
        private void SaveAsaClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                if (_activePage != null)
                {
                    AtomicBiz.View_Models.TreeItemViewModel model = _activePage.PageItemDetails;
                    string fileName = GeneralHelper.MakeValidFileName(model.Caption);
                    AtomicBiz.AppSettings settings = _settingsService.LoadAppSettings();
                    saveFileDialog1.InitialDirectory = settings.ExportFolder;
                    saveFileDialog1.Filter = "Word document (*.docx)|*.docx|Rich text file(*.rtf)|*.rtf|Text file (*.txt)|*.txt|Open Office file (*.odt)|*.odt|Old Word document (*.doc)|*.doc";
                    saveFileDialog1.FileName = fileName;
                    saveFileDialog1.Title = "Choose a location to export to";
                    // ExportExtension holds a 1-based index into the filter list above, not an
                    // extension string.
                    saveFileDialog1.FilterIndex = settings.ExportExtension;
                    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;
                            // PerformSave is called before SaveAs writes the export.
                            PerformSave();
                            _bookService.SaveAs(saveFileDialog1.FileName, model);
                            DirectoryInfo info = new System.IO.FileInfo(saveFileDialog1.FileName).Directory;
                            string folder = info.FullName;
                            // The export folder and chosen format are written back together when
                            // either one differs from the stored settings.
                            if (folder != settings.ExportFolder || saveFileDialog1.FilterIndex != settings.ExportExtension)
                            {
                                settings.ExportFolder = folder;
                                settings.ExportExtension = saveFileDialog1.FilterIndex;
                                _settingsService.SaveAppSettings(settings);
                            }
                            Logger.Log("Save as complete.");
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(string.Format("Unable to save document: {0}", ex.Message));
                            XtraMessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Empties the three result lists in place instead of replacing them, so trees already
        /// bound to them keep the same instances. The null check on the document list alone creates
        /// all three lists on first use.
        /// </summary>
        private void InitialiseSearchLists()
        {
            if (_documentSearchResults != null)
                _documentSearchResults.Clear();
            if (_fragmentsSearchResults != null)
                _fragmentsSearchResults.Clear();
            if (_researchSearchResults != null)
                _researchSearchResults.Clear();
            if (_documentSearchResults == null)
            {
                _documentSearchResults = new List<AtomicBiz.View_Models.SearchItemViewModel>();
                _fragmentsSearchResults = new List<AtomicBiz.View_Models.SearchItemViewModel>();
                _researchSearchResults = new List<AtomicBiz.View_Models.SearchItemViewModel>();
            }
        }
        /// <summary>
        /// Runs find-in-files when Enter is pressed in the search box. Results arrive through
        /// SearchResult while PerformSearch runs, and afterwards the first results view that has
        /// any hits is brought forward.
        /// </summary>
        private void SearchKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return)
                {
                    try
                    {
                        string search = searchCombo.Text;
                        InitialiseSearchLists();
                        // The trees are bound before the empty check, so pressing Enter on an
                        // empty box clears the results shown; the return still runs the finally
                        // block.
                        treeListSearchDocument.DataSource = _documentSearchResults;
                        treeListSearchFragments.DataSource = _fragmentsSearchResults;
                        treeListSearchResearch.DataSource = _researchSearchResults;

                        if (string.IsNullOrEmpty(search))
                        {
                            return;
                        }
                        searchLinkDoc.Visible = true;
                        searchLinkFragments.Visible = true;
                        searchLinkResearch.Visible = true;
                        // The document results view is brought forward at the start so hits appear
                        // there as they come in.
                        SearchTabChangeDocument(null, null);
                        stopSearchButton.Visible = true;
                        PerformSave();
                        Cursor.Current = Cursors.WaitCursor;
                        // DoEvents lets the links and stop button paint before PerformSearch runs
                        // on the UI thread.
                        Application.DoEvents();
                        // _stopSearch is passed by reference, so when stopSearch sets the field
                        // during a DoEvents call the change lands in the variable PerformSearch
                        // was given.
                        _bookService.PerformSearch(search, documentSearchOnly.Checked, this, ref _stopSearch);

                        //Save the history
                        List<string> histories = new List<string>();
                        // The history puts the current text first and keeps one copy of it. Items
                        // [b, a, c] with text "a" become [a, b, c]; new text "d" gives [d, b, a,
                        // c].
                        foreach (var item in searchCombo.Properties.Items)
                        {
                            histories.Add(item.ToString());
                        }
                        histories.Remove(searchCombo.Text);
                        histories.Insert(0, searchCombo.Text);
                        _bookService.SaveFindInFilesHistory(histories);
                        searchCombo.Properties.Items.Clear();
                        searchCombo.Properties.Items.AddRange(histories);
                        
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        Cursor.Current = Cursors.Default;
                        stopSearchButton.Visible = false;
                        // The stop flag is reset so the next search does not begin already
                        // stopped.
                        _stopSearch = false;
                        // Results views are tried in the order document, fragments, research; when
                        // none has hits, the view already in front stays there.
                        if (_documentSearchResults.Count > 0)
                        {
                            SearchTabChangeDocument(null, null);
                        }
                        else if (_fragmentsSearchResults.Count > 0)
                        {
                            SearchTabChangeFragments(null, null);
                        }
                        else if (_researchSearchResults.Count > 0)
                        {
                            SearchTabChangeResearch(null, null);
                        }
                        treeListSearchDocument.RefreshDataSource();
                        treeListSearchFragments.RefreshDataSource();
                        treeListSearchResearch.RefreshDataSource();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Progress callback from the search; pumping messages keeps the form repainting and lets a
        /// stop-button click be handled mid-search.
        /// </summary>
        public void SearchProgress()
        {
            Application.DoEvents();
        }

        /// <summary>
        /// Sorts each hit into the list for its item section and refreshes only that tree; a hit
        /// from any other section is dropped.
        /// </summary>
        public void SearchResult(AtomicBiz.View_Models.SearchItemViewModel result)
        {
            if (result.TreeItem.ItemSection == ItemSection.Book)
            {
                _documentSearchResults.Add(result);
                treeListSearchDocument.RefreshDataSource();
            }
            else if (result.TreeItem.ItemSection == ItemSection.Fragments)
            { 
                _fragmentsSearchResults.Add(result);
                treeListSearchFragments.RefreshDataSource();
            }
            else if (result.TreeItem.ItemSection == ItemSection.Research)
            {
                _researchSearchResults.Add(result);
                treeListSearchResearch.RefreshDataSource();
            }
            Application.DoEvents();
        }

        /// <summary>
        /// The three tab changers share one pattern: every results tree is sent back and its link
        /// set to regular, then the chosen tree is brought to the front and its link made bold.
        /// </summary>
        private void SearchTabChangeDocument(object sender, EventArgs e)
        {
            ResetSearchLinkFonts();
            treeListSearchDocument.BringToFront();
            searchLinkDoc.Font = new Font(hyperlinkLabelControl2.Font, FontStyle.Bold);
        }
        private void SearchTabChangeFragments(object sender, EventArgs e)
        {
            ResetSearchLinkFonts();
            treeListSearchFragments.BringToFront();
            searchLinkFragments.Font = new Font(hyperlinkLabelControl2.Font, FontStyle.Bold);
        }
        private void SearchTabChangeResearch(object sender, EventArgs e)
        {
            ResetSearchLinkFonts();
            treeListSearchResearch.BringToFront();
            searchLinkResearch.Font = new Font(hyperlinkLabelControl2.Font, FontStyle.Bold);
        }
        /// <summary>
        /// Both fonts are derived from hyperlinkLabelControl2's font, so the links keep that family
        /// and size.
        /// </summary>
        private void ResetSearchLinkFonts()
        {
            Font normalFont = new Font(hyperlinkLabelControl2.Font, FontStyle.Regular);
            searchLinkDoc.Font = normalFont;
            searchLinkFragments.Font = normalFont;
            searchLinkResearch.Font = normalFont;
            treeListSearchDocument.SendToBack();
            treeListSearchFragments.SendToBack();
            treeListSearchResearch.SendToBack();
        }
        /// <summary>
        /// Opens the page holding a hit and selects the matched text. Nothing happens when the page
        /// does not open or the stored paragraph index is past the end of the document.
        /// </summary>
        private void DoSearchOpenForItem(AtomicBiz.View_Models.SearchItemViewModel item)
        {
            if (item != null)
            {
                if (PageOpenAction(item.TreeItem, false))
                {
                    DevExpress.XtraRichEdit.API.Native.Document document = RichEditBarController.RichEditControl.Document;
                    if (document != null)
                    {
                        DevExpress.XtraRichEdit.API.Native.Paragraph p = document.Paragraphs.Count > item.ParagraphId ? document.Paragraphs[item.ParagraphId] : null;
                        if (p != null)
                        {
                            // The absolute start is the paragraph's start plus the offset inside
                            // it, and the length is the search text's length. For a paragraph
                            // starting at 120, an offset of 7 and the text "cat", the range covers
                            // positions 127 to 130.
                            DevExpress.XtraRichEdit.API.Native.DocumentRange r = document.CreateRange(p.Range.Start.ToInt() + item.StartInParagraph, item.SearchValue.Length);
                            document.CaretPosition = r.Start;
                            // Selection and scrolling happen inside BeginUpdate and EndUpdate, so
                            // the editor redraws once for the whole step.
                            document.BeginUpdate();
                            // now select the text
                            DevExpress.XtraRichEdit.API.Native.DocumentRange range = document.CreateRange(r.Start, r.Length);
                            document.Selection = range;
                            RichEditBarController.RichEditControl.ScrollToCaret();
                            document.EndUpdate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the mouse position at the time of the click to find the node; clicks on empty space
        /// below the nodes are ignored.
        /// </summary>
        private void SearchResultClick(object sender, EventArgs e)
        {
            try
            {
                TreeList tree = sender as TreeList;
                TreeListHitInfo info = tree.CalcHitInfo(tree.PointToClient(MousePosition));
                if (info.Node == null)
                {
                    return;
                }
                AtomicBiz.View_Models.SearchItemViewModel item = (AtomicBiz.View_Models.SearchItemViewModel)tree.GetDataRecordByNode(info.Node);
                DoSearchOpenForItem(item);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Returns the results tree that has focus, or null when focus is anywhere else.
        /// </summary>
        private TreeList GetActiveSearchResultsTree()
        {
            TreeList tree = null;
            if (ActiveControl == treeListSearchDocument)
            {
                tree = treeListSearchDocument;
            }
            else if (ActiveControl == treeListSearchFragments)
            {
                tree = treeListSearchFragments;
            }
            else if (ActiveControl == treeListSearchResearch)
            {
                tree = treeListSearchResearch;
            }
            return tree;
        }
        private void SearchTreeKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return)
                {
                    TreeList tree = GetActiveSearchResultsTree();
                    if (tree != null)
                    {
                        TreeListNode node = tree.FocusedNode;
                        if (node != null)
                        {
                            AtomicBiz.View_Models.SearchItemViewModel record = (AtomicBiz.View_Models.SearchItemViewModel)tree.GetDataRecordByNode(node);
                            DoSearchOpenForItem(record);
                            // Focus is put back on the results tree after the page opens, so the
                            // user can keep moving through hits and pressing Enter.
                            ActiveControl = tree;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Only sets the flag; the search sees it through the reference handed to PerformSearch.
        /// </summary>
        private void stopSearch(object sender, EventArgs e)
        {
            _stopSearch = true;
        }

        /// <summary>
        /// Opens the find panel on the active left tree. When there is no active left tree, or the
        /// manuscript tree is returned while its tab is not selected, ContentClick switches to the
        /// contents view and the manuscript tree is searched.
        /// </summary>
        private void FindInTreeClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                TreeList tree = GetActiveLeftTree();
                if (tree == null || (tree == treeListManuscript && xtraTabControlLeft.SelectedTabPage != xtraTabPage1))
                {
                    ContentClick(null, null);
                    tree = treeListManuscript;
                }
                MakeLeftPanelVisible();
                tree.ShowFindPanel();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Adds one or more images to the project. Filter index 7 is "All files", the last entry.
        /// </summary>
        private void AddImageClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                AtomicBiz.AppSettings settings = _settingsService.LoadAppSettings();
                openFileDialog1.FileName = string.Empty;
                openFileDialog1.InitialDirectory = settings.AddImageFolder;
                openFileDialog1.Filter = "JPG file (*.jpg)|*.jpg|PNG file(*.png)|*.png|Bitmap file (*.bmp)|*.bmp|TIFF file (*.tiff)|*.tiff|JPEG file (*.jpeg)|*.jpeg|GIF file (*.gif)|*.gif|All files (*.*)|*.*";
                openFileDialog1.Title = "Choose an image to add to your project";
                openFileDialog1.Multiselect = true;
                openFileDialog1.FilterIndex = 7;
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // With several files selected, FileName is the first one, and its folder is
                    // remembered as the next starting folder.
                    string folder = System.IO.Path.GetDirectoryName(openFileDialog1.FileName);
                    if (folder != settings.AddImageFolder)
                    {
                        settings.AddImageFolder = folder;
                        _settingsService.SaveAppSettings(settings);
                    }
                    string[] paths = openFileDialog1.FileNames;
                    // Every selected path is passed to AddNewFiles at once.
                    AddNewFiles(paths);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
    }
}
