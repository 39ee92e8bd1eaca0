using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace ValtaRen
{
	partial class MainForm
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

	
		/// <summary>
		/// Disposes resources used by the form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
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
			this.pMain = new System.Windows.Forms.Panel();
			this.bPrintAndEncode = new System.Windows.Forms.Button();
			this.printDialog1 = new System.Windows.Forms.PrintDialog();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.changeSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.quitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ejectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.firmwareVersionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.lReader = new System.Windows.Forms.Label();
			this.lPrinter = new System.Windows.Forms.Label();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// pMain
			// 
			this.pMain.Dock = System.Windows.Forms.DockStyle.Top;
			this.pMain.Location = new System.Drawing.Point(0, 24);
			this.pMain.Name = "pMain";
			this.pMain.Size = new System.Drawing.Size(602, 702);
			this.pMain.TabIndex = 0;
			// 
			// bPrintAndEncode
			// 
			this.bPrintAndEncode.Location = new System.Drawing.Point(438, 733);
			this.bPrintAndEncode.Name = "bPrintAndEncode";
			this.bPrintAndEncode.Size = new System.Drawing.Size(126, 23);
			this.bPrintAndEncode.TabIndex = 1;
			this.bPrintAndEncode.Text = "Encode and Print";
			this.bPrintAndEncode.UseVisualStyleBackColor = true;
			this.bPrintAndEncode.Click += new System.EventHandler(this.BPrintAndEncodeClick);
			// 
			// printDialog1
			// 
			this.printDialog1.UseEXDialog = true;
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileToolStripMenuItem,
			this.cardToolStripMenuItem,
			this.helpToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(602, 24);
			this.menuStrip1.TabIndex = 2;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.changeSettingsToolStripMenuItem,
			this.viewLogToolStripMenuItem,
			this.quitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "File";
			// 
			// changeSettingsToolStripMenuItem
			// 
			this.changeSettingsToolStripMenuItem.Name = "changeSettingsToolStripMenuItem";
			this.changeSettingsToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
			this.changeSettingsToolStripMenuItem.Text = "Change Settings";
			this.changeSettingsToolStripMenuItem.Click += new System.EventHandler(this.ChangeSettingsToolStripMenuItemClick);
			// 
			// viewLogToolStripMenuItem
			// 
			this.viewLogToolStripMenuItem.Name = "viewLogToolStripMenuItem";
			this.viewLogToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
			this.viewLogToolStripMenuItem.Text = "View Log";
			this.viewLogToolStripMenuItem.Click += new System.EventHandler(this.ViewLogToolStripMenuItemClick);
			// 
			// quitToolStripMenuItem
			// 
			this.quitToolStripMenuItem.Name = "quitToolStripMenuItem";
			this.quitToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
			this.quitToolStripMenuItem.Text = "Quit";
			this.quitToolStripMenuItem.Click += new System.EventHandler(this.QuitToolStripMenuItemClick);
			// 
			// cardToolStripMenuItem
			// 
			this.cardToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.ejectToolStripMenuItem,
			this.firmwareVersionToolStripMenuItem});
			this.cardToolStripMenuItem.Name = "cardToolStripMenuItem";
			this.cardToolStripMenuItem.Size = new System.Drawing.Size(113, 20);
			this.cardToolStripMenuItem.Text = "Direct commands";
			// 
			// ejectToolStripMenuItem
			// 
			this.ejectToolStripMenuItem.Name = "ejectToolStripMenuItem";
			this.ejectToolStripMenuItem.Size = new System.Drawing.Size(194, 22);
			this.ejectToolStripMenuItem.Text = "Card Eject";
			this.ejectToolStripMenuItem.Click += new System.EventHandler(this.EjectToolStripMenuItemClick);
			// 
			// firmwareVersionToolStripMenuItem
			// 
			this.firmwareVersionToolStripMenuItem.Name = "firmwareVersionToolStripMenuItem";
			this.firmwareVersionToolStripMenuItem.Size = new System.Drawing.Size(194, 22);
			this.firmwareVersionToolStripMenuItem.Text = "Read Firmware Version";
			this.firmwareVersionToolStripMenuItem.Click += new System.EventHandler(this.FirmwareVersionToolStripMenuItemClick);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.aboutToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
			this.helpToolStripMenuItem.Text = "Help";
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
			this.aboutToolStripMenuItem.Text = "About";
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.AboutToolStripMenuItemClick);
			// 
			// lReader
			// 
			this.lReader.AutoSize = true;
			this.lReader.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.lReader.ForeColor = Color.FromArgb(192, 0, 0);
			this.lReader.Location = new Point(189, 738);
			this.lReader.Name = "lReader";
			this.lReader.Size = new Size(122, 13);
			this.lReader.TabIndex = 3;
			this.lReader.Text = "No Reader Selected";
			this.lReader.TextAlign = ContentAlignment.MiddleCenter;
			this.lReader.Click += new System.EventHandler(this.LReaderClick);
			// 
			// lPrinter
			// 
			this.lPrinter.AutoSize = true;
			this.lPrinter.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.lPrinter.ForeColor = Color.FromArgb(192, 0, 0);
			this.lPrinter.Location = new Point(42, 738);
			this.lPrinter.Name = "lPrinter";
			this.lPrinter.Size = new Size(118, 13);
			this.lPrinter.TabIndex = 4;
			this.lPrinter.Text = "No Printer Selected";
			this.lPrinter.TextAlign = ContentAlignment.MiddleCenter;
			this.lPrinter.Click += new System.EventHandler(this.LPrinterClick);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(602, 765);
			this.Controls.Add(this.lPrinter);
			this.Controls.Add(this.lReader);
			this.Controls.Add(this.bPrintAndEncode);
			this.Controls.Add(this.pMain);
			this.Controls.Add(this.menuStrip1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.Text = "VCard demo for Pridalio";
			this.Shown += new System.EventHandler(this.MainFormShown);
		
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

        #endregion
        
        private Button bPrintAndEncode;
        private Panel pMain;
        private ToolStripMenuItem firmwareVersionToolStripMenuItem;
        private ToolStripMenuItem ejectToolStripMenuItem;
        private ToolStripMenuItem cardToolStripMenuItem;
        private ToolStripMenuItem changeSettingsToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem quitToolStripMenuItem;
        private ToolStripMenuItem viewLogToolStripMenuItem;
        private ToolStripMenuItem fileToolStripMenuItem;
        private MenuStrip menuStrip1;
        private PrintDialog printDialog1;
        private Label lPrinter;
        private Label lReader;
    }
}
