// Stand-in for DevExpress (not served by any registry here): the GridControl, a DataGridView with a summary footer.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public partial class GridControl : Control
    {
        /// <summary>
        /// The grid is read-only in this stub, unlike a DevExpress GridView, which is editable by
        /// default.
        /// </summary>
        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, AllowUserToResizeRows = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false, RowHeadersVisible = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = Color.White, BorderStyle = BorderStyle.None
        };
        internal readonly Panel Footer = new Panel { Dock = DockStyle.Bottom, Height = 24, Visible = false };
        private object _dataSource;
        private BaseView _mainView;
        private bool _rebinding;

        public GridControl()
        {
            Controls.Add(Grid);
            Controls.Add(Footer);
            // The focused-row event is queued with BeginInvoke here, so it runs after the cell
            // change completes, unlike DevExpress, which raises FocusedRowChanged during the focus
            // change.
            Grid.CurrentCellChanged += (s, e) => { if (!_rebinding && IsHandleCreated) BeginInvoke((Action)(() => (MainView as GridView)?.RaiseFocusedRowChanged())); };
            Grid.ColumnWidthChanged += (s, e) => Footer.Invalidate();
            Grid.Scroll += (s, e) => Footer.Invalidate();
            Footer.Paint += PaintFooter;
        }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public object DataSource { get => _dataSource; set { _dataSource = value; RefreshDataSource(); } }

        public BaseView MainView
        {
            get => _mainView;
            set
            {
                _mainView = value;
                if (value != null) value.GridControl = this;
                RefreshDataSource();
            }
        }

        /// <summary>
        /// Only layout is suspended here, unlike DevExpress, where BeginUpdate holds back
        /// repainting until EndUpdate.
        /// </summary>
        public void BeginUpdate() => SuspendLayout();

        public void EndUpdate()
        {
            ResumeLayout();
            RefreshDataSource();
        }

        public new bool Focus() => Grid.Focus();

        public void RefreshDataSource()
        {
            var view = MainView as GridView;
            int row = Grid.CurrentCell?.RowIndex ?? 0;
            _rebinding = true;
            try
            {
                Grid.DataSource = null;
                Grid.BindingContext = new BindingContext();
                Grid.Columns.Clear();
                Grid.AutoGenerateColumns = view == null || view.Columns.Count == 0;
                foreach (var c in view?.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex) ?? Enumerable.Empty<Columns.GridColumn>())
                {
                    // Header clicks never sort in this stub, unlike a DevExpress GridView, which
                    // lets users sort by column by default.
                    var col = new DataGridViewTextBoxColumn { DataPropertyName = c.FieldName, HeaderText = c.Caption ?? c.FieldName, Tag = c, SortMode = DataGridViewColumnSortMode.NotSortable };
                    Grid.Columns.Add(col);
                }
                var pad = view?.UserCellPadding ?? Padding.Empty;
                Grid.DefaultCellStyle.Padding = new Padding(pad.Left, 0, pad.Right, 0);
                Grid.RowTemplate.Height = Font.Height + 9 + pad.Vertical;
                Grid.DataSource = _dataSource;
                row = Math.Min(row, Grid.Rows.Count - 1);
                if (row >= 0 && row < Grid.Rows.Count && Grid.ColumnCount > 0) Grid.CurrentCell = Grid.Rows[row].Cells[Grid.Columns.Cast<DataGridViewColumn>().First(c => c.Visible).Index];
            }
            finally { _rebinding = false; }
            Footer.Visible = view != null && view.OptionsView.ShowFooter;
            view?.UpdateTotalSummary();
            view?.RaiseFocusedRowChanged();
        }

        private void PaintFooter(object sender, PaintEventArgs e)
        {
            var view = MainView as GridView;
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, Footer.Width, 0);
            for (int i = 0; view != null && i < Grid.Columns.Count; i++)
            {
                var r = Grid.GetColumnDisplayRectangle(i, false);
                var c = Grid.Columns[i].Tag as Columns.GridColumn;
                if (r.Width == 0 || c == null) continue;
                var text = string.Join(" ", c.Summary.Select(view.SummaryText));
                TextRenderer.DrawText(e.Graphics, text, Font, new Rectangle(r.X + 3 + Grid.DefaultCellStyle.Padding.Left, 0, r.Width, Footer.Height), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }
    }

    public partial class GridSummaryItem
    {
        public SummaryItemType SummaryType { get; set; } = SummaryItemType.None;

        public string FieldName { get; set; }

        public string DisplayFormat { get; set; }
    }

    public partial class GridColumnSummaryItem : GridSummaryItem
    {
        public GridColumnSummaryItem() { }

        public GridColumnSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat)
        {
            SummaryType = summaryType;
            FieldName = fieldName;
            DisplayFormat = displayFormat;
        }
    }

    public partial class GridColumnSummaryItemCollection : List<GridSummaryItem>
    {
    }
}
