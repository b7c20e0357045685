// Stand-in for DevExpress (not served by any registry here): the shown page follows the selected tab after tabs are moved.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
    public partial class XtraTabControl
    {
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
    }
}
