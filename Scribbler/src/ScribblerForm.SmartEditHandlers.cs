/*
 * Handles the SmartEdit panel of the main form. When the focused row of a results grid changes,
 * the handler looks up that row's counter in the document scanner and binds its occurrences to the
 * matching tree list. When the focused node of a tree changes, the editor's outline jumps to the
 * paragraph. Next and Previous walk the nodes of the active tree, Exclude removes a word from the
 * results and refreshes its tree, and the left and right arrows cycle through result categories,
 * skipping empty ones. Every handler here that reads LocalObject returns early when it is null,
 * and exceptions are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using AtomicBiz.View_Models;
using Core.Common;
using Core.Common.Settings;
using Core.Engine;
using Core.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using Scribbler.Code.Interfaces;
using DevExpress.XtraTreeList.Nodes;
using ListsDlg = Core.Forms.ListsDlg;
using OptionsDlg = Core.Forms.OptionsDlg;

namespace Scribbler.Forms
{
    public partial class ScribblerForm : RibbonForm, IProgressView
    {
        static ScribblerForm()
        {
        }

        #region Event Handlers

        /// <summary>
        /// Takes the focused row's data-source index rather than its visible row handle, so a
        /// sorted or filtered grid still maps to the right entry in the redundancy counter list.
        /// When GetItem yields no counter, the detail tree is cleared instead of keeping the
        /// previous occurrences. EnableExclusionButton runs after the rebinding, so it sees the new
        /// state.
        /// </summary>
        private void RedundanciesFocusedRowChanged()
        {
            try
            {
                if (LocalObject == null)
                {
                    return;
                }

                var i = gridView20.GetFocusedDataSourceRowIndex();
                var counter = LocalObject.DocScanner.RedundenciesCounterList.GetItem(i);
                if (counter != null)
                {
                    treeListRedundancies.DataSource = counter.ParagraphList;
                }
                else
                {
                    treeListRedundancies.DataSource = null;
                }

                EnableExclusionButton();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// A thin event adapter; ExcludeClick calls the parameterless overload directly to refresh
        /// the detail tree after a word is flushed.
        /// </summary>
        private void RedundanciesFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RedundanciesFocusedRowChanged();
        }

        /// <summary>
        /// Same lookup-and-bind pattern as the redundancies handler, pairing gridView17 with the
        /// scanner's acronyms list and treeListAcronyms.
        /// </summary>
        private void AcronymsFocusedRowChanged()
        {
            try
            {
                if (LocalObject == null)
                {
                    return;
                }

                var i = gridView17.GetFocusedDataSourceRowIndex();
                var counter = LocalObject.DocScanner.AcronymsList.GetItem(i);
                if (counter != null)
                {
                    treeListAcronyms.DataSource = counter.ParagraphList;
                }
                else
                {
                    treeListAcronyms.DataSource = null;
                }

                EnableExclusionButton();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void AcronymsFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            AcronymsFocusedRowChanged();
        }

        /// <summary>
        /// Same pattern, pairing gridView15 with the proper-nouns list and treeListNouns. The event
        /// adapter below has a different name from this method, which ExcludeClick calls for the
        /// ProperNouns category.
        /// </summary>
        private void NounsFocusedRowChanged()
        {
            try
            {
                if (LocalObject == null)
                {
                    return;
                }

                var i = gridView15.GetFocusedDataSourceRowIndex();
                var counter = LocalObject.DocScanner.ProperNounsList.GetItem(i);
                if (counter != null)
                {
                    treeListNouns.DataSource = counter.ParagraphList;
                }
                else
                {
                    treeListNouns.DataSource = null;
                }

                EnableExclusionButton();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void ProperNounsFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            NounsFocusedRowChanged();
        }

        /// <summary>
        /// Same pattern, pairing gridView12 with the tag counter list and treeListTags.
        /// </summary>
        private void TagsFocusedRowChanged()
        {
            try
            {
                if (LocalObject == null)
                {
                    return;
                }

                var i = gridView12.GetFocusedDataSourceRowIndex();
                var counter = LocalObject.DocScanner.TagCounterList.GetItem(i);
                if (counter != null)
                {
                    treeListTags.DataSource = counter.ParagraphList;
                }
                else
                {
                    treeListTags.DataSource = null;
                }

                EnableExclusionButton();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void TagsFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            TagsFocusedRowChanged();
        }

        /// <summary>
        /// Same pattern, pairing gridView3 with the adverb counter list and treeListAdverbs.
        /// </summary>
        private void AdverbsFocusedRowChanged()
        {
            try
            {
                if (LocalObject == null)
                {
                    return;
                }

                var i = gridView3.GetFocusedDataSourceRowIndex();
                var counter = LocalObject.DocScanner.AdverbCounterList.GetItem(i);
                if (counter != null)
                {
                    treeListAdverbs.DataSource = counter.ParagraphList;
                }
                else
                {
                    treeListAdverbs.DataSource = null;
                }

                EnableExclusionButton();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void AdverbsFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            AdverbsFocusedRowChanged();
        }

        /// <summary>
        /// Same pattern, pairing gridView4 with the monitored word list and treeListMonitored.
        /// </summary>
        private void MonitoredFocusedRowChanged()
        {
            try
            {
                if (LocalObject == null)
                {
                    return;
                }

                var i = gridView4.GetFocusedDataSourceRowIndex();
                var counter = LocalObject.DocScanner.MonitoredWordList.GetItem(i);
                if (counter != null)
                {
                    treeListMonitored.DataSource = counter.ParagraphList;
                }
                else
                {
                    treeListMonitored.DataSource = null;
                }

                EnableExclusionButton();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void MonitoredFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            MonitoredFocusedRowChanged();
        }

        /// <summary>
        /// Same pattern, pairing gridView7 with the homonym counter list and treeListMisused, so
        /// this "misused" view is backed by homonym results.
        /// </summary>
        private void MisusedFocusedRowChanged()
        {
            try
            {
                if (LocalObject == null)
                {
                    return;
                }

                var i = gridView7.GetFocusedDataSourceRowIndex();
                var counter = LocalObject.DocScanner.HomonymCounterList.GetItem(i);
                if (counter != null)
                {
                    treeListMisused.DataSource = counter.ParagraphList;
                }
                else
                {
                    treeListMisused.DataSource = null;
                }

                EnableExclusionButton();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void MisusedFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            MisusedFocusedRowChanged();
        }

        /// <summary>
        /// Differs from the counter-based handlers: it indexes SentenceLengths directly and binds
        /// the Sentences of the entry rather than a paragraph list.
        /// </summary>
        private void SentenceLengthFocusedRowChanged()
        {
            try
            {
                if (LocalObject == null)
                {
                    return;
                }

                var i = gridView8.GetFocusedDataSourceRowIndex();
                // The explicit bounds check replaces GetItem. When the index is out of range, for
                // example -1 with no focused row, the tree keeps whatever it showed before, unlike
                // the other handlers, which clear it.
                if (i >= 0 && i < LocalObject.DocScanner.SentenceLengths.Count)
                {
                    var sentenceLength = LocalObject.DocScanner.SentenceLengths[i];
                    if (sentenceLength != null)
                    {
                        treeListSentenceLength.DataSource = sentenceLength.Sentences;
                    }
                    else
                    {
                        treeListSentenceLength.DataSource = null;
                    }
                }

                EnableExclusionButton();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void SenLenFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            SentenceLengthFocusedRowChanged();
        }

        /// <summary>
        /// Same pattern as the counter-based handlers, pairing gridView14 with the sentence-starter
        /// counter list and treeListSenStart.
        /// </summary>
        private void SenStartFocusedRowChanged()
        {
            try
            {
                if (LocalObject == null)
                {
                    return;
                }

                var i = gridView14.GetFocusedDataSourceRowIndex();
                var counter = LocalObject.DocScanner.SentenceStarterCounterList.GetItem(i);
                if (counter != null)
                {
                    treeListSenStart.DataSource = counter.ParagraphList;
                }
                else
                {
                    treeListSenStart.DataSource = null;
                }

                EnableExclusionButton();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void SenStartFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            SenStartFocusedRowChanged();
        }

        /// <summary>
        /// Reads from the punctuation validator instead of the document scanner. The bound list is
        /// built by GetResultsList on the focused result.
        /// </summary>
        private void PunctuationFocusedRowChanged()
        {
            try
            {
                if (LocalObject == null)
                {
                    return;
                }

                var i = gridView9.GetFocusedDataSourceRowIndex();
                // Like the sentence-length handler, an index outside PunctuationResultsList leaves
                // the tree's current data in place rather than clearing it.
                if (i >= 0 && i < LocalObject.PuncValidator.PunctuationResultsList.Count)
                {
                    var punctuationResult = LocalObject.PuncValidator.PunctuationResultsList[i];
                    if (punctuationResult != null)
                    {
                        treeListPunctuation.DataSource = punctuationResult.GetResultsList();
                    }
                    else
                    {
                        treeListPunctuation.DataSource = null;
                    }
                }

                EnableExclusionButton();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void PunctuationFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            PunctuationFocusedRowChanged();
        }

        /// <summary>
        /// One handler shared by every detail tree. The record type behind a node depends on the
        /// tree: PunctuationObj for punctuation, Sentence for sentence length, and ParagraphInfo
        /// for all others. A new tree bound to another record type would fail the cast in the else
        /// branch, and the exception would only be logged.
        /// </summary>
        private void SmartEditFocusedResultChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            try
            {
                // Cleared first, so if no paragraph is resolved or tracking is off, no stale item
                // from an earlier selection stays active.
                ActiveSmartEditResultItem = null;
                var tl = sender as TreeList;
                DevExpressParagraph para = null;
                if (tl == treeListPunctuation)
                {
                    var pun = (PunctuationObj) (tl.GetDataRecordByNode(e.Node));
                    if (pun != null)
                    {
                        para = pun.Paragraph as DevExpressParagraph;
                    }

                }
                else if (tl == treeListSentenceLength)
                {
                    var sl = (Sentence) (tl.GetDataRecordByNode(e.Node));
                    if (sl != null)
                    {
                        para = sl.Paragraph as DevExpressParagraph;
                    }
                }
                else
                {
                    var p = (ParagraphInfo) (tl.GetDataRecordByNode(e.Node));
                    if (p != null)
                    {
                        para = p.Paragraph as DevExpressParagraph;
                    }
                }

                // The outline only follows the selection when the TrackScene setting is on, but
                // the buttons below are refreshed either way.
                if (para != null && Settings.TrackScene)
                {
                    ActiveSmartEditResultItem = para.DataItem as TreeItemViewModel;
                    var tree = GetTreeForItem(ActiveSmartEditResultItem);

                    GoToTreeItem(ActiveSmartEditResultItem, false, false);
                    
                    // The item's position in the tree's model list is used as the node ID. This
                    // relies on the outline tree assigning IDs in the same order as its model
                    // list.
                    var index = GetModelForTree(tree).IndexOf(ActiveSmartEditResultItem); 
                    var n = tree.FindNodeByID(index);
                    // Every ancestor is expanded before MakeNodeVisible, because a node under a
                    // collapsed parent cannot be scrolled into view.
                    var parentNode = n.ParentNode;
                    while (parentNode != null)
                    {
                        parentNode.Expand();
                        parentNode = parentNode.ParentNode;
                    }
                    tree.MakeNodeVisible(n);

                    tree.Refresh();
                }
                
                EnableNextPrevious();
                EnableExclusionButton();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        #endregion
        #region Moving back and forth through results.

        /// <summary>
        /// Steps from the current category to the next one (or the previous one when next is false)
        /// with GetNextResultsType. It keeps stepping until it finds a category with results or
        /// receives None. For example, if ActiveResults is Adverbs, the following category has an
        /// empty list and the one after it has three items, the third category opens.
        /// </summary>
        private void MoveToResultsClick(bool next)
        {
            if (LocalObject == null)
            {
                return;
            }

            DataList data = null;
            var start = ActiveResults;
            start = GetNextResultsType(start, next);

            while (start != SmartEditScans.None)
            {
                // Most categories report their results through GetDataList. A null there is
                // treated as "look elsewhere" only for Punctuation and SentenceLength, which keep
                // separate lists. Any other category that returns null is skipped.
                data = LocalObject.DocScanner.GetDataList(start);
                if (data != null && data.Count > 0)
                {
                    break;
                }
                if (data == null)
                {
                    if (start == SmartEditScans.Punctuation)
                    {
                        if (LocalObject.PuncValidator.PunctuationResultsList.Count > 0)
                        {
                            break;
                        }
                    }
                    else if (start == SmartEditScans.SentenceLength)
                    {
                        if (LocalObject.DocScanner.SentenceLengths.Count > 0)
                        {
                            break;
                        }
                    }
                }

                start = GetNextResultsType(start, next);
            }

            // ActiveResults is assigned before SetComboResult and OpenResultsPage, so both act on
            // the newly found category. Reaching None means no later category in that direction
            // has results.
            if (start != SmartEditScans.None)
            {
                ActiveResults = start;
                SetComboResult();
                OpenResultsPage();
            }
            else
            {
                XtraMessageBox.Show("No more results to see", "SmartEdit Message");
            }
        }

        /// <summary>
        /// false steps backwards through the categories. The null check repeats the one in
        /// MoveToResultsClick, so nothing runs with no document loaded.
        /// </summary>
        private void leftResultsClick(object sender, EventArgs e)
        {
            try
            {
                if (LocalObject == null)
                {
                    return;
                }

                MoveToResultsClick(false);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
        }

        /// <summary>
        /// true steps forwards through the categories.
        /// </summary>
        private void rightResultsClick(object sender, EventArgs e)
        {
            try
            {
                if (LocalObject == null)
                {
                    return;
                }

                MoveToResultsClick(true);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
        }
        #endregion

        #region Smartedit Toolbar Functions
        /// <summary>
        /// Excludes the word of the focused counter. The word goes onto the project exclusion list
        /// under the active category, the counter is removed from the scanner results, and the
        /// category's focused-row handler re-runs so the detail tree matches the row that now has
        /// focus.
        /// </summary>
        public void ExcludeClick()
        {
            try
            {
                if (LocalObject == null)
                {
                    return;
                }

                var gridView = GetFocusedGridForExclusion();

                // Requires a grid with rows and a selection. Without one, for example an empty
                // result set, the click does nothing.
                if (gridView != null && gridView.RowCount > 0 && gridView.SelectedRowsCount > 0)
                {
                    var i = gridView.GetFocusedDataSourceRowIndex();
                    // Only grids bound to a List<CountStruct> are handled; the as-cast gives null
                    // for any other data source, and nothing happens.
                    var counters = gridView.DataSource as List<CountStruct>;
                    if (counters != null)
                    {
                        var counter = counters[i];
                        try
                        {

                            // BeginUpdate and EndUpdate bracket the change so the grid redraws
                            // once. EndUpdate sits in finally, so the grid is unlocked even if the
                            // flush throws.
                            gridView.GridControl.BeginUpdate();

                            ProjFiles.AddToExclusionList(counter.Word1, ActiveResults, null);
                            // counters is passed by ref, so FlushFromResults can replace the list
                            // that the local holds.
                            LocalObject.DocScanner.FlushFromResults(counter, ref counters);

                            // Categories without a branch here, such as Punctuation and
                            // SentenceLength, get no refresh of their detail tree after an
                            // exclusion.
                            if (ActiveResults == SmartEditScans.Adverbs)
                            {
                                AdverbsFocusedRowChanged();
                            }
                            else if (ActiveResults == SmartEditScans.Phrases)
                            {
                                PhrasesFocusedRowChanged();
                            }
                            else if (ActiveResults == SmartEditScans.Words)
                            {
                                WordFocusedRowChanged();
                            }
                            else if (ActiveResults == SmartEditScans.ProperNouns)
                            {
                                NounsFocusedRowChanged();
                            }
                            else if (ActiveResults == SmartEditScans.Acronyms)
                            {
                                AcronymsFocusedRowChanged();
                            }
                            else if (ActiveResults == SmartEditScans.Tags)
                            {
                                TagsFocusedRowChanged();
                            }
                            else if (ActiveResults == SmartEditScans.SentenceStarter)
                            {
                                SenStartFocusedRowChanged();
                            }
                            else if (ActiveResults == SmartEditScans.Monitered)
                            {
                                MonitoredFocusedRowChanged();
                            }
                            else if (ActiveResults == SmartEditScans.Redundancies)
                            {
                                RedundanciesFocusedRowChanged();
                            }
                            else if (ActiveResults == SmartEditScans.Homonym)
                            {
                                MisusedFocusedRowChanged();
                            }
                            else if (ActiveResults == SmartEditScans.Cliches)
                            {
                                ClichesFocusedRowChanged();
                            }
                            else if (ActiveResults == SmartEditScans.Profanity)
                            {
                                ProfanityFocusedRowChanged();
                            }
                            else if (ActiveResults == SmartEditScans.Foreign)
                            {
                                ForeignFocusedRowChanged();
                            }
                        }
                        finally
                        {
                            gridView.GridControl.EndUpdate();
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
        /// Moves the selection to the sibling after the first selected node. It reads the paragraph
        /// and text fragment from that node's record and passes them to DoListParagraphFind to
        /// locate the text in the editor. On the last sibling NextNode is null, so nothing moves,
        /// but the button states are still refreshed.
        /// </summary>
        public void NextClick()
        {
            try
            {
                if (LocalObject == null)
                {
                    return;
                }

                var tree = GetActiveTree();
                if (tree != null && tree.Selection.Count > 0)
                {
                    var n = tree.Selection[0].NextNode;
                    if (n != null)
                    {
                        ISmartParagraph para = null;
                        var frag = string.Empty;
                        // The record type depends on the tree, as in
                        // SmartEditFocusedResultChanged. The fragment searched for is the whole
                        // sentence for sentence-length and punctuation results, and the stored
                        // Fragment otherwise.
                        if (tree == treeListSentenceLength)
                        {
                            var sl = (Sentence)(tree.GetDataRecordByNode(n));
                            if (sl != null)
                            {
                                para = sl.Paragraph;
                                frag = sl.TheSentence;
                            }
                        }
                        else if (tree == treeListPunctuation)
                        {
                            var pun = (PunctuationObj)(tree.GetDataRecordByNode(n));
                            if (pun != null)
                            {
                                para = pun.Paragraph;
                                frag = pun.Sentence.TheSentence;
                            }
                        }
                        else
                        {
                            var pi = (ParagraphInfo)(tree.GetDataRecordByNode(n));
                            if (pi != null)
                            {
                                para = pi.Paragraph;
                                frag = pi.Fragment;
                            }
                        }

                        // The node is selected only when a paragraph was resolved, so a record
                        // without one leaves the selection where it was.
                        if (para != null)
                        {
                            n.Selected = true;
                            DoListParagraphFind(para, frag);
                        }
                    }

                    EnableNextPrevious();
                }


            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Mirror of NextClick using PrevNode. On the first sibling nothing moves, and only the
        /// button states are refreshed.
        /// </summary>
        public void PreviousClick()
        {
            try
            {
                if (LocalObject == null)
                {
                    return;
                }

                var tree = GetActiveTree();
                if (tree != null && tree.Selection.Count > 0)
                {
                    var n = tree.Selection[0].PrevNode;
                    if (n != null)
                    {
                        ISmartParagraph para = null;
                        var frag = string.Empty;
                        if (tree == treeListSentenceLength)
                        {
                            var sl = (Sentence)(tree.GetDataRecordByNode(n));
                            if (sl != null)
                            {
                                para = sl.Paragraph;
                                frag = sl.TheSentence;
                            }
                        }
                        else if (tree == treeListPunctuation)
                        {
                            var pun = (PunctuationObj)(tree.GetDataRecordByNode(n));
                            if (pun != null)
                            {
                                para = pun.Paragraph;
                                frag = pun.Sentence.TheSentence;
                            }
                        }
                        else
                        {
                            var pi = (ParagraphInfo)(tree.GetDataRecordByNode(n));
                            if (pi != null)
                            {
                                para = pi.Paragraph;
                                frag = pi.Fragment;
                            }
                        }

                        if (para != null)
                        {
                            n.Selected = true;
                            DoListParagraphFind(para, frag);
                        }
                    }

                    EnableNextPrevious();
                }


            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Ribbon event adapter. The public overload already catches and logs, so this outer catch
        /// only sees failures outside that method's own try.
        /// </summary>
        private void PreviousClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                PreviousClick();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Ribbon event adapter for NextClick.
        /// </summary>
        private void NextClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                NextClick();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Ribbon event adapter for ExcludeClick.
        /// </summary>
        private void ExcludeClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                ExcludeClick();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        #endregion
        #region Dialog stuff

        /// <summary>
        /// Project files are loaded before the dialog is built, so it edits the current lists. A
        /// form shown with ShowDialog is not disposed when it closes, which is why Dispose is
        /// called afterwards.
        /// </summary>
        private void MonitoredDlgClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                LoadProjectFiles();
                var dlg = new ListsDlg(ProjFiles, null);
                dlg.ShowDialog();
                dlg.Dispose();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
        }

        /// <summary>
        /// Case rules on the lists are reapplied only when the dialog was confirmed with OK and
        /// reports a case change. Cancelling skips that step.
        /// </summary>
        private void ExclusionDlgClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                LoadProjectFiles();
                var dlg = new ExcludeDlg(ProjFiles, GetSettings(), null);
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    if (dlg.CaseChange)
                    {
                        ProjFiles.SetCaseForNecessaryLists();
                    }

                }
                dlg.Dispose();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            

        }

        /// <summary>
        /// The two paragraph-position flags are captured before the dialog opens. After OK, a
        /// column's visibility is only touched when its flag actually changed. The comparison
        /// relies on OptionsDlg writing into the same Settings instance.
        /// </summary>
        private void smartEditSettingsClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Called for its side effect before Settings is read; the return value is not
                // used.
                GetSettings();
                var holdWord = Settings.ShowWordParagraphPosition;
                var holdPhrase = Settings.ShowPhraseParagraphPosition;

                var dlg = new OptionsDlg(Settings);
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    Settings.SaveSettings();
                    if (holdWord != Settings.ShowWordParagraphPosition)
                    {
                        treeListColumn22.Visible = Settings.ShowWordParagraphPosition;
                    }

                    if (holdPhrase != Settings.ShowPhraseParagraphPosition)
                    {
                        treeListColumn23.Visible = Settings.ShowPhraseParagraphPosition;
                    }
                }
                dlg.Dispose();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
        }

        /// <summary>
        /// The pen colour depends on the current skin: one grey for the skin named in the
        /// comparison, a lighter grey for every other skin.
        /// </summary>
        private void smartEditSplitContainerPaint(object sender, PaintEventArgs e)
        {
            try
            {
                // For some reason a extra pixelworth of moreinfo gets shown sometimes.  This will cover it up.
                var newPen = new Pen(UserLookAndFeel.Default.SkinName == "Office 2016 Black" ? Color.FromArgb(106, 106, 106) : Color.FromArgb(171, 171, 171));
                // A GDI+ outline with height 1 covers two pixel rows, y and y+1. It spans the full
                // clip width plus one pixel, starting at the top edge of the area being repainted.
                e.Graphics.DrawRectangle(newPen, new Rectangle(e.ClipRectangle.X, e.ClipRectangle.Y, e.ClipRectangle.Width, 1));
                newPen.Dispose();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, false);
            }
        }

        #endregion

        #region SmartEdit Dialogs Stuff

        /// <summary>
        /// Opens the purchase page; the second argument is passed through to GeneralHelper.OpenUrl
        /// unchanged.
        /// </summary>
        private void SmartEditBuyClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                GeneralHelper.OpenUrl("https://www.writing-assistant.example/Home/Buy/", true);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// After the license dialog closes, a valid license switches the ribbon from the trial
        /// items to the full SmartEdit page. An invalid one leaves the ribbon unchanged.
        /// </summary>
        private void SmartEditLicenseClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var lDlg = new License();
                lDlg.ShowDialog();
                if (UserHelper.ValidLicense)
                {
                    ribbonPageSmartEdit.Visible = true;
                    smartEditTrialRibbon.Visible = false;
                    smartEditTrialGroup.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// This and the following knowledge-base handlers each open one fixed help page; this one
        /// opens the same page as WhatIsSmartEditClick.
        /// </summary>
        private void kbSmartEdit1Click(object sender, ItemClickEventArgs e)
        {
            try
            {
                GeneralHelper.OpenUrl("https://www.writing-assistant.example/Manual/Page/WhatIsSmartEdit/", true);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void kbSmartEdit2Click(object sender, ItemClickEventArgs e)
        {
            try
            {
                GeneralHelper.OpenUrl("https://www.writing-assistant.example/Manual/Page/GetStartedInAtomicScribbler/", true);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void kbSmartEdit3Click(object sender, ItemClickEventArgs e)
        {
            try
            {
                GeneralHelper.OpenUrl("https://www.writing-assistant.example/Manual/Page/OverviewInAtomicScribbler/", true);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void kbSmartEdit4Click(object sender, ItemClickEventArgs e)
        {
            try
            {
                GeneralHelper.OpenUrl("https://www.writing-assistant.example/Manual/Page/PunctuationInAtomicScribbler/", true);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void SmartEditKnowledgeBaseClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                GeneralHelper.OpenUrl("https://www.writing-assistant.example/Manual/?app=atomic", true);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void WhatIsSmartEditClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                GeneralHelper.OpenUrl("https://www.writing-assistant.example/Manual/Page/WhatIsSmartEdit/", true);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        #endregion
        /// <summary>
        /// The EULA read error is checked before success, so a failed read shows an error and
        /// changes nothing. On success, a trial is set up, FreeApp is cleared, the SmartEdit ribbon
        /// page is shown and selected, and the install button is hidden for good.
        /// </summary>
        private void InstallSmartEditClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var dlg = new InstallSmartEditDlg();
                dlg.ShowDialog();
                if (dlg.LicenseFileError)
                {
                    XtraMessageBox.Show("Unable to install. There was a problem reading the SmartEdit EULA.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (dlg.InstalledSuccessfully)
                {
                    UserHelper.SetupNewTrial();
                    Config.FreeApp = false;
                    ribbonPageSmartEdit.Visible = true;
                    smartEditTrialRibbon.Visible = false;
                    ribbonControl1.SelectedPage = ribbonPageSmartEdit;
                    smartEditInstallBtn.Visibility = BarItemVisibility.Never;
                    XtraMessageBox.Show("Your 10 day trial of SmartEdit has been installed and activated.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// License validity is captured before the dialog opens. The trial group is hidden only
        /// when the dialog turned an invalid license into a valid one.
        /// </summary>
        private void ShowAboutSmartEditDialog()
        {
            try
            {
                var updateRibbon = UserHelper.ValidLicense;
                var aDlg = new AboutSmartEdit();
                aDlg.ShowDialog();
                if (!updateRibbon && UserHelper.ValidLicense)
                {
                    smartEditTrialGroup.Visible = false;
                }
            }
            catch (Exception ex)
            {
                // Puts the cursor back to the default so a failure doesn't leave a changed cursor
                // showing.
                Cursor.Current = Cursors.Default;
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Menu adapter. ShowAboutSmartEditDialog already catches and logs its own exceptions, so
        /// no try is needed here.
        /// </summary>
        private void AboutSmartEditClick(object sender, ItemClickEventArgs e)
        {
            ShowAboutSmartEditDialog();
        }
    }
}
