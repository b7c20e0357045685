// Stand-in for DevExpress (not served by any registry here): TreeList columns.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DevExpress.XtraTreeList.Columns
{
    public partial class TreeListColumn
    {
        private bool _visible;
        private int _visibleIndex = -1, _width = 75;

        internal TreeList TreeList { get; set; }

        public string FieldName { get; set; }

        public string Caption { get; set; }

        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();

        /// <summary>
        /// Showing a column with no index gives it index 99 in this stub, unlike DevExpress, which
        /// appends it after the visible columns.
        /// </summary>
        public bool Visible { get => _visible; set { _visible = value; if (value && _visibleIndex < 0) _visibleIndex = 99; TreeList?.Invalidate(); } }

        public int VisibleIndex { get => _visibleIndex; set { _visibleIndex = value; Visible = value >= 0; } }

        public int Width { get => _width; set { _width = value; TreeList?.Invalidate(); } }
    }

    public partial class TreeListOptionsColumn
    {
        public bool AllowFocus { get; set; } = true;
    }

    public partial class TreeListColumnCollection : Collection<TreeListColumn>
    {
        private readonly TreeList _treeList;

        internal TreeListColumnCollection(TreeList treeList) { _treeList = treeList; }

        public void AddRange(IEnumerable<TreeListColumn> columns)
        {
            foreach (var c in columns) Add(c);
        }

        protected override void InsertItem(int index, TreeListColumn item)
        {
            item.TreeList = _treeList;
            base.InsertItem(index, item);
            _treeList.Invalidate();
        }
    }
}
