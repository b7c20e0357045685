// Stand-in for DevExpress (not served by any registry here): forms, message box and editors over Windows Forms controls.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public partial class XtraForm : Form
    {
        public XtraForm() { Appearance = new AppearanceObject(this); }

        public AppearanceObject Appearance { get; }

        protected override void OnShown(EventArgs e)
        {
            if (UserLookAndFeel.Default.Dark) UserLookAndFeel.Default.Apply(this);
            base.OnShown(e);
        }
    }

    public partial class XtraUserControl : UserControl
    {
        protected override void OnLoad(EventArgs e)
        {
            if (UserLookAndFeel.Default.Dark) UserLookAndFeel.Default.Apply(this);
            base.OnLoad(e);
        }
    }

    public static partial class XtraMessageBox
    {
        /// <summary>
        /// Shows the standard Windows Forms MessageBox, so the dialog follows the system style,
        /// unlike DevExpress, whose XtraMessageBox draws its own skinned dialog.
        /// </summary>
        public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);

        /// <summary>
        /// Also the plain MessageBox, with the given buttons and icon.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
    }

    public partial class SimpleButton : Button
    {
    }

    public partial class PanelControl : Panel
    {
    }

    public partial class SplitterControl : Splitter
    {
    }

    public partial class SplitContainerControl : SplitContainer
    {
        private int _position;

        public bool Horizontal { get => Orientation == Orientation.Vertical; set => Orientation = value ? Orientation.Vertical : Orientation.Horizontal; }

        public int SplitterPosition { get => SplitterDistance; set { _position = value; ApplyPosition(); } }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ApplyPosition();
        }

        private void ApplyPosition()
        {
            if (_position <= Panel1MinSize || _position >= (Horizontal ? Width : Height) - Panel2MinSize - SplitterWidth) return;
            SplitterDistance = _position;
            _position = 0;
        }
    }

    public partial class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
            Appearance = new AppearanceObject(this);
        }

        public AppearanceObject Appearance { get; }
    }

    public partial class HyperlinkLabelControl : LabelControl
    {
        /// <summary>
        /// This stub only colors the text and sets a hand cursor, unlike DevExpress's
        /// HyperlinkLabelControl, which also raises HyperlinkClick for links in the text.
        /// </summary>
        public HyperlinkLabelControl()
        {
            ForeColor = Color.RoyalBlue;
            Cursor = Cursors.Hand;
        }
    }

    public partial class CheckEdit : CheckBox
    {
    }

    public partial class TextEdit : TextBox
    {
    }

    public partial class MemoEdit : TextBox
    {
        public MemoEdit()
        {
            Multiline = true;
            ScrollBars = ScrollBars.Vertical;
        }
    }

    public partial class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit() { Properties = new RepositoryItemComboBox(this); }

        public RepositoryItemComboBox Properties { get; }
    }

    public partial class PictureEdit : PictureBox
    {
        public PictureEdit() { Properties = new RepositoryItemPictureEdit(this); }

        public RepositoryItemPictureEdit Properties { get; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public partial class RepositoryItemComboBox
    {
        public RepositoryItemComboBox(ComboBox owner) { Items = new ComboBoxItemCollection(owner); }

        public ComboBoxItemCollection Items { get; }
    }

    public partial class RepositoryItemPictureEdit
    {
        public RepositoryItemPictureEdit(Control owner) { Appearance = new AppearanceObject(owner); }

        public AppearanceObject Appearance { get; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public partial class ComboBoxItemCollection : IEnumerable
    {
        private readonly ComboBox _owner;

        public ComboBoxItemCollection(ComboBox owner) { _owner = owner; }

        public int Count => _owner.Items.Count;

        public void AddRange(IEnumerable items)
        {
            foreach (var item in items) _owner.Items.Add(item);
        }

        public void Clear() => _owner.Items.Clear();

        public IEnumerator GetEnumerator() => _owner.Items.GetEnumerator();
    }
}
