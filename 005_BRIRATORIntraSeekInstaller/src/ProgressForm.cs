/*
 * Shows a fixed-size progress dialog whose disabled multi-line text box serves as a log. Callers
 * clear it and append lines while the dialog is open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace BRIRATOR.IntraSeek.Installer
{
	public class ProgressForm : System.Windows.Forms.Form
	{
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.TextBox TB_Log;
    private System.ComponentModel.Container components = null;


		public ProgressForm()
		{
			InitializeComponent();
		}

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ProgressForm));
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.TB_Log = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.SystemColors.Control;
			this.label1.Font = new System.Drawing.Font("Tahoma", 11.72093F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(15, 96);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(319, 22);
			this.label1.TabIndex = 51;
			this.label1.Text = "Please Wait, Installation in Progress ...";
			this.label1.UseMnemonic = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.White;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(15, 8);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(184, 64);
			this.pictureBox1.TabIndex = 53;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Visible = false;
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label4.BackColor = System.Drawing.Color.White;
			this.label4.Location = new System.Drawing.Point(-1, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(384, 80);
			this.label4.TabIndex = 54;
			// 
			// TB_Log
			// 
			this.TB_Log.BackColor = System.Drawing.SystemColors.Control;
			this.TB_Log.Enabled = false;
			this.TB_Log.Location = new System.Drawing.Point(16, 128);
			this.TB_Log.Multiline = true;
			this.TB_Log.Name = "TB_Log";
			this.TB_Log.Size = new System.Drawing.Size(352, 168);
			this.TB_Log.TabIndex = 55;
			this.TB_Log.Text = "";
			// 
			// ProgressForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(382, 313);
			this.ControlBox = false;
			this.Controls.Add(this.TB_Log);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label4);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Installation in Progress";
			this.Load += new System.EventHandler(this.ProgressForm_Load);
			this.ResumeLayout(false);

		}


    private void ProgressForm_Load(object sender, System.EventArgs e)
    {
    }



    public void ClearLog()
    {
      TB_Log.Text = string.Empty;
    }

    /// <summary>
    /// Formats with string.Format first, so braces in text act as placeholders.
    /// </summary>
    public void AppendLog(string text, params object[] obj)
    {
      AppendLog(string.Format(text, obj));
    }

    /// <summary>
    /// Each call adds the text plus a CRLF, then moves the caret to the end of the text.
    /// </summary>
    public void AppendLog(string text)
    {
      TB_Log.Text += text;
      TB_Log.Text += "\r\n";
      TB_Log.SelectionStart = TB_Log.Text.Length;
    }

    public void ShowMe()
    {
      this.ShowDialog();
    }

	}
}
