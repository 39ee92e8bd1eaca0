namespace NortaZo
{
    partial class SettingsFrm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsFrm));
            this.buttonOk = new System.Windows.Forms.Button();
            this.cbPrepare = new System.Windows.Forms.ComboBox();
            this.CC_not_set_label = new System.Windows.Forms.Label();
            this.cbOverwrite = new System.Windows.Forms.ComboBox();
            this.Non_empty_card_label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(206, 88);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 0;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.butOk_Click);
            // 
            // cbPrepare
            // 
            this.cbPrepare.FormattingEnabled = true;
            this.cbPrepare.Items.AddRange(new object[] {
            "Never prepare the card",
            "Always prepare the card",
            "Ask what to do, each time"});
            this.cbPrepare.Location = new System.Drawing.Point(282, 18);
            this.cbPrepare.Name = "cbPrepare";
            this.cbPrepare.Size = new System.Drawing.Size(158, 21);
            this.cbPrepare.TabIndex = 7;
            // 
            // CC_not_set_label
            // 
            this.CC_not_set_label.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.CC_not_set_label.Location = new System.Drawing.Point(24, 16);
            this.CC_not_set_label.Name = "CC_not_set_label";
            this.CC_not_set_label.Size = new System.Drawing.Size(257, 23);
            this.CC_not_set_label.TabIndex = 8;
            this.CC_not_set_label.Text = "Behaviour when encoding a card with blank CCs:";
            this.CC_not_set_label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cbOverwrite
            // 
            this.cbOverwrite.FormattingEnabled = true;
            this.cbOverwrite.Items.AddRange(new object[] {
            "Never overwrite",
            "Always overwrite",
            "Ask what to do, each time"});
            this.cbOverwrite.Location = new System.Drawing.Point(282, 45);
            this.cbOverwrite.Name = "cbOverwrite";
            this.cbOverwrite.Size = new System.Drawing.Size(158, 21);
            this.cbOverwrite.TabIndex = 9;
            // 
            // Non_empty_card_label
            // 
            this.Non_empty_card_label.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Non_empty_card_label.Location = new System.Drawing.Point(49, 43);
            this.Non_empty_card_label.Name = "Non_empty_card_label";
            this.Non_empty_card_label.Size = new System.Drawing.Size(232, 23);
            this.Non_empty_card_label.TabIndex = 10;
            this.Non_empty_card_label.Text = "Behaviour when encoding a non-empty card:";
            this.Non_empty_card_label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // SettingsFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(482, 130);
            this.Controls.Add(this.Non_empty_card_label);
            this.Controls.Add(this.cbOverwrite);
            this.Controls.Add(this.CC_not_set_label);
            this.Controls.Add(this.cbPrepare);
            this.Controls.Add(this.buttonOk);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsFrm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Settings";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox cbOverwrite;
        private System.Windows.Forms.Label Non_empty_card_label;
        private System.Windows.Forms.Label CC_not_set_label;
        private System.Windows.Forms.ComboBox cbPrepare;
        private System.Windows.Forms.Button buttonOk;
    }
}
