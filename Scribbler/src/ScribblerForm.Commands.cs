/*
 * Handles the main window's ribbon commands, keyboard shortcuts and tree, dock and spell-checker
 * events, routing each user action to helpers for saving, exporting, backing up, zooming, spell
 * checking and opening tree items. Most handlers wrap their work in a try/catch that logs and
 * swallows the exception, so a failing command leaves the form running. The dialog commands share
 * one flow: load settings from _settingsService, show a dialog, act through _bookService, then
 * persist a remembered value only when the user changed it. Tree commands turn the focused node of
 * GetActiveLeftTree into its TreeItemViewModel, and OpenTreeItem dispatches on its ItemType. Zoom,
 * font and auto-correct changes are pushed to both the word processor pages (_wpPages) and the
 * note panels (_notePanels) so the two stay in step.
 */
namespace Scribbler.Forms {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.LookAndFeel;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using DevExpress.XtraSpellChecker;
    using DevExpress.XtraTreeList;
    using AtomicBiz;
    using AtomicBiz.View_Models;
    using Scribbler.Code;
    using Scribbler.Code.Interfaces;
    using Core.Common;
    using System.IO;
    using System.Globalization;
    using System.Collections.Generic;
    using System.ComponentModel;
    using DevExpress.XtraTreeList.Nodes;
    using DevExpress.XtraSpellChecker.Forms;
    using ItemClickEventArgs = DevExpress.XtraBars.ItemClickEventArgs;

    public partial class ScribblerForm : DevExpress.XtraBars.Ribbon.RibbonForm, IProgressView
    {
        private void TreelistDragDrop(object sender, DragEventArgs e)
        {

        }

        /// <summary>
        /// Recomputes the allowed effect on every mouse move during a drag; data that is not a
        /// TreeListNode becomes null through the as cast, which GetDragDropEffect turns into None.
        /// </summary>
        private void TreelistDragOver(object sender, DragEventArgs e)
        {
            try
            {
                TreeListNode node = e.Data.GetData(typeof(TreeListNode)) as TreeListNode;
                e.Effect = GetDragDropEffect(sender as TreeList, node);
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        /// <summary>
        /// Allows a move only when a node is being dragged, the cursor is over some node, and that
        /// node is not the dragged one; hovering over empty space below the last row gives a null
        /// hit node and therefore None.
        /// </summary>
        private DragDropEffects GetDragDropEffect(TreeList tl, TreeListNode dragNode)
        {
            // Check the availability of dragging: 
            TreeListNode destNode;
            // Control.MousePosition is in screen coordinates, so it is converted to the tree's
            // client coordinates before hit testing.
            Point pt = tl.PointToClient(Control.MousePosition);
            destNode = tl.CalcHitInfo(pt).Node;
            if ((dragNode != null) && (destNode != null) && (dragNode != destNode))
            {
                return DragDropEffects.Move;
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// Grants Move on entry regardless of content; TreelistDragOver then narrows the effect
        /// according to the node under the cursor.
        /// </summary>
        private void TreelistDragEnter(object sender, DragEventArgs e)
        {
            try
            {
                e.Effect = DragDropEffects.Move;
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        /// <summary>
        /// Persists the view model's recent-items tree through the book service.
        /// </summary>
        private void recentlyOpenedSave(object sender, EventArgs e)
        {
            try
            {
                _bookService.UpdateRecentlyOpened(_viewModel.RecentTree);
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        private void saveDocsEvent(object sender, EventArgs e)
        {
            try
            {
                PerformSave();
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        /// <summary>
        /// Both targets read the one shared factor from WordProcessorHelper, so callers must change
        /// that factor before calling this.
        /// </summary>
        private void UpdateAllZooms()
        {
            _wpPages.UpdateZoomFactor(WordProcessorHelper.ZoomFactor);
            _notePanels.UpdateZoomFactor(WordProcessorHelper.ZoomFactor);
        }

        private void ZoomInClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Steps the shared zoom factor up first, then propagates the new value to pages
                // and notes.
                WordProcessorHelper.UpdateZoom(WordProcessorHelper.ZoomType.Increment);
                UpdateAllZooms();
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        private void ZoomOutClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Steps the shared zoom factor down first, then propagates it the same way as zoom
                // in.
                WordProcessorHelper.UpdateZoom(WordProcessorHelper.ZoomType.Decrement);
                UpdateAllZooms();
            }
            catch (Exception ex) { Logger.LogException(ex); }

        }

        private void notesUserControl_Resize(object sender, EventArgs e)
        {
            try
            {
                // The null check covers resize events raised while _notePanels has not been
                // assigned yet.
                if (_notePanels != null)
                {
                    _notePanels.ResizeNotesPanels();
                }
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        private void dockManager1_StartDocking(object sender, DevExpress.XtraBars.Docking.DockPanelCancelEventArgs e)
        {
            try
            {
                // Cancelling every docking start keeps the dock panels from being undocked or
                // rearranged by dragging.
                e.Cancel = true;
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        private void NotesPanelClosing(object sender, DevExpress.XtraBars.Docking.DockPanelCancelEventArgs e)
        {
            try
            {
                // Removes the note belonging to the closing panel before counting, so closing the
                // last note gives a count of zero.
                _notePanels.RemoveNote(e.Panel);
                if (_notePanels.NotesCount == 0)
                {
                    // Simulates a click on rightSectionBtn once no notes remain, so its click
                    // handler runs as if the user had pressed it.
                    rightSectionBtn.PerformClick();
                }
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        private void treeListManuscript_CustomColumnSort(object sender, DevExpress.XtraTreeList.CustomColumnSortEventArgs e)
        {

        }

        private void barButtonItem4_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {

                // Counts are taken from the active page's plain text; Length counts every
                // character including spaces and line breaks, so "Hi there" gives a character
                // count of 8.
                InformationDlg informationDlg = new InformationDlg(new InformationModel{ WordCount = _wpPages.ActivePage.RichEdit.Text.WordCount(), CharacterCount = _wpPages.ActivePage.RichEdit.Text.Length});
                informationDlg.ShowDialog();
            }
            catch (Exception ex) { Logger.LogException(ex); }

        }

        private void barButtonItem6_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // ShowTotalWordCounts sets the wait cursor without a finally, so this catch
                // restores the default cursor when counting throws.
                ShowTotalWordCounts(_viewModel.ContentTree);
            }
            catch (Exception ex) { Logger.LogException(ex); Cursor.Current = Cursors.Default; }
        }

        private void fragmentsWordCountClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                ShowTotalWordCounts(_viewModel.FragmentsTree);
            }
            catch (Exception ex) { Logger.LogException(ex); Cursor.Current = Cursors.Default; }
        }

        /// <summary>
        /// The wait cursor covers only the counting call and is reset before the modal dialog
        /// opens, so it does not stay busy while the results are shown.
        /// </summary>
        private void ShowTotalWordCounts(List<TreeItemViewModel> items)
        {
            Cursor.Current = Cursors.WaitCursor;
            InformationModel wordCounts = _bookService.GetTotalWordCount(items);
            Cursor.Current = Cursors.Default;
            InformationDlg infoDlg = new InformationDlg(wordCounts);
            infoDlg.ShowDialog();
        }

        /// <summary>
        /// The page argument selects which settings page the dialog opens on. The loaded settings
        /// object is handed to the dialog and read back afterwards, and the dark-theme flag is
        /// captured before the dialog so a change to it can be detected once the dialog closes.
        /// </summary>
        private void OpenSettingsDialog(int page)
        {
            AppSettings settings = _settingsService.LoadAppSettings();
            SettingsDlg settingsDlg = new SettingsDlg(settings, page);
            bool isDarkTheme = settings.DarkTheme;
            // On any result other than OK nothing is saved or applied.
            if (settingsDlg.ShowDialog() == DialogResult.OK)
            {
                // Settings are saved first, then applied to the shared typing flags and to the
                // page and note fonts.
                _settingsService.SaveAppSettings(settings);
                WordProcessorHelper.SmartQuotes = settings.SmartQuotes;
                WordProcessorHelper.EmDashes = settings.EmDashes;
                WordProcessorHelper.Ellipses = settings.Ellipses;

                _wpPages.UpdateFont(settings.DefaultFont, settings.DefaultFontSize);
                _notePanels.UpdateFont(settings.DefaultFontNotes, settings.DefaultFontSizeNotes);

                // The skin is switched only when the dark-theme toggle actually changed, not on
                // every OK.
                if (isDarkTheme != settings.DarkTheme)
                {
                    if (settings.DarkTheme)
                    {
                        UserLookAndFeel.Default.SetSkinStyle("Office 2016 Black");
                    }
                    else
                    {
                        UserLookAndFeel.Default.SetSkinStyle("Office 2013");
                    }

                    SetUpDarkSkin(false);
                }
                // CheckForUpdatesNow is read from the dialog, not from the saved settings.
                if (settingsDlg.CheckForUpdatesNow)
                {
                    DoCheckForUpdates(false);
                }
            }
        }

        private void settingsClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                OpenSettingsDialog(0);
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        /// <summary>
        /// Entry point for controls that raise a plain EventArgs; the ribbon version below runs the
        /// same backup.
        /// </summary>
        private void backupClick2(object sender, EventArgs e)
        {
            PerformBackup();
        }

        private void backupClick(object sender, ItemClickEventArgs e)
        {
            PerformBackup();
        }

        /// <summary>
        /// The folder picker is pre-filled with the last backup folder. A new folder is remembered
        /// only after BackupTo succeeds, and settings are saved only when the folder differs. The
        /// inner catch reports backup errors to the user, while the outer catch only logs failures
        /// from loading settings or showing the picker.
        /// </summary>
        private void PerformBackup()
        {
            try
            {
                AppSettings settings = _settingsService.LoadAppSettings();
                folderBrowserDialog1.Description = "Choose a backup location";
                folderBrowserDialog1.SelectedPath = settings.BackupFolder;
                if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        
                        _bookService.BackupTo(folderBrowserDialog1.SelectedPath, false);

                        if (folderBrowserDialog1.SelectedPath != settings.BackupFolder)
                        {
                            settings.BackupFolder = folderBrowserDialog1.SelectedPath;
                            _settingsService.SaveAppSettings(settings);
                        }

                        XtraMessageBox.Show("Backup complete.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        Logger.Log("Backup complete.", Logtype.Info);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("Unable to backup to folder: " + ex.Message, Logtype.Info);
                        XtraMessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    finally { Cursor.Current = Cursors.Default; }
                }
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        /// <summary>
        /// Collects Scene records depth first, each parent before its descendants. Items that are
        /// not scenes, such as folders, are not added but are still searched; Note items and nodes
        /// with no data record are skipped together with their whole subtree. For Chapter &gt;
        /// [Scene A, Note N &gt; Scene B, Scene C], this returns A, C.
        /// </summary>
        private List<TreeItemViewModel> GetScenesFromParentNode(TreeListNode parentNode)
        {
            List<TreeItemViewModel> scenes = new List<TreeItemViewModel>();

            foreach (object item in parentNode.Nodes)
            {
                TreeListNode node = item as TreeListNode;

                // Records are looked up through the parent's owning TreeList, so this works for
                // whichever tree the parent node belongs to.
                var dataItem = (TreeItemViewModel)(parentNode.TreeList.GetDataRecordByNode(node));
                if (dataItem != null && dataItem.ItemType != ItemType.Note)
                {
                    if (dataItem.ItemType == ItemType.Scene)
                    {
                        scenes.Add(dataItem);
                    }
                    if (node.HasChildren)
                    {
                        scenes.AddRange(GetScenesFromParentNode(node));
                    }
                }
            }

            return scenes;
        }

        /// <summary>
        /// Exports the manuscript's scenes to one file chosen by the user. The export folder and
        /// the chosen format index are remembered for the next export. Failures during the export
        /// are shown to the user, while failures before the dialog closes are only logged.
        /// </summary>
        private void PerformSingleDocument()
        {
            try
            {
                AppSettings settings = _settingsService.LoadAppSettings();

                saveFileDialog1.InitialDirectory = settings.ExportFolder;
                // The filter order fixes the 1-based FilterIndex values stored in ExportExtension:
                // 1 docx, 2 rtf, 3 txt, 4 odt, 5 doc.
                saveFileDialog1.Filter = "Word document (*.docx)|*.docx|Rich text file(*.rtf)|*.rtf|Text file (*.txt)|*.txt|Open Office file (*.odt)|*.odt|Old Word document (*.doc)|*.doc";
                saveFileDialog1.FileName = _viewModel.BookName;
                saveFileDialog1.Title = "Choose a location to save your document to";
                saveFileDialog1.FilterIndex = settings.ExportExtension;

                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        
                        // Saves open work before the scenes are gathered and exported.
                        PerformSave();

                        // Only the first root node of the manuscript tree is walked, so scenes
                        // under any other root are not exported.
                        List<TreeItemViewModel> allScenes = GetScenesFromParentNode(treeListManuscript.Nodes[0]);

                        _bookService.SingleDocumentExport(saveFileDialog1.FileName, allScenes);

                        // The folder of the chosen file is stored, not the full path. Settings are
                        // saved when either the folder or the format index changed.
                        string newPath = new FileInfo(saveFileDialog1.FileName).Directory.FullName;

                        if (newPath != settings.ExportFolder || saveFileDialog1.FilterIndex != settings.ExportExtension)
                        {
                            settings.ExportFolder = newPath;
                            settings.ExportExtension = saveFileDialog1.FilterIndex;
                            _settingsService.SaveAppSettings(settings);
                        }

                        XtraMessageBox.Show("Export complete.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        Logger.Log("Export complete.", Logtype.Info);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("Unable to export: " + ex.Message, Logtype.Info);
                        XtraMessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    finally { Cursor.Current = Cursors.Default; }
                }
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        private void singleDocumentClick(object sender, ItemClickEventArgs e)
        {
            PerformSingleDocument();
        }

        private void singleDocumentClick2(object sender, EventArgs e)
        {
            PerformSingleDocument();
        }

        private void liveSpellingClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // While _appLoading is set, clicks leave both modes unchanged.
                if (!_appLoading)
                {
                    // Each checker flips its own mode independently between AsYouType and
                    // OnDemand, so the two keep whatever relation they had before the click.
                    spellChecker1.SpellCheckMode = spellChecker1.SpellCheckMode == SpellCheckMode.AsYouType ?
                        SpellCheckMode.OnDemand : SpellCheckMode.AsYouType;

                    spellCheckerNotes.SpellCheckMode = spellCheckerNotes.SpellCheckMode == SpellCheckMode.AsYouType ?
                        SpellCheckMode.OnDemand : SpellCheckMode.AsYouType;
                }
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        /// <summary>
        /// Serves both spell checkers through sender. It adds auto-correct and capitalisation
        /// checkboxes to the built-in options form, shows that form itself, then applies language
        /// and project-setting changes to both checkers. At the end it marks the event handled.
        /// </summary>
        private void spellChecker_OptionsFormShowing(object sender, FormShowingEventArgs e)
        {
            try
            {
                SpellChecker spellChecker = (SpellChecker) sender;
                SpellingOptionsForm actualForm = spellChecker.FormsManager.OptionsForm;

                // The checkbox label is spelled "Capitalize" for American English and "Capitalise"
                // for any other variety.
                string capital =
                    (GeneralHelper.GetEnglishLanguageVariety(spellChecker.Culture) == GeneralHelper.EnglishLanguage.American) ?
                    "Capitalize" : "Capitalise";

                CheckEdit chkAutoCorrect = new CheckEdit { Text = "Auto correct words as you type" };
                CheckEdit chkCapitalise = new CheckEdit { Text = string.Format("{0} the first word in a sentence", capital) };
                ProjectSettings settings = _settingsService.LoadProjectSettings();
                chkAutoCorrect.Checked = settings.AutoCorrect;
                chkCapitalise.Checked = settings.CapitaliseFirstLetter;

                try
                {
                    // The extra checkboxes are inserted by walking the options form's control tree
                    // through fixed child indices. If the layout walk throws, the error is logged
                    // and the form still opens, and the checkbox values are still compared
                    // afterwards.
                    if (actualForm.Controls.Count > 0 && actualForm.Controls[0].Controls.Count > 3 && actualForm.Controls[0].Controls[3].Controls.Count > 0)
                    {
                        var panel = actualForm.Controls[0].Controls[3].Controls[0].Controls[0];
                        var panel2 = actualForm.Controls[0].Controls[3].Controls[0].Controls[1];
                        var panel3 = actualForm.Controls[0].Controls[3].Controls[0].Controls[2];
                        actualForm.Controls[0].Controls[3].Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                        var first = panel.Controls["chkUpperCase"];
                        var second = panel.Controls["chkMixedCase"];
                        var chkWebsites = panel.Controls["chkWebSites"] as CheckEdit;

                        // topDiff is the spacing between two existing option rows. With first.Top
                        // 10 and second.Top 33 it is 23, so with chkWebSites at Y 79 the new rows
                        // land at Y 102 and 125.
                        int topDiff = second.Top - first.Top;

                        chkAutoCorrect.Location = new Point(chkWebsites.Location.X, chkWebsites.Location.Y + topDiff);
                        chkAutoCorrect.Width = panel.Width - 50;
                        chkCapitalise.Location = new Point(chkWebsites.Location.X, chkAutoCorrect.Location.Y + topDiff);
                        chkCapitalise.Width = chkAutoCorrect.Width;

                        panel.Controls.Add(chkAutoCorrect);
                        panel.Controls.Add(chkCapitalise);

                        // This is the vertical room taken by the two new rows. With the numbers
                        // above and a checkbox height of 19, 125 + 19 − 79 gives 65, which the
                        // form, its sibling controls and the panels below are then grown or
                        // shifted by.
                        int heightOfExtra = chkCapitalise.Location.Y + chkCapitalise.Height - chkWebsites.Location.Y;
                        
                        actualForm.Height += heightOfExtra;
                        actualForm.Controls[0].Controls[0].Top += heightOfExtra;
                        actualForm.Controls[0].Controls[1].Top += heightOfExtra;
                        actualForm.Controls[0].Controls[2].Top += heightOfExtra;

                        panel2.Top += heightOfExtra;
                        panel3.Top = panel3.Top + heightOfExtra;

                        panel.Height += heightOfExtra;
                    }
                }
                catch (Exception customEx)
                {
                    Logger.LogException(customEx);
                }

                // The culture is captured before showing the form so a language change can be
                // detected by comparing names afterwards.
                CultureInfo actualCulture = spellChecker.Culture;

                if (actualForm.ShowDialog() == DialogResult.OK)
                {
                    if (!spellChecker.Culture.Name.Equals(actualCulture.Name))
                    {
                        // The new culture is copied to the other checker so the manuscript and
                        // notes use one language.
                        if (spellChecker == spellChecker1)
                        {
                            spellCheckerNotes.Culture = spellChecker.Culture;
                        }
                        else
                        {
                            spellChecker1.Culture = spellChecker.Culture;
                        }

                        // Both checkers reload the custom dictionary from the shared storage,
                        // using spellChecker1's culture name, which by this point equals the newly
                        // chosen one.
                        _bookService.LoadCustomDictionary(sharedDictionaryStorage, spellChecker1.Culture.Name, spellChecker1);
                        _bookService.LoadCustomDictionary(sharedDictionaryStorage, spellChecker1.Culture.Name, spellCheckerNotes);
                    }

                    // Project settings are saved only when at least one of the two checkboxes
                    // changed.
                    if (chkAutoCorrect.Checked != settings.AutoCorrect || chkCapitalise.Checked != settings.CapitaliseFirstLetter)
                    {
                        // Pages and notes are reconfigured only when auto-correct itself changed;
                        // turning it off also calls SwitchAutoCorrectOff before the refresh.
                        if (chkAutoCorrect.Checked != settings.AutoCorrect)
                        {
                            WordProcessorHelper.UseAutoCorrect = chkAutoCorrect.Checked;
                            if (!chkAutoCorrect.Checked)
                            {
                                WordProcessorHelper.SwitchAutoCorrectOff();
                            }
                            _wpPages.SetAutoCorrect();
                            _notePanels.SetAutoCorrect();
                        }

                        settings.AutoCorrect = chkAutoCorrect.Checked;
                        settings.CapitaliseFirstLetter = chkCapitalise.Checked;

                        _settingsService.SaveProjectSettings(settings);
                        // The capitalisation flag is pushed to the shared helper after saving,
                        // even when only the auto-correct box changed.
                        WordProcessorHelper.CapitaliseFirstLetter = settings.CapitaliseFirstLetter;
                    }
                }
                // Set outside the OK branch, so the event is marked handled whether the form was
                // accepted or cancelled.
                e.Handled = true;
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        private void documentMenuPopUp(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns null when there is no active left tree or it has no focused node, and callers
        /// must accept null.
        /// </summary>
        private TreeItemViewModel GetItemForFocusedNode()
        {
            TreeList tl = GetActiveLeftTree();

            if (tl != null && tl.FocusedNode != null)
            {
                return (TreeItemViewModel)(tl.GetDataRecordByNode(tl.FocusedNode));
            }
            return null;
        }

        private void openNodeClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                TreeItemViewModel item = GetItemForFocusedNode();
                OpenTreeItem(item);
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        private void ShowLeftClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // The panel and its splitter are shown or hidden together to match the toggle
                // state.
                panelControlLeft.Visible = leftSectionBtn.Down;
                splitterControl1.Visible = leftSectionBtn.Down;
                // When the left section started closed, the active tree is expanded the first time
                // it is opened, and the flag is then cleared so this happens only once.
                if (leftSectionBtn.Down && _leftSectionClosedOnStart)
                {
                    if (GetActiveLeftTree() == treeListManuscript)
                    {
                        DoExpandForTree(treeListManuscript);
                    }
                    else if (GetActiveLeftTree() == treeListFragments)
                    {
                        DoExpandForTree(treeListFragments);
                    }
                    else if (GetActiveLeftTree() == treeListResearch)
                    {
                        DoExpandForTree(treeListResearch);
                    }
                    _leftSectionClosedOnStart = false;
                }
                if (panelControlLeft.Visible)
                {
                    // Focus moves to the active tree only when the panel ends up visible.
                    ActiveControl = GetActiveLeftTree();
                }
                DoEnable();
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        private void ShowRightClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Hiding the right section also raises barStatsBtn.
                if (!rightSectionBtn.Down)
                {
                    barStatsBtn.Down = false;
                }
                panelControlRight.Visible = rightSectionBtn.Down;
                splitterControl2.Visible = rightSectionBtn.Down;
                // When the right section is hidden while a note is the active item, the active
                // item falls back to the active page's item, or stays null when there is no page,
                // and the tree and caption are refreshed.
                if (!panelControlRight.Visible && _activeItem != null && _activeItem.ItemType == ItemType.Note)
                {
                    _activeItem = null;
                    TreeList activeLeftTL = GetActiveLeftTree();
                    // SetActivePage runs only when focus is not on the left tree.
                    if (ActiveControl != activeLeftTL)
                    {
                        SetActivePage();
                    }
                    if (_activePage != null)
                    {
                        _activeItem = _activePage.PageItemDetails;
                    }
                    RefreshTree();
                    UpdateCaption();
                }
                DoEnable();
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        private void ExpandNode()
        {
            var tree = GetActiveLeftTree();
            // Does nothing when there is no tree, no focused node, or the node has no children.
            if (tree != null && tree.FocusedNode != null && tree.FocusedNode.HasChildren)
            {
                tree.FocusedNode.Expand();
            }
        }

        private void CollapseNode()
        {
            var tree = GetActiveLeftTree();
            // Mirrors ExpandNode and is a no-op for leaf nodes.
            if (tree != null && tree.FocusedNode != null && tree.FocusedNode.HasChildren)
            {
                tree.FocusedNode.Collapse();
            }
        }

        private void OpenCurrentNode()
        {
            TreeItemViewModel item = GetItemForFocusedNode();
            OpenTreeItem(item);
        }

        /// <summary>
        /// Dispatches on item type. File and Image open externally, BookmarkExt opens as a
        /// bookmark, and Note or Scene opens as a page. A null item or any other type, such as a
        /// folder, is ignored.
        /// </summary>
        private void OpenTreeItem(TreeItemViewModel item)
        {
            if (item != null)
            {
                if (item.ItemType == ItemType.File || item.ItemType == ItemType.Image)
                {
                    ExternalFileOpenAction(item);
                    return;
                }
                if (item.ItemType == ItemType.BookmarkExt)
                {
                    BookmarkOpenAction(item);
                    return;
                }
                if (item.ItemType == ItemType.Note || item.ItemType == ItemType.Scene)
                {
                    PageOpenAction(item, false);
                }
            }
        }

        /// <summary>
        /// Maps keyboard shortcuts to commands. Ctrl+S is tested in its own if, apart from the
        /// else-if chain that follows. Ctrl+E, Ctrl+F6 and Ctrl+F7 leave e.Handled unset, so the
        /// key continues to the focused control.
        /// </summary>
        private void FormKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // The modifier test only requires Ctrl to be among the held keys, so Ctrl+Shift+S
                // also saves.
                if (e.KeyCode == Keys.S && (e.Modifiers & Keys.Control) != 0)
                {
                    if (!PerformSave())
                    {
                        XtraMessageBox.Show("There was a problem saving your work. Ensure that no other software is accessing your project, then try again.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    e.Handled = true;
                }
                if (e.KeyCode == Keys.W && (e.Modifiers & Keys.Control) != 0)
                {
                    CloseCurrentTab();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.G && (e.Modifiers & Keys.Control) != 0)
                {
                    TreeItemViewModel item = null;
                    // Ctrl+G targets the page whose editor has focus; failing that, it targets the
                    // active note. With neither, the key is left unhandled.
                    if (_activePage != null && ActiveControl == _activePage.RichEdit)
                    {
                        item = _activePage.PageItemDetails;
                    }
                    else if (_activeItem != null && _activeItem.ItemType == ItemType.Note)
                    {
                        item = _activeItem;
                    }

                    if (item != null)
                    {
                        GoToTreeItem(item, true, true);
                        e.Handled = true;
                    }
                }
                else if (e.KeyCode == Keys.Right)
                {
                    if (ActiveControl is TreeList)
                    {
                        ExpandNode();
                    }
                }
                else if (e.KeyCode == Keys.Left)
                {
                    if (ActiveControl is TreeList)
                    {
                        CollapseNode();
                    }
                }
                else if (e.KeyCode == Keys.Return)
                {
                    // In the SmartEdit tab, Enter is routed to SmartEditTreeEnter only when the
                    // active tree has focus; otherwise it opens the focused node unless a search
                    // results tree is active.
                    if (panelControlRight.Visible && xtraTabControlRight.SelectedTabPage == SmartEdit)
                    {
                        TreeList tl = GetActiveTree();
                        if (tl != null && ActiveControl == tl)
                        {
                            SmartEditTreeEnter();
                        }
                    }
                    else
                    {
                        if (ActiveControl is TreeList && GetActiveSearchResultsTree() == null)
                        {
                            OpenCurrentNode();
                        }
                    }
                }
                else if (e.KeyCode == Keys.Delete)
                {
                    // Delete is forwarded only from the three main trees, and only while the
                    // delete button is enabled, so the button's own rules apply.
                    if (ActiveControl is TreeList && deleteBtn.Enabled && 
                        (ActiveControl == treeListManuscript || ActiveControl == treeListFragments || ActiveControl == treeListResearch))
                    {
                        deleteBtn.PerformClick();
                    }
                }
                else if (e.KeyCode == Keys.F1)
                {
                    OpenHelpWebsite();
                }
                else if (e.KeyCode == Keys.Tab && (e.Modifiers & Keys.Control) != 0 && (e.Modifiers & Keys.Shift) != 0)
                {
                    ChangeActiveTab(false);
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Tab && (e.Modifiers & Keys.Control) != 0)
                {
                    ChangeActiveTab(true);
                    e.Handled = true;
                }
                else if (e.Control && e.KeyCode == Keys.E)
                {
                    ExcludeClick();
                }
                else if (e.Control && e.KeyCode == Keys.F6)
                {
                    NextClick();
                }
                else if (e.Control && e.KeyCode == Keys.F7)
                {
                    PreviousClick();
                }
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        private void CloseCurrentTab()
        {
            try
            {
                // The active page is set before the selected tab is closed.
                SetActivePage();
                CloseTab(xtraTabControlWordProcessor.SelectedTabPage);
            }
            catch (Exception ex) { Logger.LogException(ex); }
        }

        /// <summary>
        /// Toggles popup items by matching their exact caption text, so a renamed caption is no
        /// longer shown or hidden here; links with other captions keep their current visibility.
        /// File, image and bookmark items are shown only for the research tree.
        /// </summary>
        private void TreeMenuBeforePopup(object sender, CancelEventArgs e)
        {
            PopupMenu menu = sender as PopupMenu;
            for (int i = menu.ItemLinks.Count - 1; i >= 0; i--)
            {
                BarItemLink link = menu.ItemLinks[i];
                if (link.Caption == "Move to Fragments")
                {
                    link.Visible = GetActiveLeftTree() == treeListManuscript;
                }
                else if (link.Caption == "Move to Document")
                {
                    link.Visible = GetActiveLeftTree() == treeListFragments;
                }
                else if (link.Caption == "Add File")
                {
                    link.Visible = GetActiveLeftTree() == treeListResearch;
                }
                else if (link.Caption == "Add Image")
                {
                    link.Visible = GetActiveLeftTree() == treeListResearch;
                }
                else if (link.Caption == "Add Bookmark")
                {
                    link.Visible = GetActiveLeftTree() == treeListResearch;
                }
                else if (link.Caption == "Edit Bookmark")
                {
                    link.Visible = GetActiveLeftTree() == treeListResearch;
                }
            }
        }

        private void SaveClick(object sender, ItemClickEventArgs e)
        {
            // A false result from PerformSave means the save failed and triggers the warning;
            // DoEnable runs either way to refresh the command states.
            if (!PerformSave())
            {
                XtraMessageBox.Show("There was a problem saving your work. Ensure that no other software is accessing your project, then try again.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            DoEnable();
        }

        private void PrintClick(object sender, ItemClickEventArgs e)
        {
            // Prints whichever RichEditControl the shared bar controller currently holds, and does
            // nothing when the controller or its control is null.
            if (WordProcessorHelper.RichEditBarController != null && WordProcessorHelper.RichEditBarController.RichEditControl != null)
            {
                WordProcessorHelper.RichEditBarController.RichEditControl.ShowPrintDialog();
            }
        }
    }
}
