// Stand-in for DevExpress (not served by any registry here): the Paragraph bar item and its form.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;

namespace DevExpress.XtraRichEdit.UI
{
    public partial class ShowLineSpacingFormItem : BarButtonItem
    {
        internal RichEditBarController Controller;

        public ShowLineSpacingFormItem() { ItemClick += (s, e) => ShowForm(); }

        private void ShowForm()
        {
            var richEdit = Controller?.RichEditControl;
            if (richEdit == null) return;
            var box = richEdit.Box;
            // This dialog sets only left, center or right alignment, unlike the DevExpress
            // Paragraph dialog, which also sets indents and spacing and offers justified
            // alignment.
            using (var form = new Form { Text = "Paragraph", FormBorderStyle = FormBorderStyle.FixedDialog, ClientSize = new Size(280, 90), StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
            {
                var align = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(140, 10), Width = 120 };
                align.Items.AddRange(new object[] { HorizontalAlignment.Left, HorizontalAlignment.Center, HorizontalAlignment.Right });
                align.SelectedItem = box.SelectionAlignment;
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(100, 50) };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(185, 50) };
                form.Controls.AddRange(new Control[] { new Label { Text = "Alignment", Location = new Point(10, 13) }, align, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog(box.FindForm()) != DialogResult.OK) return;
                box.SelectionAlignment = (HorizontalAlignment)align.SelectedItem;
                richEdit.MarkChanged();
            }
        }
    }
}
