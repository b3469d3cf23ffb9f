using System;
using System.DirectoryServices;
using System.Diagnostics;
using System.IO;

using BRIRATOR.Utilities;

namespace BRIRATOR.IntraSeek.Installer
{
	public class IisWebsite
	{
    #region Public Static Methods

    public static IisWebsite CreateNew(string name, string directory, string host)
    {
      return CreateNew(name, directory, host, false);
    }

    public static IisWebsite CreateNew(string name, string directory, string host,bool activeDirectoryIntegration)
    {
      DirectoryEntry root = new DirectoryEntry("IIS://localhost/W3SVC");
      
      // find highest id
      int id = 0;
      // The new id is the highest numeric IIsWebServer name plus one: with sites 1 and 3 it is 4,
      // and with none it is 1. A site name that is not numeric makes int.Parse throw.
      foreach (DirectoryEntry entry in root.Children)
        if (entry.SchemaClassName == "IIsWebServer")
          id = Math.Max(id, int.Parse(entry.Name));

      id++;

      DirectoryEntry website = root.Children.Add(id.ToString(), "IIsWebServer");
      website.Properties["ServerComment"][0] = name;
      website.Properties["KeyType"][0] = "IIsWebServer";
      website.Properties["ServerAutoStart"][0] = true;
      website.Properties["LogType"][0] = 0;
      // The binding has the form IP:port:host, and the empty IP lets the site answer on any
      // address at port 80 for this host header.
      website.Properties["ServerBindings"].Add(":80:" + host);
      website.CommitChanges();

      DirectoryEntry virtualroot = website.Children.Add("ROOT", "IIsWebVirtualDir");
      virtualroot.Properties["Path"][0] = directory;
      
      virtualroot.Properties["AccessScript"][0] = true;
      virtualroot.Properties["AppFriendlyName"][0] = "Default Application";
      virtualroot.Properties["AppRoot"][0] = string.Format("/LM/W3SVC/{0}/Root", id);
      virtualroot.Properties["AppIsolated"][0] = 2; // medium

			if (activeDirectoryIntegration)
				virtualroot.Properties["AuthFlags"][0] = 6;
			else
				virtualroot.Properties["AuthFlags"][0] = 7;

      virtualroot.CommitChanges();

      return new IisWebsite(website);
    }

    /// <summary>
    /// Returns the first site with a binding whose host part matches, ignoring case, or null when
    /// none does. The binding ':80:intra' splits into three parts ending in 'intra', while ':80:'
    /// yields an empty host part.
    /// </summary>
    public static IisWebsite GetWebsiteByHost(string host)
    {
      host = host.ToLower();
      DirectoryEntry iis = new DirectoryEntry("IIS://localhost/W3SVC");
      foreach (DirectoryEntry website in iis.Children)
      {
        if (website.SchemaClassName == "IIsWebServer")
        {
          foreach (string entry in website.Properties["ServerBindings"])
          {
            string[] info = entry.Split(':');
            if ((info.Length == 3) && info[2].ToLower().Equals(host))
              return new IisWebsite(int.Parse(website.Name));
          }
        }
      }
      return null;
    }

    #endregion

    private DirectoryEntry entry;

    public IisWebsite(int id)
    {
      entry = new DirectoryEntry(string.Format("IIS://localhost/W3SVC/{0}", id));
    }

    private IisWebsite(DirectoryEntry entry)
    {
      this.entry = entry;
    }

    #region public properties
    public int Id
    {
      get { return int.Parse(entry.Name); }
    }
    #endregion

    #region public methods
    public void CreateVirtualDirectory(string name, string directory)
    {
      DirectoryEntry root = new DirectoryEntry(string.Format("IIS://localhost/W3SVC/{0}/ROOT", this.Id));
      DirectoryEntry virtualroot = root.Children.Add(name, "IIsWebVirtualDir");
      virtualroot.Properties["Path"][0] = directory;
      virtualroot.CommitChanges();
    }

    /// <summary>
    /// Copies the first ScriptMaps entry that starts with source, ignoring case, once per target
    /// with the prefix swapped. For '.aspx,C:\x.dll,1' and source '.aspx', target '.foo' adds
    /// '.foo,C:\x.dll,1'. With no targets nothing is added.
    /// </summary>
    public void CopyScriptMaps(string source, params string[] targets)
    {
      source = source.ToLower();
      DirectoryEntry root = new DirectoryEntry(string.Format("IIS://localhost/W3SVC/{0}/ROOT", this.Id));
      foreach (string script in root.Properties["ScriptMaps"])
      {
        if (script.ToLower().StartsWith(source))
        {
          string ext = script.Substring(source.Length);
          foreach (string target in targets)
            root.Properties["ScriptMaps"].Add(target + ext);
          root.CommitChanges();
          break;
        }
      }
    }
    #endregion

    public void Start()
    {
      entry.Invoke("Start", new object[] { });
    }

    public void Delete()
    {
      // Asks the parent W3SVC node to delete the child server named by this site's id.
      entry.Parent.Invoke("Delete", new object[] { "IIsWebServer", Id.ToString() });
    }

    public void InstallAspNet()
    {
      string exe = System.Environment.ExpandEnvironmentVariables("%WinDir%");
      exe = System.IO.Path.Combine(exe, "Microsoft.NET\\Framework\\");
      // The path follows the running runtime's version, so under runtime 2.0.50727 it is
      // %WinDir%\Microsoft.NET\Framework\v2.0.50727\aspnet_regiis.exe. The -s switch registers
      // that ASP.NET version on this site's ROOT.
      exe = System.IO.Path.Combine(exe, String.Format("v{0}.{1}.{2}\\aspnet_regiis.exe", System.Environment.Version.Major, System.Environment.Version.Minor, System.Environment.Version.Build));

      Process regIIS = new Process();
      regIIS.StartInfo.FileName = exe;
      regIIS.StartInfo.Arguments = string.Format("-s W3SVC/{0}/ROOT", Id);

      regIIS.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
      regIIS.StartInfo.CreateNoWindow = true;
      regIIS.Start();
      regIIS.WaitForExit();
    }

    public static void CopyAspNetClientScripts()
    {
      string exe = System.Environment.ExpandEnvironmentVariables("%WinDir%");
      exe = System.IO.Path.Combine(exe, "Microsoft.NET\\Framework\\");
      exe = System.IO.Path.Combine(exe, String.Format("v{0}.{1}.{2}\\aspnet_regiis.exe", System.Environment.Version.Major, System.Environment.Version.Minor, System.Environment.Version.Build));

      Process regIIS = new Process();
      regIIS.StartInfo.FileName = exe;
      regIIS.StartInfo.Arguments = "-c";

      regIIS.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
      regIIS.StartInfo.CreateNoWindow = true;
      regIIS.Start();
      regIIS.WaitForExit();
    }

	}
}
