// Stand-in for DevExpress (not served by any registry here): the bar controller's items and the paragraph form item.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraRichEdit.UI;

namespace DevExpress.XtraRichEdit
{
    public partial class RichEditBarController
    {
        private DXCollection<BarItem> _barItems;

        public DXCollection<BarItem> BarItems => _barItems ?? (_barItems = new DXCollection<BarItem> { Added = i => { if (i is ShowLineSpacingFormItem f) f.Controller = this; } });
    }
}

namespace DevExpress.XtraRichEdit.UI
{
    public partial class ShowLineSpacingFormItem : BarButtonItem
    {
        internal RichEditBarController Controller;

        public ShowLineSpacingFormItem() { ItemClick += (s, e) => ShowForm(); }

        private void ShowForm()
        {
            var box = Controller?.RichEditControl?.Box;
            if (box == null) return;
            using (var form = new Form { Text = "Paragraph", FormBorderStyle = FormBorderStyle.FixedDialog, ClientSize = new Size(280, 150), StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
            {
                var align = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(140, 10), Width = 120 };
                align.Items.AddRange(new object[] { HorizontalAlignment.Left, HorizontalAlignment.Center, HorizontalAlignment.Right });
                align.SelectedItem = box.SelectionAlignment;
                var left = new NumericUpDown { Location = new Point(140, 40), Maximum = 500, Value = System.Math.Max(0, box.SelectionIndent) };
                var first = new NumericUpDown { Location = new Point(140, 70), Minimum = -500, Maximum = 500, Value = -box.SelectionHangingIndent };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(100, 110) };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(185, 110) };
                form.Controls.AddRange(new Control[] { new Label { Text = "Alignment", Location = new Point(10, 13) }, align,
                    new Label { Text = "Left indent", Location = new Point(10, 43) }, left, new Label { Text = "First line", Location = new Point(10, 73) }, first, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog(box.FindForm()) != DialogResult.OK) return;
                box.SelectionAlignment = (HorizontalAlignment)align.SelectedItem;
                box.SelectionIndent = (int)left.Value;
                box.SelectionHangingIndent = -(int)first.Value;
                box.Modified = true;
            }
        }
    }
}
