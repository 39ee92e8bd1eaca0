using System;
using System.Drawing;
using System.Windows.Forms;

namespace NortaZo {

    /// <summary>
    /// A borderless, half-transparent dark form laid over a window while one of its dialogs is
    /// open. The caller disposes it when the dialog closes.
    /// </summary>
    public class ShadowForm : Form {

        public ShadowForm() {
            InitializeComponent();
        }

        public void ShowShadow(Form owner) {
            Bounds = owner.Bounds;
            Show(owner);
        }

        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // ShadowForm
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ShadowForm";
            this.Opacity = 0.5D;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);
        }
    }
}
