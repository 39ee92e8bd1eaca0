/*
 * Fills its first label from the application's product name and version when built. The other two
 * labels stay empty until the caller passes version text to the two setters, which add a fixed
 * caption in front. OK, or the Enter key, closes the dialog with DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace NortaZo {

    /// <summary>
    /// The program's name and version, with the versions of the printer library and firmware.
    /// </summary>
    public class AboutForm : Form {
        private System.Windows.Forms.Label lProgram;
        private System.Windows.Forms.Label lIomem;
        private System.Windows.Forms.Label lFirmware;
        private System.Windows.Forms.Button bOk;

        public AboutForm() {
            InitializeComponent();
            lProgram.Text = Application.ProductName + " " + Application.ProductVersion;
        }

        public void setIomemVersion(String version) {
            lIomem.Text = "iomem.dll version: " + version;
        }

        public void setFirmWareVersion(String version) {
            lFirmware.Text = "Printer firmware version: " + version;
        }

        private void InitializeComponent() {
            this.lProgram = new System.Windows.Forms.Label();
            this.lIomem = new System.Windows.Forms.Label();
            this.lFirmware = new System.Windows.Forms.Label();
            this.bOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lProgram
            // 
            this.lProgram.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lProgram.Location = new System.Drawing.Point(12, 12);
            this.lProgram.Name = "lProgram";
            this.lProgram.Size = new System.Drawing.Size(320, 20);
            this.lProgram.TabIndex = 0;
            // 
            // lIomem
            // 
            this.lIomem.Location = new System.Drawing.Point(12, 40);
            this.lIomem.Name = "lIomem";
            this.lIomem.Size = new System.Drawing.Size(320, 20);
            this.lIomem.TabIndex = 1;
            // 
            // lFirmware
            // 
            this.lFirmware.Location = new System.Drawing.Point(12, 64);
            this.lFirmware.Name = "lFirmware";
            this.lFirmware.Size = new System.Drawing.Size(320, 20);
            this.lFirmware.TabIndex = 2;
            // 
            // bOk
            // 
            this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOk.Location = new System.Drawing.Point(257, 96);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.TabIndex = 3;
            this.bOk.Text = "OK";
            this.bOk.UseVisualStyleBackColor = true;
            // 
            // AboutForm
            // 
            this.AcceptButton = this.bOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(344, 131);
            this.Controls.Add(this.lProgram);
            this.Controls.Add(this.lIomem);
            this.Controls.Add(this.lFirmware);
            this.Controls.Add(this.bOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "About";
            this.ResumeLayout(false);
        }
    }
}
