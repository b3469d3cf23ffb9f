using System;
using System.Windows.Forms;

namespace BRIRATOR.IntraSeek.Installer
{
	/// <summary>
	/// Asks for the connection string of the SQL Server to install the database into.
	/// </summary>
	public class DatabaseInstallerForm : InstallerDialog
	{
    private System.Windows.Forms.TextBox TB_Connection;
    public readonly DatabaseInstallerParameters Parameters = new DatabaseInstallerParameters();

		public DatabaseInstallerForm()
		{
			this.TB_Connection = new System.Windows.Forms.TextBox();
			this.TB_Connection.Name = "TB_Connection";
			this.AddField("SQL Server connection:", this.TB_Connection);
			this.Name = "DatabaseInstallerForm";
			this.Text = "Install the IntraSeek Database";
			this.Load += new System.EventHandler(this.DatabaseInstallerForm_Load);
		}

    private void DatabaseInstallerForm_Load(object sender, System.EventArgs e)
    {
      TB_Connection.Text = Parameters.Connection;
    }

    protected override void OnAccept()
    {
      Parameters.Connection = TB_Connection.Text;
    }
	}

	/// <summary>
	/// Asks for the connection string of the SQL Server to detach the database from; it comes
	/// prefilled with the one the installation used.
	/// </summary>
	public class DatabaseUninstallerForm : DatabaseInstallerForm
	{
		public DatabaseUninstallerForm()
		{
			this.Name = "DatabaseUninstallerForm";
			this.Text = "Uninstall the IntraSeek Database";
		}
	}
}
