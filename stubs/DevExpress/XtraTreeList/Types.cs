// Stand-in for DevExpress (not served by any registry here): TreeList options, hit info and event arguments.
using System;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList
{
    public enum TreeListState { Regular, Editing, NodeDragging }

    public enum DrawFocusRectStyle { None, RowFocus, CellFocus, RowFullFocus }

    public enum DragNodesMode { None, Single, Multiple }

    public enum HitInfoType { None, Empty, Column, Button, RowIndent, Cell }

    public partial class TreeListOptionsBehavior
    {
        public bool Editable { get; set; } = true;
    }

    public partial class TreeListOptionsView
    {
        public bool ShowColumns { get; set; } = true;

        public bool ShowIndicator { get; set; } = true;

        public bool ShowHorzLines { get; set; } = true;

        public DrawFocusRectStyle FocusRectStyle { get; set; }
    }

    public partial class TreeListOptionsDragAndDrop
    {
        public DragNodesMode DragNodesMode { get; set; }
    }

    public partial class TreeListHitInfo
    {
        public TreeListNode Node { get; internal set; }

        public TreeListColumn Column { get; internal set; }

        public HitInfoType HitInfoType { get; internal set; } = HitInfoType.Empty;
    }

    public partial class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node) { Node = node; }

        public TreeListNode Node { get; }
    }

    public partial class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode node) : base(node) { }
    }

    public partial class GetCustomNodeCellStyleEventArgs : NodeEventArgs
    {
        public GetCustomNodeCellStyleEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance) : base(node)
        {
            Column = column;
            Appearance = appearance;
        }

        public TreeListColumn Column { get; }

        public AppearanceObject Appearance { get; }
    }

    public partial class CustomDrawNodeImagesEventArgs : NodeEventArgs
    {
        public CustomDrawNodeImagesEventArgs(TreeListNode node, Graphics graphics, Rectangle bounds) : base(node)
        {
            Graphics = graphics;
            Bounds = bounds;
        }

        public Graphics Graphics { get; }

        public Rectangle Bounds { get; }

        public bool Handled { get; set; }
    }

    public partial class CalcNodeHeightEventArgs : NodeEventArgs
    {
        public CalcNodeHeightEventArgs(TreeListNode node, int height) : base(node) { NodeHeight = height; }

        public int NodeHeight { get; set; }
    }

    public partial class CustomDrawNodeCellEventArgs : GetCustomNodeCellStyleEventArgs
    {
        public CustomDrawNodeCellEventArgs(TreeListNode node, TreeListColumn column, Graphics graphics, Rectangle bounds, AppearanceObject appearance)
            : base(node, column, appearance)
        {
            Graphics = graphics;
            Bounds = bounds;
            EditViewInfo = new CellEditViewInfo { ContentRect = bounds };
        }

        public Graphics Graphics { get; }

        public Rectangle Bounds { get; }

        public bool Handled { get; set; }

        public CellEditViewInfo EditViewInfo { get; }

        public NodeCellCache Cache { get; } = new NodeCellCache();
    }

    public partial class BeforeCollapseEventArgs : NodeEventArgs
    {
        public BeforeCollapseEventArgs(TreeListNode node) : base(node) { }

        public bool CanCollapse { get; set; } = true;
    }

    public partial class GetSelectImageEventArgs : NodeEventArgs
    {
        public GetSelectImageEventArgs(TreeListNode node) : base(node) { }

        public int NodeImageIndex { get; set; }
    }

    public partial class BeforeDragNodeEventArgs : NodeEventArgs
    {
        public BeforeDragNodeEventArgs(TreeListNode node) : base(node) { }

        public bool CanDrag { get; set; } = true;
    }

    public partial class BeforeDropNodeEventArgs : EventArgs
    {
        public BeforeDropNodeEventArgs(TreeListNode source, TreeListNode destination)
        {
            SourceNode = source;
            DestinationNode = destination;
        }

        public TreeListNode SourceNode { get; }

        public TreeListNode DestinationNode { get; }

        public bool Cancel { get; set; }
    }

    public partial class AfterDropNodeEventArgs : NodeEventArgs
    {
        public AfterDropNodeEventArgs(TreeListNode node, TreeListNode destination) : base(node) { DestinationNode = destination; }

        public TreeListNode DestinationNode { get; }
    }

    public partial class CustomColumnSortEventArgs : EventArgs
    {
    }

    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);
    public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);
    public delegate void CustomDrawNodeImagesEventHandler(object sender, CustomDrawNodeImagesEventArgs e);
    public delegate void CalcNodeHeightEventHandler(object sender, CalcNodeHeightEventArgs e);
    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);
    public delegate void BeforeCollapseEventHandler(object sender, BeforeCollapseEventArgs e);
    public delegate void GetSelectImageEventHandler(object sender, GetSelectImageEventArgs e);
    public delegate void BeforeDragNodeEventHandler(object sender, BeforeDragNodeEventArgs e);
    public delegate void BeforeDropNodeEventHandler(object sender, BeforeDropNodeEventArgs e);
    public delegate void AfterDropNodeEventHandler(object sender, AfterDropNodeEventArgs e);
    /// <summary>
    /// CustomColumnSortEventArgs carries no data in this stub, whereas the DevExpress arguments
    /// expose the two nodes, their values, the column and a Result for the handler to set.
    /// </summary>
    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);
}

namespace DevExpress.XtraTreeList.ViewInfo
{
    public partial class TreeListViewInfo
    {
        public TreeListPaintAppearance PaintAppearance { get; } = new TreeListPaintAppearance();
    }

    public partial class TreeListPaintAppearance
    {
        /// <summary>
        /// The focused-row colours are fixed here, whereas in DevExpress they come from the active
        /// skin and appearance settings.
        /// </summary>
        public AppearanceObject FocusedRow { get; } = new AppearanceObject { BackColor = Color.FromArgb(204, 228, 247), ForeColor = Color.Black };
    }

    public partial class CellEditViewInfo
    {
        public Rectangle ContentRect { get; set; }
    }

    public partial class NodeCellCache
    {
        /// <summary>
        /// A new Pen is created on every call, whereas the DevExpress cache hands out cached pens
        /// that it disposes itself.
        /// </summary>
        public Pen GetPen(Color color) => new Pen(color);
    }
}
