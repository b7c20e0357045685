// Stand-in for DevExpress (not served by any registry here): the grid's views and columns.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Base
{
    public partial class BaseView : Component
    {
        public GridControl GridControl { get; set; }

        public void LayoutChanged() => GridControl?.RefreshDataSource();
    }

    public partial class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int focusedRowHandle) { FocusedRowHandle = focusedRowHandle; }

        public int FocusedRowHandle { get; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public partial class GridView : BaseView
    {
        private const int InvalidRowHandle = int.MinValue;
        private readonly Dictionary<GridSummaryItem, string> _totals = new Dictionary<GridSummaryItem, string>();
        private int _lastRow = InvalidRowHandle;
        private object _lastSource;

        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event CustomSummaryEventHandler CustomSummaryCalculate;

        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public Padding UserCellPadding { get; set; }
        public object DataSource => GridControl?.DataSource;
        private DataGridView Grid => GridControl?.Grid;
        public int RowCount => Grid?.Rows.Count ?? 0;
        public int SelectedRowsCount => Grid?.SelectedRows.Count ?? 0;

        public int FocusedRowHandle
        {
            get => Grid?.CurrentCell?.RowIndex ?? InvalidRowHandle;
            set { if (value >= 0 && value < RowCount && Grid.ColumnCount > 0) Grid.CurrentCell = Grid.Rows[value].Cells[Grid.CurrentCell?.ColumnIndex ?? 0]; }
        }

        /// <summary>
        /// Gives the grid's row index, so it equals the data source row only while rows keep source
        /// order; DevExpress maps the handle to the source row through sorting.
        /// </summary>
        public int GetFocusedDataSourceRowIndex() => Grid?.CurrentCell?.RowIndex ?? -1;

        internal void RaiseFocusedRowChanged()
        {
            int row = FocusedRowHandle;
            if (row == _lastRow && DataSource == _lastSource) return;
            _lastRow = row;
            _lastSource = DataSource;
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(row));
        }

        /// <summary>
        /// Raises CustomSummaryCalculate only for Start and Finalize, with no per-row Calculate
        /// pass as in DevExpress, and leaves Sum, Count and other built-in summaries without text.
        /// </summary>
        public void UpdateTotalSummary()
        {
            _totals.Clear();
            foreach (var item in Columns.SelectMany(c => c.Summary).Where(s => s.SummaryType == SummaryItemType.Custom))
            {
                var e = new CustomSummaryEventArgs { Item = item, SummaryProcess = CustomSummaryProcess.Start };
                CustomSummaryCalculate?.Invoke(this, e);
                e.SummaryProcess = CustomSummaryProcess.Finalize;
                CustomSummaryCalculate?.Invoke(this, e);
                _totals[item] = string.Format(item.DisplayFormat ?? "{0}", e.TotalValue);
            }
            GridControl?.Footer.Invalidate();
        }

        internal string SummaryText(GridSummaryItem item) => _totals.TryGetValue(item, out var text) ? text : "";
    }

    public partial class GridOptionsView
    {
        public bool ShowFooter { get; set; }

        public bool ShowGroupPanel { get; set; } = true;
    }

    public partial class GridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public partial class GridColumn
    {
        private int _visibleIndex = -1;

        public string FieldName { get; set; }

        public string Caption { get; set; }

        public bool Visible { get; set; }

        public int VisibleIndex { get => _visibleIndex; set { _visibleIndex = value; Visible = value >= 0; } }

        public GridColumnSummaryItemCollection Summary { get; } = new GridColumnSummaryItemCollection();
    }

    public partial class GridColumnCollection : List<GridColumn>
    {
    }
}
