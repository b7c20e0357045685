namespace Scribbler.Forms
{
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.XtraBars;
    using DevExpress.XtraBars.Ribbon;
    using DevExpress.XtraEditors;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraTab;
    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Columns;

    partial class ScribblerForm
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ribbonControl1 = new RibbonControl();
            this.richEditBarController1 = new DevExpress.XtraRichEdit.RichEditBarController(this.components);
            this.showLineSpacingFormItem1 = new DevExpress.XtraRichEdit.UI.ShowLineSpacingFormItem();
            this.checkSpellingItem1 = new DevExpress.XtraRichEdit.UI.CheckSpellingItem();
            this.spellChecker1 = new DevExpress.XtraSpellChecker.SpellChecker(this.components);
            this.spellCheckerNotes = new DevExpress.XtraSpellChecker.SpellChecker(this.components);
            this.sharedDictionaryStorage = new DevExpress.XtraSpellChecker.SharedDictionaryStorage(this.components);
            this.dockManager1 = new DevExpress.XtraBars.Docking.DockManager(this.components);
            this.contentTreeMenu = new PopupMenu(this.components);
            this.scenesTabsMenu = new PopupMenu(this.components);
            this.wordCountTimer = new Timer(this.components);
            this.saveDocsTimer = new Timer(this.components);
            this.recentlyOpenedTimer = new Timer(this.components);
            this.treeImages = new ImageList(this.components);
            this.openFileDialog1 = new OpenFileDialog();
            this.saveFileDialog1 = new SaveFileDialog();
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.panelControlLeft = new PanelControl();
            this.panelControlRight = new PanelControl();
            this.splitterControl1 = new SplitterControl();
            this.splitterControl2 = new SplitterControl();
            this.xtraTabControlLeft = new XtraTabControl();
            this.xtraTabControlRight = new XtraTabControl();
            this.xtraTabControlWordProcessor = new XtraTabControl();
            this.xtraTabControlResults = new XtraTabControl();
            this.xtraTabPage1 = new XtraTabPage { Text = "Manuscript" };
            this.xtraTabPage5 = new XtraTabPage { Text = "Fragments" };
            this.xtraTabPageResearch = new XtraTabPage { Text = "Research" };
            this.xtraTabPageSearch = new XtraTabPage { Text = "Find" };
            this.xtraTabPageNotes = new XtraTabPage { Text = "Notes" };
            this.SmartEdit = new XtraTabPage { Text = "SmartEdit" };
            this.tabPageStats = new XtraTabPage { Text = "Daily statistics" };
            this.xtraTabStartPage = new XtraTabPage { Text = "Start", PageVisible = false };
            this.notesUserControl = new XtraUserControl();
            this.panelControl9 = new PanelControl();
            this.pictureEdit1 = new PictureEdit();
            this.pictureEdit2 = new PictureEdit();
            this.pictureEdit3 = new PictureEdit();
            this.labelControl4 = new LabelControl();
            this.labelControl6 = new LabelControl();
            this.recentLabel = new LabelControl();
            this.hyperlinkLabelControl2 = new HyperlinkLabelControl();
            this.searchCombo = new ComboBoxEdit();
            this.documentSearchOnly = new CheckEdit();
            this.stopSearchButton = new SimpleButton();
            this.searchLinkDoc = new HyperlinkLabelControl();
            this.searchLinkFragments = new HyperlinkLabelControl();
            this.searchLinkResearch = new HyperlinkLabelControl();
            this.statsTypeCombo = new ComboBoxEdit();
            this.comboBoxResults = new ComboBoxEdit();
            this.gridStats = new GridControl();
            this.gridView1 = new GridView();

            // ribbon items: project
            this.SaveButton = this.Btn("Save", this.SaveClick);
            this.homeBtn = this.Btn("Home", this.homeClick);
            this.contentBtn = this.Btn("Manuscript", this.ContentClick);
            this.fragmentsBtn = this.Btn("Fragments", this.FragmentsClick);
            this.researchBtn = this.Btn("Research", this.ResearchClick);
            this.openBtn = this.Btn("Open", this.openNodeClick);
            this.newSceneBtn = this.Btn("New Scene", this.AddDocumentClick);
            this.newNoteBtn = this.Btn("New Note", this.AddNoteClick);
            this.newFolderBtn = this.Btn("New Folder", this.AddFolderClick);
            this.renameBtn = this.Btn("Rename", this.RenameItemClick);
            this.deleteBtn = this.Btn("Delete", this.DeleteItemClick);
            this.moveToFragmentsBtn = this.Btn("Move to Fragments", this.MoveToFragmentsClick);
            this.moveToDocumentBtn = this.Btn("Move to Document", this.MoveToDocumentClick);
            this.AddImage = this.Btn("Add Image", this.AddImageClick);
            this.AddFile = this.Btn("Add File", this.AddFileClick);
            this.AddBookmark = this.Btn("Add Bookmark", this.AddBookmarkClick);
            this.EditBookmarkBtn = this.Btn("Edit Bookmark", this.EditBookmarkClick);
            this.findInProjectBtn = this.Btn("Find in Project", this.FindInProjectClick);
            this.findInTreeBtn = this.Btn("Find in Tree", this.FindInTreeClick);
            this.importDocumentBtn = this.Btn("Import Document", this.ImportDocumentClick);
            this.importFolderBtn = this.Btn("Import Folder", this.ImportFoldersClick);
            this.pageFourBtn = this.Btn("Import Page Four", this.P4ImportClick);
            this.exportBtn = this.Btn("Export Manuscript", this.singleDocumentClick);
            this.saveAsBtn = this.Btn("Save Scene As", this.SaveAsaClick);
            this.backupBtn = this.Btn("Backup Now", this.backupClick);
            this.settingsBtn = this.Btn("Settings", this.settingsClick);
            this.projectManagerBtn = this.Btn("Project Manager", this.ProjectManagerClick);
            this.barButtonItem4 = this.Btn("Document Word Count", this.barButtonItem4_ItemClick);
            this.barButtonItem6 = this.Btn("Manuscript Word Count", this.barButtonItem6_ItemClick);
            this.fragmentsWordCountBtn = this.Btn("Fragments Word Count", this.fragmentsWordCountClick);
            this.barStatsBtn = this.Btn("Daily Statistics", this.statsClick, true);

            // view and word processor
            this.leftSectionBtn = this.Btn("Left Section", this.ShowLeftClick, true);
            this.rightSectionBtn = this.Btn("Right Section", this.ShowRightClick, true);
            this.zoomInBtn = this.Btn("Zoom In", this.ZoomInClick);
            this.zoomOutBtn = this.Btn("Zoom Out", this.ZoomOutClick);
            this.SimpleViewBtn = this.Btn("Simple View", this.SimpleViewDown, true);
            this.PrintViewBtn = this.Btn("Print Layout", this.PrintViewDown, true);
            this.SimpleViewBtn.GroupIndex = 1;
            this.PrintViewBtn.GroupIndex = 1;
            this.paragraphBtn = this.Btn("Paragraph", this.ParagraphClick);
            this.printBtn = this.Btn("Print", this.PrintClick);
            this.spellCheckButtonItem = this.Btn("Spelling as You Type", this.liveSpellingClick, true);
            this.showLineSpacingFormItem1.Caption = "Line Spacing";
            this.ribbonControl1.Items.Add(this.showLineSpacingFormItem1);
            this.richEditBarController1.BarItems.Add(this.showLineSpacingFormItem1);
            this.checkSpellingItem1.Caption = "Check Spelling";
            this.ribbonControl1.Items.Add(this.checkSpellingItem1);
            this.richEditBarController1.BarItems.Add(this.checkSpellingItem1);

            // help
            this.websiteBtn = this.Btn("Website", this.WebsiteClick);
            this.helpBtn = this.Btn("Get Help (F1)", this.GetHelpClick);
            this.forumsBtn = this.Btn("Forums", this.ForumsClick);
            this.shortcutsBtn = this.Btn("Shortcuts", this.ShortcutsClick);
            this.mailingListBtn = this.Btn("Mailing List", this.MailingListClick);
            this.knowledgeBaseBtn = this.Btn("Contents", this.KnowledgeBaseBtnClick);
            this.kbScenesBtn = this.Btn("Scenes and Notes", this.KnowledgeBaseClick);
            this.kbScenesBtn.Tag = 2;
            this.kbResearchBtn = this.Btn("Research", this.KnowledgeBaseClick);
            this.kbResearchBtn.Tag = 3;
            this.kbBackupBtn = this.Btn("Backups", this.KnowledgeBaseClick);
            this.kbBackupBtn.Tag = 4;
            this.aboutBtn = this.Btn("About", this.AboutClick);

            // SmartEdit
            this.smartEditBtn = this.Btn("SmartEdit Results", this.smartEditOpenClick, true);
            this.smartEditBtn.ItemDoubleClick += new ItemClickEventHandler(this.SmartEditDown);
            this.runAllBtn = this.Btn("Run All Checks", this.runAllChecks);
            this.runProseBtn = this.Btn("Prose Only", this.runChecksProseOnly);
            this.runDialogueBtn = this.Btn("Dialogue Only", this.runChecksDialogOnly);
            this.repetitionsBtn = this.Btn("Repetitions", this.RepetitionsCheck);
            this.wordUsageBtn = this.Btn("Word Usage", this.WordUsageCheck);
            this.sentencesBtn = this.Btn("Sentences", this.SentencesCheck);
            this.wordsCheckBtn = this.Btn("Repeated Words", this.WordsCheckClick);
            this.phrasesCheckBtn = this.Btn("Repeated Phrases", this.PhrasesCheckClick);
            this.adverbsCheckBtn = this.Btn("Adverbs", this.AdverbsCheckClick);
            this.monitoredCheckBtn = this.Btn("Monitored Words", this.MonitoredCheckClick);
            this.redundanciesCheckBtn = this.Btn("Redundancies", this.RedundanciesCheckClick);
            this.misusedCheckBtn = this.Btn("Misused Words", this.MisusedCheckClick);
            this.clichesCheckBtn = this.Btn("Clichés", this.ClichesCheckClick);
            this.tagsCheckBtn = this.Btn("Dialogue Tags", this.TagsCheckClick);
            this.nounsCheckBtn = this.Btn("Proper Nouns", this.NounsCheckClick);
            this.acronymsCheckBtn = this.Btn("Acronyms", this.AcronymsCheckClick);
            this.profanityCheckBtn = this.Btn("Profanity", this.ProfanityCheckClick);
            this.foreignCheckBtn = this.Btn("Foreign Words", this.ForeignCheckClick);
            this.senStartCheckBtn = this.Btn("Sentence Starts", this.SenStartCheckClick);
            this.senLengthCheckBtn = this.Btn("Sentence Lengths", this.SenLengthCheckClick);
            this.punctuationCheckBtn = this.Btn("Punctuation", this.PunctuationCheckClick);
            this.smartEditSceneBtn = this.Btn("Scene", this.smartEditScopeCheck, true);
            this.smartEditFolderBtn = this.Btn("Folder", this.smartEditScopeCheck, true);
            this.smartEditDocumentBtn = this.Btn("Manuscript", this.smartEditScopeCheck, true);
            this.smartEditSceneBtn.GroupIndex = 2;
            this.smartEditFolderBtn.GroupIndex = 2;
            this.smartEditDocumentBtn.GroupIndex = 2;
            this.smartEditPreviousResultBtn = this.Btn("Previous (Ctrl+F7)", this.PreviousClick);
            this.smartEditNextResultBtn = this.Btn("Next (Ctrl+F6)", this.NextClick);
            this.smartEditExclusionBtn = this.Btn("Exclude (Ctrl+E)", this.ExcludeClick);
            this.monitoredListsBtn = this.Btn("Lists", this.MonitoredDlgClick);
            this.exclusionsBtn = this.Btn("Exclusions", this.ExclusionDlgClick);
            this.smartEditOptionsBtn = this.Btn("Options", this.smartEditSettingsClick);
            this.smartEditLicenseBtn = this.Btn("Licence", this.SmartEditLicenseClick);
            this.smartEditBuyBtn = this.Btn("Buy SmartEdit", this.SmartEditBuyClick);
            this.aboutSmartEditBtn = this.Btn("About SmartEdit", this.AboutSmartEditClick);
            this.whatIsSmartEditBtn = this.Btn("What is SmartEdit?", this.WhatIsSmartEditClick);
            this.smartEditKbBtn = this.Btn("SmartEdit Knowledge Base", this.SmartEditKnowledgeBaseClick);
            this.kbSmartEdit1Btn = this.Btn("What is SmartEdit?", this.kbSmartEdit1Click);
            this.kbSmartEdit2Btn = this.Btn("Getting Started", this.kbSmartEdit2Click);
            this.kbSmartEdit3Btn = this.Btn("Overview", this.kbSmartEdit3Click);
            this.kbSmartEdit4Btn = this.Btn("Punctuation Help", this.kbSmartEdit4Click);
            this.smartEditInstallBtn = this.Btn("Install SmartEdit", this.InstallSmartEditClick);

            // tab menu
            this.closeTabMenu = this.Btn("Close", this.closeTabClick);
            this.closeAllbutThisMenu = this.Btn("Close All But This", this.closeAllButThisClick);
            this.closeAllToRightMenu = this.Btn("Close All to the Right", this.closeAllToRightClick);
            this.closeAllToLeftMenu = this.Btn("Close All to the Left", this.closeAllToLeftClick);

            // ribbon pages
            this.ribbonPageProject = this.Page("Project",
                this.Group("File", this.SaveButton, this.homeBtn, this.backupBtn, this.settingsBtn, this.projectManagerBtn),
                this.Group("Sections", this.contentBtn, this.fragmentsBtn, this.researchBtn),
                this.Group("Tree", this.openBtn, this.newSceneBtn, this.newNoteBtn, this.newFolderBtn, this.renameBtn, this.deleteBtn, this.moveToFragmentsBtn, this.moveToDocumentBtn),
                this.Group("Research", this.AddImage, this.AddFile, this.AddBookmark, this.EditBookmarkBtn),
                this.Group("Find", this.findInProjectBtn, this.findInTreeBtn),
                this.Group("Import and Export", this.importDocumentBtn, this.importFolderBtn, this.pageFourBtn, this.exportBtn, this.saveAsBtn),
                this.Group("Word Counts", this.barButtonItem4, this.barButtonItem6, this.fragmentsWordCountBtn, this.barStatsBtn));
            this.homeRibbonPageWP = this.Page("Write",
                this.Group("Document", this.SaveButton, this.saveAsBtn, this.printBtn),
                this.Group("Paragraph", this.paragraphBtn),
                this.Group("Spelling", this.checkSpellingItem1, this.spellCheckButtonItem),
                this.Group("Word Count", this.barButtonItem4));
            this.ribbonPageView = this.Page("View",
                this.Group("Sections", this.leftSectionBtn, this.rightSectionBtn),
                this.Group("Zoom", this.zoomInBtn, this.zoomOutBtn),
                this.Group("Layout", this.SimpleViewBtn, this.PrintViewBtn));
            this.smartEditTrialGroup = this.Group("Trial", this.smartEditLicenseBtn, this.smartEditBuyBtn);
            this.ribbonPageSmartEdit = this.Page("SmartEdit",
                this.Group("Run", this.runAllBtn, this.runProseBtn, this.runDialogueBtn, this.repetitionsBtn, this.wordUsageBtn, this.sentencesBtn),
                this.Group("Single Checks", this.wordsCheckBtn, this.phrasesCheckBtn, this.adverbsCheckBtn, this.monitoredCheckBtn, this.redundanciesCheckBtn,
                    this.misusedCheckBtn, this.clichesCheckBtn, this.tagsCheckBtn, this.nounsCheckBtn, this.acronymsCheckBtn, this.profanityCheckBtn,
                    this.foreignCheckBtn, this.senStartCheckBtn, this.senLengthCheckBtn, this.punctuationCheckBtn),
                this.Group("Scope", this.smartEditSceneBtn, this.smartEditFolderBtn, this.smartEditDocumentBtn),
                this.Group("Results", this.smartEditBtn, this.smartEditPreviousResultBtn, this.smartEditNextResultBtn, this.smartEditExclusionBtn),
                this.Group("Settings", this.monitoredListsBtn, this.exclusionsBtn, this.smartEditOptionsBtn),
                this.smartEditTrialGroup,
                this.Group("Help", this.aboutSmartEditBtn, this.smartEditKbBtn, this.kbSmartEdit1Btn, this.kbSmartEdit2Btn, this.kbSmartEdit3Btn, this.kbSmartEdit4Btn));
            this.smartEditTrialRibbon = this.Page("SmartEdit",
                this.Group("SmartEdit", this.smartEditInstallBtn, this.whatIsSmartEditBtn, this.aboutSmartEditBtn, this.smartEditLicenseBtn, this.smartEditBuyBtn));
            this.ribbonPageHelp = this.Page("Help",
                this.Group("Help", this.helpBtn, this.shortcutsBtn),
                this.Group("Knowledge Base", this.knowledgeBaseBtn, this.kbScenesBtn, this.kbResearchBtn, this.kbBackupBtn),
                this.Group("Community", this.websiteBtn, this.forumsBtn, this.mailingListBtn),
                this.Group("About", this.aboutBtn));
            this.ribbonControl1.Dock = DockStyle.Top;
            this.ribbonControl1.SelectedPage = this.ribbonPageProject;

            // popup menus
            this.contentTreeMenu.Ribbon = this.ribbonControl1;
            foreach (var item in new BarItem[] { this.openBtn, this.newSceneBtn, this.newNoteBtn, this.newFolderBtn, this.renameBtn, this.deleteBtn,
                this.moveToFragmentsBtn, this.moveToDocumentBtn, this.AddFile, this.AddImage, this.AddBookmark, this.EditBookmarkBtn })
            {
                this.contentTreeMenu.ItemLinks.Add(item);
            }

            this.contentTreeMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(this.TreeMenuBeforePopup);
            this.contentTreeMenu.Popup += new System.EventHandler(this.documentMenuPopUp);
            this.scenesTabsMenu.Ribbon = this.ribbonControl1;
            foreach (var item in new BarItem[] { this.closeTabMenu, this.closeAllbutThisMenu, this.closeAllToRightMenu, this.closeAllToLeftMenu })
            {
                this.scenesTabsMenu.ItemLinks.Add(item);
            }

            this.scenesTabsMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(this.ScenesTabPopup);

            // timers, spelling, docking
            this.wordCountTimer.Interval = 300000;
            this.wordCountTimer.Tick += new System.EventHandler(this.dailyWordCountEv);
            this.saveDocsTimer.Interval = 120000;
            this.saveDocsTimer.Tick += new System.EventHandler(this.saveDocsEvent);
            this.recentlyOpenedTimer.Interval = 300000;
            this.recentlyOpenedTimer.Tick += new System.EventHandler(this.recentlyOpenedSave);
            this.spellChecker1.OptionsFormShowing += new DevExpress.XtraSpellChecker.FormShowingEventHandler(this.spellChecker_OptionsFormShowing);
            this.spellCheckerNotes.OptionsFormShowing += new DevExpress.XtraSpellChecker.FormShowingEventHandler(this.spellChecker_OptionsFormShowing);
            this.dockManager1.Form = this.notesUserControl;
            this.dockManager1.StartDocking += new DevExpress.XtraBars.Docking.DockPanelCancelEventHandler(this.dockManager1_StartDocking);
            this.dockManager1.ClosingPanel += new DevExpress.XtraBars.Docking.DockPanelCancelEventHandler(this.NotesPanelClosing);

            // left section: trees and find in project
            this.treeImages.ColorDepth = ColorDepth.Depth32Bit;
            this.treeImages.Images.AddStrip(new Bitmap(16 * 61, 16));
            this.treeListManuscript = this.ProjectTree(this.treeListColumn1 = new TreeListColumn(), this.xtraTabPage1);
            this.treeListManuscript.CustomColumnSort += new CustomColumnSortEventHandler(this.treeListManuscript_CustomColumnSort);
            this.treeListFragments = this.ProjectTree(this.treeListColumn4 = new TreeListColumn(), this.xtraTabPage5);
            this.treeListResearch = this.ProjectTree(this.treeListColumn6 = new TreeListColumn(), this.xtraTabPageResearch);
            this.searchCombo.SetBounds(6, 8, 230, 22);
            this.searchCombo.KeyDown += new KeyEventHandler(this.SearchKeyDown);
            this.stopSearchButton.Text = "Stop";
            this.stopSearchButton.SetBounds(240, 8, 50, 22);
            this.stopSearchButton.Visible = false;
            this.stopSearchButton.Click += new System.EventHandler(this.stopSearch);
            this.documentSearchOnly.Text = "Manuscript only";
            this.documentSearchOnly.SetBounds(6, 34, 200, 20);
            this.hyperlinkLabelControl2.Text = "Results in:";
            this.hyperlinkLabelControl2.SetBounds(6, 60, 60, 18);
            this.SearchLink(this.searchLinkDoc, "Manuscript", 70, this.SearchTabChangeDocument);
            this.SearchLink(this.searchLinkFragments, "Fragments", 150, this.SearchTabChangeFragments);
            this.SearchLink(this.searchLinkResearch, "Research", 225, this.SearchTabChangeResearch);
            this.treeListSearchDocument = this.SearchTree();
            this.treeListSearchFragments = this.SearchTree();
            this.treeListSearchResearch = this.SearchTree();
            var searchResults = new PanelControl();
            searchResults.Controls.AddRange(new Control[] { this.treeListSearchDocument, this.treeListSearchFragments, this.treeListSearchResearch });
            this.TopAndFill(this.xtraTabPageSearch, 84, searchResults, this.searchCombo, this.stopSearchButton, this.documentSearchOnly,
                this.hyperlinkLabelControl2, this.searchLinkDoc, this.searchLinkFragments, this.searchLinkResearch);
            this.xtraTabControlLeft.Dock = DockStyle.Fill;
            this.xtraTabControlLeft.TabPages.AddRange(new XtraTabPage[] { this.xtraTabPage1, this.xtraTabPage5, this.xtraTabPageResearch, this.xtraTabPageSearch });
            this.xtraTabControlLeft.SelectedPageChanged += new TabPageChangedEventHandler(this.LeftTabChanged);
            this.panelControlLeft.Dock = DockStyle.Left;
            this.panelControlLeft.Width = 300;
            this.panelControlLeft.Controls.Add(this.xtraTabControlLeft);
            this.splitterControl1.Dock = DockStyle.Left;

            // right section: notes, SmartEdit, daily statistics
            this.notesUserControl.Dock = DockStyle.Fill;
            this.notesUserControl.Resize += new System.EventHandler(this.notesUserControl_Resize);
            this.xtraTabPageNotes.Controls.Add(this.notesUserControl);
            this.BuildSmartEditPage();
            this.statsTypeCombo.Properties.Items.AddRange(new object[] { "Cumulative", "Daily", "Duration" });
            this.statsTypeCombo.SelectedIndex = 0;
            this.statsTypeCombo.SetBounds(6, 6, 150, 22);
            this.statsTypeCombo.SelectedIndexChanged += new System.EventHandler(this.StatsTypeChange);
            this.refreshStatsButton = new SimpleButton { Text = "Refresh" };
            this.refreshStatsButton.SetBounds(162, 6, 70, 22);
            this.refreshStatsButton.Click += new System.EventHandler(this.refreshWordCountClick);
            this.gridStats.MainView = this.gridView1;
            this.gridStats.ViewCollection.Add(this.gridView1);
            this.gridView1.GridControl = this.gridStats;
            this.gridView1.OptionsBehavior.Editable = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsView.ShowFooter = true;
            this.gridView1.Columns.AddRange(new GridColumn[] {
                this.Col("Date", "Date", 0),
                this.Col("Manuscript", "DocWordCount", 1),
                this.Col("Words", "DisplayTotalWordCount", 2) });
            this.gridView1.Columns[0].Summary.Add(new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "Date", "{0}"));
            this.gridView1.Columns[2].Summary.Add(new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "DisplayTotalWordCount", "{0:n0}"));
            this.gridView1.CustomSummaryCalculate += new DevExpress.Data.CustomSummaryEventHandler(this.WordCountTotalCalculate);
            this.TopAndFill(this.tabPageStats, 34, this.gridStats, this.statsTypeCombo, this.refreshStatsButton);
            this.xtraTabControlRight.Dock = DockStyle.Fill;
            this.xtraTabControlRight.TabPages.AddRange(new XtraTabPage[] { this.xtraTabPageNotes, this.SmartEdit, this.tabPageStats });
            this.panelControlRight.Dock = DockStyle.Right;
            this.panelControlRight.Width = 400;
            this.panelControlRight.Controls.Add(this.xtraTabControlRight);
            this.splitterControl2.Dock = DockStyle.Right;

            // centre: scene tabs and the start page
            this.BuildStartPage();
            this.xtraTabControlWordProcessor.Dock = DockStyle.Fill;
            this.xtraTabControlWordProcessor.AllowDrop = true;
            this.xtraTabControlWordProcessor.TabPages.Add(this.xtraTabStartPage);
            this.xtraTabControlWordProcessor.SelectedPageChanged += new TabPageChangedEventHandler(this.SelectedPageChanged);
            this.xtraTabControlWordProcessor.DragOver += new DragEventHandler(this.TabControlDragOver);
            this.xtraTabControlWordProcessor.MouseDown += new MouseEventHandler(this.TabControlMouseDown);
            this.xtraTabControlWordProcessor.MouseMove += new MouseEventHandler(this.TabControlMouseMove);
            this.ribbonControl1.SetPopupContextMenu(this.xtraTabControlWordProcessor, this.scenesTabsMenu);

            // form
            this.ClientSize = new Size(1400, 850);
            this.Controls.Add(this.xtraTabControlWordProcessor);
            this.Controls.Add(this.splitterControl2);
            this.Controls.Add(this.panelControlRight);
            this.Controls.Add(this.splitterControl1);
            this.Controls.Add(this.panelControlLeft);
            this.Controls.Add(this.ribbonControl1);
            this.Ribbon = this.ribbonControl1;
            this.KeyPreview = true;
            this.Name = "ScribblerForm";
            this.Text = "Atomic Scribbler";
            this.Load += new System.EventHandler(this.AppLoad);
            this.FormClosing += new FormClosingEventHandler(this.FormClosingEv);
            this.KeyDown += new KeyEventHandler(this.FormKeyDown);
            this.recentlyOpenedTimer.Enabled = true;
        }

        private BarButtonItem Btn(string caption, ItemClickEventHandler click, bool check = false)
        {
            var item = new BarButtonItem { Caption = caption };
            if (check)
            {
                item.ButtonStyle = BarButtonStyle.Check;
            }

            item.ItemClick += click;
            this.ribbonControl1.Items.Add(item);
            return item;
        }

        private RibbonPageGroup Group(string text, params BarItem[] items)
        {
            var group = new RibbonPageGroup(text);
            foreach (var item in items)
            {
                group.ItemLinks.Add(item);
            }

            return group;
        }

        private RibbonPage Page(string text, params RibbonPageGroup[] groups)
        {
            var page = new RibbonPage(text);
            page.Groups.AddRange(groups);
            this.ribbonControl1.Pages.Add(page);
            return page;
        }

        private GridColumn Col(string caption, string field, int index)
        {
            return new GridColumn { Caption = caption, FieldName = field, Visible = true, VisibleIndex = index };
        }

        private TreeList ProjectTree(TreeListColumn column, XtraTabPage page)
        {
            var tree = new TreeList();
            column.FieldName = "Caption";
            column.Caption = page.Text;
            column.Visible = true;
            column.VisibleIndex = 0;
            column.OptionsColumn.AllowFocus = false;
            tree.Columns.Add(column);
            tree.KeyFieldName = "ID";
            tree.ParentFieldName = "ParentId";
            tree.Dock = DockStyle.Fill;
            tree.AllowDrop = true;
            tree.OptionsBehavior.Editable = false;
            tree.OptionsDragAndDrop.DragNodesMode = DragNodesMode.Single;
            tree.OptionsView.ShowColumns = false;
            tree.OptionsView.ShowIndicator = false;
            tree.OptionsView.ShowHorzLines = false;
            tree.OptionsView.FocusRectStyle = DrawFocusRectStyle.None;
            tree.SelectImageList = this.treeImages;
            tree.GetSelectImage += new GetSelectImageEventHandler(this.TreeGetSelectImage);
            tree.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.TreelistShowingEditor);
            tree.ShownEditor += new System.EventHandler(this.TreeListShownEditor);
            tree.HiddenEditor += new System.EventHandler(this.TreeListHiddenEditor);
            tree.BeforeDragNode += new BeforeDragNodeEventHandler(this.BeforeDragNode);
            tree.BeforeDropNode += new BeforeDropNodeEventHandler(this.BeforeDropNode);
            tree.AfterDropNode += new AfterDropNodeEventHandler(this.TreelistAfterDrop);
            tree.DragDrop += new DragEventHandler(this.TreelistDragDrop);
            tree.DragOver += new DragEventHandler(this.TreelistDragOver);
            tree.DragEnter += new DragEventHandler(this.TreelistDragEnter);
            tree.FocusedNodeChanged += new FocusedNodeChangedEventHandler(this.FocusedNodeChanged);
            tree.NodeCellStyle += new GetCustomNodeCellStyleEventHandler(this.NodeCellStyleEv);
            tree.CustomDrawNodeImages += new CustomDrawNodeImagesEventHandler(this.CustomDrawNodeImages);
            tree.CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(this.CustomDrawNodeCell);
            tree.CalcNodeHeight += new CalcNodeHeightEventHandler(this.CalcNodeHeight);
            tree.BeforeCollapse += new BeforeCollapseEventHandler(this.BeforeCollapseEv);
            tree.Enter += new System.EventHandler(this.TreeEnter);
            tree.MouseUp += new MouseEventHandler(this.TreeMouseUpEvent);
            tree.MouseDown += new MouseEventHandler(this.TreeMouseDown);
            tree.Click += new System.EventHandler(this.TreeClick);
            tree.DoubleClick += new System.EventHandler(this.PageOpenClick);
            page.Controls.Add(tree);
            return tree;
        }

        private TreeList SearchTree()
        {
            var tree = new TreeList();
            tree.Columns.AddRange(new TreeListColumn[] {
                new TreeListColumn { Caption = "Item", FieldName = "Caption", Visible = true, VisibleIndex = 0 },
                new TreeListColumn { Caption = "Found", FieldName = "Text", Visible = true, VisibleIndex = 1 } });
            tree.OptionsBehavior.Editable = false;
            tree.OptionsView.ShowIndicator = false;
            tree.Dock = DockStyle.Fill;
            tree.Click += new System.EventHandler(this.SearchResultClick);
            tree.KeyDown += new KeyEventHandler(this.SearchTreeKeyDown);
            return tree;
        }

        private void TopAndFill(Control page, int height, Control fill, params Control[] top)
        {
            var panel = new PanelControl { Dock = DockStyle.Top, Height = height };
            panel.Controls.AddRange(top);
            fill.Dock = DockStyle.Fill;
            page.Controls.Add(fill);
            page.Controls.Add(panel);
        }

        private void SearchLink(HyperlinkLabelControl link, string text, int left, System.EventHandler click)
        {
            link.Text = text;
            link.Visible = false;
            link.SetBounds(left, 60, 75, 18);
            link.Click += click;
        }

        private void BuildSmartEditPage()
        {
            this.comboBoxResults.Properties.Items.AddRange(new object[] { "Repeated words", "Repeated phrases", "Adverbs", "Monitored words",
                "Redundancies", "Punctuation", "Misused words", "Clichés", "Sentence starts", "Sentence lengths", "Dialogue tags",
                "Proper nouns", "Acronyms", "Profanity", "Foreign words" });
            this.comboBoxResults.SetBounds(6, 6, 180, 22);
            this.comboBoxResults.SelectedIndexChanged += new System.EventHandler(this.ResultsListChanged);
            this.previousResultsButton = new SimpleButton { Text = "<" };
            this.previousResultsButton.SetBounds(190, 6, 28, 22);
            this.previousResultsButton.Click += new System.EventHandler(this.leftResultsClick);
            this.nextResultsButton = new SimpleButton { Text = ">" };
            this.nextResultsButton.SetBounds(220, 6, 28, 22);
            this.nextResultsButton.Click += new System.EventHandler(this.rightResultsClick);
            this.refreshResultsButton = new SimpleButton { Text = "Refresh" };
            this.refreshResultsButton.SetBounds(252, 6, 70, 22);
            this.refreshResultsButton.Click += new System.EventHandler(this.refresfSmartEditResultsClick);

            this.treeListColumn22 = new TreeListColumn { Caption = "Paragraph", FieldName = "Position", VisibleIndex = -1, Width = 70 };
            this.treeListColumn23 = new TreeListColumn { Caption = "Paragraph", FieldName = "Position", VisibleIndex = -1, Width = 70 };
            this.ResultsPage("Repeated words", this.gridView10 = new GridView(), this.treeListWordsResults = new TreeList(), this.WordFocusedRowChanged, extra: this.treeListColumn22);
            this.ResultsPage("Repeated phrases", this.gridView2 = new GridView(), this.treeListPhrasesResults = new TreeList(), this.PhrasesFocusedRowChanged, extra: this.treeListColumn23);
            this.ResultsPage("Adverbs", this.gridView3 = new GridView(), this.treeListAdverbs = new TreeList(), this.AdverbsFocusedRowChanged);
            this.ResultsPage("Monitored words", this.gridView4 = new GridView(), this.treeListMonitored = new TreeList(), this.MonitoredFocusedRowChanged);
            this.ResultsPage("Redundancies", this.gridView20 = new GridView(), this.treeListRedundancies = new TreeList(), this.RedundanciesFocusedRowChanged);
            this.ResultsPage("Punctuation", this.gridView9 = new GridView(), this.treeListPunctuation = new TreeList(), this.PunctuationFocusedRowChanged, "Description", "TheSentence", this.SmartEditTreePunctuationDoubleCLick);
            this.ResultsPage("Misused words", this.gridView7 = new GridView(), this.treeListMisused = new TreeList(), this.MisusedFocusedRowChanged);
            this.ResultsPage("Clichés", this.gridView19 = new GridView(), this.treeListCliches = new TreeList(), this.ClichesFocusedRowChanged);
            this.ResultsPage("Sentence starts", this.gridView14 = new GridView(), this.treeListSenStart = new TreeList(), this.SenStartFocusedRowChanged);
            this.ResultsPage("Sentence lengths", this.gridView8 = new GridView(), this.treeListSentenceLength = new TreeList(), this.SenLenFocusedRowChanged, "Length", "TheSentence", this.SmartEditTreeSentenceDoubleClick);
            this.ResultsPage("Dialogue tags", this.gridView12 = new GridView(), this.treeListTags = new TreeList(), this.TagsFocusedRowChanged);
            this.ResultsPage("Proper nouns", this.gridView15 = new GridView(), this.treeListNouns = new TreeList(), this.ProperNounsFocusedRowChanged);
            this.ResultsPage("Acronyms", this.gridView17 = new GridView(), this.treeListAcronyms = new TreeList(), this.AcronymsFocusedRowChanged);
            this.ResultsPage("Profanity", this.gridView6 = new GridView(), this.treeListProfanity = new TreeList(), this.ProfanityFocusedRowChanged);
            this.ResultsPage("Foreign words", this.gridView5 = new GridView(), this.treeListForeign = new TreeList(), this.ForeignFocusedRowChanged);
            this.TopAndFill(this.SmartEdit, 34, this.xtraTabControlResults, this.comboBoxResults, this.previousResultsButton, this.nextResultsButton, this.refreshResultsButton);
        }

        private void ResultsPage(string text, GridView view, TreeList tree, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler rowChanged,
            string gridField = "Word1", string treeField = "Text", System.EventHandler doubleClick = null, TreeListColumn extra = null)
        {
            var grid = new GridControl { MainView = view, Dock = DockStyle.Fill };
            grid.ViewCollection.Add(view);
            view.GridControl = grid;
            view.OptionsBehavior.Editable = false;
            view.OptionsView.ShowGroupPanel = false;
            view.FocusedRowChanged += rowChanged;
            view.Columns.AddRange(new GridColumn[] { this.Col("Found", gridField, 0), this.Col("Count", "Count", 1) });
            tree.Columns.Add(new TreeListColumn { Caption = "Text", FieldName = treeField, Visible = true, VisibleIndex = 0 });
            if (extra != null)
            {
                tree.Columns.Add(extra);
            }

            tree.OptionsBehavior.Editable = false;
            tree.OptionsView.ShowIndicator = false;
            tree.Dock = DockStyle.Fill;
            tree.DoubleClick += doubleClick ?? new System.EventHandler(this.SmartEditTreeDoubleClick);
            tree.FocusedNodeChanged += new FocusedNodeChangedEventHandler(this.SmartEditFocusedResultChanged);
            var split = new SplitContainerControl { Dock = DockStyle.Fill, Horizontal = false, SplitterPosition = 220 };
            split.Panel1.Controls.Add(grid);
            split.Panel2.Controls.Add(tree);
            split.Paint += new PaintEventHandler(this.smartEditSplitContainerPaint);
            var page = new XtraTabPage { Text = text };
            page.Controls.Add(split);
            this.xtraTabControlResults.TabPages.Add(page);
        }

        private void BuildStartPage()
        {
            this.labelControl4.Text = "Get started";
            this.labelControl4.Appearance.Font = new Font("Tahoma", 14F);
            this.labelControl4.SetBounds(60, 40, 200, 26);
            this.labelControl6.Text = "Help and community";
            this.labelControl6.Appearance.Font = new Font("Tahoma", 14F);
            this.labelControl6.SetBounds(60, 250, 250, 26);
            this.recentLabel.Text = "Recent";
            this.recentLabel.Appearance.Font = new Font("Tahoma", 14F);
            this.recentLabel.SetBounds(462, 40, 200, 26);
            this.pictureEdit1.SetBounds(20, 80, 32, 32);
            this.pictureEdit2.SetBounds(20, 180, 32, 32);
            this.pictureEdit3.SetBounds(20, 290, 32, 32);
            this.panelControl9.Controls.AddRange(new Control[] { this.labelControl4, this.labelControl6, this.recentLabel, this.pictureEdit1, this.pictureEdit2, this.pictureEdit3,
                this.StartLink("Back up project", 80, this.backupClick2),
                this.StartLink("Automatic backups", 105, this.autoBackupClick),
                this.StartLink("Export manuscript", 130, this.singleDocumentClick2),
                this.StartLink("Project Manager", 155, this.ProjectManagerClick),
                this.StartLink("Get help", 290, this.GetHelpClick),
                this.StartLink("Forums", 315, this.ForumsClick),
                this.StartLink("Blog", 340, this.BlogClick) });
            this.panelControl9.Dock = DockStyle.Fill;
            this.xtraTabStartPage.Controls.Add(this.panelControl9);
        }

        private HyperlinkLabelControl StartLink(string text, int top, System.EventHandler click)
        {
            var link = new HyperlinkLabelControl { Text = text };
            link.SetBounds(62, top, 200, 20);
            link.Click += click;
            return link;
        }

        private RibbonControl ribbonControl1;
        private RibbonPage ribbonPageProject;
        private RibbonPage homeRibbonPageWP;
        private RibbonPage ribbonPageView;
        private RibbonPage ribbonPageSmartEdit;
        private RibbonPage smartEditTrialRibbon;
        private RibbonPage ribbonPageHelp;
        private RibbonPageGroup smartEditTrialGroup;
        private DevExpress.XtraRichEdit.RichEditBarController richEditBarController1;
        private DevExpress.XtraRichEdit.UI.ShowLineSpacingFormItem showLineSpacingFormItem1;
        private DevExpress.XtraRichEdit.UI.CheckSpellingItem checkSpellingItem1;
        private DevExpress.XtraSpellChecker.SpellChecker spellChecker1;
        private DevExpress.XtraSpellChecker.SpellChecker spellCheckerNotes;
        private DevExpress.XtraSpellChecker.SharedDictionaryStorage sharedDictionaryStorage;
        private DevExpress.XtraBars.Docking.DockManager dockManager1;
        private PopupMenu contentTreeMenu;
        private PopupMenu scenesTabsMenu;
        private Timer wordCountTimer;
        private Timer saveDocsTimer;
        private Timer recentlyOpenedTimer;
        private ImageList treeImages;
        private OpenFileDialog openFileDialog1;
        private SaveFileDialog saveFileDialog1;
        private FolderBrowserDialog folderBrowserDialog1;
        private BarButtonItem SaveButton, homeBtn, contentBtn, fragmentsBtn, researchBtn, openBtn, newSceneBtn, newNoteBtn, newFolderBtn, renameBtn, deleteBtn;
        private BarButtonItem moveToFragmentsBtn, moveToDocumentBtn, AddImage, AddFile, AddBookmark, EditBookmarkBtn, findInProjectBtn, findInTreeBtn;
        private BarButtonItem importDocumentBtn, importFolderBtn, pageFourBtn, exportBtn, saveAsBtn, backupBtn, settingsBtn, projectManagerBtn;
        private BarButtonItem barButtonItem4, barButtonItem6, fragmentsWordCountBtn, barStatsBtn, leftSectionBtn, rightSectionBtn, zoomInBtn, zoomOutBtn;
        private BarButtonItem SimpleViewBtn, PrintViewBtn, paragraphBtn, printBtn, spellCheckButtonItem;
        private BarButtonItem websiteBtn, helpBtn, forumsBtn, shortcutsBtn, mailingListBtn, knowledgeBaseBtn, kbScenesBtn, kbResearchBtn, kbBackupBtn, aboutBtn;
        private BarButtonItem smartEditBtn, runAllBtn, runProseBtn, runDialogueBtn, repetitionsBtn, wordUsageBtn, sentencesBtn;
        private BarButtonItem wordsCheckBtn, phrasesCheckBtn, adverbsCheckBtn, monitoredCheckBtn, redundanciesCheckBtn, misusedCheckBtn, clichesCheckBtn, tagsCheckBtn;
        private BarButtonItem nounsCheckBtn, acronymsCheckBtn, profanityCheckBtn, foreignCheckBtn, senStartCheckBtn, senLengthCheckBtn, punctuationCheckBtn;
        private BarButtonItem smartEditSceneBtn, smartEditFolderBtn, smartEditDocumentBtn, smartEditPreviousResultBtn, smartEditNextResultBtn, smartEditExclusionBtn;
        private BarButtonItem monitoredListsBtn, exclusionsBtn, smartEditOptionsBtn, smartEditLicenseBtn, smartEditBuyBtn, aboutSmartEditBtn, whatIsSmartEditBtn, smartEditKbBtn;
        private BarButtonItem kbSmartEdit1Btn, kbSmartEdit2Btn, kbSmartEdit3Btn, kbSmartEdit4Btn, smartEditInstallBtn;
        private BarButtonItem closeTabMenu, closeAllbutThisMenu, closeAllToRightMenu, closeAllToLeftMenu;
        private PanelControl panelControlLeft, panelControlRight, panelControl9;
        private SplitterControl splitterControl1, splitterControl2;
        private XtraTabControl xtraTabControlLeft, xtraTabControlRight, xtraTabControlWordProcessor, xtraTabControlResults;
        private XtraTabPage xtraTabPage1, xtraTabPage5, xtraTabPageResearch, xtraTabPageSearch, xtraTabPageNotes, SmartEdit, tabPageStats, xtraTabStartPage;
        private XtraUserControl notesUserControl;
        private PictureEdit pictureEdit1, pictureEdit2, pictureEdit3;
        private LabelControl labelControl4, labelControl6, recentLabel;
        private HyperlinkLabelControl hyperlinkLabelControl2, searchLinkDoc, searchLinkFragments, searchLinkResearch;
        private ComboBoxEdit searchCombo, statsTypeCombo, comboBoxResults;
        private CheckEdit documentSearchOnly;
        private SimpleButton stopSearchButton, refreshStatsButton, previousResultsButton, nextResultsButton, refreshResultsButton;
        private TreeList treeListManuscript, treeListFragments, treeListResearch, treeListSearchDocument, treeListSearchFragments, treeListSearchResearch;
        private TreeList treeListWordsResults, treeListPhrasesResults, treeListAdverbs, treeListMonitored, treeListRedundancies, treeListPunctuation, treeListMisused;
        private TreeList treeListCliches, treeListSenStart, treeListSentenceLength, treeListTags, treeListNouns, treeListAcronyms, treeListProfanity, treeListForeign;
        private TreeListColumn treeListColumn1, treeListColumn4, treeListColumn6, treeListColumn22, treeListColumn23;
        private GridControl gridStats;
        private GridView gridView1, gridView2, gridView3, gridView4, gridView5, gridView6, gridView7, gridView8, gridView9, gridView10;
        private GridView gridView12, gridView14, gridView15, gridView17, gridView19, gridView20;
    }
}
