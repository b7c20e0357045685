// Stand-in for DevExpress (not served by any registry here): with KeyPreview the form sees Ctrl+Tab before the focused editor moves focus.
using System.Windows.Forms;

namespace DevExpress.XtraBars.Ribbon
{
    public partial class RibbonForm
    {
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
}
