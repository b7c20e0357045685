/*
 * Shows a small fixed dialog with a label and a progress bar whose maximum is the step count given
 * to the constructor. Callers reset the bar with SetUpNewSection, advance it one step per unit of
 * work with UpdateProgress, and call SectionFinished to fill it and switch the label to the
 * checking stage. Each of these methods calls Application.DoEvents, so pending window messages,
 * including repaints, are handled before control returns to the caller.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Scribbler.Forms
{
    public class SmartEditProgressDlg : XtraForm
    {
        private readonly ProgressBar progressBar;
        private readonly LabelControl labelControl1;

        public SmartEditProgressDlg(int steps)
        {
            this.labelControl1 = new LabelControl();
            this.progressBar = new ProgressBar();
            this.SuspendLayout();
            this.labelControl1.Location = new System.Drawing.Point(20, 16);
            this.labelControl1.Text = "Reading scenes...";
            this.progressBar.Location = new System.Drawing.Point(20, 42);
            this.progressBar.Size = new System.Drawing.Size(300, 20);
            // A negative count is rejected by ProgressBar; with zero, the bar starts and stays
            // full.
            this.progressBar.Maximum = steps;
            this.ClientSize = new System.Drawing.Size(340, 80);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "SmartEdit";
            this.ResumeLayout(false);
        }

        public void SetUpNewSection()
        {
            progressBar.Value = 0;
            Application.DoEvents();
        }

        public void UpdateProgress()
        {
            // Caps Value at Maximum, since ProgressBar throws when Value goes past it; with steps
            // = 3, a fourth call leaves the bar at 3.
            if (progressBar.Value < progressBar.Maximum)
            {
                progressBar.Value++;
            }
            Application.DoEvents();
        }

        public void SectionFinished()
        {
            labelControl1.Text = "Running checks...";
            progressBar.Value = progressBar.Maximum;
            Application.DoEvents();
        }
    }
}
