using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRIRATOR.IntraSeek.Installer
{
	/// <summary>
	/// Base of the installer's dialogs: labelled fields in rows, then OK and Cancel, which set
	/// DialogResult. OnAccept copies the fields into the dialog's parameters.
	/// </summary>
	public class InstallerDialog : System.Windows.Forms.Form
	{
    private System.Windows.Forms.Button BT_OK;
    private System.Windows.Forms.Button BT_Cancel;
    private int nextTop = 16;

		public InstallerDialog()
		{
			this.BT_OK = new System.Windows.Forms.Button();
			this.BT_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// BT_OK
			// 
			this.BT_OK.Name = "BT_OK";
			this.BT_OK.Size = new System.Drawing.Size(88, 24);
			this.BT_OK.Text = "OK";
			this.BT_OK.Click += new System.EventHandler(this.BT_OK_Click);
			// 
			// BT_Cancel
			// 
			this.BT_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.BT_Cancel.Name = "BT_Cancel";
			this.BT_Cancel.Size = new System.Drawing.Size(88, 24);
			this.BT_Cancel.Text = "Cancel";
			// 
			// InstallerDialog
			// 
			this.AcceptButton = this.BT_OK;
			this.CancelButton = this.BT_Cancel;
			this.ClientSize = new System.Drawing.Size(400, 80);
			this.Controls.Add(this.BT_OK);
			this.Controls.Add(this.BT_Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}

    /// <summary>
    /// Adds a row: the label, then the control (a check box takes the label as its own text).
    /// </summary>
    protected void AddField(string label, Control control)
    {
      if (control is CheckBox)
      {
        control.Text = label;
        control.Location = new Point(16, nextTop);
        control.Size = new Size(368, 24);
      }
      else
      {
        Label caption = new Label();
        caption.Text = label;
        caption.Location = new Point(16, nextTop + 3);
        caption.Size = new Size(160, 20);
        this.Controls.Add(caption);
        control.Location = new Point(176, nextTop);
        control.Size = new Size(208, 20);
      }
      this.Controls.Add(control);
      nextTop += 32;
      this.BT_OK.Location = new Point(200, nextTop + 8);
      this.BT_Cancel.Location = new Point(296, nextTop + 8);
      this.ClientSize = new Size(400, nextTop + 48);
    }

    protected virtual void OnAccept()
    {
    }

    private void BT_OK_Click(object sender, System.EventArgs e)
    {
      OnAccept();
      this.DialogResult = DialogResult.OK;
    }
	}
}
