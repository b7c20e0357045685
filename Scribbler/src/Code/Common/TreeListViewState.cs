/*
 * Keeps a tree list's expanded and focused nodes across reloads. Each class is a TreeListOperation
 * that the control's node iterator calls once per node. NodeOperations copies the expanded flag to
 * or from each TreeItemViewModel's TreeOpen. TreeListFindByObject stops at the first node bound to
 * a given record. TreeListViewState remembers records rather than nodes, so SaveState before a
 * rebuild and LoadState after it restore the view.
 */
using System;
using System.Collections.Generic;
using AtomicBiz.View_Models;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;

namespace Scribbler.Code.Common
{
    public enum TreeAction
    {
        ActionSave,
        ActionLoad
    }

    public class NodeOperations : TreeListOperation
    {
        private readonly TreeAction _action;

        public NodeOperations(TreeAction action)
        {
            _action = action;
        }

        public override void Execute(TreeListNode node)
        {
            // Nodes bound to other record types are left alone.
            if (node.TreeList.GetDataRecordByNode(node) is TreeItemViewModel item)
            {
                if (_action == TreeAction.ActionSave)
                {
                    item.TreeOpen = node.Expanded;
                }
                else
                {
                    node.Expanded = item.TreeOpen;
                }
            }
        }
    }

    public class TreeListFindByObject : TreeListOperation
    {
        private readonly object _item;

        public TreeListFindByObject(object item)
        {
            _item = item;
        }

        public TreeListNode FoundNode { get; private set; }

        public override void Execute(TreeListNode node)
        {
            // Compared by reference, so only the same record object matches.
            if (node.TreeList.GetDataRecordByNode(node) == _item)
            {
                FoundNode = node;
            }
        }

        /// <summary>
        /// Stops the walk once a node is found, so the first match is kept.
        /// </summary>
        public override bool CanContinueIteration(TreeListNode node) => FoundNode == null;
    }

    public class TreeListViewState
    {
        private readonly TreeList _treeList;
        private readonly HashSet<object> _expanded = new HashSet<object>();
        private object _focused;

        public TreeListViewState(TreeList treeList)
        {
            _treeList = treeList;
        }

        public void SaveState()
        {
            _expanded.Clear();
            // Stores the bound records, not the nodes, so the state can be matched against nodes
            // built later.
            _treeList.NodesIterator.DoOperation(new NodeAction(n =>
            {
                if (n.Expanded)
                {
                    _expanded.Add(_treeList.GetDataRecordByNode(n));
                }
            }));
            _focused = _treeList.GetDataRecordByNode(_treeList.FocusedNode);
        }

        public void LoadState()
        {
            TreeListNode focused = null;
            // Batches the expansions into one update; focus is set after EndUpdate.
            _treeList.BeginUpdate();
            _treeList.NodesIterator.DoOperation(new NodeAction(n =>
            {
                var record = _treeList.GetDataRecordByNode(n);
                if (_expanded.Contains(record))
                {
                    // Only expands: nodes that are already open stay open even if they were closed
                    // when the state was saved.
                    n.Expanded = true;
                }
                if (record == _focused)
                {
                    focused = n;
                }
            }));
            _treeList.EndUpdate();
            // If the focused record is no longer in the tree, focus is left as it is.
            if (focused != null)
            {
                _treeList.FocusedNode = focused;
            }
        }

        private class NodeAction : TreeListOperation
        {
            private readonly Action<TreeListNode> _action;

            public NodeAction(Action<TreeListNode> action)
            {
                _action = action;
            }

            public override void Execute(TreeListNode node) => _action(node);
        }
    }
}
