// Stand-in for DevExpress (not served by any registry here): bar items, their links and popup menus.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never }

    public enum BarButtonStyle { Default, Check }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public partial class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }

        public BarItem Item { get; }
    }

    public partial class BarItem : Component
    {
        private string _caption;
        private bool _enabled = true;
        private BarItemVisibility _visibility;
        private DateTime _lastClick;
        internal readonly List<BarItemLink> Links = new List<BarItemLink>();
        internal RibbonControl Ribbon;

        public object Tag { get; set; }

        public string Caption { get => _caption; set { _caption = value; Refresh(); } }

        public bool Enabled { get => _enabled; set { _enabled = value; Refresh(); } }

        public BarItemVisibility Visibility { get => _visibility; set { _visibility = value; Refresh(); } }

        public event ItemClickEventHandler ItemClick;

        public event ItemClickEventHandler ItemDoubleClick;

        public void PerformClick() => OnClick();

        internal virtual void OnClick() => ItemClick?.Invoke(this, new ItemClickEventArgs(this));

        internal void Refresh() => Links.ForEach(l => l.Refresh());

        internal Control CreateLinkControl()
        {
            var button = new BarButtonBox { Appearance = Appearance.Button, AutoCheck = false, TextAlign = ContentAlignment.MiddleCenter, FlatStyle = FlatStyle.Flat };
            button.Click += (s, e) =>
            {
                OnClick();
                if ((DateTime.Now - _lastClick).TotalMilliseconds < SystemInformation.DoubleClickTime) ItemDoubleClick?.Invoke(this, new ItemClickEventArgs(this));
                _lastClick = DateTime.Now;
            };
            return button;
        }
    }

    internal class BarButtonBox : CheckBox
    {
        public BarButtonBox() { SetStyle(ControlStyles.Selectable, false); }
    }

    public partial class BarButtonItem : BarItem
    {
        private bool _down;

        public BarButtonStyle ButtonStyle { get; set; }

        public int GroupIndex { get; set; }

        public bool Down { get => _down; set { _down = value; Refresh(); } }

        internal override void OnClick()
        {
            if (ButtonStyle == BarButtonStyle.Check)
            {
                Down = GroupIndex != 0 || !Down;
                if (GroupIndex != 0 && Ribbon != null)
                {
                    foreach (var other in Ribbon.Items.OfType<BarButtonItem>().Where(i => i != this && i.GroupIndex == GroupIndex)) other.Down = false;
                }
            }
            base.OnClick();
        }
    }

    public partial class BarItemLink
    {
        private bool _visible = true;
        internal Control Control;
        internal RibbonPageGroup Group;

        public BarItemLink(BarItem item) { Item = item; }

        public BarItem Item { get; }

        public string Caption => Item.Caption;

        public bool Visible { get => _visible; set { _visible = value; Refresh(); } }

        internal bool Shown => _visible && Item.Visibility != BarItemVisibility.Never;

        internal void Refresh()
        {
            if (!(Control is CheckBox box)) return;
            box.Text = Caption;
            box.Enabled = Item.Enabled;
            box.Visible = Shown;
            box.Checked = (Item as BarButtonItem)?.Down == true;
            box.BackColor = box.Checked ? Color.FromArgb(120, 160, 220) : UserLookAndFeel.Default.BackColor;
            Group?.LayoutItems();
        }
    }

    public partial class BarItemLinkCollection : DXCollection<BarItemLink>
    {
        public BarItemLink Add(BarItem item)
        {
            var link = new BarItemLink(item);
            Add(link);
            return link;
        }

        protected override void InsertItem(int index, BarItemLink item)
        {
            item.Item.Links.Add(item);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Item.Links.Remove(this[index]);
            base.RemoveItem(index);
        }
    }

    public partial class PopupMenu : Component
    {
        private readonly ContextMenuStrip _strip = new ContextMenuStrip();

        public PopupMenu(IContainer container) { container?.Add(this); }

        public RibbonControl Ribbon { get; set; }

        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();

        public event CancelEventHandler BeforePopup;

        public event EventHandler Popup;

        public void ShowPopup(Point screenPoint)
        {
            var e = new CancelEventArgs();
            BeforePopup?.Invoke(this, e);
            if (e.Cancel) return;
            _strip.Items.Clear();
            foreach (var link in ItemLinks.Where(l => l.Shown))
            {
                var menuItem = new ToolStripMenuItem(link.Caption) { Enabled = link.Item.Enabled, Checked = (link.Item as BarButtonItem)?.Down == true };
                menuItem.Click += (s, a) => link.Item.OnClick();
                _strip.Items.Add(menuItem);
            }
            if (_strip.Items.Count == 0) return;
            Popup?.Invoke(this, EventArgs.Empty);
            _strip.Show(screenPoint);
        }
    }
}
