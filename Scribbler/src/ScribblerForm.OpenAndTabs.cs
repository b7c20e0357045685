/*
 * Part of the main form that opens tree items as word-processor tabs or note panels, keeps the
 * active tab, window caption and ribbon buttons in step, and handles clicks, renames and section
 * switches in the left-panel trees. PageOpenAction sends Scene items through ProcessFileOpen and
 * Note items through ProcessNoteOpen; each reuses an open page or note for the same file name, and
 * otherwise loads one through a full or Basic loader depending on `_appLoading`. The loaders set
 * `_fileLoading` while a page or note is created, so SelectedPageChanged ignores the tab events
 * this raises. `_activePage` and `_activeItem` are shared between the tab handlers and
 * UpdateCaption. Most actions end with DoEnable, which recomputes every button state from the
 * current panels, tabs and focused node.
 */
namespace Scribbler.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    using AtomicBiz.View_Models;
    using Core.Common;
    using DevExpress.Utils;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using DevExpress.XtraRichEdit.Forms;
    using DevExpress.XtraTab;
    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Nodes;
    using Scribbler.Code;
    using Scribbler.Code.Common;

    public partial class ScribblerForm
    {
        /// <summary>
        /// Recomputes ribbon and button states from the open pages, visible panels, selected left
        /// tab, focused tree item and unsaved changes. It does nothing while the app is loading.
        /// Section-based defaults are set first and then narrowed by the focused item's type, so
        /// the later assignments win. Exceptions are logged and not rethrown, which lets it be
        /// called freely from event handlers.
        /// </summary>
        public void DoEnable()
        {
            if (this._appLoading)
            {
                return;
            }

            try
            {
                // The home ribbon page is shown when any document page is open, or when notes are
                // open and the right panel is showing.
                var hasPage = false;
                if (this._wpPages.PageCount > 0 ||
                    (this._notePanels.NotesCount > 0 && this.panelControlRight.Visible))
                {
                    hasPage = true;
                }

                this.homeRibbonPageWP.Visible = hasPage;

                var section = this.GetActiveLeftSection();
                var tree = this.GetActiveLeftTree();

                this.newSceneBtn.Enabled = this.panelControlLeft.Visible;
                this.newNoteBtn.Enabled = this.panelControlLeft.Visible;
                this.newFolderBtn.Enabled = this.panelControlLeft.Visible;
                // Rename also needs the tree itself to have focus, because RenameTreeItem and
                // RenameItemClick act on the focused node of the active tree.
                this.renameBtn.Enabled = this.panelControlLeft.Visible && this.ActiveControl == tree;
                this.deleteBtn.Enabled = this.panelControlLeft.Visible;
                // Moving to Fragments is only offered in the Book section, moving back to the
                // document only in Fragments, and the image, bookmark and file adds only in
                // Research.
                this.moveToFragmentsBtn.Enabled = this.panelControlLeft.Visible && section == ItemSection.Book;
                this.moveToDocumentBtn.Enabled = this.panelControlLeft.Visible && section == ItemSection.Fragments;
                this.AddImage.Enabled = this.panelControlLeft.Visible && section == ItemSection.Research;
                this.AddBookmark.Enabled = this.panelControlLeft.Visible && section == ItemSection.Research;
                this.AddFile.Enabled = this.panelControlLeft.Visible && section == ItemSection.Research;
                // Save is enabled whenever any document page or note reports unsaved changes.
                this.SaveButton.Enabled = this._wpPages.DocumentModified() || this._notePanels.NoteModified();

                if (this.panelControlLeft.Visible)
                {
                    // With no focused item these refinements are skipped, so the buttons keep
                    // their panel- and section-based values from above.
                    var item = this.GetItemForFocusedNode();
                    if (item != null)
                    {
                        // A Book-type item can never be deleted, and deletion also needs focus on
                        // the tree.
                        this.deleteBtn.Enabled = item.ItemType != ItemType.Book && this.ActiveControl == tree;
                        // A Book-type item cannot be renamed in Fragments or Research and cannot
                        // be moved out of the Book section. This matches RenameTreeItem, which
                        // refuses root nodes in Fragments and Research.
                        if (section == ItemSection.Fragments && item.ItemType == ItemType.Book)
                        {
                            this.renameBtn.Enabled = false;
                            this.moveToDocumentBtn.Enabled = false;
                        }
                        else if (section == ItemSection.Book && item.ItemType == ItemType.Book)
                        {
                            this.moveToFragmentsBtn.Enabled = false;
                        }
                        else if (section == ItemSection.Research && item.ItemType == ItemType.Book)
                        {
                            this.renameBtn.Enabled = false;
                        }

                        this.EditBookmarkBtn.Enabled = item.ItemType == ItemType.BookmarkExt;

                        // A folder can be added under anything except a scene or note, and a scene
                        // under anything except a note. For example, with a Scene focused, New
                        // Folder is disabled and New Scene stays enabled.
                        this.newFolderBtn.Enabled = item.ItemType != ItemType.Scene && item.ItemType != ItemType.Note;
                        this.newSceneBtn.Enabled = item.ItemType != ItemType.Note;
                        // Open is limited to the item types that some open action handles: scenes
                        // and notes in the editor, and files, images and external bookmarks
                        // outside it.
                        this.openBtn.Enabled = item.ItemType == ItemType.Scene || item.ItemType == ItemType.Note || item.ItemType == ItemType.File || item.ItemType == ItemType.Image || item.ItemType == ItemType.BookmarkExt;
                    }
                }

                // The exclusion and next/previous buttons only apply while the SmartEdit tab is
                // showing in the right panel; otherwise they are forced off.
                if (this.panelControlRight.Visible && this.xtraTabControlRight.SelectedTabPage == this.SmartEdit)
                {
                    this.EnableExclusionButton();
                    this.EnableNextPrevious();
                }
                else
                {
                    this.EnableExclusionButton(false);
                    this.EnableNextPrevious(false, false);
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Walks every node of the tree with a NodeOperations in save mode. This is the counterpart
        /// of the load-mode pass in DoExpandForTree.
        /// </summary>
        private void SaveTreeState(TreeList treeList)
        {
            var operation = new NodeOperations(TreeAction.ActionSave);
            treeList.NodesIterator.DoLocalOperation(operation, treeList.Nodes);
        }

        /// <summary>
        /// Opens a scene's document in the word processor. If a page for the same file name is
        /// already open, its tab is selected and nothing is loaded. During app load the Basic
        /// loader is used, which skips the cursor, tab selection and DoEnable.
        /// </summary>
        private void ProcessFileOpen(TreeItemViewModel item)
        {
            if (item == null)
            {
                return;
            }

            var fileName = this._bookService.GetFileName(item);

            var existing = this._wpPages.GetPage(fileName);
            if (existing != null)
            {
                this.xtraTabControlWordProcessor.SelectedTabPage = existing.TabPage;
                return;
            }

            if (this._appLoading)
            {
                this.DoFileLoadBasic(fileName, item);
            }
            else
            {
                this.DoFileLoad(fileName, item);
            }
        }

        /// <summary>
        /// Opens a note panel and returns it, or returns null. If the note is already open and it
        /// is the only note, the panel is reused. If other notes are open too, it is closed and
        /// reloaded through DoNoteLoad so that it becomes the expanded note. During app load the
        /// Basic loader's result is not kept, so the method returns null.
        /// </summary>
        private NotePanel ProcessNoteOpen(TreeItemViewModel item)
        {
            if (item == null)
            {
                return null;
            }

            var fileName = this._bookService.GetFileName(item);

            NotePanel newNote = null;

            var existing = this._notePanels.GetNote(fileName);
            if (existing != null)
            {
                newNote = existing;
                if (this._notePanels.NotesCount > 1)
                {
                    existing.NoteDockPanel.Close();
                    newNote = this.DoNoteLoad(fileName, item);
                }
            }
            else if (this._appLoading)
            {
                this.DoNoteLoadBasic(fileName, item);
            }
            else
            {
                newNote = this.DoNoteLoad(fileName, item);
            }

            // After any open attempt, the stats and smart-edit toggles are released.
            this.barStatsBtn.Down = false;
            this.smartEditBtn.Down = false;

            return newNote;
        }

        /// <summary>
        /// NoteOpening holds the ID of the note being opened, and 0 means none. A second request
        /// for the same ID while it is set is logged and dropped with a null result.
        /// </summary>
        private NotePanel DoNoteLoad(string fileName, TreeItemViewModel item)
        {
            if (item.ID == this.NoteOpening)
            {
                Logger.Log($"Duplicate note opening: {item.Caption}");
                return null;
            }

            this.NoteOpening = item.ID;
            // DoEvents pumps pending window messages, and a queued click handled here can re-enter
            // this method. The NoteOpening guard above stops the same note from being opened
            // twice.
            Application.DoEvents();
            var newNote = this.DoNoteLoadBasic(fileName, item);
            this._notePanels.SetExpandedNote(item.ID);
            this.DoEnable();
            this.NoteOpening = 0;
            return newNote;
        }

        /// <summary>
        /// Creates the panel and loads the file into it, with `_fileLoading` set so tab-change
        /// handling is suppressed. On failure the panel is closed by item ID and null is returned;
        /// ExecuteNoteLoad has already cleared `_fileLoading` in that case. SetMainForm is only
        /// called on a loaded note.
        /// </summary>
        private NotePanel DoNoteLoadBasic(string fileName, TreeItemViewModel item)
        {
            this._fileLoading = true;

            var newNote = this._notePanels.CreateNewNotePanel(item);

            if (!this.ExecuteNoteLoad(newNote, fileName))
            {
                Logger.Log($"Unable to open note: {fileName}");
                this._notePanels.CloseNote(item.ID);
                return null;
            }

            this._fileLoading = false;
            newNote.SetMainForm(this);

            return newNote;
        }

        /// <summary>
        /// FileName must be assigned before DoOpenNote reads the file. Both failure paths restore
        /// the cursor, clear `_fileLoading`, log, show a message box and return false. A
        /// Doc97Exception's message is shown as is, while any other error gets an "Error opening
        /// note" prefix.
        /// </summary>
        private bool ExecuteNoteLoad(NotePanel note, string sFileName)
        {
            try
            {
                note.FileName = sFileName;
                note.DoOpenNote();
            }
            catch (Doc97Exception doc97Exception)
            {
                Cursor.Current = Cursors.Default;

                this._fileLoading = false;

                Logger.Log($"Error opening note: {doc97Exception.Message}");
                XtraMessageBox.Show(doc97Exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (System.Exception ex)
            {
                Cursor.Current = Cursors.Default;

                this._fileLoading = false;

                Logger.Log($"Error opening note: {ex.Message}");
                XtraMessageBox.Show($"Error opening note: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Full interactive load: shows the wait cursor, with DoEvents letting it appear before the
        /// load blocks, then selects the new page's tab. If loading failed, it selects the last tab
        /// instead. SetActivePage then syncs `_activePage` and editor focus before the cursor is
        /// reset and buttons are refreshed.
        /// </summary>
        private void DoFileLoad(string fileName, TreeItemViewModel item)
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
            var page = this.DoFileLoadBasic(fileName, item);
            if (page != null)
            {
                this.xtraTabControlWordProcessor.SelectedTabPageIndex = this.xtraTabControlWordProcessor.TabPages.IndexOf(page.TabPage);
            }
            else
            {
                this.xtraTabControlWordProcessor.SelectedTabPageIndex = this.xtraTabControlWordProcessor.TabPages.Count - 1;
            }

            this.SetActivePage();

            Cursor.Current = Cursors.Default;
            this.DoEnable();
        }

        /// <summary>
        /// CreateNewPage is told whether the app is loading and whether the start page is currently
        /// selected. On failure ExecuteFileLoad has already closed the page and cleared
        /// `_fileLoading`, so only a log entry and a null result remain.
        /// </summary>
        private DocumentPage DoFileLoadBasic(string fileName, TreeItemViewModel item)
        {
            this._fileLoading = true;

            var page = this._wpPages.CreateNewPage(item, this._appLoading, this.xtraTabControlWordProcessor.SelectedTabPage == this.xtraTabStartPage);

            if (!this.ExecuteFileLoad(page, fileName))
            {
                Logger.Log($"Unable to open document: {fileName}");
                return null;
            }

            this._fileLoading = false;
            page.SetMainForm(this);

            return page;
        }

        /// <summary>
        /// Go to a tree item based on another item.
        /// </summary>
        /// <param name="item">The item to find.</param>
        /// <param name="makeTreeActive">Whether to make the tree active when found.</param>
        /// <param name="focusNode">Whether to focus the found node.</param>
        public void GoToTreeItem(TreeItemViewModel item, bool makeTreeActive = true, bool focusNode = true)
        {
            try
            {
                if (item != null)
                {
                    // The tree is chosen from the item's section; for any other section
                    // GetTreeForItem returns null and nothing happens.
                    var treeList = this.GetTreeForItem(item);
                    if (treeList != null)
                    {
                        // The left tab is switched to the one holding the target tree before the
                        // panel is shown, so the search runs on the tree the user will see.
                        if (treeList == this.treeListFragments)
                        {
                            this.xtraTabControlLeft.SelectedTabPage = this.xtraTabPage5;
                        }
                        else if (treeList == this.treeListManuscript)
                        {
                            this.xtraTabControlLeft.SelectedTabPage = this.xtraTabPage1;
                        }
                        else if (treeList == this.treeListResearch)
                        {
                            this.xtraTabControlLeft.SelectedTabPage = this.xtraTabPageResearch;
                        }

                        this.MakeLeftPanelVisible();

                        // TreeListFindByObject searches the nodes for the one bound to this item.
                        // If nothing is found, the tab and panel have still changed but focus is
                        // left alone.
                        var operation = new TreeListFindByObject(item);
                        treeList.NodesIterator.DoOperation(operation);
                        if (operation.FoundNode != null)
                        {
                            if (focusNode)
                            {
                                treeList.FocusedNode = operation.FoundNode;
                            }

                            if (makeTreeActive)
                            {
                                this.ActiveControl = treeList;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Redraws the active left tree, but only while the left panel is shown. Errors are logged.
        /// </summary>
        private void RefreshTree()
        {
            try
            {
                if (this.panelControlLeft.Visible)
                {
                    var tree = this.GetActiveLeftTree();
                    tree?.Refresh();
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Unlike ExecuteNoteLoad, a failed document load closes its page through ClosePage before
        /// the message is shown. ClosePage first tries to save all modified work.
        /// </summary>
        private bool ExecuteFileLoad(DocumentPage page, string sFileName)
        {
            try
            {
                page.FileName = sFileName;
                page.DoFileLoad();
            }
            catch (Doc97Exception doc97Exception)
            {
                this.ClosePage(page);
                Cursor.Current = Cursors.Default;

                this._fileLoading = false;

                Logger.Log($"Error opening document: {doc97Exception.Message}");
                XtraMessageBox.Show(doc97Exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (System.Exception ex)
            {
                this.ClosePage(page);
                Cursor.Current = Cursors.Default;

                this._fileLoading = false;

                Logger.Log($"Error opening document: {ex.Message}");
                XtraMessageBox.Show($"Error opening document: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves all modified documents and notes before closing. If saving fails and this page has
        /// unsaved edits, it warns and keeps the page open, returning false. If saving fails but
        /// this page is unmodified, it is closed anyway. Returns true when the page was removed.
        /// </summary>
        private bool ClosePage(DocumentPage page)
        {
            if (!this.PerformSave())
            {
                if (page.RichEdit.Modified)
                {
                    XtraMessageBox.Show("There was a problem saving your work. Ensure that no other software is accessing your project, then try again.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }


            this._wpPages.ClosePage(page);
            return true;
        }

        /// <summary>
        /// Returns true when nothing is modified. Otherwise it returns true only if both saves
        /// succeed. Both DoSaveAll calls run before their results are combined, so notes are saved
        /// even when documents fail. DoEnable then updates the Save button to the outcome.
        /// </summary>
        private bool PerformSave()
        {
            var shouldSave = this._wpPages.DocumentModified() || this._notePanels.NoteModified();

            var toReturn = true;

            if (shouldSave)
            {
                var saved = this._wpPages.DoSaveAll();
                var savedNotes = this._notePanels.DoSaveAll();

                toReturn = saved && savedNotes;
            }

            this.DoEnable();

            return toReturn;
        }

        /// <summary>
        /// Public hook that re-runs DoEnable when text changes, so Save and the other buttons
        /// follow edits. Errors are logged.
        /// </summary>
        public void textChangeEvent()
        {
            try
            {
                this.DoEnable();
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Sets the window title from the book name and the active item. For example, book "Novel",
        /// parent "Chapter 1" and item "Opening" give "Novel – Chapter 1 | Opening". With no parent
        /// found it is "Novel – Opening". With no active item, or on any error, the finally block
        /// writes the default "Novel – Atomic Scribbler".
        /// </summary>
        private void UpdateCaption()
        {
            var usingDefault = false;

            try
            {
                if (this._activeItem != null)
                {
                    // The parent is looked up by ParentId within the same section's model.
                    // FirstOrDefault yields null when no item has that ID, which selects the
                    // shorter caption.
                    var parent = this.GetModelForSection(this._activeItem.ItemSection).Where(i => i.ID == this._activeItem.ParentId).FirstOrDefault();

                    if (parent != null)
                    {
                        this.Text = $"{this._viewModel.BookName} – {parent.Caption} | {this._activeItem.Caption}";
                    }
                    else
                    {
                        this.Text = $"{this._viewModel.BookName} – {this._activeItem.Caption}";
                    }
                }
                else
                {
                    usingDefault = true;
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex, false);
                usingDefault = true;
            }
            finally
            {
                if (usingDefault)
                {
                    this.Text = $"{this._viewModel.BookName} – Atomic Scribbler";
                }
            }
        }

        /// <summary>
        /// Maps the selected tab to its DocumentPage. For the start page, or any tab without a
        /// page, `_activePage` becomes null and nothing else changes. Otherwise the page collection
        /// is told which page is active, and its editor gets focus.
        /// </summary>
        private void SetActivePage()
        {
            this._activePage = this._wpPages.GetPage(this.xtraTabControlWordProcessor.SelectedTabPage);
            if (this._activePage != null)
            {
                this._wpPages.SetActivePage(this.xtraTabControlWordProcessor.SelectedTabPage);
                this.ActiveControl = this._activePage.RichEdit;
            }
        }


        /// <summary>
        /// Gets the left section based on the active left tree tab.
        /// </summary>
        /// <returns>That section.</returns>
        private ItemSection GetActiveLeftSection()
        {
            if (this.xtraTabControlLeft.SelectedTabPage == this.xtraTabPage5)
            {
                return ItemSection.Fragments;
            }

            if (this.xtraTabControlLeft.SelectedTabPage == this.xtraTabPageResearch)
            {
                return ItemSection.Research;
            }

            // Any other tab, including the manuscript and search tabs, counts as the Book section;
            // GetActiveLeftTree uses the same mapping and the two must stay in step.
            return ItemSection.Book;
        }

        /// <summary>
        /// Gets the left tree based on the active left tree tab.
        /// </summary>
        /// <returns>That TreeList.</returns>
        private TreeList GetActiveLeftTree()
        {
            if (this.xtraTabControlLeft.SelectedTabPage == this.xtraTabPage5)
            {
                return this.treeListFragments;
            }

            if (this.xtraTabControlLeft.SelectedTabPage == this.xtraTabPageResearch)
            {
                return this.treeListResearch;
            }

            // As in GetActiveLeftSection, the search tab and any unlisted tab fall back to the
            // manuscript tree.
            return this.treeListManuscript;
        }

        /// <summary>
        /// Gets the tree that contains the item.
        /// </summary>
        /// <param name="item">The item to check for.</param>
        /// <returns>A TreeList or null.</returns>
        private TreeList GetTreeForItem(TreeItemViewModel item)
        {
            if (item.ItemSection == ItemSection.Fragments)
            {
                return this.treeListFragments;
            }
            if (item.ItemSection == ItemSection.Book)
            {
                return this.treeListManuscript;
            }
            if (item.ItemSection == ItemSection.Research)
            {
                return this.treeListResearch;
            }

            // Items from any other section have no tree, and callers must handle the null.
            return null;
        }

        /// <summary>
        /// Expands all nodes based on their expanded state in the view model.
        /// </summary>
        /// <param name="treeList">The TreeList to work on.</param>
        private void DoExpandForTree(TreeList treeList)
        {
            var operation = new NodeOperations(TreeAction.ActionLoad);
            // BeginUpdate and EndUpdate wrap the load-mode pass so the tree repaints once after
            // all nodes are expanded, not once per node.
            treeList.BeginUpdate();
            treeList.NodesIterator.DoLocalOperation(operation, treeList.Nodes);
            treeList.EndUpdate();
        }

        /// <summary>
        /// Single-click open: acts only on a left click with the SingleClickOpen setting on, which
        /// is read from settings on every click. The node under the mouse must be a Scene or Note
        /// that is not already the active item.
        /// </summary>
        private void TreeClick(object sender, System.EventArgs e)
        {
            try
            {
                var args = e as DXMouseEventArgs;
                if (args != null && args.Button == MouseButtons.Left)
                {
                    if (this._settingsService.LoadAppSettings().SingleClickOpen)
                    {
                        var tree = sender as TreeList;
                        var hit = tree.CalcHitInfo(tree.PointToClient(Control.MousePosition));
                        if (hit != null && hit.Node != null)
                        {
                            var item = (TreeItemViewModel)tree.GetDataRecordByNode(hit.Node);
                            if (item != null && item != this._activeItem
                                && (item.ItemType == ItemType.Scene || item.ItemType == ItemType.Note))
                            {
                                this.OpenTreeItem(item);

                                // Focus is put back on the tree after opening, so the user can
                                // keep browsing with single clicks and the keyboard.
                                this.ActiveControl = tree;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Opens the node under the mouse and then adjusts its expansion. Book and Folder nodes
        /// with children toggle between expanded and collapsed. Scene and Note nodes with children
        /// are only ever expanded, never collapsed. A click on empty space opens nothing.
        /// </summary>
        private void PageOpenClick(object sender, System.EventArgs e)
        {
            try
            {
                var tree = sender as TreeList;
                var hit = tree.CalcHitInfo(tree.PointToClient(Control.MousePosition));
                this.OpenFromNode(hit.Node, tree);

                if (hit.Node != null)
                {
                    var item = (TreeItemViewModel)tree.GetDataRecordByNode(hit.Node);

                    if (item.ItemType == ItemType.Book || item.ItemType == ItemType.Folder)
                    {
                        if (hit.Node.HasChildren)
                        {
                            if (hit.Node.Expanded)
                            {
                                hit.Node.Collapse();
                            }
                            else
                            {
                                hit.Node.Expand();
                            }
                        }
                    }
                    else if (item.ItemType == ItemType.Scene || item.ItemType == ItemType.Note)
                    {
                        if (hit.Node.HasChildren && !hit.Node.Expanded)
                        {
                            hit.Node.Expand();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Resolves the node's bound TreeItemViewModel and hands it to OpenTreeItem; a null node is
        /// ignored.
        /// </summary>
        private void OpenFromNode(TreeListNode node, TreeList tree)
        {
            if (node != null)
            {
                var item = (TreeItemViewModel)tree.GetDataRecordByNode(node);

                this.OpenTreeItem(item);
            }
        }

        /// <summary>
        /// Opening an external bookmark is left entirely to the book service; a null item is
        /// ignored.
        /// </summary>
        private void BookmarkOpenAction(TreeItemViewModel item)
        {
            if (item != null)
            {
                this._bookService.OpenExternalBookmark(item);
            }
        }

        /// <summary>
        /// The book service reports failure by returning false, which is shown to the user as a
        /// plain error message.
        /// </summary>
        private void ExternalFileOpenAction(TreeItemViewModel item)
        {
            if (item != null)
            {
                if (!this._bookService.OpenExternalFile(item))
                {
                    XtraMessageBox.Show("Unable to open file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Opens a Content or Fragments page.
        /// </summary>
        /// <param name="item">The item to open.</param>
        /// <param name="firstOpen">Is this the first time it is open?</param>
        public bool PageOpenAction(TreeItemViewModel item, bool firstOpen)
        {
            // `rec` marks that the open should be recorded in the recently-opened list; it is also
            // the return value.
            var rec = false;
            if (item != null)
            {
                if (item.ItemType == ItemType.Scene)
                {
                    this.ProcessFileOpen(item);
                    // On a first open of a scene, only the font for the new page is set and `rec`
                    // stays false, so the item is not recorded as recently opened. Later opens
                    // record it and focus the active page's editor if there is one.
                    if (firstOpen)
                    {
                        this._wpPages.SetFontForNewPage();
                    }
                    else
                    {
                        rec = true;
                        if (this._wpPages.ActivePage != null)
                        {
                            this.ActiveControl = this._wpPages.ActivePage.RichEdit;
                        }
                    }
                }
                else if (item.ItemType == ItemType.Note)
                {
                    // A null note, for example during app load or a duplicate open, leaves `rec`
                    // false and skips all the panel work below.
                    var note = this.ProcessNoteOpen(item);
                    if (note != null)
                    {
                        rec = true;
                        if (firstOpen)
                        {
                            this._notePanels.SetFontForNewNote(note);
                        }

                        // The right panel is shown through its toggle button, and the Notes tab is
                        // selected so the opened note is in view.
                        if (!this.panelControlRight.Visible)
                        {
                            this.rightSectionBtn.PerformClick();
                        }

                        this.xtraTabControlRight.SelectedTabPage = this.xtraTabPageNotes;
                        if (note != null)
                        {
                            this.ActiveControl = note.RichEdit;
                        }

                        this._notePanels.ResizeNotesPanels();
                    }
                }

                if (rec)
                {
                    this._bookService.UpdateRecentlyOpened(this._viewModel.RecentTree, item, AtomicAction.Open);
                    // The recent list on the start page is only redrawn when the start page is the
                    // selected, visible tab.
                    if (this.xtraTabControlWordProcessor.SelectedTabPage == this.xtraTabStartPage && this.xtraTabStartPage.PageVisible)
                    {
                        this.RedrawRecentStartPageList();
                    }
                }
            }

            return rec;
        }

        /// <summary>
        /// Closes a tab (if there are content documents to close).
        /// </summary>
        private void CloseTab(XtraTabPage tabPage)
        {
            // The start page is never closed. Clicking its close button only hides it, and only
            // when other tabs exist.
            if (tabPage != this.xtraTabStartPage)
            {
                // The index and selected flag are captured before closing, because closing changes
                // the tab list. If ClosePage refuses, for example because of unsaved work, the
                // tabs are left as they were.
                var index = this.xtraTabControlWordProcessor.SelectedTabPageIndex;
                bool selected = this.xtraTabControlWordProcessor.SelectedTabPage == tabPage;

                if (this.ClosePage(this._wpPages.GetPage(tabPage)))
                {
                    // Selection after closing the selected tab: with tabs [Start, A, B], closing A
                    // at index 1 leaves count 2 and selects B at index 1. In [Start, A, B, C],
                    // closing C at index 3 leaves count 3, so index 2 (B) is selected. Closing A
                    // from [Start, A] falls through to index 0, the start page.
                    if (selected && index == 1 && this.xtraTabControlWordProcessor.TabPages.Count > 1)
                    {
                        this.xtraTabControlWordProcessor.SelectedTabPage = this.xtraTabControlWordProcessor.TabPages[1];
                    }
                    else if (selected && index < this.xtraTabControlWordProcessor.TabPages.Count)
                    {
                        this.xtraTabControlWordProcessor.SelectedTabPage = this.xtraTabControlWordProcessor.TabPages[index];
                    }
                    else if (selected && index <= this.xtraTabControlWordProcessor.TabPages.Count)
                    {
                        this.xtraTabControlWordProcessor.SelectedTabPage = this.xtraTabControlWordProcessor.TabPages[index - 1];
                    }

                    // When only one tab remains and the start page is hidden, the start page is
                    // shown again so the word processor is never left empty.
                    if (this.xtraTabControlWordProcessor.TabPages.Count == 1 && this.xtraTabStartPage.PageVisible == false)
                    {
                        this.xtraTabStartPage.PageVisible = true;
                    }
                }
            }
            else
            {
                if (this.xtraTabControlWordProcessor.TabPages.Count > 1)
                {
                    this.xtraTabStartPage.PageVisible = false;
                }
            }
        }

        /// <summary>
        /// Changes the active tab left or right.
        /// </summary>
        /// <param name="forwards">Direction of change.</param>
        private void ChangeActiveTab(bool forwards)
        {
            // Moves one tab left or right with bounds checks. It stops at the first or last tab
            // and does not wrap around.
            try
            {
                if (forwards)
                {
                    if (this.xtraTabControlWordProcessor.SelectedTabPageIndex
                        < this.xtraTabControlWordProcessor.TabPages.Count - 1)
                    {
                        this.xtraTabControlWordProcessor.SelectedTabPageIndex++;
                    }
                }
                else
                {
                    if (this.xtraTabControlWordProcessor.SelectedTabPageIndex > 0)
                    {
                        this.xtraTabControlWordProcessor.SelectedTabPageIndex--;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void SelectedPageChanged(object sender, TabPageChangedEventArgs e)
        {
            try
            {
                // Tab changes raised while a page or note is being created are ignored until the
                // loader clears `_fileLoading`.
                if (this._fileLoading)
                {
                    return;
                }

                var searchFormOpen = false;
                // An open search form is closed and reopened on the newly active page's editor, so
                // it searches the document now in view.
                var searchForm = Application.OpenForms.OfType<SearchTextForm>().FirstOrDefault();
                if (searchForm != null)
                {
                    searchFormOpen = true;
                    searchForm.Close();
                }

                this.SetActivePage();
                if (this._activePage != null)
                {
                    // Switching tabs records the page as recently opened, except during app load.
                    if (!this._appLoading)
                    {
                        this._bookService.UpdateRecentlyOpened(this._viewModel.RecentTree, this._activePage.PageItemDetails, AtomicAction.Open);
                    }

                    if (searchFormOpen)
                    {
                        this._activePage.RichEdit.ShowSearchForm();
                    }

                    this.UpdateCaption();
                }

                // On the start page the active item is cleared, the recent list is redrawn, the
                // Project ribbon page is selected, and the tree and caption are refreshed. With
                // `_activeItem` null, UpdateCaption falls back to the default title.
                if (this.xtraTabControlWordProcessor.SelectedTabPage == this.xtraTabStartPage)
                {
                    this.RedrawRecentStartPageList();

                    if (this.ribbonControl1.SelectedPage != this.ribbonPageProject)
                    {
                        this.ribbonControl1.SelectedPage = this.ribbonPageProject;
                    }

                    this._activeItem = null;
                    this.RefreshTree();
                    this.UpdateCaption();
                }

                this.DoEnable();
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Shows the left panel through its toggle button's click, not by setting Visible directly,
        /// and only when it is hidden.
        /// </summary>
        private void MakeLeftPanelVisible()
        {
            if (!this.panelControlLeft.Visible)
            {
                this.leftSectionBtn.PerformClick();
            }
        }

        private void ContentClick(object sender, ItemClickEventArgs e)
        {
            this.xtraTabControlLeft.SelectedTabPage = this.xtraTabPage1;
            this.MakeLeftPanelVisible();

            // The tree's saved expansion state is applied only the first time this section is
            // opened; each tree has its own flag.
            if (!this._firstOpenDocument)
            {
                this.DoExpandForTree(this.treeListManuscript);
                this._firstOpenDocument = true;
            }

            this.DoEnable();
        }

        private void FindInProjectClick(object sender, ItemClickEventArgs e)
        {
            this.xtraTabControlLeft.SelectedTabPage = this.xtraTabPageSearch;
            this.MakeLeftPanelVisible();
            this.ActiveControl = this.searchCombo;

            // Find-in-files history is loaded into the combo only while it is empty, so repeated
            // clicks do not add duplicates.
            if (this.searchCombo.Properties.Items.Count == 0)
            {
                List<string> history = this._bookService.GetFindInFilesHistory();
                this.searchCombo.Properties.Items.AddRange(history);
            }
        }

        #region Content Panel

        private void ResearchClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                this.xtraTabControlLeft.SelectedTabPage = this.xtraTabPageResearch;
                this.MakeLeftPanelVisible();

                // As with the manuscript tree, the research tree's saved expansion is restored
                // once, on the first visit.
                if (!this._firstOpenResearch)
                {
                    this.DoExpandForTree(this.treeListResearch);
                    this._firstOpenResearch = true;
                }

                this.DoEnable();
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void FragmentsClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                this.xtraTabControlLeft.SelectedTabPage = this.xtraTabPage5;
                this.MakeLeftPanelVisible();

                // The fragments tree's saved expansion is also restored only on the first visit.
                if (!this._firstOpenFragments)
                {
                    this.DoExpandForTree(this.treeListFragments);
                    this._firstOpenFragments = true;
                }

                this.DoEnable();
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        #endregion

        /// <summary>
        /// Context menu: shown only for a right-button release with no modifier keys, while the
        /// tree is in its regular state. The click must land on a cell; that node is focused first,
        /// so the menu acts on the node that was clicked.
        /// </summary>
        private void TreeMouseUpEvent(object sender, MouseEventArgs e)
        {
            try
            {
                var tree = sender as TreeList;
                if (tree != null)
                {
                    if (e.Button == MouseButtons.Right
                        && ModifierKeys == Keys.None
                        && tree.State == TreeListState.Regular)
                    {
                        var point = tree.PointToClient(Control.MousePosition);
                        var hit = tree.CalcHitInfo(point);
                        if (hit.HitInfoType == HitInfoType.Cell)
                        {
                            tree.FocusedNode = hit.Node;

                            var activeTree = this.GetActiveLeftTree();
                            if (activeTree == this.treeListManuscript || activeTree == this.treeListFragments || activeTree == this.treeListResearch)
                            {
                                this.contentTreeMenu.ShowPopup(Control.MousePosition);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void RenameTreeItem()
        {
            var tree = this.GetActiveLeftTree();
            if (tree.FocusedNode != null)
            {
                // Fragments and Research sections can't be renamed.
                if (tree == this.treeListFragments || tree == this.treeListResearch)
                {
                    if (tree.FocusedNode.ParentNode == null)
                    {
                        return;
                    }
                }

                // In-place editing is switched on, and the column focus is allowed, before a
                // column is chosen, so ShowEditor can open an editor on the focused node.
                tree.OptionsBehavior.Editable = true;
                tree.Columns[0].OptionsColumn.AllowFocus = true;

                // Each tree edits its own caption column.
                if (tree == this.treeListManuscript)
                {
                    tree.FocusedColumn = this.treeListColumn1;
                }
                else if (tree == this.treeListFragments)
                {
                    tree.FocusedColumn = this.treeListColumn4;
                }
                else if (tree == this.treeListResearch)
                {
                    tree.FocusedColumn = this.treeListColumn6;
                }

                // Cell focus styling shows which cell is being edited before the editor opens.
                tree.OptionsView.FocusRectStyle = DrawFocusRectStyle.CellFocus;
                tree.ShowEditor();
            }
        }

        /// <summary>
        /// Renaming runs only when the active tree has focus, the same rule DoEnable uses for the
        /// Rename button.
        /// </summary>
        private void RenameItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var tree = this.GetActiveLeftTree();
                if (this.ActiveControl == tree)
                {
                    this.RenameTreeItem();
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Selects the whole name when the in-place editor opens, so typing replaces the old name.
        /// </summary>
        private void TreeListShownEditor(object sender, System.EventArgs e)
        {
            try
            {
                ((TreeList)sender)?.ActiveEditor.SelectAll();
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
            }
        }
    }
}
