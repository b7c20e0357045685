// Stand-in for DevExpress (not served by any registry here): skins (light "Office 2013", dark "Office 2016 Black").
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.LookAndFeel
{
    public partial class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

        public string SkinName { get; private set; } = "Office 2013";

        internal bool Dark => SkinName == "Office 2016 Black";

        /// <summary>
        /// Only "Office 2016 Black" changes colors in this stub, and open forms are restyled only
        /// when switching to or from it, whereas DevExpress paints every named skin.
        /// </summary>
        public void SetSkinStyle(string skinName)
        {
            bool wasDark = Dark;
            SkinName = skinName;
            if (Dark || wasDark)
            {
                foreach (var form in Application.OpenForms.Cast<Form>().ToList()) Apply(form);
            }
        }

        internal Color BackColor => Dark ? Color.FromArgb(45, 45, 45) : Color.Empty;

        private readonly Dictionary<Control, Color> _lightBackColors = new Dictionary<Control, Color>();

        internal void Apply(Control control)
        {
            if (control is XtraRichEdit.RichEditControl) return;
            foreach (Control child in control.Controls) Apply(child);
            if (!(control is CheckBox box && box.Checked && box.Appearance == Appearance.Button))
            {
                if (Dark && !_lightBackColors.ContainsKey(control)) _lightBackColors[control] = control.BackColor;
                control.BackColor = Dark || !_lightBackColors.TryGetValue(control, out var light) ? BackColor : light;
            }
            control.ForeColor = Dark ? Color.FromArgb(220, 220, 220) : Color.Empty;
        }
    }
}
