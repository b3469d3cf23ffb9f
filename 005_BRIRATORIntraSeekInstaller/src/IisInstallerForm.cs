/*
 * Installer dialog for one host name. OnAccept copies the text box into
 * IisInstallerParameters.FrontendHostHeader, which stays an empty string until then, and the box
 * is never prefilled from Parameters.
 */
using System;
using System.Windows.Forms;

namespace BRIRATOR.IntraSeek.Installer
{
  public class IisInstallerParameters
  {
    public string FrontendHostHeader = string.Empty;
  }

	/// <summary>
	/// Asks for the host name the IntraSeek web site answers to.
	/// </summary>
	public class IisInstallerForm : InstallerDialog
	{
    private System.Windows.Forms.TextBox TB_FrontendHostHeader;
    public readonly IisInstallerParameters Parameters = new IisInstallerParameters();

		public IisInstallerForm()
		{
			this.TB_FrontendHostHeader = new System.Windows.Forms.TextBox();
			this.TB_FrontendHostHeader.Name = "TB_FrontendHostHeader";
			this.AddField("Web site host name:", this.TB_FrontendHostHeader);
			this.Name = "IisInstallerForm";
			this.Text = "IntraSeek Web Site";
		}

    protected override void OnAccept()
    {
      Parameters.FrontendHostHeader = TB_FrontendHostHeader.Text;
    }
	}
}
