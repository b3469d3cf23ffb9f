// STAND-IN for aspnet_regiis.exe, the tool that registers ASP.NET with IIS on Windows. It works
// on the IIS metabase stand-in (stubs/DirectoryServices):
//   aspnet_regiis -s W3SVC/N/ROOT   registers ASP.NET's script maps on that node
//   aspnet_regiis -c                lays the aspnet_client folder into each site's root path
using System;
using System.DirectoryServices;
using System.IO;

internal static class Program
{
	private const string Version = "v4.0.30319";
	private static readonly string[] Extensions = { ".asax", ".ascx", ".ashx", ".asmx", ".aspx", ".axd", ".config", ".cs", ".soap", ".svc" };

	private static int Main(string[] args)
	{
		if (args.Length == 2 && args[0] == "-s")
		{
			DirectoryEntry node = new DirectoryEntry("IIS://localhost/" + args[1]);
			PropertyValueCollection maps = node.Properties["ScriptMaps"];
			string isapi = Environment.GetEnvironmentVariable("WinDir") + "\\Microsoft.NET\\Framework\\" + Version + "\\aspnet_isapi.dll";
			foreach (string extension in Extensions)
				maps.Add(extension + "," + isapi + ",1,GET,HEAD,POST,DEBUG");
			node.CommitChanges();
			return 0;
		}
		if (args.Length == 1 && args[0] == "-c")
		{
			foreach (DirectoryEntry site in new DirectoryEntry("IIS://localhost/W3SVC").Children)
			{
				if (site.SchemaClassName != "IIsWebServer") continue;
				string root = (string)new DirectoryEntry(site.Path + "/ROOT").Properties["Path"][0];
				Directory.CreateDirectory(Path.Combine(Path.Combine(root, "aspnet_client"), Path.Combine("system_web", Version.Substring(1).Replace('.', '_'))));
			}
			return 0;
		}
		Console.Error.WriteLine("usage: aspnet_regiis -s W3SVC/N/ROOT | -c");
		return 1;
	}
}
