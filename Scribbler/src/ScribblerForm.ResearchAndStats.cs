using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Linq;
using AtomicBiz;
using AtomicBiz.View_Models;
using Core.Common;
using Core.Engine;
using Core.Forms;
using DevExpress.XtraBars;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.Data;
using DevExpress.XtraTreeList;
using DevExpress.XtraSpellChecker;
using DevExpress.XtraTab;
using DevExpress.XtraTab.ViewInfo;
using DevExpress.XtraBars.Ribbon;
using Scribbler.Code.Interfaces;
using Scribbler.ApiCalls;
using Scribbler.Code;

namespace Scribbler.Forms
{
	public partial class ScribblerForm : RibbonForm, IProgressView
	{
		private void AddFileClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				AppSettings settings = _settingsService.LoadAppSettings();
				openFileDialog1.FileName = string.Empty;
				openFileDialog1.InitialDirectory = settings.AddFileFolder;
				openFileDialog1.Filter = "All files (*.*)|*.*";
				openFileDialog1.Title = "Choose a file to add to your project";
				openFileDialog1.Multiselect = true;

				if (openFileDialog1.ShowDialog() == DialogResult.OK)
				{
					string folder = Path.GetDirectoryName(openFileDialog1.FileName);
					// With several files selected, FileName is the first one. Its folder is stored
					// only when it differs from the saved one.
					if (folder != settings.AddFileFolder)
					{
						settings.AddFileFolder = folder;
						_settingsService.SaveAppSettings(settings);
					}
					string[] filenames = openFileDialog1.FileNames;
					AddNewFiles(filenames);
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		private void AddNewFiles(string[] fileNames)
		{
			TreeList tl = GetActiveLeftTree();

			if (tl == treeListResearch)
			{
				var selectedTreeItem = GetItemForFocusedNode();
				if (selectedTreeItem == null)
				{
					selectedTreeItem = (TreeItemViewModel)treeListResearch.GetDataRecordByNode(treeListResearch.Nodes[0]);
				}
				if (selectedTreeItem != null)
				{
					// The expanded state is saved here and restored after RefreshDataSource below.
					_researchTreeViewState.SaveState();

					// New items are appended after the existing children of the focused node, or
					// of the first root node when nothing is focused.
					int sortOrder = (tl.FocusedNode ?? treeListResearch.Nodes[0]).Nodes.Count;
					List<TreeItemViewModel> model = GetModelForTree(treeListResearch);
					TreeItemViewModel newTreeItem = null;
					Cursor.Current = Cursors.WaitCursor;

					foreach (string fileName in fileNames)
					{
						// The folder string must already end in a separator, because "Import" is
						// appended to it directly.
						string importFolder = string.Format("{0}{1}", GeneralHelper.GetOsFolder(OsFolders.AppDataAs), "Import");
						Directory.CreateDirectory(importFolder);
						if (File.Exists(fileName))
						{
							if (GeneralHelper.FileIsDocument(fileName))
							{
								newTreeItem = _bookService.ImportDocument(ItemSection.Research, fileName, selectedTreeItem.ID);
							}
							else
							{
								// Non-document files are copied into the import folder, and the
								// service adds that copy. A copy or add failure is logged and the
								// loop moves on to the next file.
								string tmpFile = string.Format("{0}\\{1}", importFolder, Path.GetFileName(fileName));
								try
								{
									File.Copy(fileName, tmpFile, true);
									newTreeItem = _bookService.AddFile(ItemSection.Research, selectedTreeItem.ID, sortOrder, tmpFile);
									File.Delete(tmpFile);
								}
								catch (Exception ex)
								{
									Logger.LogException(ex, true);
								}
							}
							// newTreeItem is not reset for each file, so after a missing or failed
							// file it still holds the previous item. The Contains check keeps that
							// item from being added twice, and sortOrder only advances when a new
							// item is really added.
							if (newTreeItem != null && !model.Contains(newTreeItem))
							{
								model.Add(newTreeItem);
								sortOrder++;
							}
						}
					}

					Cursor.Current = Cursors.Default;

					xtraTabControlLeft.SelectedTabPage = xtraTabPageResearch;
					MakeLeftPanelVisible();

					treeListResearch.RefreshDataSource();
					_researchTreeViewState.LoadState();

					if (newTreeItem != null)
					{
						GoToTreeItem(newTreeItem, true, true);
					}
				}
			}
		}

		private void AddBookmarkClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				TreeList tl = GetActiveLeftTree();

				var bookmarkDlg = new BookmarkDlg();
				if (bookmarkDlg.ShowDialog() == DialogResult.OK)
				{
					string url = GeneralHelper.MakeFullUrl(bookmarkDlg.Url);
					string title = bookmarkDlg.Title.Trim();

					if (tl == treeListResearch)
					{
						var selectedTreeItem = GetItemForFocusedNode();
						if (selectedTreeItem == null)
						{
							selectedTreeItem = (TreeItemViewModel)treeListResearch.GetDataRecordByNode(treeListResearch.Nodes[0]);
						}
						if (selectedTreeItem != null)
						{
							_researchTreeViewState.SaveState();
							
							int sortOrder = (tl.FocusedNode ?? treeListResearch.Nodes[0]).Nodes.Count;
							List<TreeItemViewModel> model = GetModelForTree(treeListResearch);
							TreeItemViewModel newTreeItem = _bookService.AddBookMark(selectedTreeItem.ItemSection, title, selectedTreeItem.ID, sortOrder, url);
							model.Add(newTreeItem);
							
							xtraTabControlLeft.SelectedTabPage = xtraTabPageResearch;
							MakeLeftPanelVisible();
							
							treeListResearch.RefreshDataSource();
							_researchTreeViewState.LoadState();

							if (newTreeItem != null)
							{
								GoToTreeItem(newTreeItem, true, true);

								// A bookmark with an empty title goes straight into rename so the
								// user can name it.
								if (string.IsNullOrEmpty(title))
								{
									RenameTreeItem();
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

		private void EditBookmarkClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				TreeItemViewModel selectedTreeItem = GetItemForFocusedNode();
				if (selectedTreeItem != null)
				{
					if (selectedTreeItem.ItemType == ItemType.BookmarkExt)
					{
						string oldUrl = _bookService.GetBookmark(selectedTreeItem.ID);
						var bookmarkDlg = new BookmarkDlg(oldUrl, selectedTreeItem.Caption);
						if (bookmarkDlg.ShowDialog() == DialogResult.OK)
						{
							string newUrl = GeneralHelper.MakeFullUrl(bookmarkDlg.Url);
							string newTitle = bookmarkDlg.Title.Trim();
							// URL and caption are saved separately and only when they changed. The
							// caption is updated in place on the node, without a full refresh.
							if (!oldUrl.Equals(newUrl))
							{
								_bookService.ChangeBookmarkUrl(selectedTreeItem.ID, newUrl);
							}
							if (!selectedTreeItem.Caption.Equals(newTitle))
							{
								_bookService.RenameItem(selectedTreeItem.ID, newTitle);
								selectedTreeItem.Caption = newTitle;
								treeListResearch.RefreshNode(treeListResearch.FocusedNode);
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

		private void SimpleViewDown(object sender, ItemClickEventArgs e)
		{
			try
			{
				// Ignored while _appLoading is set, so only user changes update the layout and the
				// saved setting.
				if (!_appLoading)
				{
					_wpPages.UpdatePrintLayout(false);
					var settings = _settingsService.LoadAppSettings();
					settings.PrintLayout = false;
					_settingsService.SaveAppSettings(settings);
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		private void PrintViewDown(object sender, ItemClickEventArgs e)
		{
			try
			{
				if (!_appLoading)
				{
					_wpPages.UpdatePrintLayout(true);
					var settings = _settingsService.LoadAppSettings();
					settings.PrintLayout = true;
					_settingsService.SaveAppSettings(settings);
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		private void ParagraphClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				showLineSpacingFormItem1.PerformClick();
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		public void MakeMeActive(TreeItemViewModel item)
		{
			_activeItem = item;
			UpdateCaption();
			RefreshTree();
		}

		private void ShortcutsClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				GeneralHelper.OpenUrl("https://www.writingapp.example/Manual/Page/Shortcuts/", true);
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		private void KnowledgeBaseClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				// The menu item's Tag holds the knowledge base id. A non-numeric Tag throws, and
				// the exception is logged here.
				GeneralHelper.OpenUrl(KnowledgeBaseHelper.GetKnowledgeBaseUrlForId(Convert.ToInt32(e.Item.Tag)), true);
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		private void KnowledgeBaseBtnClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				GeneralHelper.OpenUrl(KnowledgeBaseHelper.GetKnowledgeBaseUrlForId(1), true);
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		private void ScenesTabPopup(object sender, CancelEventArgs e)
		{
			try
			{
				// tabCurrent is an index among all pages, including hidden ones, while tabCount
				// counts only visible pages.
				int tabCurrent = xtraTabControlWordProcessor.TabPages.IndexOf(xtraTabControlWordProcessor.SelectedTabPage);
				int tabCount = xtraTabControlWordProcessor.TabPages.Where(t => t.PageVisible).Count();
				if (tabCount == 1)
				{
					closeTabMenu.Enabled = !(xtraTabControlWordProcessor.SelectedTabPage == xtraTabStartPage);
					closeAllbutThisMenu.Enabled = false;
					closeAllToRightMenu.Enabled = false;
					closeAllToLeftMenu.Enabled = false;
				}
				else
				{
					closeTabMenu.Enabled = tabCount > 1;
					// Close-all-but-this needs at least three visible tabs and is never offered on
					// the start page.
					closeAllbutThisMenu.Enabled = ((xtraTabControlWordProcessor.SelectedTabPage != xtraTabStartPage) && (tabCount > 2));
					closeAllToRightMenu.Enabled = !(tabCurrent == (tabCount - 1));
					// The selected tab must be at index 2 or more for close-left to be enabled.
					closeAllToLeftMenu.Enabled = (tabCurrent > 1 && (_wpPages.PageCount > 1));
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		private void closeTabClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				CloseCurrentTab();
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		private void closeAllButThisClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				// Tabs are closed only after a successful save. If the save fails, nothing closes.
				if (PerformSave())
				{
					// The pages are taken into a list before any are closed, so the loop does not
					// run over the live TabPages collection.
					var tabPages = xtraTabControlWordProcessor.TabPages.Where(p => p != xtraTabControlWordProcessor.SelectedTabPage && p != xtraTabStartPage).ToList();
					for (int i = 0; i < tabPages.Count; i++)
					{
						var docPage = _wpPages.GetPage(tabPages[i]);
						if (docPage != null)
							_wpPages.ClosePage(docPage);
					}
					SetActivePage();
				}
				else
				{
					XtraMessageBox.Show("There was a problem saving your work. Ensure that no other software is accessing your project, then try again.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		private void closeAllToRightClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				if (PerformSave())
				{
					var tabPages = xtraTabControlWordProcessor.TabPages.Where(p => p != xtraTabStartPage).ToList();
					// If the start page is selected, every document tab counts as "to the right"
					// and is closed. Otherwise closing starts after the selected tab, which itself
					// stays open.
					bool activated = (xtraTabControlWordProcessor.SelectedTabPage == xtraTabStartPage);
					for (int i = 0; i < tabPages.Count; i++)
					{
						if (activated)
						{
							var docPage = _wpPages.GetPage(tabPages[i]);
							if (docPage != null)
								_wpPages.ClosePage(docPage);
						}
						else
						{
							if (tabPages[i] == xtraTabControlWordProcessor.SelectedTabPage)
								activated = true;
						}
					}
					SetActivePage();
				}
				else
				{
					XtraMessageBox.Show("There was a problem saving your work. Ensure that no other software is accessing your project, then try again.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		private void closeAllToLeftClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				if (PerformSave())
				{
					var tabPages = xtraTabControlWordProcessor.TabPages.Where(p => p != xtraTabStartPage).ToList();
					bool deactivated = false;
					// Walks backwards, so only the tabs before the selected one are closed.
					for (int i = tabPages.Count - 1; i >= 0; i--)
					{
						if (deactivated)
						{
							var docPage = _wpPages.GetPage(tabPages[i]);
							if (docPage != null)
								_wpPages.ClosePage(docPage);
						}
						else
						{
							if (tabPages[i] == xtraTabControlWordProcessor.SelectedTabPage)
								deactivated = true;
						}
					}
					SetActivePage();
				}
				else
				{
					XtraMessageBox.Show("There was a problem saving your work. Ensure that no other software is accessing your project, then try again.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		private void TabControlDragOver(object sender, DragEventArgs e)
		{
			try
			{
				var tc = sender as XtraTabControl;
				if (tc == null)
					return;

				var info = tc.CalcHitInfo(tc.PointToClient(new Point(e.X, e.Y)));
				// The start page is never a drop target, and hovering over empty strip space
				// refuses the drop.
				if (info.Page != null && info.Page != xtraTabStartPage)
				{
					if (info.Page != _tabDragPage)
					{
						// A hovered tab to the left takes the dragged tab at its own index, before
						// it. A hovered tab to the right takes it at index + 1, after it.
						if (tc.TabPages.IndexOf(info.Page) < tc.TabPages.IndexOf(_tabDragPage))
						{
							if (info.Page == _tabDragPreviousPage)
							{
								// Same hysteresis going left: after a swap, the move only repeats
								// when a point 20 px further left lands on another tab.
								XtraTabHitInfo newInfo = tc.CalcHitInfo(tc.PointToClient(new Point(e.X - 20, e.Y)));
								if (newInfo.Page != null && newInfo.Page != info.Page)
									tc.TabPages.Move(tc.TabPages.IndexOf(info.Page), _tabDragPage);
							}
							else
							{
								tc.TabPages.Move(tc.TabPages.IndexOf(info.Page), _tabDragPage);
							}
						}
						else
						{
							if (info.Page == _tabDragPreviousPage)
							{
								// Hysteresis for the right-hand case: after a swap the dragged tab
								// sits next to the tab it just passed, so the move only repeats
								// when a point 20 px further right falls on a different tab.
								// Without this the two tabs would swap back and forth on every
								// DragOver.
								XtraTabHitInfo newInfo = tc.CalcHitInfo(tc.PointToClient(new Point(e.X + 20, e.Y)));
								if (newInfo.Page != null && newInfo.Page != info.Page)
									tc.TabPages.Move(tc.TabPages.IndexOf(info.Page) + 1, _tabDragPage);
							}
							else
							{
								tc.TabPages.Move(tc.TabPages.IndexOf(info.Page) + 1, _tabDragPage);
							}
						}

						_tabDragPreviousPage = info.Page;
					}
					e.Effect = DragDropEffects.Move;
				}
				else
				{
					e.Effect = DragDropEffects.None;
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		private void TabControlMouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				ResetTabControlDrag();
				var tc = sender as XtraTabControl;
				// Puts the tab context menu back, since RichEditMouseDown removes it.
				ribbonControl1.SetPopupContextMenu(xtraTabControlWordProcessor, scenesTabsMenu);
				_tabDragPt = new Point(e.X, e.Y);
				var info = tc.CalcHitInfo(_tabDragPt);
				// Pressing on empty strip space clears the point, so MouseMove never starts a
				// drag. The start page can never be dragged.
				if (info.Page != xtraTabStartPage)
				{
					_tabDragPage = info.Page;
					if (info.Page == null)
						_tabDragPt = System.Drawing.Point.Empty;
				}
				else
				{
					_tabDragPage = null;
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		private void TabControlMouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Left && _tabDragPage != null && _tabDragPt != Point.Empty)
				{
					// A drag starts only after the pointer moves past the system drag size on
					// either axis, so a plain click never starts one. A press at (0,0) matches the
					// "no drag" value and never drags.
					if (Math.Abs(e.X - _tabDragPt.X) > SystemInformation.DragSize.Width || Math.Abs(e.Y - _tabDragPt.Y) > SystemInformation.DragSize.Height)
						xtraTabControlWordProcessor.DoDragDrop(sender, DragDropEffects.Move);
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		private void ResetTabControlDrag()
		{
			_tabDragPreviousPage = null;
			_tabDragPage = null;
			_tabDragPt = System.Drawing.Point.Empty;
		}

		private void TreeMouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				// Clears tab drag state so a drag left over from the tab strip cannot carry into
				// the tree.
				ResetTabControlDrag();
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		public void RichEditMouseDown()
		{
			ribbonControl1.SetPopupContextMenu(xtraTabControlWordProcessor, null);
		}

		private void SetUpDarkSkin(bool opening)
		{
			var darkColor = System.Drawing.Color.FromArgb(38, 38, 38);
			var lightColor = DarkTheme ? System.Drawing.Color.FromArgb(218, 218, 218) : System.Drawing.Color.FromArgb(60, 60, 60);
			pictureEdit1.Properties.Appearance.BackColor = DarkTheme ? darkColor : System.Drawing.Color.White;
			pictureEdit2.Properties.Appearance.BackColor = DarkTheme ? darkColor : System.Drawing.Color.White;
			pictureEdit3.Properties.Appearance.BackColor = DarkTheme ? darkColor : System.Drawing.Color.White;
			labelControl4.ForeColor = lightColor;
			labelControl6.ForeColor = lightColor;
			recentLabel.ForeColor = lightColor;
			// The recent list is redrawn only after opening, not during form opening.
			if (!opening)
			{
				RedrawRecentStartPageList();
			}
		}

		private void dailyWordCountEv(object sender, EventArgs e)
		{
			try
			{
				if (_settingsService.LoadAppSettings().DailyWordCount)
				{
					DateTime dt = DateTime.Now;
					DateTime eod = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
					// This only fires in the last 10 minutes before 23:59:59. At 23:50:30 the gap
					// is 8.5 minutes, so the count runs; at 23:49:59 the gap is exactly 10, so it
					// does not.
					if (eod.Subtract(dt).TotalMinutes < 10) // let's catch it up before midnight
					{
						Thread t = new Thread(new ThreadStart(DoDailyWordCount));
						t.Start();
					}
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		// on separate thread
		public void DoDailyWordCount()
		{
			_bookService.SetDailyWordCounts(_viewModel.ContentTree, _viewModel.FragmentsTree, string.Empty);
		}

		private void SetStatsType()
		{
			// Index 1 selects Daily and 2 selects Duration. Any other index, including 0 or none,
			// selects Cumulative. The type is set on the class, so it applies to every row.
			if (statsTypeCombo.SelectedIndex == 1)
			{
				DailyStatsViewModel.Type = StatsType.Daily;
			}
			else if (statsTypeCombo.SelectedIndex == 2)
			{
				DailyStatsViewModel.Type = StatsType.Duration;
			}
			else
			{
				DailyStatsViewModel.Type = StatsType.Cumulative;
			}
			RefreshStatsGrid();
			gridView1.UpdateTotalSummary();
		}

		private void RefreshStatsGrid()
		{
			gridStats.DataSource = _DailyStats;
			gridStats.MainView.LayoutChanged();
		}

		private void statsClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				if (barStatsBtn.Down)
				{
					if (!_settingsService.LoadAppSettings().DailyWordCount)
					{
						XtraMessageBox.Show("Daily Word Counts are switched off. Visit the Settings dialog to switch them on.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}
					// Stats are loaded only on first show. After that, refreshWordCountClick
					// reloads them.
					if (_DailyStats == null)
					{
						Cursor.Current = Cursors.WaitCursor;
						gridStats.DataSource = null;
						SetStatsType();
						_DailyStats = _bookService.GetDailyStats();
						RefreshStatsGrid();
						Cursor.Current = Cursors.Default;
					}
					if (!panelControlRight.Visible)
					{
						rightSectionBtn.PerformClick();
					}
					xtraTabControlRight.SelectedTabPage = tabPageStats;
				}
				else
				{
					// show either notes or close whole thing.
					if (_notePanels.NotesCount > 0)
					{
						xtraTabControlRight.SelectedTabPage = xtraTabPageNotes;
					}
					else
					{
						rightSectionBtn.PerformClick();
					}
				}
				smartEditBtn.Down = false;
			}
			catch (Exception ex)
			{
				Cursor.Current = Cursors.Default;
				Logger.LogException(ex, true);
			}
		}

		private void WordCountTotalCalculate(object sender, CustomSummaryEventArgs e)
		{
			try
			{
				// Only the Finalize pass sets the total; the start and per-row passes are ignored.
				if (e.SummaryProcess == CustomSummaryProcess.Finalize)
				{
					GridColumnSummaryItem item = e.Item as GridColumnSummaryItem;
					if (item == null)
					{
						return;
					}
					// Nothing is set when there are no rows. The word-count total is not a sum; it
					// is taken from the first row's TotalWordCount. Every other column's footer
					// gets the label text instead.
					if (_DailyStats.Any()) // this was actually causing a crash on delete which should no longer happen as the grid (hopefully) updates now.
					{
						DailyStatsViewModel r = _DailyStats[0];
						if (item.FieldName == "DisplayTotalWordCount")
						{
							e.TotalValue = r.TotalWordCount;
						}
						else // use for labels /word count info grid
						{
							e.TotalValue = "Total: ";
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		private void StatsTypeChange(object sender, EventArgs e)
		{
			try
			{
				SetStatsType();
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
			}
		}

		private void refreshWordCountClick(object sender, EventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				// Saves first so the recount includes unsaved edits.
				PerformSave();
				gridStats.DataSource = null;
				_bookService.SetDailyWordCounts(_viewModel.ContentTree, _viewModel.FragmentsTree, string.Empty);
				_DailyStats = _bookService.GetDailyStats();
				RefreshStatsGrid();
				Cursor.Current = Cursors.Default;
			}
			catch (Exception ex)
			{
				Cursor.Current = Cursors.Default;
				Logger.LogException(ex, true);
			}
		}

		private void MailingListClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				GeneralHelper.OpenUrl("https://www.writingapp.example/Home/MailingList/", true);
			}
			catch (Exception ex)
			{
				Cursor.Current = Cursors.Default;
				Logger.LogException(ex, true);
			}
		}

		private bool DoCheckForUpdates(bool silent)
		{
			// Returns false only when the user accepts the download. It returns true for no
			// update, for a declined update and for a failed check.
			bool newUpdates = true;
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				Logger.Log("Checking for updates", Logtype.Info);
				Updates updates = new Updates();
				var updateAvail = updates.CheckForUpdates();
				Logger.Log("Updates checked", Logtype.Info);
				if (updateAvail != null)
				{
					var settings = _settingsService.LoadAppSettings();
					// The date is recorded whenever the check returns a result, even if no newer
					// version exists.
					settings.LastUpdatedDate = DateTime.Now.ToShortDateString();
					_settingsService.SaveAppSettings(settings);
					// Versions are compared as floats, and an unparsable string counts as 1. For
					// example, "2.5" beats "2.4".
					var latest = updateAvail.LatestVersion.ToFloatDefault(1f);
					var current = AtomicConst.AtomicVersionNumber.ToFloatDefault(1f);
					if (latest > current)
					{
						Logger.Log("Update available", Logtype.Info);
						// Cancel is treated the same as No.
						if (XtraMessageBox.Show("A new version of Atomic Scribbler is available. Do you want to download?", "Question", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
						{
							newUpdates = false;
							Logger.Log("Getting new version", Logtype.Info);
							GeneralHelper.OpenUrl("https://www.writingapp.example/Home/DownloadRelease/", true);
						}
					}
					else
					{
						Logger.Log("Using latest version", Logtype.Info);
						if (!silent)
							XtraMessageBox.Show("You are using the latest version of Atomic Scribbler.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				else
				{
					Logger.Log("Update check failed", Logtype.Info);
					if (!silent)
						XtraMessageBox.Show("Unable to check for updates at this time.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, true);
				if (!silent)
					XtraMessageBox.Show("Unable to check for updates at this time.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			finally
			{
				// Runs on every path, so the pending check flag and the wait cursor are always
				// cleared.
				Settings.CheckForUpdatesNow = false;
				Cursor.Current = Cursors.Default;
			}
			return newUpdates;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
