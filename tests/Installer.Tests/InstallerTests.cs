/*
 * Exercises the installer helpers against a separately started SQL server process whose catalog is
 * an XML file the tests read back, against IIS directory entries with IIS_METABASE pointing into
 * the same temp folder, against config files written there, and against the progress form shown on
 * screen. The Hosts fixture is built once for the class, so all tests share one server process,
 * one connection string and one folder, which Dispose tears down. Private installer members are
 * reached by reflection.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Data.SqlClient;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using BRIRATOR.IntraSeek.Installer;
using Xunit;

// The SQL Server stand-in on a free loopback port, with its catalog and a metabase in a temp folder.
public sealed class Hosts : IDisposable
{
	/// <summary>
	/// A fresh GUID-named folder per fixture keeps runs from colliding; Dispose deletes it
	/// recursively.
	/// </summary>
	public readonly string Dir = Path.Combine(Path.GetTempPath(), "installer-" + Guid.NewGuid().ToString("N"));
	public readonly string Connection;
	private readonly Process sql;

	public Hosts()
	{
		Directory.CreateDirectory(Dir);
		int port = Ports.FreePort();
		// Pooling=false means closing a connection really closes it, so no pooled session lingers
		// against the server process between tests.
		Connection = "Server=127.0.0.1," + port + ";User ID=sa;Password=secret;Pooling=false";
		sql = Process.Start(new ProcessStartInfo("mono", "SqlServerStandIn.exe 127.0.0.1 " + port + " " + Path.Combine(Dir, "catalog.xml") + " sa secret")
			{ WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true });
		// Reading one output line blocks the constructor until the process has printed something,
		// before any test connects.
		sql.StandardOutput.ReadLine();
		// Set process-wide before any test runs, so every test in the class sees this metabase
		// path.
		Environment.SetEnvironmentVariable("IIS_METABASE", Path.Combine(Dir, "metabase.xml"));
	}

	public XmlDocument Catalog()
	{
		XmlDocument catalog = new XmlDocument();
		catalog.Load(Path.Combine(Dir, "catalog.xml"));
		return catalog;
	}

	public void Dispose()
	{
		// Waiting after Kill makes sure the process is gone before its folder is deleted.
		sql.Kill();
		sql.WaitForExit();
		Directory.Delete(Dir, true);
	}
}

public class InstallerTests : IClassFixture<Hosts>
{
	private readonly Hosts hosts;

	public InstallerTests(Hosts hosts) { this.hosts = hosts; }

	private string File(string name, string text)
	{
		string path = Path.Combine(hosts.Dir, name);
		// The method's own name File hides the System.IO.File type inside this class, hence the
		// full name.
		System.IO.File.WriteAllText(path, text);
		return path;
	}

	[Fact]
	public void DatabaseIsAttachedGivenAUserAndDetached()
	{
		string mdf = File("a.mdf", "m"), ldf = File("a.ldf", "l");
		DatabaseInstallerParameters setup = new DatabaseInstallerParameters { Connection = hosts.Connection };
		using (DatabaseHelper database = new DatabaseHelper(setup))
		{
			// Attach plus a SQL login here, then a Windows login through a second helper; the
			// catalog must then hold the database, the login with its password and both users as
			// db_owner.
			database.AttachDatabase("Search", mdf, ldf);
			database.AddAccessUser("Search", AuthenticationType.SqlServerAuthentication, "searcher", "pw");
		}
		using (DatabaseHelper database = new DatabaseHelper(setup))
			database.AddAccessUser("Search", AuthenticationType.WindowsAuthentication, @"NT AUTHORITY\NETWORK SERVICE", null);

		XmlDocument catalog = hosts.Catalog();
		Assert.NotNull(catalog.SelectSingleNode("catalog/database[@name='Search'][@mdf='" + mdf + "']"));
		Assert.NotNull(catalog.SelectSingleNode("catalog/login[@name='searcher'][@password='pw']"));
		Assert.NotNull(catalog.SelectSingleNode("catalog/database/member[@role='db_owner'][@name='searcher']"));
		Assert.NotNull(catalog.SelectSingleNode("catalog/database/member[@role='db_owner'][@name='NT AUTHORITY\\NETWORK SERVICE']"));

		DatabaseUserParameters user = new DatabaseUserParameters { Connection = hosts.Connection, Username = "searcher", Password = "pw",
			AuthenticationType = AuthenticationType.SqlServerAuthentication };
		using (DatabaseHelper database = new DatabaseHelper(setup))
		{
			// Opening a connection built for the new login shows the server accepts it before the
			// database is detached.
			using (SqlConnection connection = new SqlConnection(database.BuildConnectionString(user, "Search") + ";Pooling=false"))
				connection.Open();
			database.DetachDatabase("Search");
		}
		Assert.Null(hosts.Catalog().SelectSingleNode("catalog/database[@name='Search']"));
	}

	[Fact]
	public void DatabaseStepsFailWithTheServersError()
	{
		using (DatabaseHelper database = new DatabaseHelper(new DatabaseInstallerParameters { Connection = hosts.Connection }))
		{
			// Server failures come back as SqlException carrying the server's own message.
			Assert.Contains("Unable to open the physical file", Assert.Throws<SqlException>(() => database.AttachDatabase("Missing", Path.Combine(hosts.Dir, "none.mdf"), Path.Combine(hosts.Dir, "none.ldf"))).Message);
			Assert.Throws<SqlException>(() => database.DetachDatabase("Missing"));
		}
		// Swapping the password in the connection string makes the login itself fail.
		using (DatabaseHelper database = new DatabaseHelper(new DatabaseInstallerParameters { Connection = hosts.Connection.Replace("secret", "wrong") }))
			Assert.Contains("Login failed", Assert.Throws<SqlException>(() => database.AttachDatabase("x", "y", "z")).Message);
	}

	[Fact]
	public void ConnectionStringsCarryTheUsersCredentials()
	{
		DatabaseHelper database = new DatabaseHelper(new DatabaseInstallerParameters { Connection = hosts.Connection });
		DatabaseUserParameters user = new DatabaseUserParameters { Connection = "Data Source=db.example.test;User ID=sa;Password=secret", Username = "app", Password = "pw",
			AuthenticationType = AuthenticationType.SqlServerAuthentication };

		// The result keeps only the Data Source of the user's Connection, drops its sa
		// credentials, and adds the catalog plus either the user's name and password or Integrated
		// Security.
		Assert.Equal("Data Source=db.example.test;Initial Catalog=IntraSeek;User ID=app;Password=pw", database.BuildConnectionString(user, "IntraSeek"));
		user.AuthenticationType = AuthenticationType.WindowsAuthentication;
		Assert.Equal("Data Source=db.example.test;Initial Catalog=IntraSeek;Integrated Security=True", database.BuildConnectionString(user, "IntraSeek"));
	}

	private void Store(string configFile, bool activeDirectoryIntegration)
	{
		IntraSeekInstaller installer = new IntraSeekInstaller();
		installer.Context = new InstallContext();
		installer.Context.Parameters["dst"] = "/opt/intraseek";
		// StoreConnectionStringInConfigFile is private, so it is called by reflection; the dst
		// parameter set above is the folder the data paths are built from.
		typeof(IntraSeekInstaller).GetMethod("StoreConnectionStringInConfigFile", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(installer, new object[] { "Data Source=db;Initial Catalog=IntraSeek", configFile, activeDirectoryIntegration });
	}

	[Fact]
	public void ConfigFilesGetTheConnectionPathsAndAuthentication()
	{
		const string section = "<brirator><qualilook><appSettings connectionString=\"\" indexPath=\"\" tempPath=\"\" thumbnailPath=\"\" other=\"kept\" /></qualilook></brirator>";
		string web = File("web.config", "<configuration>" + section + "<system.web><authentication mode=\"None\" /></system.web></configuration>");
		string service = File("service.config", "<configuration>" + section + "</configuration>");

		Store(web, true);
		Store(service, false);

		XmlDocument config = new XmlDocument();
		config.Load(web);
		XmlNode settings = config.SelectSingleNode("configuration/brirator/qualilook/appSettings");
		Assert.Equal("Data Source=db;Initial Catalog=IntraSeek", settings.Attributes["connectionString"].Value);
		// The expected paths come from Path.Combine on the dst folder, so the backslash inside
		// each relative part is kept as written rather than turned into a separator.
		Assert.Equal(Path.Combine("/opt/intraseek", "data\\index"), settings.Attributes["indexPath"].Value);
		Assert.Equal(Path.Combine("/opt/intraseek", "data\\thumbnails"), settings.Attributes["thumbnailPath"].Value);
		// Attributes the installer does not manage keep their values.
		Assert.Equal("kept", settings.Attributes["other"].Value);
		Assert.Equal("Windows", config.SelectSingleNode("configuration/system.web/authentication/@mode").Value);

		config.Load(service);
		Assert.Equal(Path.Combine("/opt/intraseek", "data\\temp"), config.SelectSingleNode("configuration/brirator/qualilook/appSettings/@tempPath").Value);
		// The service file had no system.web section, and storing with false does not add one.
		Assert.Null(config.SelectSingleNode("configuration/system.web"));
	}

	[Fact]
	public void WebsitesAreCreatedFoundCopiedAndDeletedInTheMetabase()
	{
		DirectoryEntry other = new DirectoryEntry("IIS://localhost/W3SVC").Children.Add("7", "IIsWebServer");
		// Site 7 lists the host name too, yet the lookup below returns site 8, so a binding in
		// site 7's form does not count as a host match; the name is also matched ignoring case.
		other.Properties["ServerBindings"].Add("search.example.test");
		other.Properties["ServerBindings"].Add("10.0.0.1:8080:");
		other.CommitChanges();

		IisWebsite site = IisWebsite.CreateNew("IntraSeek", "/srv/www", "Search.Example.Test", true);
		// The new site takes number 8, one past the existing 7.
		Assert.Equal(8, site.Id);
		Assert.Equal(8, IisWebsite.GetWebsiteByHost("search.example.TEST").Id);
		Assert.Null(IisWebsite.GetWebsiteByHost("none.example.test"));

		DirectoryEntry root = new DirectoryEntry("IIS://localhost/W3SVC/8/ROOT");
		Assert.Equal("/srv/www", root.Properties["Path"][0]);
		Assert.Equal(6, root.Properties["AuthFlags"][0]);
		root.Properties["ScriptMaps"].Add(".aspx,isapi.dll,1,GET");
		root.Properties["ScriptMaps"].Add(".ASPX2,other.dll,1,GET");
		root.CommitChanges();
		// Each new extension gets a copy of the .aspx mapping appended after the existing ones;
		// .ASPX2 merely starts with the same letters and is not copied.
		site.CopyScriptMaps(".aspx", ".html", ".htm");
		Assert.Equal(new object[] { ".aspx,isapi.dll,1,GET", ".ASPX2,other.dll,1,GET", ".html,isapi.dll,1,GET", ".htm,isapi.dll,1,GET" },
			new DirectoryEntry("IIS://localhost/W3SVC/8/ROOT").Properties["ScriptMaps"].Cast<object>());

		site.CreateVirtualDirectory("docs", "/srv/docs");
		Assert.Equal("/srv/docs", new DirectoryEntry("IIS://localhost/W3SVC/8/ROOT/docs").Properties["Path"][0]);

		site.Start();
		Assert.Equal(2, new DirectoryEntry("IIS://localhost/W3SVC/8").Properties["ServerState"][0]);
		site.Delete();
		Assert.Null(IisWebsite.GetWebsiteByHost("search.example.test"));
		// Once site 8 is deleted its number is free again and goes to the next new site.
		Assert.Equal(8, IisWebsite.CreateNew("Next", "/srv/next", "next.example.test").Id);
	}

	[Fact]
	public void ProgressFormShowsItsImageAndLog()
	{
		using (ProgressForm form = new ProgressForm())
		{
			form.Show();
			// DoEvents lets the shown form process its pending messages before its private
			// controls, fetched by reflection, are inspected.
			Application.DoEvents();
			FieldInfo Field(string name) => typeof(ProgressForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
			PictureBox picture = (PictureBox)Field("pictureBox1").GetValue(form);
			TextBox log = (TextBox)Field("TB_Log").GetValue(form);
			Assert.Equal(new System.Drawing.Size(184, 64), picture.Image.Size);

			form.AppendLog("attached {0}", "IntraSeek");
			form.AppendLog("done");
			// AppendLog fills the placeholder from its arguments and ends every entry with CRLF.
			Assert.Equal("attached IntraSeek\r\ndone\r\n", log.Text);
			form.ClearLog();
			Assert.Equal("", log.Text);
		}
	}
}
