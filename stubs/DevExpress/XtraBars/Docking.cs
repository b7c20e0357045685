// Stand-in for DevExpress (not served by any registry here): dock manager and dock panels (captioned, closable panels).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Docking
{
    public enum DockingStyle { Top, Bottom, Left, Right, Fill }

    public delegate void DockPanelCancelEventHandler(object sender, DockPanelCancelEventArgs e);

    public partial class DockPanelCancelEventArgs : CancelEventArgs
    {
        public DockPanelCancelEventArgs(DockPanel panel) { Panel = panel; }

        public DockPanel Panel { get; }
    }

    public partial class DockManager : Component
    {
        public DockManager(IContainer container) { container?.Add(this); }

        public Control Form { get; set; }

        /// <summary>
        /// Never raised in this stub, which has no drag docking; in DevExpress it fires when the
        /// user starts dragging a panel and lets the handler cancel it.
        /// </summary>
        public event DockPanelCancelEventHandler StartDocking;

        public event DockPanelCancelEventHandler ClosingPanel;

        public DockPanel AddPanel(DockingStyle dock)
        {
            var panel = new DockPanel { DockManager = this, Dock = (DockStyle)Enum.Parse(typeof(DockStyle), dock.ToString()) };
            Form?.Controls.Add(panel);
            return panel;
        }

        internal bool CanClose(DockPanel panel)
        {
            var e = new DockPanelCancelEventArgs(panel);
            ClosingPanel?.Invoke(this, e);
            return !e.Cancel;
        }
    }

    public partial class DockPanel : Panel
    {
        private readonly Label _caption = new Label { Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.MiddleLeft };

        public DockPanel()
        {
            var close = new Label { Text = "×", Dock = DockStyle.Right, Width = 22, TextAlign = ContentAlignment.MiddleCenter };
            close.Click += (s, e) => Close();
            _caption.Controls.Add(close);
            Controls.Add(_caption);
        }

        internal DockManager DockManager;

        public override string Text { get => base.Text; set => base.Text = _caption.Text = value; }

        public void Close()
        {
            if (DockManager != null && !DockManager.CanClose(this)) return;
            if (ContainsFocus) FindForm()?.SelectNextControl((Parent as ContainerControl)?.ActiveControl, true, true, true, true);
            Parent?.Controls.Remove(this);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control != _caption) _caption.SendToBack();
        }
    }
}
