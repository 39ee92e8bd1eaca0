/*
 * The caller sets MainForm, type and label_content, then shows the dialog. Load centres it over
 * MainForm. FormClosed stores the answer through Settings only when the box is ticked: OK as
 * Always, and any other result as Never.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NortaZo {

    /// <summary>
    /// Asks the user to confirm an action on the card, centred on the main window. When "remember
    /// this choice" is ticked, the answer is stored in the setting that type names ("CC":
    /// Prepare, "Empty_card": Overwrite): OK as "Always", Cancel as "Never".
    /// </summary>
    public class ConfirmationForm : Form {
        public Form MainForm;
        public String type;

        private System.Windows.Forms.Label lContent;
        private System.Windows.Forms.CheckBox cbRemember;
        private System.Windows.Forms.Button bOk;
        private System.Windows.Forms.Button bCancel;

        public ConfirmationForm() {
            InitializeComponent();
        }

        public String label_content {
            get { return lContent.Text; }
            set { lContent.Text = value; }
        }

        void ConfirmationFormLoad(object sender, EventArgs e) {
            // StartPosition is Manual, so this sets the place. For example, a main window at Left
            // 100 with Width 800 and a dialog of Width 400 gives 100 + (800 - 400) / 2 = 300.
            // MainForm must be set before Load.
            Location = new Point(MainForm.Left + (MainForm.Width - Width) / 2, MainForm.Top + (MainForm.Height - Height) / 2);
        }

        void ConfirmationFormClosed(object sender, FormClosedEventArgs e) {
            if(!cbRemember.Checked) return;
            // A new Settings reads every stored value first, so Save writes the untouched ones
            // back unchanged.
            Settings s = new Settings();
            String choice = DialogResult == DialogResult.OK ? "Always" : "Never";
            if(type.Equals("CC")) s.Prepare = choice;
            else if(type.Equals("Empty_card")) s.Overwrite = choice;
            s.Save();
        }

        private void InitializeComponent() {
            this.lContent = new System.Windows.Forms.Label();
            this.cbRemember = new System.Windows.Forms.CheckBox();
            this.bOk = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lContent
            // 
            this.lContent.Location = new System.Drawing.Point(12, 12);
            this.lContent.Name = "lContent";
            this.lContent.Size = new System.Drawing.Size(360, 80);
            this.lContent.TabIndex = 0;
            // 
            // cbRemember
            // 
            this.cbRemember.AutoSize = true;
            this.cbRemember.Location = new System.Drawing.Point(12, 100);
            this.cbRemember.Name = "cbRemember";
            this.cbRemember.TabIndex = 1;
            this.cbRemember.Text = "Remember this choice";
            this.cbRemember.UseVisualStyleBackColor = true;
            // 
            // bOk
            // 
            this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOk.Location = new System.Drawing.Point(216, 130);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.TabIndex = 2;
            this.bOk.Text = "OK";
            this.bOk.UseVisualStyleBackColor = true;
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(297, 130);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 3;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // ConfirmationForm
            // 
            this.AcceptButton = this.bOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(384, 165);
            this.Controls.Add(this.lContent);
            this.Controls.Add(this.cbRemember);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfirmationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Load += new System.EventHandler(this.ConfirmationFormLoad);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ConfirmationFormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
