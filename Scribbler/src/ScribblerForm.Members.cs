/*
 * Runs SmartEdit checks and drives the results panel. RunSingleChecks loads each chosen scene's
 * RTF into a document server, collects the paragraphs and scans them into a ScanObject, which is
 * kept as LocalObject. ResultsOrder maps each scan type to a results tab page and a combo box
 * position, so ActiveResults decides which page, grid and tree the helpers search. After a
 * successful scan, the combo, the grid's data source and the navigation and exclusion buttons are
 * refreshed from LocalObject and ActiveResults. While LocalObject is null, those buttons stay
 * disabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AtomicBiz.View_Models;
using AtomicService.Interface;
using Core.Common;
using Core.Common.Settings;
using Core.Engine;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraRichEdit;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList;
using Scribbler.Code;
using Scribbler.Code.Common;
using Scribbler.Code.Notes;

namespace Scribbler.Forms
{
    public partial class ScribblerForm
    {
        /// <summary>
        /// Position i is both the tab index in xtraTabControlResults and the comboBoxResults index,
        /// so reordering or inserting an entry means the tab pages and combo items must move with
        /// it. None is not listed, so it maps to index -1.
        /// </summary>
        private static readonly SmartEditScans[] ResultsOrder =
        {
            SmartEditScans.Words, SmartEditScans.Phrases, SmartEditScans.Adverbs, SmartEditScans.Monitered, SmartEditScans.Redundancies,
            SmartEditScans.Punctuation, SmartEditScans.Homonym, SmartEditScans.Cliches, SmartEditScans.SentenceStarter, SmartEditScans.SentenceLength,
            SmartEditScans.Tags, SmartEditScans.ProperNouns, SmartEditScans.Acronyms, SmartEditScans.Profanity, SmartEditScans.Foreign
        };

        private readonly IBookService _bookService;
        private readonly ISettingsService _settingsService;
        private readonly string _atomicFile;
        private ScribblerViewModel _viewModel;
        private RichEditPages _wpPages;
        private NotePanels _notePanels;
        private DocumentPage _activePage;
        private TreeItemViewModel _activeItem;
        private StartPageRecentList _recentListStartPage;
        private TreeListViewState _docsTreeViewState, _fragsTreeViewState, _researchTreeViewState;
        private List<SearchItemViewModel> _documentSearchResults, _fragmentsSearchResults, _researchSearchResults;
        private IList<DailyStatsViewModel> _DailyStats;
        private XtraTabPage _tabDragPage, _tabDragPreviousPage;
        private System.Drawing.Font _rootNodeFont;
        private bool _stopSearch, _AddingItem, _appLoading, _fileLoading, _byPassCloseEvents, _nagClose, _projectAlreadyOpen;
        private bool _firstOpenDocument, _firstOpenFragments, _firstOpenResearch, _leftSectionClosedOnStart;

        internal IBookService BookService => _bookService;

        internal void RedrawRecentList() => RedrawRecentStartPageList();

        private EngineSettings Settings { get; set; }

        /// <summary>
        /// Holds the last completed scan and stays null until RunSingleChecks succeeds. Every
        /// enabling helper tests it.
        /// </summary>
        private ScanObject LocalObject { get; set; }

        private ProjectFiles ProjFiles { get; set; }

        /// <summary>
        /// None means no results type is selected, and ActiveResultsPage gives null for it.
        /// </summary>
        private SmartEditScans ActiveResults { get; set; } = SmartEditScans.None;

        private TreeItemViewModel ActiveSmartEditResultItem { get; set; }

        /// <summary>
        /// Non-null only while RunSingleChecks is reading scenes; the finally block there sets it
        /// back to null.
        /// </summary>
        private SmartEditProgressDlg ProgressDlg { get; set; }

        private int NoteOpening { get; set; }

        private XtraTabPage ActiveResultsPage
        {
            get
            {
                // For example, Adverbs gives i = 2 and the third tab page, while None or any type
                // outside ResultsOrder gives -1 and null.
                var i = Array.IndexOf(ResultsOrder, ActiveResults);
                return i < 0 ? null : xtraTabControlResults.TabPages[i];
            }
        }

        /// <summary>
        /// Depth-first search. It returns the control itself if it is a T; otherwise it recurses
        /// through the child controls in order and stops at the first match, because Select is lazy
        /// and FirstOrDefault ends the walk. A null control yields null.
        /// </summary>
        private static T Find<T>(Control control) where T : Control
        {
            return control as T ?? control?.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);
        }

        private EngineSettings GetSettings()
        {
            // Loads EngineSettings on the first call and caches it in Settings, so later calls
            // return the same instance.
            return Settings ?? (Settings = EngineSettings.Load());
        }

        private TreeList GetActiveTree() => Find<TreeList>(ActiveResultsPage);

        /// <summary>
        /// If the grid's MainView is not a GridView, the cast gives null, just as a page without a
        /// grid does.
        /// </summary>
        private GridView GetCurrentMasterResultGrid() => Find<GridControl>(ActiveResultsPage)?.MainView as GridView;

        private GridView GetFocusedGridForExclusion()
        {
            // Punctuation and SentenceLength give null here, so EnableExclusionButton keeps the
            // button off for those two types.
            return ActiveResults == SmartEditScans.Punctuation || ActiveResults == SmartEditScans.SentenceLength ? null : GetCurrentMasterResultGrid();
        }

        private void RefreshTreeDataSource()
        {
            GetActiveTree()?.RefreshDataSource();
        }

        private SmartEditScans GetNextResultsType(SmartEditScans start, bool next)
        {
            // Nothing wraps around: from Words with next=false, i = -1, and from Foreign with
            // next=true, i = 15 = Length; both return None. A start not in the array makes IndexOf
            // return -1, so next=true gives Words.
            var i = Array.IndexOf(ResultsOrder, start) + (next ? 1 : -1);
            return i >= 0 && i < ResultsOrder.Length ? ResultsOrder[i] : SmartEditScans.None;
        }

        private void SetComboResult()
        {
            // If ActiveResults is None, the index is -1, which clears the combo selection.
            comboBoxResults.SelectedIndex = Array.IndexOf(ResultsOrder, ActiveResults);
        }

        private void EnableExclusionButton(bool enable = true)
        {
            var grid = GetFocusedGridForExclusion();
            // Enabled only when the caller allows it, a scan exists, the active type has an
            // exclusion grid and that grid shows at least one row.
            smartEditExclusionBtn.Enabled = enable && LocalObject != null && grid != null && grid.RowCount > 0;
        }

        private void EnableNextPrevious(bool next = true, bool previous = true)
        {
            // With no scan, the node stays null, so both buttons turn off regardless of what next
            // and previous request.
            var node = LocalObject == null ? null : GetActiveTree()?.FocusedNode;
            smartEditNextResultBtn.Enabled = next && node?.NextNode != null;
            smartEditPreviousResultBtn.Enabled = previous && node?.PrevNode != null;
        }

        private void EnableNextPreviousButtons()
        {
            // The results-type arrows depend only on a scan existing; the per-result arrows get
            // their state from EnableNextPrevious.
            previousResultsButton.Enabled = LocalObject != null;
            nextResultsButton.Enabled = LocalObject != null;
            EnableNextPrevious();
        }

        private static System.Collections.IList ResultsFor(ScanObject scan, SmartEditScans type)
        {
            // The scanner's GetDataList is tried first. When it gives null, Punctuation falls back
            // to the punctuation validator's list and every other type falls back to the sentence
            // length list.
            return (System.Collections.IList)scan.DocScanner.GetDataList(type) ?? (type == SmartEditScans.Punctuation
                ? (System.Collections.IList)scan.PuncValidator.PunctuationResultsList : scan.DocScanner.SentenceLengths);
        }

        private void OpenResultsPage()
        {
            var grid = Find<GridControl>(ActiveResultsPage);
            // A page without a grid, including the null page for None, is neither bound nor made
            // visible.
            if (grid == null)
            {
                return;
            }
            if (LocalObject != null)
            {
                // Before any scan, the grid keeps whatever data source it had, but the page is
                // still shown.
                grid.DataSource = ResultsFor(LocalObject, ActiveResults);
            }
            SetVisibleResultsTab(ActiveResultsPage);
        }

        public void RunSingleChecks(List<SmartEditScans> types)
        {
            // None entries are dropped first, so they neither count toward the empty check below
            // nor reach the scanner.
            types = types.Where(t => t != SmartEditScans.None).ToList();
            // The permission check runs before any scenes are gathered. On failure, only
            // UserHelper's message is shown.
            if (!UserHelper.CanRunSmartEdit(out var message))
            {
                XtraMessageBox.Show(message, "SmartEdit", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            var scenes = GetScenesToScan();
            if (types.Count == 0 || scenes == null || scenes.Count == 0)
            {
                // One message covers an empty type list, a null scene list and an empty scene
                // list; the wording depends only on Scope.
                XtraMessageBox.Show(Scope == SmartEditScope.Scene ? "Open a scene to check it." : "There are no scenes to check.", "SmartEdit", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Saving and loading project files both happen before any scene file is read and
            // before Scan receives ProjFiles.
            PerformSave();
            LoadProjectFiles();
            var scan = new ScanObject();
            var paragraphs = new List<ISmartParagraph>();
            // The dialog is sized to the scene count, and UpdateProgress is called once per scene
            // to match.
            ProgressDlg = new SmartEditProgressDlg(scenes.Count);
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                ProgressDlg.Show(this);
                SetUpNewSection();
                foreach (var scene in scenes)
                {
                    var server = new RichEditDocumentServer();
                    var file = _bookService.GetFileName(scene);
                    // A scene whose file is missing still adds whatever paragraphs an empty
                    // document gives, and still advances the progress.
                    if (File.Exists(file))
                    {
                        server.LoadDocument(file, DevExpress.XtraRichEdit.DocumentFormat.Rtf);
                    }
                    paragraphs.AddRange(DevExpressParagraph.FromDocument(server.Document, scene));
                    UpdateProgress();
                }
                SectionFinished();
                // When Scan reports failure, the method returns after the finally block runs,
                // leaving LocalObject and the results panel as they were.
                if (!scan.Scan(paragraphs, types, ProjFiles))
                {
                    return;
                }
            }
            finally
            {
                // The finally block runs on the early return and on exceptions, so the dialog
                // closes and the cursor resets in every case.
                ProgressDlg.Close();
                ProgressDlg = null;
                Cursor.Current = Cursors.Default;
            }
            LocalObject = scan;
            // Picks the first requested type, in the caller's order, that has any results. For
            // example, with types [Adverbs, Cliches] and only Cliches non-empty, Cliches becomes
            // active.
            ActiveResults = types.FirstOrDefault(t => ResultsFor(scan, t).Count > 0);
            // If no type matched, the first requested type is used, so the panel opens on it even
            // when it is empty. types[0] exists because the count was checked above.
            ActiveResults = ActiveResults == SmartEditScans.None ? types[0] : ActiveResults;
            ShowSmartEditSection(true);
            SetComboResult();
            OpenResultsPage();
            // The buttons are updated after OpenResultsPage binds the new data source, so the row
            // and node checks see the new results.
            EnableNextPreviousButtons();
            EnableExclusionButton();
        }
    }
}
