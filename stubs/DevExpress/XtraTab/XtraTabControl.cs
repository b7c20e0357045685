// Stand-in for DevExpress (not served by any registry here): tab control over the Windows Forms TabControl.
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTab.ViewInfo;

namespace DevExpress.XtraTab
{
    public partial class XtraTabControl : TabControl
    {
        /// <summary>
        /// This stub derives from the Windows Forms TabControl and reaches into its non-public
        /// selected_index field and Redraw method to reorder pages, whereas the DevExpress
        /// XtraTabControl is a separate control that draws its own headers.
        /// </summary>
        private static readonly FieldInfo SelectedIndexField = typeof(TabControl).GetField("selected_index", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly MethodInfo RedrawMethod = typeof(TabControl).GetMethod("Redraw", BindingFlags.NonPublic | BindingFlags.Instance);
        private bool _syncing;
        private DefaultBoolean _showTabHeader = DefaultBoolean.Default;
        private XtraTabPage _lastPage;

        public XtraTabControl() { TabPages = new XtraTabPageCollection(this); }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (IsHandleCreated) BeginInvoke((Action)ShowSelectedPageOnly);
        }

        private void ShowSelectedPageOnly()
        {
            foreach (TabPage page in base.TabPages)
            {
                if (page != SelectedTab && page.Visible) page.Hide();
            }
            SelectedTab?.Show();
        }

        public new XtraTabPageCollection TabPages { get; }

        public event TabPageChangedEventHandler SelectedPageChanged;

        public XtraTabPage SelectedTabPage
        {
            get => SelectedTab as XtraTabPage;
            set { if (value != null && base.TabPages.Contains(value)) SelectedTab = value; }
        }

        public int SelectedTabPageIndex
        {
            get => TabPages.IndexOf(SelectedTabPage);
            set { if (value >= 0 && value < TabPages.Count) SelectedTabPage = TabPages[value]; }
        }

        public DefaultBoolean ShowTabHeader
        {
            get => _showTabHeader;
            set { _showTabHeader = value; PerformLayout(); Invalidate(); }
        }

        public override Rectangle DisplayRectangle => _showTabHeader == DefaultBoolean.False ? ClientRectangle : base.DisplayRectangle;

        /// <summary>
        /// Only layout is suspended here, while the DevExpress BeginUpdate also holds back
        /// repainting until EndUpdate is called.
        /// </summary>
        public void BeginUpdate() => SuspendLayout();

        public void EndUpdate() => ResumeLayout();

        public XtraTabHitInfo CalcHitInfo(Point point)
        {
            var info = new XtraTabHitInfo();
            for (int i = 0; i < base.TabPages.Count; i++)
            {
                if (GetTabRect(i).Contains(point)) info.Page = base.TabPages[i] as XtraTabPage;
            }
            return info;
        }

        internal void Sync()
        {
            var want = TabPages.Where(p => p.PageVisible).ToList();
            if (want.SequenceEqual(base.TabPages.Cast<TabPage>())) return;
            var selected = SelectedTabPage;
            _syncing = true;
            try
            {
                for (int i = 0; i < want.Count; i++)
                {
                    if (i < base.TabPages.Count && base.TabPages[i] == want[i]) continue;
                    if (!base.TabPages.Contains(want[i]))
                    {
                        base.TabPages.Insert(i, want[i]);
                        continue;
                    }
                    Controls.SetChildIndex(want[i], i);
                    if (selected != null) SelectedIndexField.SetValue(this, base.TabPages.IndexOf(selected));
                    RedrawMethod.Invoke(this, null);
                }
                while (base.TabPages.Count > want.Count) base.TabPages.RemoveAt(want.Count);
                if (selected != null && want.Contains(selected)) SelectedTab = selected;
            }
            finally { _syncing = false; }
            RaiseChanged();
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (!_syncing) RaiseChanged();
        }

        private void RaiseChanged()
        {
            var page = SelectedTabPage;
            if (page == _lastPage) return;
            _lastPage = page;
            SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(page));
        }
    }

    public partial class XtraTabPage : TabPage
    {
        private bool _pageVisible = true;

        internal XtraTabControl Owner { get; set; }

        public bool PageVisible
        {
            get => _pageVisible;
            set { _pageVisible = value; Owner?.Sync(); }
        }
    }

    public partial class XtraTabPageCollection : DXCollection<XtraTabPage>
    {
        private readonly XtraTabControl _owner;

        public XtraTabPageCollection(XtraTabControl owner)
        {
            _owner = owner;
            Added = p => { p.Owner = owner; owner.Sync(); };
            Removed = p => { p.Owner = null; owner.Sync(); };
        }

        public void Move(int newPosition, XtraTabPage page)
        {
            int old = IndexOf(page);
            if (old < 0) return;
            Items.RemoveAt(old);
            if (old < newPosition) newPosition--;
            Items.Insert(Math.Max(0, Math.Min(newPosition, Count)), page);
            _owner.Sync();
        }
    }

    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    public partial class TabPageChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Only the newly selected page is carried here, whereas the DevExpress arguments also
        /// carry the previously selected page.
        /// </summary>
        public TabPageChangedEventArgs(XtraTabPage page) { Page = page; }

        public XtraTabPage Page { get; }
    }
}

namespace DevExpress.XtraTab.ViewInfo
{
    public partial class XtraTabHitInfo
    {
        /// <summary>
        /// Only the page under the point is reported here, while the DevExpress hit info also tells
        /// which part of the tab control was hit.
        /// </summary>
        public XtraTabPage Page { get; set; }
    }
}
