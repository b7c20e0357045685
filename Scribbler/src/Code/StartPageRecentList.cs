/*
 * Builds the clickable labels that list recently used scenes and notes on the start page.
 * StartPageRecentList holds the current labels, replaces them on each RebuildList, and asks the
 * form to redraw the list once the form is shown. Clicking a label passes its tree item to the
 * form's page-open action, and any exception from that is logged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AtomicBiz.View_Models;
using Core.Common;
using DevExpress.XtraEditors;
using Scribbler.Forms;

namespace Scribbler.Code
{
    public class RecentItem : LabelControl
    {
        public RecentItem(TreeItemViewModel item, bool darkTheme)
        {
            Item = item;
            AutoSize = false;
            Size = new Size(420, 26);
            Font = new Font("Tahoma", 11F);
            ForeColor = darkTheme ? Color.FromArgb(120, 170, 230) : Color.FromArgb(30, 90, 170);
            Cursor = Cursors.Hand;
            Text = (item.ItemType == ItemType.Note ? "Note: " : "") + item.Caption;
        }

        public TreeItemViewModel Item { get; }
    }

    public class StartPageRecentList
    {
        private readonly ScribblerForm _form;

        public StartPageRecentList(ScribblerForm form)
        {
            _form = form;
            form.Shown += (s, e) => form.RedrawRecentList();
        }

        public List<RecentItem> RecentItems { get; } = new List<RecentItem>();

        public void RebuildList(IList<TreeItemViewModel> recentTree, bool darkTheme)
        {
            // The old labels are disposed before the list is cleared, because each rebuild creates
            // new controls and the old ones are no longer used.
            RecentItems.ForEach(r => r.Dispose());
            RecentItems.Clear();
            // Only scenes and notes are kept, and at most the first 12 of them in the order given.
            // Folders and other item types are skipped and do not count toward the 12.
            foreach (var item in recentTree.Where(i => i.ItemType == ItemType.Scene || i.ItemType == ItemType.Note).Take(12))
            {
                var recent = new RecentItem(item, darkTheme);
                recent.Click += (s, e) =>
                {
                    try
                    {
                        _form.PageOpenAction(item, false);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                };
                RecentItems.Add(recent);
            }
        }
    }
}
