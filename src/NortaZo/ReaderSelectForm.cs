/*
 * Fills the list with the PC/SC reader names when built. Before showing the dialog, the caller can
 * preselect a reader by exact name through SelectedReader or by regular expression through
 * Preselect. The OK and Cancel handlers then set selectedReader, which the getter returns.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using SpringCardPCSC;

namespace NortaZo {

    /// <summary>
    /// Lets the user choose one of the PC/SC readers. SelectedReader is the chosen reader after
    /// OK, null after Cancel.
    /// </summary>
    public class ReaderSelectForm : Form {
        private String selectedReader;

        private System.Windows.Forms.ListBox lbReaders;
        private System.Windows.Forms.Button bOk;
        private System.Windows.Forms.Button bCancel;

        public ReaderSelectForm() {
            InitializeComponent();
            lbReaders.Items.AddRange(SCARD.Readers);
        }

        public String SelectedReader {
            get { return selectedReader; }
            set {
                selectedReader = value;
                lbReaders.SelectedItem = value;
            }
        }

        /// <summary>
        /// Selects the first reader whose name matches the regular expression.
        /// </summary>
        public void Preselect(String pattern) {
            foreach(String name in lbReaders.Items) {
                // IsMatch searches anywhere in the name, so the pattern "CL" matches "Reader CL
                // 0". With no match, the current selection stays. An invalid pattern throws
                // ArgumentException.
                if(Regex.IsMatch(name, pattern)) {
                    lbReaders.SelectedItem = name;
                    return;
                }
            }
        }

        void BOkClick(object sender, EventArgs e) {
            // With no row selected this gives null, the same as Cancel.
            selectedReader = lbReaders.SelectedItem as String;
        }

        void BCancelClick(object sender, EventArgs e) {
            selectedReader = null;
        }

        private void InitializeComponent() {
            this.lbReaders = new System.Windows.Forms.ListBox();
            this.bOk = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbReaders
            // 
            this.lbReaders.Location = new System.Drawing.Point(12, 12);
            this.lbReaders.Name = "lbReaders";
            this.lbReaders.Size = new System.Drawing.Size(360, 108);
            this.lbReaders.TabIndex = 0;
            // 
            // bOk
            // 
            this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOk.Location = new System.Drawing.Point(216, 130);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.TabIndex = 1;
            this.bOk.Text = "OK";
            this.bOk.UseVisualStyleBackColor = true;
            this.bOk.Click += new System.EventHandler(this.BOkClick);
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(297, 130);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 2;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.BCancelClick);
            // 
            // ReaderSelectForm
            // 
            this.AcceptButton = this.bOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(384, 165);
            this.Controls.Add(this.lbReaders);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReaderSelectForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select the reader";
            this.ResumeLayout(false);
        }
    }
}
