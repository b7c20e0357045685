/*
 * Runs the main editing window for one project, from loading and checking the project through to
 * saving its state on close. AppLoad first sets which smart-edit ribbon items show from the
 * license state. It then stops with a message if the project is locked, cannot be opened, fails
 * its version check or yields no view model. Otherwise it loads app and project settings, binds
 * the three trees, restores the window geometry, reopens the documents and notes that were open
 * before, and configures both spell checkers. FormClosingEv saves the work and writes the matching
 * state back into the same settings for the next load. The flags _byPassCloseEvents,
 * _projectAlreadyOpen and _nagClose connect load's early exits to the closing handler, which uses
 * them to skip saving or persisting.
 */
using System;
using System.Drawing;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.LookAndFeel;
using System.Media;
using AtomicService.Interface;
using AtomicBiz;
using AtomicBiz.View_Models;
using System.Linq;
using System.Globalization;
using Core.Common;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraRichEdit;
using DevExpress.XtraSpellChecker;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Microsoft.Win32;
using AtomicService;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors.Repository;
using Scribbler.Code;
using Scribbler.Code.Common;
using Scribbler.Code.Interfaces;
using Scribbler.Code.Notes;

namespace Scribbler.Forms
{
    public partial class ScribblerForm : DevExpress.XtraBars.Ribbon.RibbonForm, IProgressView
    {
        /// <summary>
        /// Starts as Scene. AppLoad replaces it only when Settings.Scope parses as a SmartEditScope
        /// name, ignoring case; on a parse failure it keeps this value.
        /// </summary>
        private SmartEditScope Scope = SmartEditScope.Scene;
        /// <summary>
        /// Re-evaluated on every read from the current skin name, so it reflects the SetSkinStyle
        /// call made in AppLoad.
        /// </summary>
        private bool DarkTheme => UserLookAndFeel.Default.SkinName == "Office 2016 Black";
        private Point _tabDragPt = Point.Empty;

        /// <summary>
        /// Only stores the services and the project path. Nothing is opened here; AppLoad reads
        /// these fields when the form loads.
        /// </summary>
        public ScribblerForm(IBookService bookService, ISettingsService settingsService, string book)
        {
            InitializeComponent();
            _bookService = bookService;
            _settingsService = settingsService;
            _atomicFile = book;
            Config.AppplicationType = AppType.AtomicScribbler;
        }

        /// <summary>
        /// Every failure path below shows a message, calls Close and returns before the timers are
        /// enabled. All of them except the locked-project path set _byPassCloseEvents, so
        /// FormClosingEv skips PerformSave and all persistence. The locked path sets
        /// _projectAlreadyOpen instead, which still keeps FormClosingEv from writing settings,
        /// backing up or calling DeleteLockFile.
        /// </summary>
        private void AppLoad(object sender, EventArgs e)
        {
            // Stays set while loading and is cleared just before DoEnable at the very end of a
            // successful load.
            _appLoading = true;
            UserHelper.ValidateLicense();

            // There are three license states. A valid license shows the smart-edit page and hides
            // both trial items. An invalid license with a trial started shows the page plus the
            // trial group. No trial at all hides the page, shows the trial ribbon and sets
            // Config.FreeApp.
            if (!UserHelper.ValidLicense)
            {
                if (UserHelper.TrialStarted)
                {
                    ribbonPageSmartEdit.Visible = true;
                    smartEditTrialRibbon.Visible = false;
                    smartEditTrialGroup.Visible = true;

                    _ = UserHelper.TrialOver;
                }
                else
                {
                    ribbonPageSmartEdit.Visible = false;
                    smartEditTrialRibbon.Visible = true;
                    Config.FreeApp = true;
                }
            }
            else
            {
                ribbonPageSmartEdit.Visible = true;
                smartEditTrialRibbon.Visible = false;
                smartEditTrialGroup.Visible = false;
            }

            // The lock check comes before OpenBook, so a project reported as locked is never
            // opened by this instance.
            if (_bookService.IsBookLocked(_atomicFile, true))
            {
                Logger.Log($"Book locked: {_atomicFile}", Logtype.Error);
                _projectAlreadyOpen = true;
                XtraMessageBox.Show("This project is already open.", "Information", MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                Close();
                return;
            }

            if (!_bookService.OpenBook(_atomicFile))
            {
                Logger.Log($"Unable to open project - {_atomicFile}", Logtype.Error);
                XtraMessageBox.Show("Unable to open project.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _byPassCloseEvents = true;
                Close();
                return;
            }

            SetUpDarkSkin(true);

            // Only four statuses are handled. Three of them abort loading, and MajorVersionUpdated
            // only informs the user and continues. Any other status continues without a message.
            var versionStatus = _bookService.DoBookVersionCheckAndUpdate(_atomicFile);

            if (versionStatus == VersionStatus.DbMajorVersionHigherThanSoftware)
            {
                var dbBookVersion = _bookService.GetDbBookVersion();
                var msg = $"This is a version {dbBookVersion} project. You are running version 4.3 of Atomic Scribbler. You need to upgrade Atomic Scribbler on this PC before opening this project";
                Logger.Log(msg, Logtype.Error);
                XtraMessageBox.Show(msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _byPassCloseEvents = true;
                Close();
                return;
            }

            if (versionStatus == VersionStatus.UnknownError)
            {
                _bookService.GetDbBookVersion();
                var msg = "There was a problem upgrading the project to version 4.3. Contact Atomic Scribbler support for assistance.";
                Logger.Log(msg, Logtype.Error);
                XtraMessageBox.Show(msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _byPassCloseEvents = true;
                Close();
                return;
            }

            if (versionStatus == VersionStatus.MajorVersionUpdateFailed)
            {
                var msg = "Unable to update project to version 4.3.";
                Logger.Log(msg, Logtype.Error);
                XtraMessageBox.Show(msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _byPassCloseEvents = true;
                Close();
                return;
            }

            if (versionStatus == VersionStatus.MajorVersionUpdated)
            {
                XtraMessageBox.Show("This project has been upgraded to Atomic Scribbler version 4.3.", "Information",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            var appsettings = _settingsService.LoadAppSettings();
            var projectSettings = _settingsService.LoadProjectSettings();

            // The skin is chosen from app settings here; DarkTheme is derived from it afterwards.
            if (appsettings.DarkTheme)
            {
                UserLookAndFeel.Default.SetSkinStyle("Office 2016 Black");
                SetUpDarkSkin(true);
            }
            else
            {
                UserLookAndFeel.Default.SetSkinStyle("Office 2013");
            }

            // Both spell checkers start as OnDemand. They are switched to the project's
            // as-you-type choice later inside the try block.
            _viewModel = _bookService.GetProjectData();
            spellChecker1.SpellCheckMode = SpellCheckMode.OnDemand;
            spellCheckerNotes.SpellCheckMode = SpellCheckMode.OnDemand;

            if (_viewModel == null)
            {
                Logger.Log("The project cannot be opened.", Logtype.Error);
                XtraMessageBox.Show("The project cannot be opened.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _byPassCloseEvents = true;
                Close();
                return;
            }

            // The left and right tab controls have no visible headers, so their pages are switched
            // only by code.
            xtraTabControlLeft.ShowTabHeader = DefaultBoolean.False;
            xtraTabControlRight.ShowTabHeader = DefaultBoolean.False;
            WordProcessorHelper.ForceAutoCorrectFileCopy(true);

            // Each tree is bound to its own list in the view model. The same three lists are
            // searched by ID when the saved open items and notes are restored below.
            treeListManuscript.DataSource = _viewModel.ContentTree;
            treeListFragments.DataSource = _viewModel.FragmentsTree;
            treeListResearch.DataSource = _viewModel.ResearchTree;

            xtraTabControlLeft.SelectedTabPage = xtraTabPage1;

            _leftSectionClosedOnStart = !projectSettings.LeftSectionOpen;

            // The right section is shown only if it was open and there is at least one note to
            // show. FormClosingEv saves RightSectionOpen with the same rule, so an empty right
            // panel is never restored open.
            var showRightSection = projectSettings.RightSectionOpen && projectSettings.OpenNotes.Any();

            leftSectionBtn.Down = projectSettings.LeftSectionOpen;
            rightSectionBtn.Down = showRightSection;

            panelControlLeft.Visible = projectSettings.LeftSectionOpen;
            splitterControl1.Visible = projectSettings.LeftSectionOpen;
            panelControlRight.Visible = showRightSection;
            splitterControl2.Visible = showRightSection;

            // A saved width of 0 means no width was stored, so the panel keeps the width it
            // already has.
            if (projectSettings.LeftSectionWidth != 0)
            {
                panelControlLeft.Width = projectSettings.LeftSectionWidth;
            }

            if (projectSettings.RightSectionWidth != 0)
            {
                panelControlRight.Width = projectSettings.RightSectionWidth;
            }

            DoExpandForTree(treeListManuscript);
            treeListManuscript.RowHeight = 23;
            treeListFragments.RowHeight = 23;
            treeListResearch.RowHeight = 23;
            xtraTabControlWordProcessor.BringToFront();
            UpdateCaption();

            // _wpPages and _notePanels are created here. The font, spell checker and open-item
            // steps below all go through these objects.
            _wpPages = new RichEditPages(this, xtraTabControlWordProcessor, ribbonControl1);
            _notePanels = new NotePanels(this, notesUserControl, dockManager1, ribbonControl1);

            ribbonControl1.AllowCustomization = false;
            WordProcessorHelper.RichEditBarController = richEditBarController1;

            bool alreadyOnScreen = false;
            Rectangle windowExtents = appsettings.Size;

            // When no settings file was read, windowExtents becomes the screen bounds less 100 in
            // each direction, placed at (50, 30); a 1920x1080 screen gives 1820x980. Because
            // windowExtents is a copy of the Rectangle, appsettings.Size itself stays unchanged.
            if (!appsettings.SettingsFileRead)
            {
                var rectWorkingArea = Screen.FromControl(this).Bounds;
                windowExtents.Width = rectWorkingArea.Width - 100;
                windowExtents.Height = rectWorkingArea.Height - 100;
                windowExtents.X = 50;
                windowExtents.Y = 30;
            }

            StartPosition = FormStartPosition.Manual;

            // Saved bounds are applied only when both saved X and Y are positive and IsOnScreen
            // accepts that top-left point. A saved X or Y of 0 therefore counts as no saved
            // position.
            if (appsettings.Size.Y > 0)
            {
                if (appsettings.Size.X > 0)
                {
                    alreadyOnScreen = GeneralHelper.IsOnScreen(new Point(appsettings.Size.X, appsettings.Size.Y));

                    if (alreadyOnScreen)
                    {
                        Top = windowExtents.Y;
                        Left = windowExtents.X;
                        Width = windowExtents.Width;
                        Height = windowExtents.Height;
                        // WindowState is set after the bounds, so leaving the maximised state
                        // returns the window to the saved normal bounds.
                        WindowState = appsettings.Maximised ? FormWindowState.Maximized : FormWindowState.Normal;
                        alreadyOnScreen = true;
                    }
                }
            }

            // This is the fallback placement: the screen bounds less 100 in each direction at (20,
            // 20). For example, 1920x1080 gives an 1820x980 window.
            if (!alreadyOnScreen)
            {
                StartPosition = FormStartPosition.CenterScreen;
                var bounds = Screen.GetBounds(this);

                Width = bounds.Width - 100;
                Height = bounds.Height - 100;
                Top = 20;
                Left = 20;
            }

            // The editing options are copied into the WordProcessorHelper statics. FormClosingEv
            // reads these same statics back into app settings, so changes made during the session
            // are saved.
            WordProcessorHelper.SmartQuotes = appsettings.SmartQuotes;
            WordProcessorHelper.EmDashes = appsettings.EmDashes;
            WordProcessorHelper.ZoomFactor = appsettings.DocumentZoomFactor;
            WordProcessorHelper.Ellipses = appsettings.Ellipses;
            WordProcessorHelper.CapitaliseFirstLetter = projectSettings.CapitaliseFirstLetter;
            WordProcessorHelper.UseAutoCorrect = projectSettings.AutoCorrect;
            _wpPages.PrintLayout = appsettings.PrintLayout;
            _wpPages.FontName = appsettings.DefaultFont;
            _wpPages.FontSize = appsettings.DefaultFontSize;
            _wpPages.SpellChecker = spellChecker1;
            _recentListStartPage = new StartPageRecentList(this);

            // The two view buttons mirror PrintLayout, and exactly one of them is down.
            if (appsettings.PrintLayout)
            {
                PrintViewBtn.Down = true;
                SimpleViewBtn.Down = false;
            }
            else
            {
                SimpleViewBtn.Down = true;
                PrintViewBtn.Down = false;
            }

            _notePanels.FontName = appsettings.DefaultFontNotes;
            _notePanels.FontSize = appsettings.DefaultFontSizeNotes;
            _notePanels.SpellChecker = spellCheckerNotes;

            // Five English dictionaries are preloaded into the shared storage before the project's
            // dictionary culture is applied further down.
            _bookService.PreLoadDictionary(sharedDictionaryStorage, "en-GB");
            _bookService.PreLoadDictionary(sharedDictionaryStorage, "en-US");
            _bookService.PreLoadDictionary(sharedDictionaryStorage, "en-AU");
            _bookService.PreLoadDictionary(sharedDictionaryStorage, "en-CA");
            _bookService.PreLoadDictionary(sharedDictionaryStorage, "en-ZA");

            gridView1.UserCellPadding = new Padding(15, 3, 15, 3);

            _docsTreeViewState = new TreeListViewState(treeListManuscript);
            _fragsTreeViewState = new TreeListViewState(treeListFragments);
            _researchTreeViewState = new TreeListViewState(treeListResearch);

            try
            {
                // DoEvents lets the wait cursor show before the documents and notes are reopened.
                Cursor.Current = Cursors.WaitCursor;
                Application.DoEvents();

                // Each saved ID is looked up in the content tree first, then fragments, then
                // research, and the first match wins. An ID found in none of them, for example an
                // item no longer in the project, is skipped without a message.
                foreach (var itemId in projectSettings.OpenItems)
                {
                    var item = _viewModel.ContentTree.FirstOrDefault(i => i.ID == itemId);

                    if (item == null)
                    {
                        item = _viewModel.FragmentsTree.FirstOrDefault(i => i.ID == itemId);
                    }

                    if (item == null)
                    {
                        item = _viewModel.ResearchTree.FirstOrDefault(i => i.ID == itemId);
                    }

                    if (item != null)
                    {
                        ProcessFileOpen(item);
                    }
                }

                var activeItem = projectSettings.ActiveItemId;

                // An ActiveItemId of 0, or an empty OpenItems list, leaves the active page as it
                // is. Otherwise the ribbon's RichEditBarController is pointed at the active page's
                // editor so ribbon commands act on it.
                if (activeItem != 0 && projectSettings.OpenItems.Count > 0)
                {
                    _wpPages.SetActiveItem(activeItem);

                    if (_wpPages.ActivePage != null)
                    {
                        WordProcessorHelper.RichEditBarController.RichEditControl = _wpPages.ActivePage.RichEdit;
                    }

                    if (_wpPages.ActivePage != null)
                    {
                        xtraTabControlWordProcessor.SelectedTabPageIndex =
                            xtraTabControlWordProcessor.TabPages.IndexOf(_wpPages.ActivePage.TabPage);
                    }
                }

                xtraTabStartPage.PageVisible = true;

                // The notes control is hidden and the right tab control held in BeginUpdate while
                // notes reopen. The catch below restores both, so a failure part-way still leaves
                // the notes area visible.
                notesUserControl.Visible = false;
                xtraTabControlRight.BeginUpdate();

                // Notes are looked up with the same content, fragments, research order as the open
                // items.
                foreach (var noteId in projectSettings.OpenNotes)
                {
                    var item = _viewModel.ContentTree.FirstOrDefault(i => i.ID == noteId);

                    if (item == null)
                    {
                        item = _viewModel.FragmentsTree.FirstOrDefault(i => i.ID == noteId);
                    }

                    if (item == null)
                    {
                        item = _viewModel.ResearchTree.FirstOrDefault(i => i.ID == noteId);
                    }

                    if (item != null)
                    {
                        ProcessNoteOpen(item);
                    }
                }

                // The expanded note is set only after all notes exist, and ResizeNotesPanels then
                // lays them out.
                _notePanels.SetExpandedNote(projectSettings.ExpandedNote);
                notesUserControl.Visible = true;
                _notePanels.ResizeNotesPanels();

                xtraTabControlRight.EndUpdate();

                if (appsettings.DarkTheme)
                {
                    SetUpDarkSkin(false);
                }

                // Each stored bool becomes DefaultBoolean.True or False. Both checkers receive
                // identical options, while FormClosingEv reads the options back from spellChecker1
                // only.
                spellChecker1.OptionsSpelling.IgnoreEmails =
                    projectSettings.IgnoreEmails ? DefaultBoolean.True : DefaultBoolean.False;
                spellChecker1.OptionsSpelling.IgnoreMixedCaseWords = projectSettings.IgnoreMixedCaseWords ? DefaultBoolean.True : DefaultBoolean.False;
                spellChecker1.OptionsSpelling.IgnoreRepeatedWords = projectSettings.IgnoreRepeatedWords ? DefaultBoolean.True : DefaultBoolean.False;
                spellChecker1.OptionsSpelling.IgnoreUpperCaseWords = projectSettings.IgnoreUpperCaseWords ? DefaultBoolean.True : DefaultBoolean.False;
                spellChecker1.OptionsSpelling.IgnoreUri =
                    projectSettings.IgnoreUris ? DefaultBoolean.True : DefaultBoolean.False;
                spellChecker1.OptionsSpelling.IgnoreWordsWithNumbers = projectSettings.IgnoreWordsWithNumbers ? DefaultBoolean.True : DefaultBoolean.False;

                spellChecker1.SpellCheckMode = projectSettings.SpellingAsYouType ? SpellCheckMode.AsYouType : SpellCheckMode.OnDemand;
                spellCheckButtonItem.Down = projectSettings.SpellingAsYouType;
                // The CultureInfo constructor throws for a name it does not recognise. That jumps
                // to the outer catch and skips the rest of this block, although the cursor reset,
                // timers and DoEnable after it still run.
                spellChecker1.Culture = new CultureInfo(projectSettings.SpellingDictionary);

                spellCheckerNotes.OptionsSpelling.IgnoreEmails =
                    projectSettings.IgnoreEmails ? DefaultBoolean.True : DefaultBoolean.False;
                spellCheckerNotes.OptionsSpelling.IgnoreMixedCaseWords = projectSettings.IgnoreMixedCaseWords ? DefaultBoolean.True : DefaultBoolean.False;
                spellCheckerNotes.OptionsSpelling.IgnoreRepeatedWords = projectSettings.IgnoreRepeatedWords ? DefaultBoolean.True : DefaultBoolean.False;
                spellCheckerNotes.OptionsSpelling.IgnoreUpperCaseWords = projectSettings.IgnoreUpperCaseWords ? DefaultBoolean.True : DefaultBoolean.False;
                spellCheckerNotes.OptionsSpelling.IgnoreUri =
                    projectSettings.IgnoreUris ? DefaultBoolean.True : DefaultBoolean.False;
                spellCheckerNotes.OptionsSpelling.IgnoreWordsWithNumbers = projectSettings.IgnoreWordsWithNumbers ? DefaultBoolean.True : DefaultBoolean.False;

                spellCheckerNotes.SpellCheckMode = projectSettings.SpellingAsYouType ? SpellCheckMode.AsYouType : SpellCheckMode.OnDemand;
                spellCheckerNotes.Culture = new CultureInfo(projectSettings.SpellingDictionary);

                // Both custom dictionaries load under spellChecker1's culture name, which was just
                // set equal to the notes checker's culture.
                _bookService.LoadCustomDictionary(sharedDictionaryStorage, spellChecker1.Culture.Name, spellChecker1);
                _bookService.LoadCustomDictionary(sharedDictionaryStorage, spellChecker1.Culture.Name, spellCheckerNotes);

                ActiveControl = treeListManuscript;

                pageFourBtn.Visibility = GeneralHelper.PageFourExists() ? BarItemVisibility.Always : BarItemVisibility.Never;
                SetActivePage();
                GetSettings();
                Settings.CheckForUpdatesNow = appsettings.CheckForUpdates;

                // The button states use exact, case-sensitive string matches, and any other value,
                // including null, selects the Scene button. Enum.Parse below ignores case, and a
                // failure there is logged without being shown to the user.
                smartEditFolderBtn.Down = Settings.Scope == "Folder";
                smartEditDocumentBtn.Down = Settings.Scope == "Document";
                smartEditSceneBtn.Down = Settings.Scope != "Document" && Settings.Scope != "Folder";

                try
                {
                    Scope = (SmartEditScope)Enum.Parse(typeof(SmartEditScope), Settings.Scope, true);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex, false);
                }

                // The smart-edit result navigation and exclusion buttons always start disabled
                // after a load.
                smartEditNextResultBtn.Enabled = false;
                smartEditPreviousResultBtn.Enabled = false;
                smartEditExclusionBtn.Enabled = false;

                xtraTabControlResults.ShowTabHeader = DefaultBoolean.False;

                // The flag is cleared before DoCheckForUpdates(true), so the update check runs
                // once per load.
                if (Settings.CheckForUpdatesNow)
                {
                    Settings.CheckForUpdatesNow = false;
                    DoCheckForUpdates(true);
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Unable to open previous file - {ex.Message}", Logtype.Error);
                notesUserControl.Visible = true;
                xtraTabControlRight.EndUpdate();
            }

            // This step and the lines after it run on both the success and the caught-failure
            // paths.
            Cursor.Current = Cursors.Default;

            // The word-count and save timers start only once loading has got this far; the
            // early-return paths never start them.
            wordCountTimer.Enabled = true;
            saveDocsTimer.Enabled = true;

            _appLoading = false;
            DoEnable();
        }

        /// <summary>
        /// This handler saves the work first. If PerformSave reports failure it warns the user and
        /// sets e.Cancel, so the window stays open for another try and nothing else is persisted.
        /// The whole body sits in a try: any exception is logged, the remaining steps are skipped,
        /// and the close is not cancelled.
        /// </summary>
        private void FormClosingEv(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (!_byPassCloseEvents)
                {
                    var success = PerformSave();

                    if (!success)
                    {
                        XtraMessageBox.Show(
                            "There was a problem saving your work. Ensure that no other software is accessing your project, then try again.",
                            "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        e.Cancel = true;
                    }
                }

                // Settings are persisted only on a close that was not cancelled and had no
                // early-exit flag set by load or elsewhere.
                if (!e.Cancel && !_nagClose && !_projectAlreadyOpen && !_byPassCloseEvents)
                {
                    var appSettings = _settingsService.LoadAppSettings();
                    var projectSettings = _settingsService.LoadProjectSettings();

                    // Bounds are stored only when not maximised. A maximised close keeps the
                    // previously saved normal bounds, which AppLoad applies before re-maximising.
                    if (WindowState == FormWindowState.Maximized)
                    {
                        appSettings.Maximised = true;
                    }
                    else
                    {
                        appSettings.Maximised = false;
                        appSettings.Size = new Rectangle(Left, Top, Width, Height);
                    }

                    // Each tree's state is saved before its display data is written back through
                    // the book service.
                    SaveTreeState(treeListManuscript);
                    SaveTreeState(treeListFragments);
                    SaveTreeState(treeListResearch);
                    _bookService.UpdateDisplayTreeData(_viewModel.ContentTree, ItemSection.Book);
                    _bookService.UpdateDisplayTreeData(_viewModel.FragmentsTree, ItemSection.Fragments);
                    _bookService.UpdateDisplayTreeData(_viewModel.ResearchTree, ItemSection.Research);

                    _bookService.UpdateRecentlyOpened(_viewModel.RecentTree);
                    appSettings.DocumentZoomFactor = WordProcessorHelper.ZoomFactor;
                    appSettings.PrintLayout = _wpPages.PrintLayout;

                    appSettings.SmartQuotes = WordProcessorHelper.SmartQuotes;
                    appSettings.EmDashes = WordProcessorHelper.EmDashes;
                    appSettings.Ellipses = WordProcessorHelper.Ellipses;

                    // These values come from the live panels and controls and are what AppLoad
                    // reads on the next open: open items and notes, active item, expanded note,
                    // and the spelling options taken from spellChecker1.
                    projectSettings.OpenItems = _wpPages.GetOpenItemIds();
                    projectSettings.OpenNotes = _notePanels.GetOpenNoteIds();
                    projectSettings.OpenLeftSection = GetActiveLeftSection();
                    projectSettings.ActiveItemId = _wpPages.ActiveItem();
                    projectSettings.ExpandedNote = _notePanels.GetExpandedNote();
                    projectSettings.IgnoreEmails = spellChecker1.OptionsSpelling.IgnoreEmails == DefaultBoolean.True;
                    projectSettings.IgnoreMixedCaseWords = spellChecker1.OptionsSpelling.IgnoreMixedCaseWords == DefaultBoolean.True;
                    projectSettings.IgnoreRepeatedWords = spellChecker1.OptionsSpelling.IgnoreRepeatedWords == DefaultBoolean.True;
                    projectSettings.IgnoreUpperCaseWords = spellChecker1.OptionsSpelling.IgnoreUpperCaseWords == DefaultBoolean.True;
                    projectSettings.IgnoreUris = spellChecker1.OptionsSpelling.IgnoreUri == DefaultBoolean.True;
                    projectSettings.IgnoreWordsWithNumbers = spellChecker1.OptionsSpelling.IgnoreWordsWithNumbers == DefaultBoolean.True;
                    projectSettings.SpellingAsYouType = spellCheckButtonItem.Down;
                    projectSettings.SpellingDictionary = spellChecker1.Culture.Name;
                    projectSettings.LeftSectionOpen = leftSectionBtn.Down;
                    // This is the same rule AppLoad uses: the right section counts as open only if
                    // at least one note is open.
                    projectSettings.RightSectionOpen = rightSectionBtn.Down && projectSettings.OpenNotes.Any();
                    projectSettings.LeftSectionWidth = panelControlLeft.Width;
                    projectSettings.RightSectionWidth = panelControlRight.Width;

                    // Both settings files are saved before the window is hidden. The backup and
                    // word-count steps then run with the form no longer visible.
                    _settingsService.SaveAppSettings(appSettings);
                    _settingsService.SaveProjectSettings(projectSettings);
                    _bookService.UpdateRecentBooks();
                    xtraTabControlRight.Visible = false;
                    Visible = false;

                    // One warning covers three cases: the backup folder does not exist, BackupTo
                    // throws, or the path it returns does not exist afterwards.
                    if (appSettings.AutoBackup)
                    {
                        var backupIssue = false;

                        if (Directory.Exists(appSettings.AutoBackupLocation))
                        {
                            try
                            {
                                var pathWritten = _bookService.BackupTo(appSettings.AutoBackupLocation, true);
                                Logger.Log($"Backup written to {pathWritten}", Logtype.Error);

                                if (!File.Exists(pathWritten))
                                {
                                    backupIssue = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.LogException(ex, true);
                                backupIssue = true;
                            }
                        }
                        else
                        {
                            backupIssue = true;
                        }

                        if (backupIssue)
                        {
                            XtraMessageBox.Show("Unable to create automatic backup. Check that your backup location is accessible.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                        }
                    }

                    // Daily word counts are recorded and the lock file is deleted last. An
                    // exception in any earlier step skips these through the outer catch.
                    _bookService.SetDailyWordCounts(_viewModel.ContentTree, _viewModel.FragmentsTree, _viewModel.BookName);
                    Logger.Log($"Closing Scribbler - {_viewModel.BookName}", Logtype.Error);
                    _bookService.DeleteLockFile();
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }
    }
}
