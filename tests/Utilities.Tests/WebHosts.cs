/*
 * A test fixture that finds the repository root by walking up to Solution.slnx, writes an nginx
 * config into a temporary folder, and starts the FastCGI server and nginx on five free loopback
 * ports. Site is the example site's URL. MirrorA, MirrorB and SlowMirror are plain file servers
 * that all serve the Files folder, so a file written there is reachable from every mirror. Dispose
 * kills both processes and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// Serves the example site (examples/UtilitiesWeb) through Mono's ASP.NET FastCGI server behind
// nginx, and a folder of files from three nginx mirrors that honour ranges, the third at 500 KB/s;
// all on loopback. nginx runs as one process (no master and workers), so that stopping it leaves
// none behind.
public sealed class WebHosts : IDisposable
{
	public readonly string Site, MirrorA, MirrorB, SlowMirror, Files;
	private readonly string dir = Path.Combine(Path.GetTempPath(), "webhosts-" + Guid.NewGuid().ToString("N"));
	private readonly Process fastcgi, nginx;

	public WebHosts()
	{
		string root = AppDomain.CurrentDomain.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "Solution.slnx"))) root = Path.GetDirectoryName(root);
		string site = Path.Combine(root, "examples", "UtilitiesWeb");
		Files = Path.Combine(dir, "files");
		Directory.CreateDirectory(Path.Combine(dir, "logs"));
		Directory.CreateDirectory(Files);
		// All five ports are chosen before any server starts.
		int cgi = Ports.FreePort(), web = Ports.FreePort(), a = Ports.FreePort(), b = Ports.FreePort(), slow = Ports.FreePort();
		Site = "http://127.0.0.1:" + web + "/";
		MirrorA = "http://127.0.0.1:" + a + "/";
		MirrorB = "http://127.0.0.1:" + b + "/";
		SlowMirror = "http://127.0.0.1:" + slow + "/";
		// Requests ending in .aspx or .ascx go to the FastCGI server with an empty PATH_INFO and a
		// SCRIPT_FILENAME built from the document root. Everything else is served from the site
		// folder as static files.
		File.WriteAllText(Path.Combine(dir, "nginx.conf"),
			"daemon off; master_process off; user root; pid " + dir + "/nginx.pid; error_log " + dir + "/logs/error.log;\nevents {}\nhttp { access_log off;\n" +
			" server { listen 127.0.0.1:" + a + "; root " + Files + "; }\n server { listen 127.0.0.1:" + b + "; root " + Files + "; }\n" +
			" server { listen 127.0.0.1:" + slow + "; root " + Files + "; limit_rate 500k; }\n" +
			" server { listen 127.0.0.1:" + web + "; root " + site + "; location ~ \\.as[pc]x$ { include /etc/nginx/fastcgi_params;" +
			" fastcgi_param PATH_INFO \"\"; fastcgi_param SCRIPT_FILENAME $document_root$fastcgi_script_name; fastcgi_pass 127.0.0.1:" + cgi + "; } } }\n");
		// --applications=/:. maps the root path to the working directory, which is the example
		// site.
		fastcgi = Process.Start(new ProcessStartInfo("fastcgi-mono-server4", "--applications=/:. --socket=tcp:127.0.0.1:" + cgi)
			{ WorkingDirectory = site, UseShellExecute = false, RedirectStandardOutput = true });
		nginx = Process.Start(new ProcessStartInfo("nginx", "-p " + dir + " -c " + dir + "/nginx.conf") { UseShellExecute = false });
		// Waits up to about ten seconds per port for each listener to accept connections.
		foreach (int port in new[] { cgi, web, a, b, slow })
			for (int i = 0; i < 100 && !Ports.Listening(port); i++) Thread.Sleep(100);
	}

	public void Dispose()
	{
		// nginx is stopped before the FastCGI server it forwards to.
		foreach (Process p in new[] { nginx, fastcgi })
		{
			if (!p.HasExited) p.Kill();
			p.WaitForExit();
		}
		Directory.Delete(dir, true);
	}
}
