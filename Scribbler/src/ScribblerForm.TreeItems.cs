/*
 * Drives the left-hand project trees of the main window: it picks node icons, commits in-place
 * renames, adds scenes, notes and folders, moves items between the manuscript and fragments
 * sections, deletes items and enforces drag-and-drop rules. Each tree is paired with a backing
 * list in _viewModel and a saved view-state object, and the helper methods choose them by tree or
 * by section. For adds, moves and deletes, _bookService is called first, and the in-memory list
 * and tree are updated only when it reports success. Around most data refreshes the tree's view
 * state is saved first and reloaded afterwards, so expanded nodes survive the rebind. The three
 * add handlers share the _AddingItem flag, so a second add that starts while one is running is
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using AtomicBiz.View_Models;
using Scribbler.Code.Common;
using Core.Common;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraEditors;
using DevExpress.XtraRichEdit;
using Core.Engine;
using DevExpress.XtraSpellChecker;
using Scribbler.Code.Interfaces;
using DevExpress.XtraGrid.Columns;
using Scribbler.Code;
using Core.Forms;
using System.Security.Cryptography;


namespace Scribbler.Forms
{
    /// <summary>
    /// This class contains all the code for the main window itself.
    /// I've tried to split it out into logical sections and put them into
    /// separate cs files... Still quite large though.
    /// </summary>
    public partial class ScribblerForm : DevExpress.XtraBars.Ribbon.RibbonForm, IProgressView
    {
        #region .: Tree events :.

        /// <summary>
        /// Runs as the in-place editor is about to open; it never sets e.Cancel, so this handler
        /// does not block editing.
        /// </summary>
        private void TreelistShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                var tree = GetActiveLeftTree();
                if (tree.FocusedNode != null)
                {
                    var parentNode = tree.FocusedNode.ParentNode;
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(exc, true);
            }
        }

        /// <summary>
        /// Runs when the in-place caption editor closes on a left tree. The caption read from the
        /// focused node's model is stored through _bookService, and then the place where that name
        /// is also shown is updated.
        /// </summary>
        private void TreeListHiddenEditor(object sender, EventArgs e)
        {
            try
            {
                // The handler must only be attached to TreeList controls; any other sender throws
                // InvalidCastException, which is caught and logged below.
                TreeList tree = (TreeList)sender;
                if (tree != null)
                {
                    TreeListNode node = tree.FocusedNode;
                    if (node != null)
                    {
                        var model = (TreeItemViewModel)tree.GetDataRecordByNode(node);
                        if (model != null)
                        {
                            _bookService.RenameItem(model.ID, model.Caption);
                            // Each type has one extra place that shows its name: the window
                            // caption for the book, the editor tab header for a scene and the note
                            // panel for a note. Folders and other types only need the stored
                            // rename.
                            if (model.ItemType == ItemType.Book)
                            {
                                UpdateCaption();
                            }
                            else if (model.ItemType == ItemType.Scene)
                            {
                                _wpPages.UpdateTabHeader(model);
                            }
                            else if (model.ItemType == ItemType.Note)
                            {
                                _notePanels.UpdateNoteName(model);
                            }
                        }
                    }
                    // Editing is switched back off, the first column is made unfocusable and the
                    // focus rectangle is hidden, so these settings have to be turned on again
                    // before the next in-place rename can happen.
                    tree.OptionsBehavior.Editable = false;
                    tree.Columns[0].OptionsColumn.AllowFocus = false;
                    tree.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
                    // get list of recently viewed items
                    if (xtraTabControlWordProcessor.SelectedTabPage == xtraTabStartPage && xtraTabStartPage.PageVisible)
                    {
                        RedrawRecentStartPageList();
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(exc, true);
            }
            finally
            {
                // In finally, so control states are refreshed even when the rename or a UI update
                // throws.
                DoEnable();
            }
        }

        /// <summary>
        /// Supplies the select-image index each time a node is drawn. The index refers to the
        /// tree's image list, and -1 means no image, which is used for the book root, for unknown
        /// types and for nodes with no model.
        /// </summary>
        private void TreeGetSelectImage(object sender, GetSelectImageEventArgs e)
        {
            try
            {
                TreeItemViewModel item = (TreeItemViewModel)e.Node.TreeList.GetDataRecordByNode(e.Node);
                if (item != null)
                {
                    if (item.ItemType == ItemType.Book)
                    {
                        e.NodeImageIndex = -1;
                    }
                    else if (item.ItemType == ItemType.Scene)
                    {
                        // The order of tests matters here. The tracked smart-edit icon wins over
                        // the active-item icon, but only while scene tracking is on and the right
                        // panel is visible. For example, the active scene that is also the tracked
                        // result gets 53 when the panel is hidden.
                        if (ActiveSmartEditResultItem == item && Settings != null && Settings.TrackScene && panelControlRight.Visible)
                        {
                            e.NodeImageIndex = 60;
                        }
                        else if (_activeItem == item)
                        {
                            e.NodeImageIndex = 53;
                        }
                        else
                        {
                            e.NodeImageIndex = 2;
                        }
                    }
                    else if (item.ItemType == ItemType.Note)
                    {
                        if (_activeItem == item)
                        {
                            e.NodeImageIndex = 54;
                        }
                        else
                        {
                            e.NodeImageIndex = 6;
                        }
                    }
                    else if (item.ItemType == ItemType.Folder)
                    {
                        // Because the image is requested on every draw, expanding or collapsing a
                        // folder switches it between the two folder images.
                        if (e.Node.Expanded)
                        {
                            e.NodeImageIndex = 5;
                        }
                        else
                        {
                            e.NodeImageIndex = 4;
                        }
                    }
                    else if (item.ItemType == ItemType.Image)
                    {
                        e.NodeImageIndex = 1;
                    }
                    else if (item.ItemType == ItemType.File)
                    {
                        // The item is passed to GetFileName before its FileExtension is turned
                        // into an AddedFileTypes value and then into an image index.
                        _bookService.GetFileName(item);
                        AddedFileTypes fileType = GeneralHelper.GetExternalFileType(item.FileExtension);
                        e.NodeImageIndex = GetImageForFileType(fileType);
                    }
                    else
                    {
                        e.NodeImageIndex = -1;
                    }
                }
                else
                {
                    e.NodeImageIndex = -1;
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(exc, true);
            }
        }

        /// <summary>
        /// Maps an external file type to an image-list index. For example, Pdf gives 38, and any
        /// type without its own case, including values added to the enum later, falls through to 7.
        /// </summary>
        private int GetImageForFileType(AddedFileTypes type)
        {
            int index = 7;
            switch (type)
            {
                case (AddedFileTypes.CSV):
                    index = 31;
                    break;
                case (AddedFileTypes.Pdf):
                    index = 38;
                    break;
                case (AddedFileTypes.LIFE):
                    index = 36;
                    break;
                case (AddedFileTypes.MIND):
                    index = 37;
                    break;
                case (AddedFileTypes.TXT):
                    index = 39;
                    break;
                case (AddedFileTypes.JPG):
                    index = 40;
                    break;
                case (AddedFileTypes.JPEG):
                    index = 41;
                    break;
                case (AddedFileTypes.GIF):
                    index = 42;
                    break;
                case (AddedFileTypes.PNG):
                    index = 43;
                    break;
                case (AddedFileTypes.TIF):
                    index = 44;
                    break;
                case (AddedFileTypes.BMP):
                    index = 46;
                    break;
                case (AddedFileTypes.MP3):
                    index = 47;
                    break;
                case (AddedFileTypes.M4A):
                    index = 48;
                    break;
                case (AddedFileTypes.WAV):
                    index = 49;
                    break;
                case (AddedFileTypes.AVI):
                    index = 50;
                    break;
                case (AddedFileTypes.MP4):
                    index = 51;
                    break;
                case (AddedFileTypes.WMV):
                    index = 52;
                    break;
                default:
                    index = 7;
                    break;
            }
            return index;
        }

        private void ProjectManagerClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            OpenProjectManager();
        }

        /// <summary>
        /// Launches a separate executable from the application's folder and reports any failure to
        /// the user with a message box instead of throwing.
        /// </summary>
        private void OpenProjectManager()
        {
            try
            {
                string dir = GeneralHelper.GetExeFolder();
                // The folder and file name are joined by plain concatenation, so the path is only
                // valid if GetExeFolder returns a folder ending in a directory separator.
                string file = string.Format("{0}{1}", dir, "AtomicScribbler.exe");

                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = file;
                startInfo.Arguments = "NoNag";

                Process proc = new Process();
                proc.StartInfo = startInfo;

                // Process.Start returns false when no new process was started; this is turned into
                // an exception so that it takes the same logging and message-box path as a launch
                // error.
                if (!proc.Start())
                {
                    throw new Exception("Unable to start Project Manager");
                }
                // Disposing only releases this Process object's handle; the started program keeps
                // running.
                proc.Dispose();
            }
            catch (Exception exc)
            {
                Logger.LogException(exc, true);
                XtraMessageBox.Show("Unable to start Project Manager", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion .: Tree events :.

        #region .: Base click events :.

        /// <summary>
        /// Adding items is allowed only in these three trees. When any other tree is active, the
        /// add handlers below do nothing after disabling their button.
        /// </summary>
        private bool FullEditingAllowedForTree(TreeList tree)
        {
            return tree == treeListManuscript ||
                tree == treeListFragments ||
                tree == treeListResearch;
        }

        /// <summary>
        /// Creates a new scene as the last child of the focused node, opens it in the editor,
        /// saves, then focuses the new node and calls RenameTreeItem on it.
        /// </summary>
        private void AddDocumentClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                // The button is disabled at the start and is not re-enabled in this method.
                newSceneBtn.Enabled = false;
                // Re-entry guard shared by all three add handlers. The finally block always clears
                // it, including after an exception.
                if (!_AddingItem)
                {
                    _AddingItem = true;
                    TreeList tree = GetActiveLeftTree();
                    if (FullEditingAllowedForTree(tree) && tree.FocusedNode != null)
                    {
                        var selectedItem = (TreeItemViewModel)tree.GetDataRecordByNode(tree.FocusedNode);
                        if (selectedItem != null)
                        {
                            // The child count is passed as the position, so the new scene goes
                            // after the existing children. For example, a folder with 3 children
                            // gives position 3.
                            TreeItemViewModel newDoc = _bookService.CreateDocument(selectedItem.ItemSection, "New scene", selectedItem.ID, tree.FocusedNode.Nodes.Count);
                            // A message whose Type is nonzero marks a failure. The first message's
                            // text is shown and logged, and nothing is added to the tree.
                            if (newDoc.Messages.Where(m => m.Type != 0).Any())
                            {
                                XtraMessageBox.Show(newDoc.Messages.First().Text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                Logger.Log(newDoc.Messages.First().Text, Logtype.Error);
                            }
                            else
                            {
                                var theList = GetModelForTree(tree);
                                // The view state is saved before the list changes and reloaded
                                // after RefreshDataSource, because rebinding would otherwise lose
                                // which nodes were expanded.
                                GetStateObjectForTree(tree).SaveState();
                                theList.Add(newDoc);
                                tree.RefreshDataSource();
                                GetStateObjectForTree(tree).LoadState();
                                // BeginUpdate/EndUpdate wrap the page opening, so the tab control
                                // repaints once rather than for each intermediate change.
                                xtraTabControlWordProcessor.BeginUpdate();
                                PageOpenAction(newDoc, true);
                                xtraTabControlWordProcessor.EndUpdate();
                                _wpPages.SetDefaultsForRichEdit(newDoc);
                                PerformSave();
                                // After the refresh, the new item is the focused node's last
                                // child. In the 3-children example it is Nodes[3] of 4, and focus
                                // moves there before RenameTreeItem is called.
                                tree.FocusedNode = tree.FocusedNode.Nodes[tree.FocusedNode.Nodes.Count - 1];
                                RenameTreeItem();
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
            finally
            {
                _AddingItem = false;
            }
        }

        /// <summary>
        /// Follows the same flow as adding a scene, but also records the note in the recent list,
        /// shows the right panel and applies the note editor defaults. It has no tab-control update
        /// wrapping.
        /// </summary>
        private void AddNoteClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                newNoteBtn.Enabled = false;
                if (!_AddingItem)
                {
                    _AddingItem = true;
                    TreeList tree = GetActiveLeftTree();
                    if (FullEditingAllowedForTree(tree) && tree.FocusedNode != null)
                    {
                        var selectedItem = (TreeItemViewModel)tree.GetDataRecordByNode(tree.FocusedNode);
                        if (selectedItem != null)
                        {
                            TreeItemViewModel newDoc = _bookService.CreateNote(selectedItem.ItemSection, "New note", selectedItem.ID, tree.FocusedNode.Nodes.Count);
                            if (newDoc.Messages.Where(m => m.Type != 0).Any())
                            {
                                XtraMessageBox.Show(newDoc.Messages.First().Text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                Logger.Log(newDoc.Messages.First().Text, Logtype.Error);
                            }
                            else
                            {
                                var theList = GetModelForTree(tree);
                                GetStateObjectForTree(tree).SaveState();
                                theList.Add(newDoc);
                                tree.RefreshDataSource();
                                GetStateObjectForTree(tree).LoadState();
                                PageOpenAction(newDoc, true);
                                // The recent list is not updated while the application is still
                                // loading.
                                if (!_appLoading)
                                {
                                    _bookService.UpdateRecentlyOpened(_viewModel.RecentTree, newDoc, AtomicAction.Open);
                                }
                                // If the right panel is hidden, it is opened by simulating a click
                                // on its toggle button.
                                if (!panelControlRight.Visible)
                                {
                                    rightSectionBtn.PerformClick();
                                }
                                _notePanels.SetDefaultsForRichEdit(newDoc);
                                PerformSave();
                                tree.FocusedNode = tree.FocusedNode.Nodes[tree.FocusedNode.Nodes.Count - 1];
                                RenameTreeItem();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
            finally
            {
                _AddingItem = false;
            }
        }

        /// <summary>
        /// Adds a folder with an empty caption under the focused node. No page is opened and no
        /// save is triggered here, but focus still moves to the new folder and RenameTreeItem is
        /// called.
        /// </summary>
        private void AddFolderClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                newFolderBtn.Enabled = false;
                if (!_AddingItem)
                {
                    _AddingItem = true;
                    TreeList tree = GetActiveLeftTree();
                    if (FullEditingAllowedForTree(tree) && tree.FocusedNode != null)
                    {
                        var selectedItem = (TreeItemViewModel)tree.GetDataRecordByNode(tree.FocusedNode);
                        if (selectedItem != null)
                        {
                            TreeItemViewModel newDoc = _bookService.CreateFolder(selectedItem.ItemSection, "", selectedItem.ID, tree.FocusedNode.Nodes.Count);
                            if (newDoc.Messages.Where(m => m.Type != 0).Any())
                            {
                                XtraMessageBox.Show(newDoc.Messages.First().Text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                Logger.Log(newDoc.Messages.First().Text, Logtype.Error);
                            }
                            else
                            {
                                var theList = GetModelForTree(tree);
                                GetStateObjectForTree(tree).SaveState();
                                theList.Add(newDoc);
                                tree.RefreshDataSource();
                                GetStateObjectForTree(tree).LoadState();
                                tree.FocusedNode = tree.FocusedNode.Nodes[tree.FocusedNode.Nodes.Count - 1];
                                RenameTreeItem();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
            finally
            {
                _AddingItem = false;
            }
        }

        /// <summary>
        /// Moves the focused fragment, with the book root excluded, into the manuscript under the
        /// root document. It then updates the item's section and position and rebinds both trees.
        /// </summary>
        private void MoveToDocumentClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                if (GetActiveLeftTree() == treeListFragments && treeListFragments.FocusedNode != null)
                {
                    var selectedItem = (TreeItemViewModel)treeListFragments.GetDataRecordByNode(treeListFragments.FocusedNode);

                    if (selectedItem != null && selectedItem.ItemType != ItemType.Book)
                    {
                        // The service moves the item from FragmentsTree into ContentTree. Its
                        // boolean result decides whether the local fields are updated or an error
                        // is shown and logged.
                        var bookServiceResult = _bookService.MoveToNewSection(selectedItem.ID, StaticHelper.RootDocumentId, _viewModel.FragmentsTree, _viewModel.ContentTree, ItemSection.Book);

                        if (bookServiceResult)
                        {
                            selectedItem.ItemSection = ItemSection.Book;
                            // The moved item is counted among the root's children, so count - 1
                            // makes it the last one. For example, 5 children after the move gives
                            // position 4.
                            var count = _viewModel.ContentTree.Count(a => a.ParentId == StaticHelper.RootDocumentId);
                            selectedItem.TreePosition = count - 1;
                            treeListFragments.RefreshDataSource();
                            treeListManuscript.RefreshDataSource();
                        }
                        else
                        {
                            XtraMessageBox.Show("Unable to move item", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            Logger.Log("Unable to move item", Logtype.Error);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(exc, true);
            }
        }

        /// <summary>
        /// Expands the first top-level node if it is collapsed; on an empty tree it does nothing.
        /// </summary>
        private void ForceTreeExpand(TreeList tree)
        {
            if (tree.Nodes.Count > 0)
            {
                if (!tree.Nodes[0].Expanded)
                {
                    tree.Nodes[0].Expanded = true;
                }
            }
        }

        /// <summary>
        /// Mirror of the move to the manuscript, from ContentTree to FragmentsTree under the root
        /// fragment.
        /// </summary>
        private void MoveToFragmentsClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                if (GetActiveLeftTree() == treeListManuscript && treeListManuscript.FocusedNode != null)
                {
                    var selectedItem = (TreeItemViewModel)treeListManuscript.GetDataRecordByNode(treeListManuscript.FocusedNode);

                    if (selectedItem != null && selectedItem.ItemType != ItemType.Book)
                    {
                        // Both trees are rebound after the move, so both view states are saved
                        // beforehand and reloaded after the refresh.
                        _docsTreeViewState.SaveState();
                        _fragsTreeViewState.SaveState();

                        var bookServiceResult = _bookService.MoveToNewSection(selectedItem.ID, StaticHelper.RootFragmentId, _viewModel.ContentTree, _viewModel.FragmentsTree, ItemSection.Fragments);

                        if (bookServiceResult)
                        {
                            selectedItem.ItemSection = ItemSection.Fragments;
                            var count = _viewModel.FragmentsTree.Count(a => a.ParentId == StaticHelper.RootFragmentId);
                            selectedItem.TreePosition = count - 1;
                            treeListManuscript.RefreshDataSource();
                            treeListFragments.RefreshDataSource();
                            _docsTreeViewState.LoadState();
                            _fragsTreeViewState.LoadState();
                        }
                        else
                        {
                            XtraMessageBox.Show("Unable to move item", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            Logger.Log("Unable to move item", Logtype.Error);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(exc, true);
            }
        }

        #endregion .: Base click events :.

        #region .: Helpers :.

        /// <summary>
        /// Any tree other than the fragments or research tree, including the manuscript tree, maps
        /// to ContentTree.
        /// </summary>
        private List<TreeItemViewModel> GetModelForTree(TreeList treeList)
        {
            if (treeList == treeListFragments)
            {
                return _viewModel.FragmentsTree;
            }
            if (treeList == treeListResearch)
            {
                return _viewModel.ResearchTree;
            }
            else
            {
                return _viewModel.ContentTree;
            }
        }

        /// <summary>
        /// Same mapping keyed by section: any section other than Fragments or Research gives
        /// ContentTree.
        /// </summary>
        private List<TreeItemViewModel> GetModelForSection(ItemSection section)
        {
            if (section == ItemSection.Fragments)
            {
                return _viewModel.FragmentsTree;
            }
            if (section == ItemSection.Research)
            {
                return _viewModel.ResearchTree;
            }
            else
            {
                return _viewModel.ContentTree;
            }
        }

        /// <summary>
        /// Returns the view-state object paired with the tree, using the same fallback as
        /// GetModelForTree, so a tree and its list always use matching state.
        /// </summary>
        private Code.Common.TreeListViewState GetStateObjectForTree(TreeList treeList)
        {
            if (treeList == treeListFragments)
            {
                return _fragsTreeViewState;
            }
            if (treeList == treeListResearch)
            {
                return _researchTreeViewState;
            }
            else
            {
                return _docsTreeViewState;
            }
        }

        #endregion .: Helpers :.

        #region .: Delete item :.

        /// <summary>
        /// Builds the confirmation text from the item's type string. For example, a node with
        /// children gets " and all its contents?" appended.
        /// </summary>
        private string GetDeleteMessageForItem(TreeListNode node, TreeItemViewModel item)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Are you sure you want to delete this ");
            sb.Append(item.ItemTypeAsString());
            if (node.HasChildren)
            {
                sb.Append(" and all its contents?");
            }
            return sb.ToString();
        }

        /// <summary>
        /// After confirmation, deletes the focused item and all its descendants, closes any open
        /// pages or notes for them, clears their search and recent entries, rebinds the tree and
        /// moves focus to a neighbour.
        /// </summary>
        private void DeleteItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                TreeList tree = GetActiveLeftTree();
                if (tree.FocusedNode != null)
                {
                    var selectedItem = (TreeItemViewModel)tree.GetDataRecordByNode(tree.FocusedNode);
                    // The book root can never be deleted from here.
                    if (selectedItem != null && selectedItem.ItemType != ItemType.Book)
                    {
                        var theList = GetModelForTree(tree);
                        // Only Yes proceeds; No and Cancel both leave the item untouched.
                        if (XtraMessageBox.Show(GetDeleteMessageForItem(tree.FocusedNode, selectedItem), "Question", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // The node's position and its parent are captured now, because the
                            // node objects are replaced when the tree rebinds.
                            var parent = tree.FocusedNode.ParentNode;
                            var currentIndex = parent.Nodes.IndexOf(tree.FocusedNode);
                            var siblings = parent.Nodes.Count;
                            var parentItem = (TreeItemViewModel)tree.GetDataRecordByNode(parent);
                            GetStateObjectForTree(tree).SaveState();
                            // The list used to collect descendants is chosen by the item's own
                            // section, while theList used for the deletion is chosen by the active
                            // tree.
                            List<TreeItemViewModel> listOfModel = _viewModel.ContentTree;
                            if (selectedItem.ItemSection == ItemSection.Fragments)
                            {
                                listOfModel = _viewModel.FragmentsTree;
                            }
                            else if (selectedItem.ItemSection == ItemSection.Research)
                            {
                                listOfModel = _viewModel.ResearchTree;
                            }
                            // Descendants are gathered before DeleteItem runs, so they can still
                            // be found in the list. The selected item is then added, so the loop
                            // below covers the whole subtree.
                            List<TreeItemViewModel> deleteItems = _bookService.GetChildItems(selectedItem, listOfModel);
                            deleteItems.Add(selectedItem);

                            bool success = _bookService.DeleteItem(selectedItem, theList);
                            if (!success)
                            {
                                XtraMessageBox.Show("Unable to delete item", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                Logger.Log("Unable to delete item", Logtype.Error);
                            }
                            else
                            {
                                // Only scenes and notes have open views and recent entries to
                                // close; every deleted item, folders included, is removed from
                                // search results.
                                foreach (TreeItemViewModel item in deleteItems)
                                {
                                    if (item.ItemType == ItemType.Scene)
                                    {
                                        _wpPages.ClosePage(item.ID);
                                        _bookService.UpdateRecentlyOpened(_viewModel.RecentTree, item, AtomicAction.Delete);
                                    }
                                    else if (item.ItemType == ItemType.Note)
                                    {
                                        _notePanels.CloseNote(item.ID);
                                        _bookService.UpdateRecentlyOpened(_viewModel.RecentTree, item, AtomicAction.Delete);
                                    }
                                    RemoveItemFromSearchResults(item);
                                }

                                // get list of recently viewed items
                                if (xtraTabControlWordProcessor.SelectedTabPage == xtraTabStartPage && xtraTabStartPage.PageVisible)
                                {
                                    RedrawRecentStartPageList();
                                }

                                tree.BeginUpdate();
                                tree.RefreshDataSource();
                                GetStateObjectForTree(tree).LoadState();
                                tree.EndUpdate();
                                // The parent node is looked up again from its model, because the
                                // rebind replaced the node objects.
                                parent = GetNodeForItem(parentItem, tree);
                                // Focus moves to a neighbour, using the sibling count taken before
                                // deletion. With 3 siblings and the last (index 2) deleted, focus
                                // goes to index 1. With one sibling it goes to the parent.
                                // Otherwise it goes to the node that slid into the deleted node's
                                // index.
                                if ((siblings == currentIndex + 1) && (siblings != 1))
                                {
                                    tree.FocusedNode = parent.Nodes[currentIndex - 1];
                                }
                                else if (siblings == 1)
                                {
                                    tree.FocusedNode = parent;
                                }
                                else
                                {
                                    tree.FocusedNode = parent.Nodes[currentIndex];
                                }
                                SetActivePage();
                            }
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                Logger.LogException(exc, true);
            }
        }

        #endregion .: Delete item :.

        #region .: Remove from search results :.

        /// <summary>
        /// For each of the three search-result lists that exists, removes the first entry that
        /// refers to the item. Only the results tree whose list actually changed is refreshed, and
        /// at most one entry per list is removed.
        /// </summary>
        private void RemoveItemFromSearchResults(TreeItemViewModel item)
        {
            if (_documentSearchResults != null)
            {
                SearchItemViewModel si = _documentSearchResults.FirstOrDefault(s => s.TreeItem == item);
                if (item != null && _documentSearchResults.Remove(si))
                {
                    treeListSearchDocument.RefreshDataSource();
                }
            }
            if (_fragmentsSearchResults != null)
            {
                SearchItemViewModel si = _fragmentsSearchResults.FirstOrDefault(s => s.TreeItem == item);
                if (item != null && _fragmentsSearchResults.Remove(si))
                {
                    treeListSearchFragments.RefreshDataSource();
                }
            }
            if (_researchSearchResults != null)
            {
                SearchItemViewModel si = _researchSearchResults.FirstOrDefault(s => s.TreeItem == item);
                if (item != null && _researchSearchResults.Remove(si))
                {
                    treeListSearchResearch.RefreshDataSource();
                }
            }
        }

        #endregion .: Remove from search results :.

        #region .: Drag/Drop events :.

        /// <summary>
        /// Renumbers every child of the parent to its current index in the node collection. It then
        /// asks the parent's model to sort the tree's backing list using those positions.
        /// </summary>
        private void ResetNodePositions(TreeListNode ParentNode, TreeListNode UpdatedNode)
        {
            var parentItem = (TreeItemViewModel)ParentNode.TreeList.GetDataRecordByNode(ParentNode);
            foreach (TreeListNode n in ParentNode.Nodes)
            {
                var o = (TreeItemViewModel)n.TreeList.GetDataRecordByNode(n);
                o.TreePosition = ParentNode.Nodes.IndexOf(n);
            }
            List<TreeItemViewModel> listOfMe = GetModelForTree(ParentNode.TreeList);

            parentItem.SortListOfMe(listOfMe);
        }

        /// <summary>
        /// Nodes at level 0, the tree roots, cannot be dragged.
        /// </summary>
        private void BeforeDragNode(object sender, BeforeDragNodeEventArgs e)
        {
            try
            {
                if (e.Node.Level == 0)
                {
                    e.CanDrag = false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// After a node is dropped, positions under the destination are renumbered and the parent
        /// change is stored. The tree is then rebound, with its view state saved before and
        /// restored after.
        /// </summary>
        private void TreelistAfterDrop(object sender, AfterDropNodeEventArgs e)
        {
            try
            {
                TreeListNode node = e.Node;
                TreeListNode dest = e.DestinationNode;
                if (node == null || dest == null)
                {
                    return;
                }
                GetStateObjectForTree(node.TreeList).SaveState();

                var myModelObj = (TreeItemViewModel)node.TreeList.GetDataRecordByNode(node);

                // The update runs only when the item's ParentId differs from its own ID.
                if (myModelObj.ID != myModelObj.ParentId)
                {
                    // Positions are reset before ChangeParent is called, so the service call uses
                    // the model's ParentId value as it stands after the drop.
                    ResetNodePositions(e.DestinationNode, e.Node);
                    _bookService.ChangeParent(myModelObj.ID, myModelObj.ParentId, myModelObj.ItemSection);

                    // The refresh and the state reload run inside BeginUpdate/EndUpdate, so the
                    // tree repaints once.
                    node.TreeList.BeginUpdate();
                    node.TreeList.RefreshDataSource();
                    GetStateObjectForTree(node.TreeList).LoadState();
                    node.TreeList.EndUpdate();
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(exc, true);
            }
        }



        /// <summary>
        /// Drop rules: a folder may only land on a folder or the book, and only a note may land on
        /// a note. For example, a folder on a scene is refused, a scene on a note is refused, and a
        /// note on a note is allowed.
        /// </summary>
        private void BeforeDropNode(object sender, BeforeDropNodeEventArgs e)
        {
            try
            {
                if (e.SourceNode != null && e.DestinationNode != null)
                {
                    var source = (TreeItemViewModel)e.SourceNode.TreeList.GetDataRecordByNode(e.SourceNode);
                    var dest = (TreeItemViewModel)e.SourceNode.TreeList.GetDataRecordByNode(e.DestinationNode);
                    if (source.ItemType == ItemType.Folder && dest.ItemType != ItemType.Folder && dest.ItemType != ItemType.Book)
                    {
                        e.Cancel = true;
                    }
                    else if (dest.ItemType == ItemType.Note && source.ItemType != ItemType.Note)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        e.Cancel = false;
                    }
                }
                else
                {
                    // A drop with no source or no destination node is always cancelled.
                    e.Cancel = true;
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(exc, true);
            }
        }

        #endregion .: Drag/Drop events :.
    }
}
