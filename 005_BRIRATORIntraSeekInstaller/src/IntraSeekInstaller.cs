/*
 * Runs as a .NET Framework installer class during setup. Install makes sure the work runs as an
 * administrator, logging one on and impersonating that account when the current user lacks the
 * role. DoInstallation then walks through dialog-driven steps in a fixed order: attach the
 * database, add a database user, choose Active Directory integration, write the connection string
 * and paths into three config files, create and start the IIS site, grant ASPNET access to
 * wwwroot, and run the Active Directory integrator. Each step retries on request or ends the
 * sequence on Cancel, and keys stored in savedState tell Rollback and Uninstall what to detach and
 * delete.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Xml;
using System.Diagnostics;

using System.Windows.Forms;

using System.Security.Principal;
using System.Runtime.InteropServices;

namespace BRIRATOR.IntraSeek.Installer
{



	[RunInstaller(true)]
	public partial class IntraSeekInstaller : System.Configuration.Install.Installer
	{

    /// <summary>
    /// SetLastError lets Logon read the Win32 error code through Marshal.GetLastWin32Error when the
    /// call fails.
    /// </summary>
    [DllImport("advapi32.dll", SetLastError=true)]
    public static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);
    [DllImport("kernel32.dll", SetLastError=true)]
    private static extern bool CloseHandle(IntPtr hObject);
    [DllImport("kernel32.dll", CharSet=CharSet.Auto)]
    private static extern unsafe int FormatMessage(int dwFlags, ref IntPtr lpSource, int dwMessageId, int dwLanguageId, ref String lpBuffer, int nSize, IntPtr* Arguments);

		/// <summary>
		/// Loops until a pass ends without a retry request. A non-administrator sees a login form,
		/// and dismissing it ends Install with nothing configured. If a logon succeeds but the
		/// account still lacks the administrator role, continue jumps to the do-while condition,
		/// and because shouldContinue is true the form shows again.
		/// </summary>
		public override void Install(IDictionary savedState)
		{
			base.Install(savedState);

      WindowsIdentity currentOSUser = WindowsIdentity.GetCurrent();

      bool shouldContinue;
      do
      {
        shouldContinue = false;
        // check for administrator rights
        if (!HasAdministratorRights(currentOSUser))
        {
          // ask for an administrator login
          UserLoginForm loginForm = new UserLoginForm();
          if (loginForm.ShowDialog() == DialogResult.OK)
          {
            // try login user
            try
            {
              currentOSUser = this.Logon(loginForm.Parameters.Username, loginForm.Parameters.Password);
              if(!HasAdministratorRights(currentOSUser))
              {
                shouldContinue = true;
                continue; // try again
              }
              // DoInstallation runs under the impersonated administrator, and Undo in finally
              // restores the original identity even when a step throws.
              WindowsImpersonationContext impersonatation = currentOSUser.Impersonate();

              try
              {
                DoInstallation(savedState);
              }
              finally
              {
                impersonatation.Undo();
              }
            }
            catch (Exception ex)
            {
              // Besides logon failures, this catch also receives any exception that escapes
              // DoInstallation. Retry resets the identity to the process user, so the next pass
              // checks administrator rights from the start.
              switch (MessageBox.Show(string.Format("Error while loggin on:\r\n\r\n{0}\r\n\r\nWould you like to retry or cancel?", ex.Message), "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning))
              {
                case DialogResult.Retry:
                  currentOSUser = WindowsIdentity.GetCurrent();
                  shouldContinue = true; // try again
                  break;
                case DialogResult.Cancel:
                  MessageBox.Show("You canceled the IntraSeek configuration. You may configure IntraSeek manually on any later time. Configuring the program is required in order to run IntraSeek.", "Configuration Canceled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                  return;
              }
            }
          }
          else
          {
            return; // end
          }
        }
        else
        {
          // The user is already an administrator, so installation runs directly with no
          // impersonation.
          DoInstallation(savedState);
        }
      }
      while (shouldContinue);
		}

    /// <summary>
    /// The steps run in order, each inside its own retry loop. Cancel in any step returns at once
    /// and skips the rest, while the finally still disposes the database helper. The dst parameter
    /// from the installer context is the install directory the paths below are built from.
    /// Declining the database form skips the whole sequence.
    /// </summary>
    private void DoInstallation(IDictionary savedState)
    {
      string installdir = base.Context.Parameters["dst"];
      bool shouldContinue;


      // start the config wizard to ask for a database connection
      DatabaseInstallerForm databaseForm = new DatabaseInstallerForm();
      if (databaseForm.ShowDialog() == DialogResult.OK)
      {
        DatabaseInstallerParameters databaseParameters = databaseForm.Parameters;
        DatabaseHelper database = new DatabaseHelper(databaseParameters);
        try
        {
          #region install database
          {
            string dbname = "IntraSeek";

            // copy and attach the database
            do
            {
              shouldContinue = false;
              try
              {
                string mdf = Path.Combine(installdir, "data\\IntraSeek.MDF");
                string ldf = Path.Combine(installdir, "data\\IntraSeek.LDF");
                database.AttachDatabase(dbname, mdf, ldf);

                // The state is recorded only after the attach succeeds, so Rollback and Uninstall
                // detach only a database this run attached.
                savedState["connection"] = databaseParameters.Connection;
                savedState["dbattached"] = dbname;
              }
              catch (Exception ex)
              {
                switch (MessageBox.Show(string.Format("Error while attaching database:\r\n\r\n{0}\r\n\r\nWould you like to retry or cancel this step?", ex.Message), "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning))
                {
                  case DialogResult.Retry:
                    shouldContinue = true; // try again
                    break;
                  case DialogResult.Cancel:
                    MessageBox.Show("You canceled the database installation. You may configure the database manually on any later time. Configuring the database is required in order to run IntraSeek.", "Database Configuration Canceled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
              }
            }
            while (shouldContinue);
          }
          #endregion

          #region create database user
          string connectionString = null;
          {
            // show database user form
            do
            {
              shouldContinue = false;
              try
              {
                DatabaseUserForm form = new DatabaseUserForm();
                form.Parameters.Connection = databaseParameters.Connection;
                // The form opens prefilled with NETWORK SERVICE and its dialog result is ignored,
                // so whatever parameters it holds afterwards are used. A blank user name falls
                // back to Windows authentication for NETWORK SERVICE.
                form.Parameters.Username = @"NT AUTHORITY\NETWORK SERVICE";
                form.ShowDialog();

                if (form.Parameters.Username.Trim().Length == 0)
                {
                  form.Parameters.AuthenticationType = AuthenticationType.WindowsAuthentication;
                  form.Parameters.Username = @"NT AUTHORITY\NETWORK SERVICE";
                }

                database.AddAccessUser("IntraSeek", form.Parameters.AuthenticationType, form.Parameters.Username, form.Parameters.Password);
                // The connection string for the IntraSeek database is built from the chosen
                // account, and it is what the config files receive below.
                connectionString = database.BuildConnectionString(form.Parameters, "IntraSeek");
              }
              catch (Exception ex)
              {
                switch (MessageBox.Show(string.Format("Error while adding user:\r\n\r\n{0}\r\n\r\nWould you like to retry or cancel this step?", ex.Message), "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning))
                {
                  case DialogResult.Retry:
                    shouldContinue = true; // try again
                    break;
                  case DialogResult.Cancel:
                    MessageBox.Show("You canceled the database configuration. You may configure the database manually on any later time. Configuring the database is required in order to run IntraSeek.", "Database Configuration Canceled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
              }
            }
            while (shouldContinue);
          }
          #endregion

          #region interactive active directory setup
          bool activeDirectoryIntegration = false;
          ActiveDirectoryIntegrationForm activeDirectoryForm;
          string exe;
          do
          {
            shouldContinue = false;
            // Here the integrator path only appears in the error message; the integrator itself
            // runs in the last step.
            exe = Path.Combine(installdir, "setupfiles");
            exe = Path.Combine(exe, "BRIRATOR.QualiLook.Setup.ActiveDirectoryIntegrator.exe");

            try
            {
              activeDirectoryForm = new ActiveDirectoryIntegrationForm();
              // Integration stays false unless the form closes with OK.
              if (activeDirectoryForm.ShowDialog() == DialogResult.OK)
                activeDirectoryIntegration = activeDirectoryForm.ActiveDirectoryIntegration;
            }
            catch (Exception ex)
            {
              switch (MessageBox.Show(string.Format("Error while configuring Active Directory integration:\r\n\r\n{0}\n({1})\r\n\r\nWould you like to retry or cancel this step?", ex.Message, exe), "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning))
              {
                case DialogResult.Retry:
                  shouldContinue = true; // try again
                  break;
                case DialogResult.Cancel:
                  MessageBox.Show("You canceled the Active Directory configuration. You may configure the IntraSeek manually on any later time.", "Active Directory Integration Canceled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                  return;
              }
            }
          }
          while (shouldContinue);
          #endregion


          #region update config files
          // copy the connection string to web.config
          do
          {
            shouldContinue = false;
            try
            {
              // StoreConnectionStringInConfigFile catches its own errors and prompts once per
              // file. Cancelling inside it returns from that call only, so the following files are
              // still written.
              this.StoreConnectionStringInConfigFile(connectionString, Path.Combine(installdir, @"wwwroot\web.config"), activeDirectoryIntegration);
              this.StoreConnectionStringInConfigFile(connectionString, Path.Combine(installdir, @"service\BRIRATOR.QualiLook.Service.exe.config"), activeDirectoryIntegration);
              this.StoreConnectionStringInConfigFile(connectionString, Path.Combine(installdir, @"setupfiles\BRIRATOR.QualiLook.Setup.ActiveDirectoryIntegrator.exe.config"), activeDirectoryIntegration);
            }
            catch (Exception ex)
            {
              switch (MessageBox.Show(string.Format("Error while updating configuration files:\r\n\r\n{0}\r\n\r\nWould you like to retry or cancel this step?", ex.Message), "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning))
              {
                case DialogResult.Retry:
                  shouldContinue = true; // try again
                  break;
                case DialogResult.Cancel:
                  MessageBox.Show("You canceled the automatic configuration. You may configure the IntraSeek manually on any later time.", "Active Directory Integration Canceled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                  return;
              }
            }
          }
          while (shouldContinue);
          #endregion


          #region configure iis
          // configure iis
          IisInstallerForm iisForm;
          IisWebsite website;
          do
          {
            shouldContinue = false;
            try
            {
              iisForm = new IisInstallerForm();
              // Declining the IIS form skips site creation and moves on to the next step.
              if (iisForm.ShowDialog() == DialogResult.OK)
              {
                website = IisWebsite.CreateNew("IntraSeek", Path.Combine(installdir, "wwwroot"), iisForm.Parameters.FrontendHostHeader, activeDirectoryIntegration);
                website.InstallAspNet();
                website.CopyScriptMaps(".*");
                website.Start();
                // The id is saved only after the site has started. A Retry after a failure calls
                // CreateNew again, which picks the next id above any site the failed attempt
                // created. CopyScriptMaps gets no targets here, so it adds no entries.
                savedState["frontendid"] = website.Id;

                IisWebsite.CopyAspNetClientScripts();
              }
            }
            catch (Exception ex)
            {
              switch (MessageBox.Show(string.Format("Error while configuring IIS:\r\n\r\n{0}\r\n\r\nWould you like to retry or cancel this step?", ex.Message), "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning))
              {
                case DialogResult.Retry:
                  shouldContinue = true; // try again
                  break;
                case DialogResult.Cancel:
                  MessageBox.Show("You canceled the iis configuration. You may configure the IIS manually on any later time. Configuring the IIS is required in order to run IntraSeek.", "IIS Configuration Canceled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                  return;
              }
            }
          }
          while (shouldContinue);
          #endregion


          #region controlling iis
          string webPath = Path.Combine(installdir, @"wwwroot");
          do
          {
            shouldContinue = false;
            try
            {
              ActiveDs.ADsSecurityUtilityClass ssu = new ActiveDs.ADsSecurityUtilityClass();
              object descriptor = ssu.GetSecurityDescriptor(webPath, 1, 1);

              if (descriptor != null)
              {
                ActiveDs.IADsSecurityDescriptor sdn = (ActiveDs.IADsSecurityDescriptor)descriptor;
                ActiveDs.IADsAccessControlList dacl = (ActiveDs.IADsAccessControlList)sdn.DiscretionaryAcl;

                // Looks for an entry of type 0 whose trustee contains 'ASPNET', case-sensitively,
                // so a trustee such as 'HOST\ASPNET' counts. A new entry is added and the
                // descriptor written back to wwwroot only when none is found. A null descriptor
                // leaves the folder unchanged.
                bool isMissing = true;
                foreach (ActiveDs.IADsAccessControlEntry ace in dacl)
                {
                  if (ace.Trustee.IndexOf("ASPNET") != -1 && ace.AceType == 0)
                    isMissing = false;
                }

                if (isMissing)
                {
                  ActiveDs.AccessControlEntryClass ace = new ActiveDs.AccessControlEntryClass();
                  ace.AceType = 0;
                  ace.AceFlags = 3;
                  ace.Trustee = "ASPNET";
                  ace.AccessMask = 1245631;

                  dacl.AddAce(ace);
                  sdn.DiscretionaryAcl = dacl;

                  ssu.SetSecurityDescriptor(webPath, 1, sdn, 1);
                }
              }
            }
            catch (Exception ex)
            {
              switch (MessageBox.Show(string.Format("Error while setting web directory security.\r\n\r\n{0}\r\n\r\nWould you like to retry or cancel this step?", ex.Message), "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning))
              {
                case DialogResult.Retry:
                  shouldContinue = true; // try again
                  break;
                case DialogResult.Cancel:
                  MessageBox.Show("You canceled updating the configuration file. You may configure the file manually on any later time. This is required in order to run IntraSeek.", "Updating Configuration File", MessageBoxButtons.OK, MessageBoxIcon.Information);
                  return;
              }
            }
          }
          while (shouldContinue);
          #endregion

          #region controlling AD
          // configure active directory
          do
          {
            shouldContinue = false;
            string install = Path.Combine(installdir, "setupfiles");
            install = Path.Combine(install, "BRIRATOR.QualiLook.Setup.ActiveDirectoryIntegrator.exe");

            try
            {
              Process integrator = new Process();
              integrator.StartInfo.FileName = install;
              // The flag is passed through bool.ToString, so the integrator receives 'True' or
              // 'False'. Only failures to start or wait reach the catch, and the exit code is not
              // read.
              integrator.StartInfo.Arguments = activeDirectoryIntegration.ToString();
              integrator.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
              integrator.StartInfo.CreateNoWindow = true;
              integrator.Start();
              integrator.WaitForExit();
              integrator.Close();
            }
            catch (Exception ex)
            {
              switch (MessageBox.Show(string.Format("Error while configuring Active Directory integration:\r\n\r\n{0}\n({1})\r\n\r\nWould you like to retry or cancel this step?", ex.Message, install), "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning))
              {
                case DialogResult.Retry:
                  shouldContinue = true; // try again
                  break;
                case DialogResult.Cancel:
                  MessageBox.Show("You canceled the Active Directory configuration. You may configure the IntraSeek manually on any later time.", "Active Directory Integration Canceled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                  return;
              }
            }
          }
          while (shouldContinue);
          #endregion
        }
        finally
        {
          if (database != null)
            database.Dispose();
        }
      }
    }


    /// <summary>
    /// Loads the file with no XmlResolver, so no external resources are fetched, and with
    /// whitespace preserved, so the saved file keeps its layout. The appSettings element under
    /// configuration/brirator/qualilook gets the connection string and three data paths; with dst
    /// C:\IntraSeek, indexPath becomes C:\IntraSeek\data\index. A missing element or attribute
    /// throws, which leads to the retry prompt.
    /// </summary>
    private void StoreConnectionStringInConfigFile(string connectionString, string configfile, bool activeDirectoryIntegration)
    {
      bool shouldContinue;
      string installdir = base.Context.Parameters["dst"];
      do
      {
        shouldContinue = false;
        try
        {
          XmlDocument document = new XmlDocument();
          document.XmlResolver = null;
          document.PreserveWhitespace = true;
          document.Load(configfile);
          
          XmlNode appsettings = document.SelectSingleNode("configuration/brirator/qualilook/appSettings");
          appsettings.Attributes["connectionString"].InnerText = connectionString;
          appsettings.Attributes["indexPath"].InnerText = Path.Combine(installdir, @"data\index");
          appsettings.Attributes["tempPath"].InnerText = Path.Combine(installdir, @"data\temp");
          appsettings.Attributes["thumbnailPath"].InnerText = Path.Combine(installdir, @"data\thumbnails");

          // write the authentification option for active not intergation in windows mode
          appsettings = document.SelectSingleNode("configuration/system.web/authentication");
          // Files without system.web/authentication are saved without this change. Otherwise mode
          // becomes Windows with integration and Forms without it.
          if(appsettings != null)
            appsettings.Attributes["mode"].InnerText = activeDirectoryIntegration ? "Windows" : "Forms";
          
          document.Save(configfile);
        }
        catch (Exception ex)
        {
          switch (MessageBox.Show(string.Format("Error while updating configuration file.\r\n\r\n{0}\r\n\r\nWould you like to retry or cancel this step?", ex.Message), "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning))
          {
            case DialogResult.Retry:
              shouldContinue = true; // try again
              break;
            case DialogResult.Cancel:
              MessageBox.Show("You canceled updating the configuration file. You may configure the file manually on any later time. This is required in order to run IntraSeek.", "Updating Configuration File", MessageBoxButtons.OK, MessageBoxIcon.Information);
              return;
          }
        }
      }
      while (shouldContinue);
    }

		/// <summary>
		/// Undoes what savedState records. It detaches the database when dbattached is set, and
		/// deletes the sites whose ids are stored under frontendid and backendid. DoInstallation
		/// stores the frontend id as a boxed int, which the cast unboxes.
		/// </summary>
		public override void Rollback(IDictionary savedState)
		{
			base.Rollback(savedState);

      // rollback the datbase connection
      if (savedState["dbattached"] != null)
        this.DetachDatabase(savedState);

      // remove the frontend web site
      if (savedState["frontendid"] != null)
      {
        IisWebsite website = new IisWebsite((int)savedState["frontendid"]);
        website.Delete();
      }

      // remove the backend web site
      if (savedState["backendid"] != null)
      {
        IisWebsite website = new IisWebsite((int)savedState["backendid"]);
        website.Delete();
      }
		}

    /// <summary>
    /// Performs the same cleanup as Rollback when the product is removed.
    /// </summary>
    public override void Uninstall(IDictionary savedState)
    {
			base.Uninstall(savedState);

      // remove the datbase connection
      if (savedState["dbattached"] != null)
        this.DetachDatabase(savedState);

      // remove the frontend web site
      if (savedState["frontendid"] != null)
      {
        IisWebsite website = new IisWebsite((int)savedState["frontendid"]);
        website.Delete();
      }

      // remove the backend web site
      if (savedState["backendid"] != null)
      {
        IisWebsite website = new IisWebsite((int)savedState["backendid"]);
        website.Delete();
      }
    }

    /// <summary>
    /// Prefills the uninstall form with the saved connection, and declining the form leaves the
    /// database attached. The using block disposes the helper whether the detach succeeds or is
    /// cancelled.
    /// </summary>
    private void DetachDatabase(IDictionary savedState)
    {
      DatabaseUninstallerForm form = new DatabaseUninstallerForm();
      form.Parameters.Connection = savedState["connection"] as string;
      if (form.ShowDialog() == DialogResult.OK)
      {
        DatabaseInstallerParameters databaseParameters = form.Parameters;
        using(DatabaseHelper database = new DatabaseHelper(databaseParameters))
        {
          bool shouldContinue;
          do
          {
            shouldContinue = false;
            try
            {
              string dbname = savedState["dbattached"] as string;
              database.DetachDatabase(dbname);
            }
            catch (Exception ex)
            {
              switch (MessageBox.Show(string.Format("Error while detaching database:\r\n\r\n{0}\r\n\r\nWould you like to retry or cancel this step?", ex.Message), "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning))
              {
                case DialogResult.Retry:
                  shouldContinue = true; // try again
                  break;
                case DialogResult.Cancel:
                  MessageBox.Show("You canceled the database uninstallation. You may detach the database manually on any later time.", "Database Uninstallation Canceled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                  return;
              }
            }
          }
          while (shouldContinue);
        }
      }
    }

    /// <summary>
    /// True when the identity belongs to the built-in Administrators role.
    /// </summary>
    private bool HasAdministratorRights(WindowsIdentity identity)
    {
      WindowsPrincipal principal = new WindowsPrincipal(identity);
      return principal.IsInRole(WindowsBuiltInRole.Administrator);
    }

    private WindowsIdentity Logon(string username, string password)
    {
      IntPtr tokenHandle = IntPtr.Zero;

      const int LOGON32_LOGON_INTERACTIVE = 2;
      const int LOGON32_PROVIDER_DEFAULT = 0;

      string[] name = username.Split('\\');

      if (LogonUser(name[name.Length - 1],
                name.Length > 1 ? name[0] : String.Empty,
                password,
                LOGON32_LOGON_INTERACTIVE,
                LOGON32_PROVIDER_DEFAULT,
                ref tokenHandle))
      {
        WindowsIdentity identity = new WindowsIdentity(tokenHandle);
        // WindowsIdentity keeps its own duplicate of the token, so the handle from LogonUser can
        // be closed once the identity exists.
        CloseHandle(tokenHandle);
        return identity;
      }
      else
      {
        int error = Marshal.GetLastWin32Error();
        // The SecurityException carries the Win32 code and is shown by the logon catch in Install.
        throw new System.Security.SecurityException(string.Format("LogonUser failed with error code : {0}\r\n\r\n{1}", error, GetErrorMessage(error)));
      }
    }


	}
}
