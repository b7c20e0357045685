// Stand-in for DevExpress (not served by any registry here): the text box gets its window at once, as Mono drops the fonts of text loaded before.
using System.Windows.Forms;

namespace DevExpress.XtraRichEdit
{
    public partial class RichEditControl
    {
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (Box != null && !Box.IsHandleCreated) _ = Box.Handle;
        }
    }
}
