/*
 * Installer dialog for an administrator's login. OnAccept copies both text boxes into
 * UserLoginParameters, whose fields are empty strings until then. The user name is kept as typed,
 * with or without a domain part, and nothing here splits or checks it.
 */
using System;
using System.Windows.Forms;

namespace BRIRATOR.IntraSeek.Installer
{
  public class UserLoginParameters
  {
    public string Username = string.Empty;
    public string Password = string.Empty;
  }

	/// <summary>
	/// Asks for the login of an administrator ("DOMAIN\user" or "user").
	/// </summary>
	public class UserLoginForm : InstallerDialog
	{
    private System.Windows.Forms.TextBox TB_Username;
    private System.Windows.Forms.TextBox TB_Password;
    public readonly UserLoginParameters Parameters = new UserLoginParameters();

		public UserLoginForm()
		{
			this.TB_Username = new System.Windows.Forms.TextBox();
			this.TB_Password = new System.Windows.Forms.TextBox();
			this.TB_Username.Name = "TB_Username";
			this.TB_Password.Name = "TB_Password";
			// Masks the password on screen only; Text keeps the plain value.
			this.TB_Password.PasswordChar = '*';
			this.AddField("Administrator:", this.TB_Username);
			this.AddField("Password:", this.TB_Password);
			this.Name = "UserLoginForm";
			this.Text = "Administrator Login";
		}

    protected override void OnAccept()
    {
      Parameters.Username = TB_Username.Text;
      Parameters.Password = TB_Password.Text;
    }
	}
}
