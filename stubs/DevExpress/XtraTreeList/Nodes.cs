// Stand-in for DevExpress (not served by any registry here): TreeList nodes and the nodes iterator.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraTreeList.Nodes.Operations;

namespace DevExpress.XtraTreeList.Nodes
{
    public partial class TreeListNodes : IEnumerable<TreeListNode>
    {
        internal readonly List<TreeListNode> Items = new List<TreeListNode>();

        internal TreeListNodes(TreeList treeList, TreeListNode owner)
        {
            TreeList = treeList;
            ParentNode = owner;
        }

        public TreeList TreeList { get; }

        public TreeListNode ParentNode { get; }

        public int Count => Items.Count;

        public TreeListNode this[int index] => index >= 0 && index < Items.Count ? Items[index] : null;

        public int IndexOf(TreeListNode node) => Items.IndexOf(node);

        public IEnumerator<TreeListNode> GetEnumerator() => Items.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class TreeListNode
    {
        private bool _expanded;

        internal TreeListNode(TreeList treeList, int id, object record)
        {
            TreeList = treeList;
            Id = id;
            Record = record;
            Nodes = new TreeListNodes(treeList, this);
        }

        internal object Record { get; }

        public TreeList TreeList { get; }

        public int Id { get; }

        public TreeListNodes Nodes { get; }

        public TreeListNode ParentNode { get; internal set; }

        public int Level => ParentNode == null ? 0 : ParentNode.Level + 1;

        public bool HasChildren => Nodes.Count > 0;

        public bool Focused => TreeList.FocusedNode == this;

        /// <summary>
        /// Selection here is the same as focus, and setting false does nothing, whereas in
        /// DevExpress selection is tracked separately from the focused node.
        /// </summary>
        public bool Selected { get => Focused; set { if (value) TreeList.FocusedNode = this; } }

        private TreeListNodes Owner => ParentNode?.Nodes ?? TreeList.Nodes;

        public TreeListNode NextNode => Owner[Owner.IndexOf(this) + 1];

        public TreeListNode PrevNode => Owner[Owner.IndexOf(this) - 1];

        public bool Expanded { get => _expanded && HasChildren; set { if (value) Expand(); else Collapse(); } }

        internal void SetExpanded(bool value) => _expanded = value;

        public void Expand()
        {
            if (_expanded || !HasChildren) return;
            _expanded = true;
            TreeList.LayoutRows();
        }

        public void Collapse()
        {
            if (!Expanded) return;
            var e = new BeforeCollapseEventArgs(this);
            TreeList.RaiseBeforeCollapse(e);
            if (!e.CanCollapse) return;
            _expanded = false;
            TreeList.LayoutRows();
        }

        public void ExpandAll()
        {
            Expand();
            Nodes.Items.ForEach(n => n.ExpandAll());
        }
    }

    public partial class TreeListNodesIterator
    {
        private readonly TreeList _treeList;

        internal TreeListNodesIterator(TreeList treeList) { _treeList = treeList; }

        public void DoOperation(TreeListOperation operation) => DoLocalOperation(operation, _treeList.Nodes);

        public void DoLocalOperation(TreeListOperation operation, TreeListNodes nodes) => Visit(operation, nodes);

        private static bool Visit(TreeListOperation operation, TreeListNodes nodes)
        {
            foreach (var n in nodes)
            {
                // Children of every node are always visited here, because this stub offers no hook
                // for an operation to skip a node's children as the DevExpress operation does.
                if (!operation.CanContinueIteration(n)) return false;
                operation.Execute(n);
                if (!Visit(operation, n.Nodes)) return false;
            }
            return true;
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
    public abstract partial class TreeListOperation
    {
        public abstract void Execute(TreeListNode node);

        public virtual bool CanContinueIteration(TreeListNode node) => true;
    }
}
