/*
 * Holds all of a book's item lists at once: one per section tree, plus the recently opened items.
 */
using System.Collections.Generic;
using System.Linq;

namespace AtomicBiz.View_Models
{
    public class ScribblerViewModel
    {
        /// <summary>
        /// The book name is the caption of the content tree's root, the item with ParentId 0, or ""
        /// if there is none.
        /// </summary>
        public string BookName => ContentTree.FirstOrDefault(i => i.ParentId == 0)?.Caption ?? "";

        public List<TreeItemViewModel> ContentTree { get; set; } = new List<TreeItemViewModel>();

        public List<TreeItemViewModel> FragmentsTree { get; set; } = new List<TreeItemViewModel>();

        public List<TreeItemViewModel> ResearchTree { get; set; } = new List<TreeItemViewModel>();

        public List<TreeItemViewModel> RecentTree { get; set; } = new List<TreeItemViewModel>();
    }
}
