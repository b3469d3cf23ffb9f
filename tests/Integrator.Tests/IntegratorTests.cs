/*
 * Runs the integrator executable end to end. Each test gets a fresh temporary folder holding
 * copies of the built executable, its config and the utilities library, with every appSettings
 * attribute except settingsClassType set to "installed <name>". Run starts the executable under
 * mono with at most one quoted argument and returns its combined output. StoredType reads the
 * config back, checks that those attributes were left alone, and returns the stored authentication
 * type. Dispose deletes the folder, so tests never share a config.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

// Runs the built integrator under mono on a copy of the program and its .exe.config.
public class IntegratorTests : IDisposable
{
	private const string Exe = "BRIRATOR.QualiLook.Setup.ActiveDirectoryIntegrator.exe";
	/// <summary>
	/// A new GUID for each instance, and xunit builds one instance per test, so each test works in
	/// its own folder.
	/// </summary>
	private readonly string dir = Path.Combine(Path.GetTempPath(), "integrator-" + Guid.NewGuid().ToString("N"));
	private string Config { get { return Path.Combine(dir, Exe + ".config"); } }

	public IntegratorTests()
	{
		// The three files are copied from the test output folder, so the build must have placed
		// them there.
		string built = AppDomain.CurrentDomain.BaseDirectory;
		Directory.CreateDirectory(dir);
		foreach (string file in new[] { Exe, Exe + ".config", "BRIRATOR.Utilities.dll" })
			File.Copy(Path.Combine(built, file), Path.Combine(dir, file));
		// As the installer leaves it: its four attributes filled in.
		XmlDocument config = new XmlDocument();
		config.Load(Config);
		foreach (XmlAttribute attribute in config.SelectSingleNode("configuration/brirator/qualilook/appSettings").Attributes)
			if (attribute.Name != "settingsClassType") attribute.Value = "installed " + attribute.Name;
		config.Save(Config);
	}

	public void Dispose() { Directory.Delete(dir, true); }

	private string Run(string argument, out int exitCode)
	{
		// A null argument passes no argument at all, while an empty string passes a pair of
		// quotes.
		ProcessStartInfo start = new ProcessStartInfo("mono", Exe + (argument == null ? "" : " \"" + argument + "\""))
			{ WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
		using (Process process = Process.Start(start))
		{
			// Standard output comes first and standard error is appended, so tests can check only
			// the text, not which stream carried it.
			string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
			process.WaitForExit();
			exitCode = process.ExitCode;
			return output;
		}
	}

	private string StoredType()
	{
		XmlDocument config = new XmlDocument();
		config.Load(Config);
		XmlNode section = config.SelectSingleNode("configuration/brirator/qualilook/appSettings");
		foreach (string name in new[] { "connectionString", "indexPath", "tempPath", "thumbnailPath" })
			Assert.Equal("installed " + name, section.Attributes[name].Value);
		// Null when either the authentication node or its type attribute is absent.
		XmlNode type = section.SelectSingleNode("authentication/@type");
		return type == null ? null : type.Value;
	}

	[Fact]
	public void StoresTheChosenAuthenticationType()
	{
		int exitCode;
		// Both "true" and "False" are accepted, so the argument is read without regard to case.
		Assert.Equal("AuthenticationType: ActiveDirectory", Run("true", out exitCode).Trim());
		Assert.Equal(0, exitCode);
		Assert.Equal("ActiveDirectory", StoredType());

		Assert.Equal("AuthenticationType: Embedded", Run("False", out exitCode).Trim());
		Assert.Equal("Embedded", StoredType());
	}

	[Fact]
	public void NoArgumentChangesNothing()
	{
		string before = File.ReadAllText(Config);
		int exitCode;
		// Both a missing and an empty argument must print nothing; only the exit code of the
		// second run is checked.
		Assert.Equal("", Run(null, out exitCode));
		Assert.Equal("", Run("", out exitCode));
		Assert.Equal(0, exitCode);
		Assert.Equal(before, File.ReadAllText(Config));
	}

	[Fact]
	public void AnythingButTrueOrFalseIsRefused()
	{
		string before = File.ReadAllText(Config);
		int exitCode;
		// A non-boolean argument must end the program with the FormatException name in its output
		// and a non-zero exit code.
		Assert.Contains("System.FormatException", Run("maybe", out exitCode));
		Assert.NotEqual(0, exitCode);
		Assert.Equal(before, File.ReadAllText(Config));
	}

	[Fact]
	public void AMissingAuthenticationNodeIsAdded()
	{
		XmlDocument config = new XmlDocument();
		config.Load(Config);
		XmlNode section = config.SelectSingleNode("configuration/brirator/qualilook/appSettings");
		// Removing the node first checks that the integrator creates it, not only that it updates
		// an existing one.
		section.RemoveChild(section.SelectSingleNode("authentication"));
		config.Save(Config);

		int exitCode;
		Assert.Equal("AuthenticationType: Embedded", Run("false", out exitCode).Trim());
		Assert.Equal("Embedded", StoredType());
	}
}
