// Stand-in for DevExpress (not served by any registry here): ribbon form and ribbon (pages as tabs of grouped buttons).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DevExpress.XtraBars.Ribbon
{
    public partial class RibbonForm : XtraForm
    {
        public RibbonControl Ribbon { get; set; }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (KeyPreview && (keyData & Keys.KeyCode) == Keys.Tab && (keyData & Keys.Control) != 0)
            {
                var e = new KeyEventArgs(keyData);
                OnKeyDown(e);
                if (e.Handled) return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }

    public partial class RibbonControl : Control
    {
        private readonly TabControl _tabs = new RibbonTabs { Dock = DockStyle.Fill };
        private readonly Dictionary<Control, PopupMenu> _menus = new Dictionary<Control, PopupMenu>();

        public RibbonControl()
        {
            Dock = DockStyle.Top;
            Height = 142;
            Controls.Add(_tabs);
            _tabs.Deselecting += (s, a) => _tabs.Enabled = false;
            _tabs.Selecting += (s, a) => _tabs.Enabled = true;
            Items = new DXCollection<BarItem> { Added = i => i.Ribbon = this };
            Pages = new DXCollection<RibbonPage> { Added = p => { p.Ribbon = this; Sync(); }, Removed = p => Sync() };
        }

        public DXCollection<BarItem> Items { get; }

        public DXCollection<RibbonPage> Pages { get; }

        /// <summary>
        /// Only stored in this stub, while in DevExpress it turns on end-user customization of the
        /// ribbon.
        /// </summary>
        public bool AllowCustomization { get; set; }

        public RibbonPage SelectedPage
        {
            get => _tabs.SelectedTab?.Tag as RibbonPage;
            set { if (value != null && _tabs.TabPages.Contains(value.TabPage)) _tabs.SelectedTab = value.TabPage; }
        }

        public void SetPopupContextMenu(Control control, PopupMenu menu)
        {
            if (!_menus.ContainsKey(control))
            {
                control.MouseUp += (s, e) =>
                {
                    if (e.Button == MouseButtons.Right && _menus[control] != null) _menus[control].ShowPopup(control.PointToScreen(e.Location));
                };
            }
            _menus[control] = menu;
        }

        internal void Sync()
        {
            var want = Pages.Where(p => p.Visible).Select(p => p.TabPage).ToList();
            if (want.SequenceEqual(_tabs.TabPages.Cast<TabPage>())) return;
            var selected = _tabs.SelectedTab;
            for (int i = 0; i < want.Count; i++)
            {
                if (i < _tabs.TabPages.Count && _tabs.TabPages[i] == want[i]) continue;
                _tabs.TabPages.Remove(want[i]);
                _tabs.TabPages.Insert(i, want[i]);
            }
            while (_tabs.TabPages.Count > want.Count) _tabs.TabPages.RemoveAt(want.Count);
            if (selected != null && want.Contains(selected)) _tabs.SelectedTab = selected;
        }
    }

    internal class RibbonTabs : TabControl
    {
        public RibbonTabs() { SetStyle(ControlStyles.Selectable, false); }
    }

    public partial class RibbonPage : Component
    {
        private readonly FlowLayoutPanel _flow = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
        private bool _visible = true;
        internal readonly TabPage TabPage = new TabPage();
        internal RibbonControl Ribbon;

        public RibbonPage(string text)
        {
            TabPage.Text = text;
            TabPage.Tag = this;
            TabPage.Controls.Add(_flow);
            Groups = new DXCollection<RibbonPageGroup> { Added = g => _flow.Controls.Add(g.Box), Removed = g => _flow.Controls.Remove(g.Box) };
        }

        public bool Visible { get => _visible; set { _visible = value; Ribbon?.Sync(); } }

        public DXCollection<RibbonPageGroup> Groups { get; }
    }

    public partial class RibbonPageGroup : Component
    {
        private bool _visible = true;
        internal readonly GroupBox Box = new GroupBox { Height = 106, Width = 40 };

        public RibbonPageGroup(string text)
        {
            Box.Text = text;
            ItemLinks.Added = l =>
            {
                l.Group = this;
                l.Control = l.Item.CreateLinkControl();
                Box.Controls.Add(l.Control);
                l.Refresh();
            };
            ItemLinks.Removed = l =>
            {
                Box.Controls.Remove(l.Control);
                l.Group = null;
                LayoutItems();
            };
        }

        public bool Visible { get => _visible; set => Box.Visible = _visible = value; }

        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();

        internal void LayoutItems()
        {
            int x = 6, row = 0, columnWidth = 0;
            foreach (var link in ItemLinks.Where(l => l.Shown && l.Control != null))
            {
                int width = TextRenderer.MeasureText(link.Control.Text ?? "", link.Control.Font).Width + 12;
                link.Control.SetBounds(x, 16 + row * 21, width, 20);
                columnWidth = Math.Max(columnWidth, width);
                if (++row == 4)
                {
                    row = 0;
                    x += columnWidth + 4;
                    columnWidth = 0;
                }
            }
            Box.Width = Math.Max(x + columnWidth + 6, TextRenderer.MeasureText(Box.Text ?? "", Box.Font).Width + 16);
        }
    }
}
