// STAND-IN for the install tool, installutil.exe. Mono's installutil makes installers without a
// Context, passes no parameters and calls Install for an uninstall, so it cannot host an
// installer that reads Context.Parameters. This one does the host's part and no more:
//   installutil [/u] [/key=value ...] ASSEMBLY
// loads ASSEMBLY, makes each [RunInstaller(true)] Installer with a Context whose Parameters hold
// the /key=value pairs, then calls Install and Commit with a saved state that it keeps in
// ASSEMBLY.InstallState, or Rollback with that state when Install throws; with /u, Uninstall
// with the kept state.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

internal static class Program
{
	private static int Main(string[] args)
	{
		bool uninstall = false;
		string assemblyPath = null;
		InstallContext context = new InstallContext();
		foreach (string arg in args)
		{
			if (arg == "/u" || arg == "/uninstall")
				uninstall = true;
			else if (arg.StartsWith("/") && arg.IndexOf('=') > 0)
				context.Parameters[arg.Substring(1, arg.IndexOf('=') - 1)] = arg.Substring(arg.IndexOf('=') + 1);
			else
				assemblyPath = Path.GetFullPath(arg);
		}
		if (assemblyPath == null)
		{
			Console.Error.WriteLine("usage: installutil [/u] [/key=value ...] ASSEMBLY");
			return 2;
		}
		string stateFile = Path.ChangeExtension(assemblyPath, ".InstallState");
		Hashtable states = uninstall && File.Exists(stateFile) ? Read(stateFile) : new Hashtable();

		foreach (Type type in Assembly.LoadFrom(assemblyPath).GetTypes())
		{
			RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
			if (run == null || !run.RunInstaller || !typeof(Installer).IsAssignableFrom(type) || type.IsAbstract)
				continue;
			Installer installer = (Installer)Activator.CreateInstance(type);
			installer.Context = context;
			Hashtable state = (Hashtable)states[type.FullName] ?? new Hashtable();
			states[type.FullName] = state;
			try
			{
				if (uninstall)
				{
					Console.WriteLine("Uninstalling {0}", type.FullName);
					installer.Uninstall(state);
					continue;
				}
				Console.WriteLine("Installing {0}", type.FullName);
				try
				{
					installer.Install(state);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("Install failed, rolling back: {0}", e.Message);
					installer.Rollback(state);
					Write(stateFile, states);
					return 1;
				}
				installer.Commit(state);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("{0} failed: {1}", uninstall ? "Uninstall" : "Commit", e);
				return 1;
			}
		}

		if (uninstall)
			File.Delete(stateFile);
		else
			Write(stateFile, states);
		return 0;
	}

	private static Hashtable Read(string file)
	{
		using (Stream stream = File.OpenRead(file))
			return (Hashtable)new BinaryFormatter().Deserialize(stream);
	}

	private static void Write(string file, Hashtable states)
	{
		using (Stream stream = File.Create(file))
			new BinaryFormatter().Serialize(stream, states);
	}
}
