// Stand-in for DevExpress (not served by any registry here): the ribbon does not take the keyboard focus when its page changes.
using System.Windows.Forms;

namespace DevExpress.XtraBars.Ribbon
{
    public partial class RibbonControl
    {
        private Control _focusBeforePageChange;

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is TabControl tabs)
            {
                tabs.Deselecting += (s, a) => _focusBeforePageChange = FindForm()?.ActiveControl;
                tabs.SelectedIndexChanged += (s, a) =>
                {
                    var form = FindForm();
                    if (form != null && _focusBeforePageChange != null && _focusBeforePageChange != tabs && !_focusBeforePageChange.IsDisposed) form.ActiveControl = _focusBeforePageChange;
                    _focusBeforePageChange = null;
                };
            }
        }
    }
}
