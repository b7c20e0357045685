// Stand-in for DevExpress (not served by any registry here): the TreeList control, drawn by itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList
{
    public partial class TreeList : Control
    {
        private const int Indent = 18, HeaderHeight = 22;
        private readonly List<TreeListNode> _rows = new List<TreeListNode>();
        private readonly List<int> _ys = new List<int>();
        private readonly VScrollBar _vbar = new VScrollBar { Visible = false };
        private TreeListNode[] _byId = new TreeListNode[0];
        private IList _list;
        private object _dataSource;
        private TreeListNode _focused, _dragNode;
        private Point _downPt;
        private MouseButtons _downButton;
        private int _top, _updates, _rowHeight = 20, _buttonWidth;
        private TextBox _editor, _findBox;

        public TreeList()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = Color.White;
            Columns = new TreeListColumnCollection(this);
            Nodes = new TreeListNodes(this, null);
            NodesIterator = new TreeListNodesIterator(this);
            _vbar.ValueChanged += (s, e) => { _top = _vbar.Value; Invalidate(); };
            Controls.Add(_vbar);
        }

        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event GetCustomNodeCellStyleEventHandler NodeCellStyle;
        public event CustomDrawNodeImagesEventHandler CustomDrawNodeImages;
        public event CalcNodeHeightEventHandler CalcNodeHeight;
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
        public event BeforeCollapseEventHandler BeforeCollapse;
        public event GetSelectImageEventHandler GetSelectImage;
        public event BeforeDragNodeEventHandler BeforeDragNode;
        public event BeforeDropNodeEventHandler BeforeDropNode;
        public event AfterDropNodeEventHandler AfterDropNode;
        /// <summary>
        /// Never raised in this stub, because nodes are never sorted, unlike DevExpress, which
        /// raises it when a column with custom sorting is sorted.
        /// </summary>
        public event CustomColumnSortEventHandler CustomColumnSort;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler ShownEditor, HiddenEditor;

        public TreeListColumnCollection Columns { get; }
        public TreeListNodes Nodes { get; }
        public TreeListNodesIterator NodesIterator { get; }
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public TreeListOptionsDragAndDrop OptionsDragAndDrop { get; } = new TreeListOptionsDragAndDrop();
        public TreeListViewInfo ViewInfo { get; } = new TreeListViewInfo();
        /// <summary>
        /// Both names are empty by default here, unlike DevExpress, which uses "ID" and "ParentID",
        /// so this stub doesn't build a hierarchy from such fields until the names are set.
        /// </summary>
        public string KeyFieldName { get; set; } = "";
        public string ParentFieldName { get; set; } = "";
        public object SelectImageList { get; set; }
        public TreeListState State { get; private set; }
        public TreeListColumn FocusedColumn { get; set; }
        public TextBox ActiveEditor => _editor;
        /// <summary>
        /// This stub only ever holds the focused node, or nothing, unlike DevExpress, where
        /// Selection lists every selected node when multi-select is on.
        /// </summary>
        public IReadOnlyList<TreeListNode> Selection => _focused == null ? new TreeListNode[0] : new[] { _focused };
        public int RowHeight { get => _rowHeight; set { _rowHeight = value; LayoutRows(); } }
        public object DataSource { get => _dataSource; set { _dataSource = value; RefreshDataSource(); } }

        public TreeListNode FocusedNode
        {
            get => _focused;
            set
            {
                if (value == _focused) return;
                CloseEditor(true);
                _focused = value;
                MakeNodeVisible(value);
                Invalidate();
                FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(value));
            }
        }

        private int BodyTop => (_findBox != null && _findBox.Visible ? _findBox.Height : 0) + (OptionsView.ShowColumns ? HeaderHeight : 0);
        private int BodyWidth => ClientSize.Width - (_vbar.Visible ? _vbar.Width : 0);

        public void BeginUpdate() => _updates++;

        public void EndUpdate()
        {
            if (--_updates <= 0) { _updates = 0; LayoutRows(); }
        }

        private object KeyOf(TreeListNode n) => Reflect.Has(n.Record, KeyFieldName) ? Reflect.Get(n.Record, KeyFieldName) : n.Record;

        private IEnumerable<TreeListNode> All(TreeListNodes nodes) => nodes.Items.SelectMany(n => new[] { n }.Concat(All(n.Nodes)));

        public void RefreshDataSource()
        {
            var expanded = new HashSet<object>(All(Nodes).Where(n => n.Expanded).Select(KeyOf));
            var focusKey = _focused == null ? null : KeyOf(_focused);
            _list = _dataSource as IList ?? (_dataSource as IEnumerable)?.Cast<object>().ToList();
            Nodes.Items.Clear();
            _byId = new TreeListNode[_list?.Count ?? 0];
            var map = new Dictionary<object, TreeListNode>();
            bool tree = _byId.Length > 0 && Reflect.Has(_list[0], KeyFieldName) && Reflect.Has(_list[0], ParentFieldName);
            for (int i = 0; i < _byId.Length; i++)
            {
                _byId[i] = new TreeListNode(this, i, _list[i]);
                var k = tree ? Reflect.Get(_list[i], KeyFieldName) : null;
                if (k != null && !map.ContainsKey(k)) map[k] = _byId[i];
            }
            TreeListNode focused = null;
            foreach (var n in _byId)
            {
                TreeListNode p = null;
                var pk = tree ? Reflect.Get(n.Record, ParentFieldName) : null;
                if (pk != null && map.TryGetValue(pk, out p) && p == n) p = null;
                n.ParentNode = p;
                (p?.Nodes ?? Nodes).Items.Add(n);
                var key = KeyOf(n);
                n.SetExpanded(expanded.Contains(key));
                if (focusKey != null && focusKey.Equals(key)) focused = n;
            }
            _focused = focused ?? Nodes[0];
            _buttonWidth = _byId.Any(n => n.HasChildren) ? Indent : 0;
            for (var p = _focused?.ParentNode; p != null; p = p.ParentNode) p.SetExpanded(true);
            LayoutRows();
            if (!Equals(focusKey, _focused == null ? null : KeyOf(_focused)))
            {
                FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(_focused));
            }
        }

        public TreeListNode FindNodeByID(int id) => id >= 0 && id < _byId.Length ? _byId[id] : null;

        public object GetDataRecordByNode(TreeListNode node) => node?.Record;

        public void RefreshNode(TreeListNode node) => Invalidate();

        internal void RaiseBeforeCollapse(BeforeCollapseEventArgs e) => BeforeCollapse?.Invoke(this, e);

        internal void LayoutRows()
        {
            _rows.Clear();
            _ys.Clear();
            int y = 0;
            void Add(TreeListNodes nodes)
            {
                foreach (var n in nodes.Items)
                {
                    var a = new CalcNodeHeightEventArgs(n, RowHeight);
                    CalcNodeHeight?.Invoke(this, a);
                    _rows.Add(n);
                    _ys.Add(y);
                    y += a.NodeHeight;
                    if (n.Expanded) Add(n.Nodes);
                }
            }
            Add(Nodes);
            _ys.Add(y);
            var f = _focused;
            while (f != null && !_rows.Contains(f)) f = f.ParentNode;
            if (f != _focused)
            {
                _focused = f;
                FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(f));
            }
            UpdateScroll();
        }

        private void UpdateScroll()
        {
            int view = Math.Max(1, ClientSize.Height - BodyTop), total = _ys.Count > 0 ? _ys[_ys.Count - 1] : 0;
            _top = Math.Max(0, Math.Min(_top, total - view));
            _vbar.Visible = total > view;
            _vbar.SetBounds(ClientSize.Width - _vbar.Width, BodyTop, _vbar.Width, view);
            _findBox?.SetBounds(0, 0, ClientSize.Width, _findBox.Height);
            if (_vbar.Visible)
            {
                _vbar.Maximum = total;
                _vbar.LargeChange = view;
                _vbar.SmallChange = RowHeight;
                _vbar.Value = _top;
            }
            if (_updates == 0) Invalidate();
        }

        public void MakeNodeVisible(TreeListNode node)
        {
            if (node == null) return;
            for (var p = node.ParentNode; p != null; p = p.ParentNode) p.SetExpanded(true);
            LayoutRows();
            int i = _rows.IndexOf(node), view = ClientSize.Height - BodyTop;
            if (i < 0) return;
            if (_ys[i] < _top) _top = _ys[i];
            else if (_ys[i + 1] > _top + view) _top = _ys[i + 1] - view;
            UpdateScroll();
        }

        private List<Tuple<TreeListColumn, int, int>> ColumnRects()
        {
            var cols = Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
            var res = new List<Tuple<TreeListColumn, int, int>>();
            int sum = Math.Max(1, cols.Sum(c => Math.Max(1, c.Width))), x = 0;
            foreach (var c in cols)
            {
                int w = c == cols.Last() ? BodyWidth - x : Math.Max(1, c.Width) * BodyWidth / sum;
                res.Add(Tuple.Create(c, x, w));
                x += w;
            }
            return res;
        }

        private string CellText(TreeListNode n, TreeListColumn c) => Convert.ToString(Reflect.Get(n.Record, c.FieldName)) ?? "";

        private Rectangle TextRect(TreeListNode n, Tuple<TreeListColumn, int, int> col, int y, int h, bool first)
        {
            int x = col.Item2 + (first ? n.Level * Indent + _buttonWidth + (SelectImageList is ImageList ? 20 : 0) : 0);
            return new Rectangle(x, y, Math.Max(10, col.Item2 + col.Item3 - x), h - 1);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            g.Clear(BackColor);
            var cols = ColumnRects();
            if (OptionsView.ShowColumns)
            {
                int hy = BodyTop - HeaderHeight;
                foreach (var c in cols)
                {
                    var r = new Rectangle(c.Item2, hy, c.Item3 - 1, HeaderHeight - 1);
                    g.FillRectangle(SystemBrushes.Control, r);
                    g.DrawRectangle(SystemPens.ControlDark, r);
                    TextRenderer.DrawText(g, c.Item1.Caption ?? c.Item1.FieldName, Font, r, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
            }
            g.SetClip(new Rectangle(0, BodyTop, BodyWidth, Math.Max(0, ClientSize.Height - BodyTop)));
            for (int i = 0; i < _rows.Count; i++)
            {
                int y = BodyTop + _ys[i] - _top, h = _ys[i + 1] - _ys[i];
                if (y + h < BodyTop) continue;
                if (y > ClientSize.Height) break;
                PaintRow(g, _rows[i], y, h, cols);
            }
        }

        private void PaintRow(Graphics g, TreeListNode n, int y, int h, List<Tuple<TreeListColumn, int, int>> cols)
        {
            if (OptionsView.ShowHorzLines) g.DrawLine(Pens.Gainsboro, 0, y + h - 1, BodyWidth, y + h - 1);
            foreach (var col in cols)
            {
                bool first = col == cols[0];
                var app = new AppearanceObject { BackColor = n.Focused ? ViewInfo.PaintAppearance.FocusedRow.BackColor : BackColor, ForeColor = n.Focused ? ViewInfo.PaintAppearance.FocusedRow.ForeColor : ForeColor, Font = Font };
                NodeCellStyle?.Invoke(this, new GetCustomNodeCellStyleEventArgs(n, col.Item1, app));
                var text = TextRect(n, col, y, h, first);
                if (first)
                {
                    using (var b = new SolidBrush(app.BackColor)) g.FillRectangle(b, col.Item2, y, text.X - col.Item2, h - 1);
                    int bx = col.Item2 + n.Level * Indent;
                    if (n.HasChildren)
                    {
                        var r = new Rectangle(bx + 4, y + (h - 9) / 2, 8, 8);
                        g.DrawRectangle(Pens.Gray, r);
                        g.DrawLine(Pens.Black, r.X + 2, r.Y + 4, r.Right - 2, r.Y + 4);
                        if (!n.Expanded) g.DrawLine(Pens.Black, r.X + 4, r.Y + 2, r.X + 4, r.Bottom - 2);
                    }
                    if (SelectImageList is ImageList images)
                    {
                        var a = new GetSelectImageEventArgs(n);
                        GetSelectImage?.Invoke(this, a);
                        var d = new CustomDrawNodeImagesEventArgs(n, g, new Rectangle(bx + _buttonWidth, y, 20, h - 1));
                        CustomDrawNodeImages?.Invoke(this, d);
                        if (!d.Handled && a.NodeImageIndex >= 0 && a.NodeImageIndex < images.Images.Count)
                        {
                            g.DrawImage(images.Images[a.NodeImageIndex], bx + _buttonWidth + 2, y + (h - 16) / 2, 16, 16);
                        }
                    }
                }
                var cd = new CustomDrawNodeCellEventArgs(n, col.Item1, g, text, app);
                CustomDrawNodeCell?.Invoke(this, cd);
                if (cd.Handled) continue;
                using (var b = new SolidBrush(app.BackColor)) g.FillRectangle(b, text);
                TextRenderer.DrawText(g, CellText(n, col.Item1), app.Font ?? Font, Rectangle.Inflate(text, -2, 0), app.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                if (n.Focused && col.Item1 == FocusedColumn && OptionsView.FocusRectStyle == DrawFocusRectStyle.CellFocus) ControlPaint.DrawFocusRectangle(g, text);
            }
        }

        public TreeListHitInfo CalcHitInfo(Point p)
        {
            var hit = new TreeListHitInfo();
            if (p.Y < BodyTop)
            {
                hit.HitInfoType = p.Y >= BodyTop - HeaderHeight && OptionsView.ShowColumns ? HitInfoType.Column : HitInfoType.None;
                return hit;
            }
            int y = p.Y - BodyTop + _top, i = 0;
            while (i < _rows.Count && y >= _ys[i + 1]) i++;
            if (i >= _rows.Count || p.X >= BodyWidth) return hit;
            hit.Node = _rows[i];
            hit.HitInfoType = HitInfoType.Cell;
            var cols = ColumnRects();
            foreach (var c in cols.Where(c => p.X >= c.Item2 && p.X < c.Item2 + c.Item3))
            {
                hit.Column = c.Item1;
                int bx = c.Item2 + hit.Node.Level * Indent;
                if (c == cols[0] && p.X < bx + _buttonWidth) hit.HitInfoType = p.X >= bx && hit.Node.HasChildren ? HitInfoType.Button : HitInfoType.RowIndent;
            }
            return hit;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateScroll();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            _top -= e.Delta / 120 * RowHeight * 3;
            UpdateScroll();
            base.OnMouseWheel(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _downButton = e.Button;
            CloseEditor(true);
            Focus();
            var hit = CalcHitInfo(e.Location);
            if (e.Button == MouseButtons.Left && hit.HitInfoType == HitInfoType.Button)
            {
                hit.Node.Expanded = !hit.Node.Expanded;
            }
            else if (e.Button == MouseButtons.Left && hit.Node != null)
            {
                FocusedNode = hit.Node;
                if (hit.Column != null && hit.Column.OptionsColumn.AllowFocus) FocusedColumn = hit.Column;
                _dragNode = hit.Node;
                _downPt = e.Location;
            }
            base.OnMouseDown(e);
        }

        protected override void OnClick(EventArgs e)
        {
            var p = PointToClient(MousePosition);
            base.OnClick(e as DXMouseEventArgs ?? new DXMouseEventArgs(_downButton, 1, p.X, p.Y, 0));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var n = _dragNode;
            if (n == null || e.Button != MouseButtons.Left || (Math.Abs(e.X - _downPt.X) <= SystemInformation.DragSize.Width && Math.Abs(e.Y - _downPt.Y) <= SystemInformation.DragSize.Height)) return;
            _dragNode = null;
            if (!AllowDrop && OptionsDragAndDrop.DragNodesMode == DragNodesMode.None) return;
            var a = new BeforeDragNodeEventArgs(n);
            BeforeDragNode?.Invoke(this, a);
            if (!a.CanDrag) return;
            AllowDrop = true;
            State = TreeListState.NodeDragging;
            try { DoDragDrop(new DataObject(n), DragDropEffects.Move); }
            finally { State = TreeListState.Regular; }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _dragNode = null;
            base.OnMouseUp(e);
        }

        private void SetEffect(DragEventArgs e) => e.Effect = e.Data.GetData(typeof(TreeListNode)) is TreeListNode n && n.TreeList == this ? DragDropEffects.Move : DragDropEffects.None;

        protected override void OnDragEnter(DragEventArgs e)
        {
            SetEffect(e);
            base.OnDragEnter(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            SetEffect(e);
            var p = PointToClient(new Point(e.X, e.Y));
            if (p.Y < BodyTop + 12 || p.Y > ClientSize.Height - 12)
            {
                _top += p.Y < BodyTop + 12 ? -RowHeight : RowHeight;
                UpdateScroll();
            }
            base.OnDragOver(e);
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            var n = e.Data.GetData(typeof(TreeListNode)) as TreeListNode;
            var p = PointToClient(new Point(e.X, e.Y));
            var d = CalcHitInfo(p).Node;
            if (n == null || n.TreeList != this || d == null) return;
            for (var a = d; a != null; a = a.ParentNode) if (a == n) return;
            int i = _rows.IndexOf(d);
            bool before = d.ParentNode != null && p.Y - BodyTop + _top < _ys[i] + (_ys[i + 1] - _ys[i]) / 4;
            DropNode(n, before ? d.ParentNode : d, before ? d : null);
        }

        private void DropNode(TreeListNode source, TreeListNode dest, TreeListNode before)
        {
            var b = new BeforeDropNodeEventArgs(source, dest);
            BeforeDropNode?.Invoke(this, b);
            if (b.Cancel || _list == null) return;
            var rec = source.Record;
            Reflect.Set(rec, ParentFieldName, Reflect.Get(dest.Record, KeyFieldName));
            _list.Remove(rec);
            if (before != null) _list.Insert(_list.IndexOf(before.Record), rec);
            else _list.Add(rec);
            var destRec = dest.Record;
            RefreshDataSource();
            var nd = FindNodeByID(_list.IndexOf(destRec));
            nd?.Expand();
            FocusedNode = FindNodeByID(_list.IndexOf(rec));
            AfterDropNode?.Invoke(this, new AfterDropNodeEventArgs(_focused, nd));
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right: case Keys.Home: case Keys.End: case Keys.PageUp: case Keys.PageDown:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || _rows.Count == 0) return;
            int i = _rows.IndexOf(_focused), page = Math.Max(1, (ClientSize.Height - BodyTop) / RowHeight);
            switch (e.KeyCode)
            {
                case Keys.Up: i--; break;
                case Keys.Down: i++; break;
                case Keys.PageUp: i -= page; break;
                case Keys.PageDown: i += page; break;
                case Keys.Home: i = 0; break;
                case Keys.End: i = _rows.Count - 1; break;
                case Keys.Right: _focused?.Expand(); return;
                case Keys.Left:
                    if (_focused != null && _focused.Expanded) { _focused.Collapse(); return; }
                    if (_focused?.ParentNode != null) i = _rows.IndexOf(_focused.ParentNode);
                    break;
                default: return;
            }
            FocusedNode = _rows[Math.Max(0, Math.Min(_rows.Count - 1, i))];
            e.Handled = true;
        }

        /// <summary>
        /// This stub opens an editor only when this is called, unlike DevExpress, which also opens
        /// one on mouse clicks or key presses while editing is allowed; the editor is always a
        /// plain TextBox, not the column's editor.
        /// </summary>
        public void ShowEditor()
        {
            var col = FocusedColumn ?? Columns.FirstOrDefault(c => c.Visible);
            if (!OptionsBehavior.Editable || _focused == null || _editor != null || col == null || !col.Visible) return;
            var c = new CancelEventArgs();
            ShowingEditor?.Invoke(this, c);
            if (c.Cancel) return;
            MakeNodeVisible(_focused);
            var cols = ColumnRects();
            int i = _rows.IndexOf(_focused), h = _ys[i + 1] - _ys[i];
            var r = TextRect(_focused, cols.First(t => t.Item1 == col), BodyTop + _ys[i] - _top, h, col == cols[0].Item1);
            _editor = new TextBox { Text = CellText(_focused, col), Font = Font, Tag = col };
            _editor.SetBounds(r.X, r.Y + Math.Max(0, (h - _editor.Height) / 2), r.Width, _editor.Height);
            _editor.KeyDown += (s, e) =>
            {
                if (e.KeyCode != Keys.Enter && e.KeyCode != Keys.Escape) return;
                e.Handled = e.SuppressKeyPress = true;
                CloseEditor(e.KeyCode == Keys.Enter);
            };
            _editor.LostFocus += (s, e) => CloseEditor(true);
            Controls.Add(_editor);
            _editor.Focus();
            State = TreeListState.Editing;
            ShownEditor?.Invoke(this, EventArgs.Empty);
        }

        private void CloseEditor(bool save)
        {
            var ed = _editor;
            if (ed == null) return;
            _editor = null;
            if (save && _focused != null) Reflect.Set(_focused.Record, ((TreeListColumn)ed.Tag).FieldName, ed.Text);
            State = TreeListState.Regular;
            if (ed.Focused) Focus();
            Controls.Remove(ed);
            ed.Dispose();
            HiddenEditor?.Invoke(this, EventArgs.Empty);
            Invalidate();
        }

        /// <summary>
        /// The find panel here only moves focus to the next node whose visible cells contain the
        /// text, unlike DevExpress, which filters nodes and highlights matches.
        /// </summary>
        public void ShowFindPanel()
        {
            if (_findBox == null)
            {
                _findBox = new TextBox();
                _findBox.TextChanged += (s, e) => FindNext(0);
                _findBox.KeyDown += (s, e) =>
                {
                    if (e.KeyCode == Keys.Enter) FindNext(1);
                    else if (e.KeyCode == Keys.Escape) { _findBox.Visible = false; UpdateScroll(); Focus(); }
                    else return;
                    e.Handled = e.SuppressKeyPress = true;
                };
                Controls.Add(_findBox);
            }
            _findBox.Visible = true;
            UpdateScroll();
            _findBox.Focus();
            _findBox.SelectAll();
        }

        private void FindNext(int from)
        {
            var all = All(Nodes).ToList();
            int start = Math.Max(0, all.IndexOf(_focused)) + from;
            for (int k = 0; _findBox.Text.Length > 0 && k < all.Count; k++)
            {
                var n = all[(start + k) % all.Count];
                if (Columns.Any(c => c.Visible && CellText(n, c).IndexOf(_findBox.Text, StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    FocusedNode = n;
                    return;
                }
            }
        }
    }
}
