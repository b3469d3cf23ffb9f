/*
 * Installer dialog that round-trips a DatabaseUserParameters object. On Load, the check box and
 * text boxes are filled from Parameters, so values set before the dialog is shown appear as
 * defaults, and OnAccept writes them back. A checked box maps to WindowsAuthentication and an
 * unchecked one to SqlServerAuthentication.
 */
using System;
using System.Windows.Forms;

namespace BRIRATOR.IntraSeek.Installer
{
	/// <summary>
	/// Asks for the user IntraSeek signs in to its database with: a Windows account, or a SQL
	/// Server login with its password.
	/// </summary>
	public class DatabaseUserForm : InstallerDialog
	{
    private System.Windows.Forms.CheckBox CB_Windows;
    private System.Windows.Forms.TextBox TB_Username;
    private System.Windows.Forms.TextBox TB_Password;
    public readonly DatabaseUserParameters Parameters = new DatabaseUserParameters();

		public DatabaseUserForm()
		{
			this.CB_Windows = new System.Windows.Forms.CheckBox();
			this.TB_Username = new System.Windows.Forms.TextBox();
			this.TB_Password = new System.Windows.Forms.TextBox();
			this.CB_Windows.Name = "CB_Windows";
			this.TB_Username.Name = "TB_Username";
			this.TB_Password.Name = "TB_Password";
			// The asterisks hide the password on screen only; Text still holds the plain value
			// that OnAccept copies.
			this.TB_Password.PasswordChar = '*';
			this.AddField("Windows authentication", this.CB_Windows);
			this.AddField("User:", this.TB_Username);
			this.AddField("Password:", this.TB_Password);
			this.Name = "DatabaseUserForm";
			this.Text = "IntraSeek Database User";
			this.Load += new System.EventHandler(this.DatabaseUserForm_Load);
		}

    private void DatabaseUserForm_Load(object sender, System.EventArgs e)
    {
      CB_Windows.Checked = Parameters.AuthenticationType == AuthenticationType.WindowsAuthentication;
      TB_Username.Text = Parameters.Username;
      TB_Password.Text = Parameters.Password;
    }

    protected override void OnAccept()
    {
      // User name and password are copied even when Windows authentication is chosen; only
      // AuthenticationType carries the choice.
      Parameters.AuthenticationType = CB_Windows.Checked ? AuthenticationType.WindowsAuthentication : AuthenticationType.SqlServerAuthentication;
      Parameters.Username = TB_Username.Text;
      Parameters.Password = TB_Password.Text;
    }
	}
}
