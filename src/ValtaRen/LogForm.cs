/*
 * The owner sets MainForm before showing the form and fills the text with specify_log_text. Load
 * registers the form with MainForm and FormClosed unregisters it. Clear empties both the main
 * window's log and the text shown here.
 */
using System;
using System.Windows.Forms;

namespace ValtaRen
{
	/// <summary>
	/// Shows the main window's timestamped log. While it is open, the main window knows it
	/// through IsLogFormOn and log_box.
	/// </summary>
	public class LogForm : Form
	{
		public MainForm MainForm;

		private TextBox tbLog;
		private Button bClear;

		public LogForm()
		{
			InitializeComponent();
		}

		public void specify_log_text(string text)
		{
			tbLog.Text = text;
		}

		private void LogFormLoad(object sender, EventArgs e)
		{
			MainForm.IsLogFormOn = true;
			MainForm.log_box = this;
		}

		private void LogFormClosed(object sender, FormClosedEventArgs e)
		{
			MainForm.IsLogFormOn = false;
			MainForm.log_box = null;
		}

		private void BClearClick(object sender, EventArgs e)
		{
			MainForm.erase_log_txt();
			tbLog.Text = "";
		}

		private void InitializeComponent()
		{
			this.tbLog = new System.Windows.Forms.TextBox();
			this.bClear = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// tbLog
			// 
			this.tbLog.Location = new System.Drawing.Point(12, 12);
			this.tbLog.Multiline = true;
			this.tbLog.Name = "tbLog";
			this.tbLog.ReadOnly = true;
			this.tbLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbLog.Size = new System.Drawing.Size(660, 400);
			this.tbLog.TabIndex = 0;
			this.tbLog.WordWrap = false;
			// 
			// bClear
			// 
			this.bClear.Location = new System.Drawing.Point(597, 422);
			this.bClear.Name = "bClear";
			this.bClear.Size = new System.Drawing.Size(75, 23);
			this.bClear.TabIndex = 1;
			this.bClear.Text = "Clear";
			this.bClear.UseVisualStyleBackColor = true;
			this.bClear.Click += new System.EventHandler(this.BClearClick);
			// 
			// LogForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(684, 457);
			this.Controls.Add(this.tbLog);
			this.Controls.Add(this.bClear);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LogForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Log";
			this.Load += new System.EventHandler(this.LogFormLoad);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LogFormClosed);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
