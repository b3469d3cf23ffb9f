/*
 * Installer dialog with one check box. ActiveDirectoryIntegration reads the box directly, so it
 * shows the current state, with no separate parameters object or OnAccept step.
 */
using System;
using System.Windows.Forms;

namespace BRIRATOR.IntraSeek.Installer
{
	/// <summary>
	/// Asks whether IntraSeek signs users in through Active Directory.
	/// </summary>
	public class ActiveDirectoryIntegrationForm : InstallerDialog
	{
    private System.Windows.Forms.CheckBox CB_ActiveDirectory;

		public ActiveDirectoryIntegrationForm()
		{
			this.CB_ActiveDirectory = new System.Windows.Forms.CheckBox();
			this.CB_ActiveDirectory.Name = "CB_ActiveDirectory";
			this.AddField("Integrate with Active Directory", this.CB_ActiveDirectory);
			this.Name = "ActiveDirectoryIntegrationForm";
			this.Text = "Active Directory Integration";
		}

    public bool ActiveDirectoryIntegration
    {
      get { return CB_ActiveDirectory.Checked; }
    }
	}
}
