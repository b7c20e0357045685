// Stand-in for DevExpress (not served by any registry here): shared appearance and option types.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }

    public partial class AppearanceObject
    {
        private readonly Control _owner;
        private Color _backColor, _foreColor;
        private Font _font;

        public AppearanceObject() { }

        public AppearanceObject(Control owner) { _owner = owner; }

        public AppearanceOptions Options { get; } = new AppearanceOptions();

        public Color BackColor { get => _backColor; set { _backColor = value; if (_owner != null) _owner.BackColor = value; } }

        public Color ForeColor { get => _foreColor; set { _foreColor = value; if (_owner != null) _owner.ForeColor = value; } }

        /// <summary>
        /// Setting Font leaves Options.UseFont unchanged in this stub, whereas DevExpress sets
        /// UseFont to true.
        /// </summary>
        public Font Font { get => _font ?? _owner?.Font; set { _font = value; if (_owner != null) _owner.Font = value; } }
    }

    public partial class AppearanceOptions
    {
        public bool UseFont { get; set; }
    }

    public partial class DXMouseEventArgs : MouseEventArgs
    {
        public DXMouseEventArgs(MouseButtons buttons, int clicks, int x, int y, int delta) : base(buttons, clicks, x, y, delta) { }
    }

    public partial class DXCollection<T> : Collection<T>
    {
        internal Action<T> Added, Removed;

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items) Add(item);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Added?.Invoke(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            Removed?.Invoke(item);
        }

        protected override void ClearItems()
        {
            var old = this.ToList();
            base.ClearItems();
            old.ForEach(i => Removed?.Invoke(i));
        }
    }
}
