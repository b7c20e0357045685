/*
 * An item as shown in a section tree. BookService fills Messages to report a failed operation in
 * place of a real item.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Common;

namespace AtomicBiz.View_Models
{
    public class TreeItemViewModel
    {
        public int ID { get; set; }

        public int ParentId { get; set; }

        public string Caption { get; set; }

        public ItemType ItemType { get; set; }

        public ItemSection ItemSection { get; set; }

        public int TreePosition { get; set; }

        public bool TreeOpen { get; set; }

        public string FileExtension { get; set; }

        public List<ItemMessage> Messages { get; set; } = new List<ItemMessage>();

        /// <summary>
        /// Book items read as "section" and both bookmark kinds as "bookmark". Other types give
        /// their enum name in lower case.
        /// </summary>
        public string ItemTypeAsString()
        {
            switch (ItemType)
            {
                case ItemType.Book:
                    return "section";
                case ItemType.BookmarkExt:
                case ItemType.BookmarkInt:
                    return "bookmark";
                default:
                    return ItemType.ToString().ToLower();
            }
        }

        /// <summary>
        /// Sorts the given list in place by TreePosition and ignores this instance. ToList copies
        /// the order before Clear, since OrderBy is lazy and would otherwise read the emptied list.
        /// </summary>
        public void SortListOfMe(List<TreeItemViewModel> list)
        {
            var sorted = list.OrderBy(i => i.TreePosition).ToList();
            list.Clear();
            list.AddRange(sorted);
        }
    }

    public class ItemMessage
    {
        public int Type { get; set; }

        public string Text { get; set; }
    }
}
