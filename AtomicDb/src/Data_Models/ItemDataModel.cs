/*
 * Holds one item's ID, type, section, caption, parent ID, tree position, whether its tree node is
 * open, and file extension.
 */
using Core.Common;

namespace AtomicDb.Data_Models
{
    public class ItemDataModel
    {
        public int ItemId { get; set; }

        public ItemType ItemType { get; set; }

        public ItemSection ItemSection { get; set; }

        public string Caption { get; set; }

        public int ParentId { get; set; }

        public int TreePosition { get; set; }

        public bool TreeOpen { get; set; }

        public string FileExtension { get; set; }

    }
}
