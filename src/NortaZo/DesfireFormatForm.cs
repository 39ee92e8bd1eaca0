/*
 * Lists the PC/SC readers with the caller's index selected. Format connects to the card in the
 * chosen reader and formats it, then records resultat and closes. A failure also shows the reason.
 * Cancel closes without touching resultat, so it stays 0.
 */
using System;
using System.Windows.Forms;
using SpringCardNFC;
using SpringCardPCSC;

namespace NortaZo {

    /// <summary>
    /// Makes the DESFire card in the chosen reader an NFC Forum Type 4 tag. resultat is 1 when
    /// the card has been formatted, 2 when it failed, 0 when the user cancelled.
    /// </summary>
    public class DesfireFormatForm : Form {
        public int resultat = 0;

        private System.Windows.Forms.Label lReader;
        private System.Windows.Forms.ComboBox cbReaders;
        private System.Windows.Forms.Button bFormat;
        private System.Windows.Forms.Button bCancel;

        public DesfireFormatForm(int readerIndex) {
            InitializeComponent();
            cbReaders.Items.AddRange(SCARD.Readers);
            // readerIndex must be -1 or an index within the reader list, or this throws.
            cbReaders.SelectedIndex = readerIndex;
        }

        void BFormatClick(object sender, EventArgs e) {
            SCardChannel channel = new SCardChannel(new SCardReader(cbReaders.Text));
            String reason = null;
            // Format is tried only after Connect succeeds. Disconnect then runs on both paths.
            if(!channel.Connect()) reason = "There is no card in the reader.";
            else if(!new NfcTagType4Desfire(channel).Format()) reason = "The card could not be formatted as an NFC Forum Type 4 tag.";
            channel.Disconnect();
            if(reason == null) {
                resultat = 1;
            }
            else {
                resultat = 2;
                MessageBox.Show(reason, "Format KO", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Close();
        }

        private void InitializeComponent() {
            this.lReader = new System.Windows.Forms.Label();
            this.cbReaders = new System.Windows.Forms.ComboBox();
            this.bFormat = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lReader
            // 
            this.lReader.Location = new System.Drawing.Point(12, 15);
            this.lReader.Name = "lReader";
            this.lReader.Size = new System.Drawing.Size(60, 20);
            this.lReader.TabIndex = 0;
            this.lReader.Text = "Reader:";
            // 
            // cbReaders
            // 
            this.cbReaders.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbReaders.Location = new System.Drawing.Point(78, 12);
            this.cbReaders.Name = "cbReaders";
            this.cbReaders.Size = new System.Drawing.Size(294, 21);
            this.cbReaders.TabIndex = 1;
            // 
            // bFormat
            // 
            this.bFormat.Location = new System.Drawing.Point(216, 48);
            this.bFormat.Name = "bFormat";
            this.bFormat.Size = new System.Drawing.Size(75, 23);
            this.bFormat.TabIndex = 2;
            this.bFormat.Text = "Format";
            this.bFormat.UseVisualStyleBackColor = true;
            this.bFormat.Click += new System.EventHandler(this.BFormatClick);
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(297, 48);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 3;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // DesfireFormatForm
            // 
            this.AcceptButton = this.bFormat;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(384, 83);
            this.Controls.Add(this.lReader);
            this.Controls.Add(this.cbReaders);
            this.Controls.Add(this.bFormat);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DesfireFormatForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Format a DESFire card";
            this.ResumeLayout(false);
        }
    }
}
