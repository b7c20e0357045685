/*
 * Runs the SmartEdit scans and lets the user step from their results into the text. Ribbon buttons
 * build a list of scan kinds, set the static Config.IncludeProse and Config.IncludeDialog flags,
 * and pass the list to RunSingleChecks. The results combo sets ActiveResults. Focusing a row in a
 * result grid binds that row's paragraph list to a tree. Entering or double-clicking a tree node
 * opens the page holding that paragraph and selects the matching fragment, which GetRangeStart
 * locates through a chain of fallback searches. The result handlers need LocalObject and its
 * DocScanner, and do nothing while LocalObject is null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraSpellChecker;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using AtomicBiz;
using AtomicBiz.View_Models;
using Core.Common;
using Core.Engine;

namespace Scribbler.Forms
{
    public partial class ScribblerForm : DevExpress.XtraBars.Ribbon.RibbonForm, Scribbler.Code.Interfaces.IProgressView
    {
        #region General

        /// <summary>
        /// Maps the combo's selected index to a scan kind, so the combo's item order must match
        /// these indexes. For example, index 4 selects Redundancies. Any other index, including -1
        /// when nothing is selected, gives None. Callers include ResultsListChanged and the refresh
        /// handler.
        /// </summary>
        private void SetActiveResultsType()
        {
            if (comboBoxResults.SelectedIndex == 0)
            {
                ActiveResults = SmartEditScans.Words;
            }
            else if (comboBoxResults.SelectedIndex == 1)
            {
                ActiveResults = SmartEditScans.Phrases;
            }
            else if (comboBoxResults.SelectedIndex == 2)
            {
                ActiveResults = SmartEditScans.Adverbs;
            }
            else if (comboBoxResults.SelectedIndex == 3)
            {
                ActiveResults = SmartEditScans.Monitered;
            }
            else if (comboBoxResults.SelectedIndex == 4)
            {
                ActiveResults = SmartEditScans.Redundancies;
            }
            else if (comboBoxResults.SelectedIndex == 5)
            {
                ActiveResults = SmartEditScans.Punctuation;
            }
            else if (comboBoxResults.SelectedIndex == 6)
            {
                ActiveResults = SmartEditScans.Homonym;
            }
            else if (comboBoxResults.SelectedIndex == 7)
            {
                ActiveResults = SmartEditScans.Cliches;
            }
            else if (comboBoxResults.SelectedIndex == 8)
            {
                ActiveResults = SmartEditScans.SentenceStarter;
            }
            else if (comboBoxResults.SelectedIndex == 9)
            {
                ActiveResults = SmartEditScans.SentenceLength;
            }
            else if (comboBoxResults.SelectedIndex == 10)
            {
                ActiveResults = SmartEditScans.Tags;
            }
            else if (comboBoxResults.SelectedIndex == 11)
            {
                ActiveResults = SmartEditScans.ProperNouns;
            }
            else if (comboBoxResults.SelectedIndex == 12)
            {
                ActiveResults = SmartEditScans.Acronyms;
            }
            else if (comboBoxResults.SelectedIndex == 13)
            {
                ActiveResults = SmartEditScans.Profanity;
            }
            else if (comboBoxResults.SelectedIndex == 14)
            {
                ActiveResults = SmartEditScans.Foreign;
            }
            else
            {
                ActiveResults = SmartEditScans.None;
            }


        }

        /// <summary>
        /// Switches the tab first and then calls FocusGridControl, so the tree refresh and keyboard
        /// focus act on the grid of the page just shown.
        /// </summary>
        private void SetVisibleResultsTab(XtraTabPage page)
        {
            xtraTabControlResults.SelectedTabPage = page;
            FocusGridControl();

        }

        /// <summary>
        /// Resolves the master grid of the current results tab and the DocScanner list for
        /// ActiveResults. It then rebinds the result tree and gives the grid keyboard focus.
        /// Nothing happens while no project object is loaded. Exceptions are logged with the flag
        /// set to true.
        /// </summary>
        public void FocusGridControl()
        {
            try
            {
                if (LocalObject == null) return;

                DevExpress.XtraGrid.Views.Grid.GridView gridView = GetCurrentMasterResultGrid();
                if (gridView != null)
                {
                    Core.Engine.DataList results = LocalObject.DocScanner.GetDataList(ActiveResults);
                    if (results != null)
                    {
                        if (results.Count > 0)
                        {
                            // A focused index of -1 means no row is focused, and the code
                            // substitutes the first row so the lookup still has an index within
                            // the non-empty list.
                            int index = gridView.GetFocusedDataSourceRowIndex();
                            if (index == -1)
                                index = 0;
                            CountStruct counter = results.GetItem(index);
                        }
                    }
                    // This runs whenever a grid exists, even when the results list is null or
                    // empty, so the tree is refreshed in every case.
                    RefreshTreeDataSource();
                    gridView.GridControl.Focus();
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// Collects the scenes a scan should cover, based on Scope. It returns an empty list when
        /// nothing applies. It returns null only when an exception was caught and logged, so
        /// callers must handle both null and an empty list.
        /// </summary>
        private List<TreeItemViewModel> GetScenesToScan()
        {
            try
            {
                List<TreeItemViewModel> sceneList = new List<TreeItemViewModel>();
                // In Folder scope, the focused node in the left tree is included only if it is a
                // scene. Every scene found beneath that node is then added as well.
                if (Scope == SmartEditScope.Folder)
                {
                    TreeList tree = GetActiveLeftTree();
                    if (tree.FocusedNode != null)
                    {
                        TreeItemViewModel focusedItem = (TreeItemViewModel)tree.GetDataRecordByNode(tree.FocusedNode);
                        if (focusedItem.ItemType == ItemType.Scene)
                            sceneList.Add(focusedItem);

                        sceneList.AddRange(GetScenesFromParentNode(tree.FocusedNode));
                    }
                }
                else if (Scope == SmartEditScope.Document)
                {
                    // In Document scope, the root is the item whose ParentId is 0. GoToTreeItem
                    // runs before the scenes are gathered, and they are taken from the first
                    // top-level node of treeListManuscript rather than from rootItem directly.
                    TreeItemViewModel rootItem = _viewModel.ContentTree.FirstOrDefault(i => i.ParentId == 0);
                    if (rootItem != null)
                    {
                        GoToTreeItem(rootItem, false, true);
                        sceneList.AddRange(GetScenesFromParentNode(treeListManuscript.Nodes[0]));
                    }
                }
                else
                {
                    // Scene scope is the fallback for any other Scope value. It covers only the
                    // active page's item, or nothing when no page is open.
                    if (_wpPages.ActivePage != null)
                    {
                        sceneList.Add(_wpPages.ActivePage.PageItemDetails);
                    }
                }
                return sceneList;

            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
            return null;
        }

        #endregion

        #region IProgressView

        /// <summary>
        /// Forwards to the progress dialog only when one exists, so a scan can report progress with
        /// or without a dialog shown.
        /// </summary>
        private void SetUpNewSection()
        {
            if (ProgressDlg != null)
                ProgressDlg.SetUpNewSection();
        }

        /// <summary>
        /// Same forwarding rule as SetUpNewSection: this does nothing while ProgressDlg is null.
        /// </summary>
        private void UpdateProgress()
        {
            if (ProgressDlg != null)
                ProgressDlg.UpdateProgress();
        }

        /// <summary>
        /// Closes the current progress section on the dialog, if one is present.
        /// </summary>
        private void SectionFinished()
        {
            if (ProgressDlg != null)
                ProgressDlg.SectionFinished();
        }

        #endregion

        #region SmartEdit

        /// <summary>
        /// Loads the project files lazily on the first call only. Setup must run before LoadFiles.
        /// ProjFiles is assigned before loading, so if LoadFiles throws, later calls skip loading
        /// because the field is no longer null.
        /// </summary>
        private void LoadProjectFiles()
        {
            try
            {
                if (ProjFiles == null)
                {
                    ProjFiles = new Core.Engine.ProjectFiles();
                    ProjFiles.Setup(GetSettings());
                    ProjFiles.LoadFiles(true);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }


        #region Tree Changed Events

        /// <summary>
        /// Navigates from the focused node of whichever results tree is active. The record type
        /// depends on the tree: the punctuation tree holds PunctuationObj records, the
        /// sentence-length tree holds Sentence records, and all others hold ParagraphInfo. A
        /// mismatched cast throws, and the exception is caught and logged below.
        /// </summary>
        private void SmartEditTreeEnter()
        {
            try
            {
                if (LocalObject == null) return;

                TreeList currentTree = GetActiveTree();
                if (currentTree != null)
                {
                    TreeListNode node = currentTree.FocusedNode;
                    if (node == null)
                        return;
                    ISmartParagraph paragraph = null;
                    string fragment = string.Empty;
                    if (currentTree == treeListPunctuation)
                    {
                        Core.Engine.PunctuationObj item = (Core.Engine.PunctuationObj)currentTree.GetDataRecordByNode(node);
                        paragraph = item.Paragraph;
                        // For punctuation results, the fragment to select is the whole containing
                        // sentence, not just the punctuation mark.
                        fragment =  item.Sentence.TheSentence;
                    }
                    else if (currentTree == treeListSentenceLength)
                    {
                        Core.Engine.Sentence item = (Core.Engine.Sentence)currentTree.GetDataRecordByNode(node);
                        paragraph = item.Paragraph;
                        fragment = item.TheSentence;
                    }
                    else
                    {
                        ParagraphInfo paraInfo = (ParagraphInfo)currentTree.GetDataRecordByNode(node);
                        paragraph = paraInfo.Paragraph;
                        fragment = paraInfo.Fragment;
                    }
                    // Navigation and Next/Previous state are updated only when the record carries
                    // a paragraph.
                    if (paragraph != null)
                    {
                        DoListParagraphFind(paragraph, fragment);
                        EnableNextPrevious();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// Double-click handler for trees that hold ParagraphInfo records. It hit-tests the mouse
        /// position instead of reading the focused node, so a double-click on empty space, where no
        /// node is hit, is ignored.
        /// </summary>
        private void SmartEditTreeDoubleClick(object sender, EventArgs e)
        {
            try
            {
                if (LocalObject == null) return;

                TreeList currentTree = sender as TreeList;
                if(currentTree != null)
                {
                    // MousePosition is in screen coordinates, and CalcHitInfo needs coordinates
                    // relative to the tree, so the point is converted first.
                    Point point = currentTree.PointToClient(MousePosition);
                    TreeListHitInfo info = currentTree.CalcHitInfo(point);
                    if (info.Node == null)
                        return;              
                    ParagraphInfo paraInfo = (ParagraphInfo)currentTree.GetDataRecordByNode(info.Node);
                    if (paraInfo != null)
                    {
                        DoListParagraphFind(paraInfo.Paragraph, paraInfo.Fragment);
                        EnableNextPrevious();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// Double-click handler for the sentence-length tree. It selects the whole sentence text
        /// within its paragraph.
        /// </summary>
        private void SmartEditTreeSentenceDoubleClick(object sender, EventArgs e)
        {
            try
            {
                if (LocalObject == null) return;

                TreeList currentTree = sender as TreeList;
                if (currentTree != null)
                {
                    Point point = currentTree.PointToClient(MousePosition);
                    TreeListHitInfo info = currentTree.CalcHitInfo(point);
                    if (info.Node == null)
                        return;
                    // The record is cast to Sentence, so this handler must be attached only to a
                    // tree bound to Sentence objects.
                    Core.Engine.Sentence sentenceObj = (Core.Engine.Sentence)currentTree.GetDataRecordByNode(info.Node);
                    if (sentenceObj != null)
                    {
                        DoListParagraphFind(sentenceObj.Paragraph, sentenceObj.TheSentence);
                        EnableNextPrevious();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }
        /// <summary>
        /// Double-click handler for the punctuation tree. As in SmartEditTreeEnter, it selects the
        /// sentence that contains the punctuation result.
        /// </summary>
        private void SmartEditTreePunctuationDoubleCLick(object sender, EventArgs e)
        {
            try
            {
                if (LocalObject == null) return;

                TreeList currentTree = sender as TreeList;
                if (currentTree != null)
                {
                    Point point = currentTree.PointToClient(MousePosition);
                    TreeListHitInfo info = currentTree.CalcHitInfo(point);
                    if (info.Node == null)
                        return;
                    Core.Engine.PunctuationObj puncObj = (Core.Engine.PunctuationObj)currentTree.GetDataRecordByNode(info.Node);
                    if (puncObj != null)
                    {
                        DoListParagraphFind(puncObj.Paragraph, puncObj.Sentence.TheSentence);
                        EnableNextPrevious();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// Locates the fragment in the active page's document, trying progressively looser matches.
        /// First it uses the paragraph at the same index when its text is unchanged, then a
        /// substring of that paragraph, then the whole scanned paragraph anywhere in the document,
        /// then the fragment anywhere, and finally the whole paragraph if its first two words still
        /// match. It returns null when all of these fail, when no page is active, or when an
        /// exception occurs; that exception is logged with false.
        /// </summary>
        private DocumentRange GetRangeStart(int paragraphID, string paragraphText, string fragment)
        {
            try
            {
                if (_activePage == null)
                    return null;
                DevExpress.XtraRichEdit.API.Native.Document doc = _activePage.RichEdit.Document;

                // An index at or beyond the current paragraph count yields no paragraph, which
                // skips straight to the document-wide searches.
                Paragraph paragraph = paragraphID < doc.Paragraphs.Count ? doc.Paragraphs[paragraphID] : null;
                int offset = 0;
                if (paragraph != null)
                {
                    string text = doc.GetText(paragraph.Range);
                    // The whole-word search runs only when the paragraph text is exactly the text
                    // that was scanned. If that search finds nothing, the code falls through to
                    // the plain IndexOf below.
                    if(text.Equals(paragraphText))
                    {
                        ISearchResult search1 = doc.StartSearch(fragment, SearchOptions.WholeWord, SearchDirection.Forward, paragraph.Range);

                        search1.FindNext();
                        if (search1.CurrentResult != null)
                        {
                            // The match start plus the fragment's length gives the range to
                            // select.
                            return doc.CreateRange(search1.CurrentResult.Start.ToInt(), fragment.Length);
                        }

                    }
                    // IndexOf is not restricted to whole words, so fragment "ran" can match inside
                    // "grand". Worked example: a paragraph starting at position 120 with text "He
                    // ran fast." and fragment "fast" gives offset 8, which produces the range 128
                    // with length 4.
                    offset = text.IndexOf(fragment);
                    if (offset != -1)
                    {

                        return doc.CreateRange(paragraph.Range.Start.ToInt() + offset, fragment.Length);
                    }
                }
                DocumentRange documentRange = doc.Range;
                // Searches the whole document for the paragraph text as it was scanned, to handle
                // a paragraph that moved to a different index.
                ISearchResult search = doc.StartSearch(paragraphText, SearchOptions.WholeWord, SearchDirection.Forward, documentRange);
                search.FindNext();
                if (search.CurrentResult != null)
                {
                     // The offset is measured in the scanned text and added to the found copy's
                     // start. This assumes the found copy matches character for character up to
                     // the fragment.
                     offset = paragraphText.IndexOf(fragment);
                     if (offset != -1)
                     {
                         return doc.CreateRange(search.CurrentResult.Start.ToInt() + offset, fragment.Length);
                     }
                    
                }
                // Takes the first whole-word occurrence of the fragment from the start of the
                // document, which may be a different instance than the one the scan reported.
                search = doc.StartSearch(fragment, SearchOptions.WholeWord, SearchDirection.Forward, documentRange);
                search.FindNext();
                if (search.CurrentResult!= null)
                {
                    return search.CurrentResult;
                }
                if(paragraph != null)
                {
                    // Comparing only the first two words lets an edited paragraph still be
                    // selected as a whole, provided its opening is unchanged.
                    string para1 = StringsHelper.GetFirstWords(doc.GetText(paragraph.Range), 2);
                    string para2 = StringsHelper.GetFirstWords(paragraphText,2);
                    if (para1 == para2)
                        return paragraph.Range;
                }
             
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, false);
            }

            return null;
        }

        /// <summary>
        /// Opens the page that owns a result's paragraph and selects the fragment in the editor.
        /// Only DevExpressParagraph results are handled; any other ISmartParagraph returns at once.
        /// When the range cannot be found, the user sees an information box instead.
        /// </summary>
        private void DoListParagraphFind(ISmartParagraph paragraph, string fragment)
        {
            try
            {
                DevExpressParagraph xpParagraph = paragraph as DevExpressParagraph;
                if (xpParagraph == null)
                    return;
                TreeItemViewModel item = xpParagraph.DataItem as TreeItemViewModel;
                // The item is recorded before the null check, so a paragraph with no tree item
                // sets ActiveSmartEditResultItem to null.
                ActiveSmartEditResultItem = item;
                if (item != null)
                {
                    // Open page if not open already
                    if (PageOpenAction(item, false))
                    {
                        DevExpress.XtraRichEdit.API.Native.Document activeDocument = Scribbler.Code.WordProcessorHelper.RichEditBarController.RichEditControl.Document;
                        if (activeDocument != null)
                        {
                            DevExpress.XtraRichEdit.API.Native.Paragraph para = xpParagraph.Paragraph as DevExpress.XtraRichEdit.API.Native.Paragraph;

                            if (para != null)
                            {
                                // The text is read from the document the scan used. GetRangeStart
                                // compares that text against the editor's current content to
                                // detect edits.
                                string text = xpParagraph.Document.GetText(para.Range);


                                DocumentRange docRange = GetRangeStart(para.Index, text, fragment);
                                if(docRange != null)
	                            {
                                    // The caret move and selection change are wrapped in
                                    // BeginUpdate and EndUpdate so the editor redraws once. The
                                    // caret goes to the end of the match, the match is selected,
                                    // and the view is scrolled so the caret is visible.
                                    activeDocument.BeginUpdate();
                                    activeDocument.CaretPosition = docRange.End;
                                    activeDocument.Selection = docRange;
                                    Scribbler.Code.WordProcessorHelper.RichEditBarController.RichEditControl.ScrollToCaret();
                                    activeDocument.EndUpdate();
                                }
                                else
	                            {
                                    XtraMessageBox.Show("Result not found.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                             }                           
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        #region Scope and Results Check

        /// <summary>
        /// Folder is tested before Document, so if both buttons are down, Folder wins. If neither
        /// is down, the scope is Scene. GetSettings is called, and its return value ignored, before
        /// Settings.Scope is written as the enum name and saved.
        /// </summary>
        private void smartEditScopeCheck(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                if (smartEditFolderBtn.Down)
                {
                    Scope = SmartEditScope.Folder;
                }
                else if (smartEditDocumentBtn.Down)
                {
                    Scope = SmartEditScope.Document;
                }
                else
                {
                    Scope = SmartEditScope.Scene;
                }
                GetSettings();
                Settings.Scope = Scope.ToString();
                Settings.SaveSettings();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// Clicks rightSectionBtn only when the right panel is hidden, so an already visible panel
        /// is left alone. It then shows the SmartEdit tab and sets the SmartEdit and stats buttons
        /// to opposite states.
        /// </summary>
        private void ShowSmartEditSection(bool setDown)
        {
            if (!panelControlRight.Visible)
            {
                rightSectionBtn.PerformClick();
            }
            xtraTabControlRight.SelectedTabPage = SmartEdit;
            smartEditBtn.Down = true;
            barStatsBtn.Down = false;
        }

        /// <summary>
        /// Reads the button's Down state after the click. When it is down, the SmartEdit section is
        /// shown. When it is up, the Notes tab is shown if any notes exist; otherwise the right
        /// panel's button is clicked. The stats button is cleared in every branch that does not
        /// throw.
        /// </summary>
        private void smartEditOpenClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                if (smartEditBtn.Down)
                {
                    ShowSmartEditSection(false);

                }
                else
                {
                    if (_notePanels.NotesCount > 0)
                    {
                        xtraTabControlRight.SelectedTabPage = xtraTabPageNotes;
                    }
                    else
                    {
                        rightSectionBtn.PerformClick();
                    }
                }
                barStatsBtn.Down = false;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        private void SmartEditDown(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
        }

        /// <summary>
        /// ActiveResults is set first so that OpenResultsPage and the button-enabling calls act on
        /// the newly chosen scan kind.
        /// </summary>
        private void ResultsListChanged(object sender, EventArgs e)
        {
            try
            {
                SetActiveResultsType();
                OpenResultsPage();
                EnableNextPreviousButtons();
                EnableExclusionButton();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// Reruns only the currently chosen scan. If no kind is active yet, it is first derived
        /// from the combo. If that still gives None, a list holding None is passed on. The run goes
        /// through RunSubSetOfChecks, so both prose and dialog are included.
        /// </summary>
        private void refresfSmartEditResultsClick(object sender, EventArgs e)
        {
            try
            {
                if (ActiveResults == SmartEditScans.None)
                    SetActiveResultsType();

                RunSubSetOfChecks(new List<SmartEditScans> { ActiveResults });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        #endregion
        #region Prepare and Run Scans
        /// <summary>
        /// Lists the fifteen kinds that the results combo offers. This method leaves the Config
        /// flags as they are, so each caller sets IncludeProse and IncludeDialog before calling it.
        /// </summary>
        private void RunAllChecks()
        {
            List<SmartEditScans> toRun = new List<SmartEditScans>()
            {
                  SmartEditScans.Phrases,
                  SmartEditScans.Words,
                  SmartEditScans.SentenceStarter,
                  SmartEditScans.SentenceLength,
                  SmartEditScans.Punctuation,
                  SmartEditScans.Adverbs,
                  SmartEditScans.Monitered,
                  SmartEditScans.Redundancies,
                  SmartEditScans.Homonym,
                  SmartEditScans.Cliches,
                  SmartEditScans.Tags,
                  SmartEditScans.ProperNouns,
                  SmartEditScans.Acronyms,
                  SmartEditScans.Profanity,
                  SmartEditScans.Foreign,

            };
            RunSingleChecks(toRun);
        }

        /// <summary>
        /// The full run covers both prose and dialog.
        /// </summary>
        private void runAllChecks(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                Core.Common.Config.IncludeProse = true;
                Core.Common.Config.IncludeDialog = true;
                RunAllChecks();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// Public entry point for running any chosen subset. It always turns both flags back on, so
        /// an earlier prose-only or dialog-only run does not carry over.
        /// </summary>
        public void RunSubSetOfChecks(List<SmartEditScans> types)
        {
            Core.Common.Config.IncludeProse = true;
            Core.Common.Config.IncludeDialog = true;
            RunSingleChecks(types);
        }
 

        /// <summary>
        /// Prose-only run: the dialog flag is cleared before all fifteen kinds are scanned.
        /// </summary>
        private void runChecksProseOnly(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                Core.Common.Config.IncludeProse = true;
                Core.Common.Config.IncludeDialog = false;
                RunAllChecks();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// Dialog-only run. Its eleven kinds omit SentenceStarter, SentenceLength, Punctuation and
        /// Tags from the full list.
        /// </summary>
        private void runChecksDialogOnly(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                Core.Common.Config.IncludeProse = false;
                Core.Common.Config.IncludeDialog = true;
                List<SmartEditScans> toRun = new List<SmartEditScans>()
                {
                         SmartEditScans.Phrases,
                         SmartEditScans.Words,
                         SmartEditScans.Adverbs,
                         SmartEditScans.Monitered,
                         SmartEditScans.Redundancies,
                         SmartEditScans.Homonym,
                         SmartEditScans.Cliches,
                         SmartEditScans.ProperNouns,
                         SmartEditScans.Acronyms,
                         SmartEditScans.Profanity,
                         SmartEditScans.Foreign,

                };
                RunSingleChecks(toRun);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }


        /// <summary>
        /// Repetition scans cover both Phrases and Words.
        /// </summary>
        private void RepetitionsCheck(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.Phrases, SmartEditScans.Words });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// Word-usage scans cover the ten kinds outside the repetition and sentence groups.
        /// </summary>
        private void WordUsageCheck(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.Adverbs, SmartEditScans.Monitered, SmartEditScans.Redundancies, SmartEditScans.Homonym, SmartEditScans.Cliches, SmartEditScans.Tags, SmartEditScans.ProperNouns, SmartEditScans.Acronyms, SmartEditScans.Profanity, SmartEditScans.Foreign });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// Sentence scans cover sentence starters, sentence length and punctuation.
        /// </summary>
        private void SentencesCheck(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.SentenceStarter, SmartEditScans.SentenceLength, SmartEditScans.Punctuation});
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// Each single-kind button below goes through RunSubSetOfChecks, so prose and dialog are
        /// both included no matter what flags an earlier run left set.
        /// </summary>
        private void WordsCheckClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.Words });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        private void PhrasesCheckClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.Phrases});
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        private void AdverbsCheckClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.Adverbs });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        private void MonitoredCheckClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.Monitered });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        private void RedundanciesCheckClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.Redundancies });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// The misused-word button runs the Homonym scan kind.
        /// </summary>
        private void MisusedCheckClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.Homonym });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        private void ClichesCheckClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.Cliches });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        private void TagsCheckClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.Tags });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// The nouns button runs the ProperNouns scan kind.
        /// </summary>
        private void NounsCheckClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.ProperNouns });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        private void AcronymsCheckClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.Acronyms });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        private void ProfanityCheckClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.Profanity });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        private void ForeignCheckClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.Foreign });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// The sentence-start button runs the SentenceStarter scan kind.
        /// </summary>
        private void SenStartCheckClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.SentenceStarter });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        private void SenLengthCheckClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.SentenceLength });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        private void PunctuationCheckClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                RunSubSetOfChecks(new List<SmartEditScans> { SmartEditScans.Punctuation });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        #endregion
        #region Either Grid Focus Events

        /// <summary>
        /// The parameterless overload has no exception handling of its own, so this grid event
        /// wrapper supplies the try/catch.
        /// </summary>
        private void WordFocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            try
            {
                WordFocusedRowChanged();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// Uses the focused row's data-source index rather than its visible position, so it still
        /// finds the matching CountStruct after sorting or filtering. That item's paragraph list
        /// becomes the tree's data source. When GetItem returns null, the tree is cleared. The
        /// exclusion button is then re-evaluated for the new row.
        /// </summary>
        private void WordFocusedRowChanged()
        {
            if (LocalObject == null) return;
            int rowIndex = gridView10.GetFocusedDataSourceRowIndex();
            Core.Engine.CountStruct counter = LocalObject.DocScanner.WordCounterList.GetItem(rowIndex);
            if (counter != null)
            {
                treeListWordsResults.DataSource = counter.ParagraphList;
            }
            else
            {
                treeListWordsResults.DataSource = null;
            }
            EnableExclusionButton();
        }

        /// <summary>
        /// Same flow as the words handler, for phrases: gridView2 feeds PhraseCounterList into
        /// treeListPhrasesResults, and a null item clears the tree.
        /// </summary>
        private void PhrasesFocusedRowChanged()
        {
            try
            {
                if (LocalObject == null) return;

                int rowIndex = gridView2.GetFocusedDataSourceRowIndex();
                Core.Engine.CountStruct counter = LocalObject.DocScanner.PhraseCounterList.GetItem(rowIndex);
                if (counter != null)
                {
                    treeListPhrasesResults.DataSource = counter.ParagraphList;
                }
                else
                {
                    treeListPhrasesResults.DataSource = null;
                }
                EnableExclusionButton();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }

        /// <summary>
        /// No try/catch is needed here because the parameterless overload catches and logs its own
        /// exceptions.
        /// </summary>
        private void PhrasesFocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            PhrasesFocusedRowChanged();
        }

        /// <summary>
        /// Foreign-word variant: the row from gridView5 selects an item in ForeignWordCounterList,
        /// and that item's paragraphs fill treeListForeign.
        /// </summary>
        private void ForeignFocusedRowChanged()
        {
            try
            {
                if (LocalObject == null) return;

                int rowIndex = gridView5.GetFocusedDataSourceRowIndex();
                Core.Engine.CountStruct counter = LocalObject.DocScanner.ForeignWordCounterList.GetItem(rowIndex);
                if (counter != null)
                {
                    treeListForeign.DataSource = counter.ParagraphList;
                }
                else
                {
                    treeListForeign.DataSource = null;
                }
                EnableExclusionButton();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }
        /// <summary>
        /// Grid event entry point that delegates to the guarded overload above.
        /// </summary>
        private void ForeignFocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            ForeignFocusedRowChanged();
        }

        /// <summary>
        /// Profanity variant: the row from gridView6 selects an item in ProfanityCounterList, and
        /// that item's paragraphs fill treeListProfanity.
        /// </summary>
        private void ProfanityFocusedRowChanged()
        {
            try
            {
                if (LocalObject == null) return;

                int rowIndex = gridView6.GetFocusedDataSourceRowIndex();
                Core.Engine.CountStruct counter = LocalObject.DocScanner.ProfanityCounterList.GetItem(rowIndex);
                if (counter != null)
                {
                    treeListProfanity.DataSource = counter.ParagraphList;
                }
                else
                {
                    treeListProfanity.DataSource = null;
                }
                EnableExclusionButton();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }
        /// <summary>
        /// Grid event entry point that delegates to the guarded overload above.
        /// </summary>
        private void ProfanityFocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            ProfanityFocusedRowChanged();
        }

        /// <summary>
        /// Cliché variant: the row from gridView19 selects an item in ClicheCounterList, and that
        /// item's paragraphs fill treeListCliches.
        /// </summary>
        private void ClichesFocusedRowChanged()
        {
            try
            {
                if (LocalObject == null) return;

                int rowIndex = gridView19.GetFocusedDataSourceRowIndex();
                Core.Engine.CountStruct counter = LocalObject.DocScanner.ClicheCounterList.GetItem(rowIndex);
                if (counter != null)
                {
                    treeListCliches.DataSource = counter.ParagraphList;
                }
                else
                {
                    treeListCliches.DataSource = null;
                }
                EnableExclusionButton();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }
        /// <summary>
        /// Grid event entry point that delegates to the guarded overload above.
        /// </summary>
        private void ClichesFocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            ClichesFocusedRowChanged();
        }

        #endregion
        #endregion

        #endregion
    }
}
