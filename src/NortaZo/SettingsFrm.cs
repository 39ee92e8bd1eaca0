/*
 * Shows two three-way choices as combo boxes and writes them back when OK is clicked: whether to
 * prepare a card with blank CCs, and whether to overwrite a non-empty card. The constructor maps
 * each stored string to a list index, and the OK handler maps the index back. The item order in
 * the designer file (Never, Always, Ask) and the strings here must therefore stay in step.
 */
using System;
using System.Windows.Forms;

namespace NortaZo {
    /// <summary>
    /// Card encoding settings
    /// </summary>
    public partial class SettingsFrm : System.Windows.Forms.Form {
        public MainForm parentWnd;  
        
        public string ReaderName = "";

        /// <summary>
        /// Form initialization
        /// </summary>
        /// <param name="window"></param>
        public SettingsFrm(Form window)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            Settings appSettings = new Settings();
            // Any value other than "Never" or "Always" falls through to the third item, so an
            // unrecognised stored string shows as asking each time.
            if (appSettings.Prepare.Equals("Never"))
            {
                this.cbPrepare.SelectedIndex = 0;
            }
            else if (appSettings.Prepare.Equals("Always"))
            {
                this.cbPrepare.SelectedIndex = 1;
            }
            else
            {
                this.cbPrepare.SelectedIndex = 2;
            }

            if (appSettings.Overwrite.Equals("Never"))
            {
                this.cbOverwrite.SelectedIndex = 0;
            }
            else if (appSettings.Overwrite.Equals("Always"))
            {
                this.cbOverwrite.SelectedIndex = 1;
            }
            else
            {
                this.cbOverwrite.SelectedIndex = 2;
            }
        }

        private void butOk_Click(object sender, System.EventArgs e)
        {
            Settings appSettings = new Settings();
            switch (this.cbPrepare.SelectedIndex)
            {
                case 0:
                    appSettings.Prepare = "Never"; break;
                case 1:
                    appSettings.Prepare = "Always"; break;
                // Index 2 and index -1 (nothing selected) both store "Ask".
                default:
                    appSettings.Prepare = "Ask"; break;
            }

            switch (this.cbOverwrite.SelectedIndex)
            {
                case 0:
                    appSettings.Overwrite = "Never"; break;
                case 1:
                    appSettings.Overwrite = "Always"; break;
                default:
                    appSettings.Overwrite = "Ask"; break;
            }

            // This is the only Save call, so both choices are written together before the form
            // closes.
            appSettings.Save();

            this.Close();
        }
    }
}
