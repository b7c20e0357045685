/*
 * Edits an AppSettings instance in place across the General, Backups and Updates tabs. The
 * constructor opens the requested tab and copies the settings into the controls. OK writes the
 * values back and closes, but only after confirming that the backup folder exists when automatic
 * backup is on. "Check now" sets CheckForUpdatesNow before running the same OK path. All controls
 * are built in code and placed by Page.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AtomicBiz;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using Scribbler.Code;

namespace Scribbler.Forms
{
    public class SettingsDlg : XtraForm
    {
        /// <summary>
        /// These are the size choices offered in both size combos.
        /// </summary>
        private static readonly object[] Sizes = { "8", "9", "10", "11", "12", "14", "16", "18", "20", "24" };
        private readonly AppSettings _settings;
        private XtraTabControl tabControl;
        private ComboBoxEdit fontCombo, fontSizeCombo, notesFontCombo, notesFontSizeCombo;
        private CheckEdit smartQuotesCheck, emDashesCheck, ellipsesCheck, darkThemeCheck, singleClickCheck, dailyCountCheck, autoBackupCheck, checkUpdatesCheck;
        private TextEdit backupFolderEdit;

        public SettingsDlg(AppSettings settings, int page)
        {
            _settings = settings;
            InitializeComponent();
            // Tab indexes follow the order of the Page calls: 0 is General, 1 is Backups and 2 is
            // Updates.
            tabControl.SelectedTabPageIndex = page;
            fontCombo.Text = settings.DefaultFont;
            fontSizeCombo.Text = settings.DefaultFontSize.ToString(CultureInfo.InvariantCulture);
            notesFontCombo.Text = settings.DefaultFontNotes;
            notesFontSizeCombo.Text = settings.DefaultFontSizeNotes.ToString(CultureInfo.InvariantCulture);
            smartQuotesCheck.Checked = settings.SmartQuotes;
            emDashesCheck.Checked = settings.EmDashes;
            ellipsesCheck.Checked = settings.Ellipses;
            darkThemeCheck.Checked = settings.DarkTheme;
            singleClickCheck.Checked = settings.SingleClickOpen;
            dailyCountCheck.Checked = settings.DailyWordCount;
            autoBackupCheck.Checked = settings.AutoBackup;
            backupFolderEdit.Text = settings.AutoBackupLocation;
            checkUpdatesCheck.Checked = settings.CheckForUpdates;
        }

        public bool CheckForUpdatesNow { get; private set; }

        private void OkClick(object sender, EventArgs e)
        {
            // This check applies only when automatic backup is ticked. On failure the dialog
            // switches to the Backups tab and returns before saving anything, so the dialog stays
            // open.
            if (autoBackupCheck.Checked && !Directory.Exists(backupFolderEdit.Text))
            {
                tabControl.SelectedTabPageIndex = 1;
                XtraMessageBox.Show("Choose a folder that exists for your automatic backups.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            _settings.DefaultFont = fontCombo.Text;
            // The current setting is passed as the fallback for text that does not read as a
            // number.
            _settings.DefaultFontSize = fontSizeCombo.Text.ToFloatDefault(_settings.DefaultFontSize);
            _settings.DefaultFontNotes = notesFontCombo.Text;
            _settings.DefaultFontSizeNotes = notesFontSizeCombo.Text.ToFloatDefault(_settings.DefaultFontSizeNotes);
            _settings.SmartQuotes = smartQuotesCheck.Checked;
            _settings.EmDashes = emDashesCheck.Checked;
            _settings.Ellipses = ellipsesCheck.Checked;
            _settings.DarkTheme = darkThemeCheck.Checked;
            _settings.SingleClickOpen = singleClickCheck.Checked;
            _settings.DailyWordCount = dailyCountCheck.Checked;
            _settings.AutoBackup = autoBackupCheck.Checked;
            _settings.AutoBackupLocation = backupFolderEdit.Text;
            _settings.CheckForUpdates = checkUpdatesCheck.Checked;
            // Settings are written only in this method, so Cancel leaves the AppSettings object
            // unchanged.
            DialogResult = DialogResult.OK;
        }

        private void BrowseClick(object sender, EventArgs e)
        {
            // The folder picker opens at the path currently typed in the box.
            using (var dlg = new FolderBrowserDialog { Description = "Choose a backup location", SelectedPath = backupFolderEdit.Text })
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    backupFolderEdit.Text = dlg.SelectedPath;
                }
            }
        }

        private void CheckNowClick(object sender, EventArgs e)
        {
            CheckForUpdatesNow = true;
            // CheckForUpdatesNow is already set when validation runs, so it stays true even if the
            // dialog does not close.
            OkClick(sender, e);
        }

        /// <summary>
        /// The controls arrive as triples of control, x and y. For example, (fontCombo, 110, 16)
        /// places fontCombo at (110, 16).
        /// </summary>
        private void Page(string text, params object[] controls)
        {
            var page = new XtraTabPage { Text = text };
            for (var i = 0; i < controls.Length; i += 3)
            {
                var control = (Control)controls[i];
                control.Location = new Point((int)controls[i + 1], (int)controls[i + 2]);
                page.Controls.Add(control);
            }
            tabControl.TabPages.Add(page);
        }

        private ComboBoxEdit Combo(object[] items, int width)
        {
            var combo = new ComboBoxEdit { Width = width };
            combo.Properties.Items.AddRange(items);
            return combo;
        }

        private SimpleButton Button(string text, EventHandler click)
        {
            var button = new SimpleButton { Text = text, Size = new Size(90, 25) };
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Font choices come from the installed font families. The order of the Page calls fixes
        /// the tab indexes used by the constructor and by OkClick.
        /// </summary>
        private void InitializeComponent()
        {
            var fonts = FontFamily.Families.Select(f => (object)f.Name).ToArray();
            this.tabControl = new XtraTabControl { Location = new Point(8, 8), Size = new Size(456, 330) };
            this.fontCombo = this.Combo(fonts, 200);
            this.fontSizeCombo = this.Combo(Sizes, 60);
            this.notesFontCombo = this.Combo(fonts, 200);
            this.notesFontSizeCombo = this.Combo(Sizes, 60);
            this.smartQuotesCheck = new CheckEdit { Text = "Smart quotes", AutoSize = true };
            this.emDashesCheck = new CheckEdit { Text = "Em dashes (type --)", AutoSize = true };
            this.ellipsesCheck = new CheckEdit { Text = "Ellipses (type ...)", AutoSize = true };
            this.darkThemeCheck = new CheckEdit { Text = "Dark theme", AutoSize = true };
            this.singleClickCheck = new CheckEdit { Text = "Open scenes and notes with a single click", AutoSize = true };
            this.dailyCountCheck = new CheckEdit { Text = "Keep daily word counts", AutoSize = true };
            this.autoBackupCheck = new CheckEdit { Text = "Back up the project automatically when it closes", AutoSize = true };
            this.backupFolderEdit = new TextEdit { Width = 310 };
            this.checkUpdatesCheck = new CheckEdit { Text = "Check for updates when Atomic Scribbler starts", AutoSize = true };
            this.SuspendLayout();
            this.Page("General", new LabelControl { Text = "Scene font:" }, 16, 19, this.fontCombo, 110, 16, this.fontSizeCombo, 320, 16,
                new LabelControl { Text = "Note font:" }, 16, 49, this.notesFontCombo, 110, 46, this.notesFontSizeCombo, 320, 46,
                this.smartQuotesCheck, 16, 86, this.emDashesCheck, 16, 112, this.ellipsesCheck, 16, 138,
                this.darkThemeCheck, 16, 176, this.singleClickCheck, 16, 202, this.dailyCountCheck, 16, 228);
            this.Page("Backups", this.autoBackupCheck, 16, 16, new LabelControl { Text = "Backup location:" }, 16, 52,
                this.backupFolderEdit, 16, 74, this.Button("Browse...", this.BrowseClick), 334, 73);
            this.Page("Updates", this.checkUpdatesCheck, 16, 16, this.Button("Check now", this.CheckNowClick), 16, 52);
            var ok = this.Button("OK", this.OkClick);
            ok.Location = new Point(278, 348);
            var cancel = this.Button("Cancel", null);
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(374, 348);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            this.ClientSize = new Size(472, 384);
            this.Controls.AddRange(new Control[] { this.tabControl, ok, cancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.ResumeLayout(false);
        }
    }
}
