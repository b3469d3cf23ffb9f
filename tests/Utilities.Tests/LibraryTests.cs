/*
 * Tests the utilities library's expression evaluator, typed collections, generic configuration
 * section handler and event-raising message windows. The configuration tests define small
 * serializable settings types (Endpoint, EndpointList and AppSettings) for the handler to fill
 * from XML attributes and child elements. One test reads a whole section through the configuration
 * system, in a separate application domain pointed at a generated config file. The others call the
 * handler's Create directly on parsed nodes. The window tests reach Mono's internal message sender
 * by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using BRIRATOR.Utilities.Algorithms;
using BRIRATOR.Utilities.CodeDom;
using BRIRATOR.Utilities.Collections;
using BRIRATOR.Utilities.Configuration;
using BRIRATOR.Utilities.Windows.Forms;
using Xunit;

public class EvaluatorTests
{
	[Fact]
	public void EvaluatesCSharpExpressionsWithParameters()
	{
		// 6 * 7 + 1 = 43; each parameter becomes a named value inside the compiled expression.
		Evaluator evaluator = new Evaluator(typeof(int), "price * count + 1", new EvaluatorParameter("price", 6), new EvaluatorParameter("count", 7));
		Assert.Equal(43, evaluator.EvaluateInt());
		// The parameter name "unit name" is reduced to "unitname", which is the name the
		// expression uses.
		Assert.Equal("ABC", Evaluator.EvaluateToString("unitname.ToUpper()", new EvaluatorParameter("unit name", "abc")));
		// The initializer replaces the constructor's name and value, so only netprice = 4 exists,
		// and 4 * 2 = 8.
		Assert.Equal(8, Evaluator.EvaluateToInteger("netprice * 2", new EvaluatorParameter("x", 1) { Name = "net price", Value = 4 }));
		Assert.True(Evaluator.EvaluateToBool("x > 3 && flag", new EvaluatorParameter("x", 5), new EvaluatorParameter("flag", true)));
		Assert.Equal(5, Evaluator.EvaluateToInteger("2 + 3"));
		Assert.Equal(DateTime.Today.Year, Evaluator.Evaluate("DateTime.Today.Year"));

		// A syntax error surfaces as an ApplicationException whose message starts with the fixed
		// prefix, followed by the compiler's text.
		ApplicationException error = Assert.Throws<ApplicationException>(() => Evaluator.EvaluateToInteger("x +", new EvaluatorParameter("x", 1)));
		Assert.StartsWith("Error Compiling Expression: ", error.Message);
		Assert.Contains("(", error.Message);
	}

	[Fact]
	public void VisualBasicNeedsACompilerDebianDoesNotShip()
	{
		// Runs where the VB compiler is absent, so it accepts any exception type as long as the
		// message names vbnc.
		Exception error = Assert.ThrowsAny<Exception>(() => Evaluator.EvaluateToInteger("1 + 2", EvaluatorLanguage.VBNet));
		Assert.Contains("vbnc", error.Message);
	}

	[Fact]
	public void ParametersParseTheirValueAndNames()
	{
		// Each string is typed by its content: "True" becomes a bool, an ISO date a DateTime,
		// "1e3" and "2.5" doubles, other text stays a string, and null stays null.
		Assert.Equal(true, EvaluatorParameter.ParseValue("a", "True").Value);
		Assert.Equal(new DateTime(2026, 12, 14), EvaluatorParameter.ParseValue("a", "2026-12-14").Value);
		Assert.Equal(1000.0, EvaluatorParameter.ParseValue("a", "1e3").Value);
		Assert.Equal(2.5, EvaluatorParameter.ParseValue("a", "2.5").Value);
		Assert.Equal("text", EvaluatorParameter.ParseValue("a", "text").Value);
		Assert.Null(EvaluatorParameter.ParseValue("a", null).Value);
		// EnsureProperName drops the space and the "!", and the constructor applies the same rule,
		// dropping the "-".
		Assert.Equal("unitprice", EvaluatorParameter.EnsureProperName("unit price!"));
		Assert.Equal("unitprice", new EvaluatorParameter("unit-price", 1).Name);

		// Even and Odd take negative and fractional values: 2.5 counts as odd but not even, and 0
		// is not odd.
		Assert.True(ExtendedMath.Even(-4) && ExtendedMath.Even(2.0) && !ExtendedMath.Even(2.5));
		Assert.True(ExtendedMath.Odd(-3) && ExtendedMath.Odd(2.5) && !ExtendedMath.Odd(0));
	}
}

public class CollectionTests
{
	[Fact]
	public void TypedCollectionsAddFindAndRemove()
	{
		// Add keeps duplicates and Remove takes out one occurrence, so one date is left after two
		// adds and one remove.
		DateTimeCollection dates = new DateTimeCollection();
		DateTime day = new DateTime(2026, 1, 1);
		dates.Add(day);
		dates.Add(day);
		dates.Remove(day);
		Assert.True(dates.Contains(day));
		Assert.Single(dates);

		GuidCollection guids = new GuidCollection();
		Guid a = Guid.NewGuid(), b = Guid.NewGuid();
		guids.Add(a);
		guids.Add(b);
		// Removing a value that is not present is silently ignored.
		guids.Remove(Guid.NewGuid());
		guids.Remove(a);
		Assert.Equal(new[] { b }, guids.ToArray());
		Assert.Equal(0, guids.IndexOf(b));
		// An index past the end throws instead of returning a default Guid.
		Assert.Throws<ArgumentOutOfRangeException>(() => guids[1]);

		GuidDictionary dictionary = new GuidDictionary();
		dictionary.Add("a", a);
		// Adding an existing key throws, while the indexer replaces the key's value.
		Assert.Throws<ArgumentException>(() => dictionary.Add("a", b));
		dictionary["a"] = b;
		Assert.Equal(b, dictionary["a"]);
		// A missing key reads as Guid.Empty rather than throwing. Contains accepts either a key
		// string or a Guid value.
		Assert.Equal(Guid.Empty, dictionary["missing"]);
		Assert.True(dictionary.Contains(b) && dictionary.Contains("a") && !dictionary.Contains(a));

		GuidDictionaryDictionary nested = new GuidDictionaryDictionary();
		nested.Add("d", dictionary);
		Assert.Same(dictionary, nested["d"]);
		// The nested dictionary returns null for a missing key.
		Assert.Null(nested["missing"]);
		nested.Remove("d");
		Assert.False(nested.Contains("d"));
	}
}

public enum Mode { Off, Fast }

[Serializable]
public class Endpoint
{
	public string Host;
	public int Port;
}

[Serializable]
public class EndpointList : CollectionBase
{
	/// <summary>
	/// A typed indexer over CollectionBase's InnerList, used to read back the items the handler
	/// added.
	/// </summary>
	public Endpoint this[int index] { get { return (Endpoint)InnerList[index]; } set { InnerList[index] = value; } }
}

/// <summary>
/// Serializable, like Endpoint and EndpointList, because the section test hands an instance back
/// from another application domain, which copies it by serialization.
/// </summary>
[Serializable]
public class AppSettings
{
	public string Name;
	/// <summary>
	/// Count is a property while the other members are fields, so the handler has to fill both
	/// kinds.
	/// </summary>
	public int Count { get; set; }
	public bool Enabled;
	public double Ratio;
	public DateTime Since;
	public Mode Mode;
	public short Small;
	public Endpoint Primary;
	public EndpointList Servers;
}

public class ConfigurationTests
{
	/// <summary>
	/// The attribute names differ in case from the members (COUNT, enabled), mode is given by name,
	/// and comments sit among the child elements. Reading this section checks case-insensitive
	/// matching, enum parsing and that comments are skipped.
	/// </summary>
	private const string Section = "<appSettingsTest settingsClassType=\"AppSettings, Utilities.Tests\" name=\"demo\" COUNT=\"3\" enabled=\"Yes\"" +
		" ratio=\"0.5\" since=\"2026-12-14\" mode=\"fast\"><primary host=\"a.example.test\" port=\"25\" /><!-- note -->" +
		"<servers><add host=\"b.example.test\" port=\"1\" /><!-- a comment between items --><add host=\"c.example.test\" port=\"2\" /></servers></appSettingsTest>";

	[Fact]
	public void SectionIsReadIntoTheSettingsClass()
	{
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		string config = Path.Combine(dir, "section-test.config");
		File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><configSections>" +
			"<section name=\"appSettingsTest\" type=\"BRIRATOR.Utilities.Configuration.GenericConfigurationSectionHandler, BRIRATOR.Utilities\" />" +
			"</configSections>" + Section + "</configuration>");
		// The new domain's ConfigurationFile is the generated file, so ConfigurationManager inside
		// it reads the test section.
		AppDomain domain = AppDomain.CreateDomain("config", null, new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = config });
		domain.DoCallBack(ReadInDomain);
		// The result crosses back through domain data, and it is taken before Unload tears the
		// domain down.
		AppSettings settings = (AppSettings)domain.GetData("result");
		AppDomain.Unload(domain);

		Assert.Equal("demo", settings.Name);
		Assert.Equal(3, settings.Count);
		// enabled="Yes" reads as true.
		Assert.True(settings.Enabled);
		Assert.Equal(0.5, settings.Ratio);
		Assert.Equal(new DateTime(2026, 12, 14), settings.Since);
		Assert.Equal(Mode.Fast, settings.Mode);
		Assert.Equal("a.example.test", settings.Primary.Host);
		Assert.Equal(25, settings.Primary.Port);
		Assert.Equal(2, settings.Servers.Count);
		Assert.Equal("c.example.test", settings.Servers[1].Host);
		Assert.Equal(2, settings.Servers[1].Port);
	}

	private static void ReadInDomain()
	{
		AppDomain.CurrentDomain.SetData("result", System.Configuration.ConfigurationManager.GetSection("appSettingsTest"));
	}

	private static XmlNode Node(string xml)
	{
		XmlDocument document = new XmlDocument();
		document.LoadXml(xml);
		return document.DocumentElement;
	}

	private static AppSettings Create(object parent, string attributes)
	{
		// Wraps the given attributes in an element that names AppSettings as the settings class,
		// and passes no configuration context.
		return (AppSettings)new GenericConfigurationSectionHandler().Create(parent, null, Node("<s settingsClassType=\"AppSettings, Utilities.Tests\" " + attributes + " />"));
	}

	[Fact]
	public void ValuesParsePerTypeAndBadOnesFail()
	{
		// "1", "-1", "true" and "JA" read as true; "0", "no" and the empty string read as false.
		foreach (string yes in new[] { "1", "-1", "true", "JA" })
			Assert.True(Create(null, "enabled=\"" + yes + "\"").Enabled);
		foreach (string no in new[] { "0", "no", "" })
			Assert.False(Create(null, "enabled=\"" + no + "\"").Enabled);
		// An enum also parses from its number, so 1 gives Mode.Fast.
		Assert.Equal(Mode.Fast, Create(null, "mode=\"1\"").Mode);
		Assert.Equal((short)-5, Create(null, "small=\"-5\"").Small);

		// 40000 is outside short's range of -32768 to 32767, so parsing overflows.
		Assert.Throws<OverflowException>(() => Create(null, "small=\"40000\""));
		Assert.Throws<FormatException>(() => Create(null, "count=\"three\""));
		Assert.Throws<ArgumentException>(() => Create(null, "mode=\"slow\""));
		// An attribute with no matching member fails with a message that names the attribute.
		Assert.Contains("Unrecognized configuration attribute other", Assert.ThrowsAny<Exception>(() => Create(null, "other=\"1\"")).Message);
		Assert.Throws<ArgumentException>(() => new GenericConfigurationSectionHandler().Create(null, null, Node("<s settingsClassType=\"NoSuchType\" />")));
		// Without settingsClassType, the handler fails with a NullReferenceException.
		Assert.Throws<NullReferenceException>(() => new GenericConfigurationSectionHandler().Create(null, null, Node("<s name=\"x\" />")));
	}

	[Fact]
	public void ParentValuesAreClonedAndOverridden()
	{
		AppSettings parent = Create(null, "name=\"parent\" count=\"7\"");
		parent.Primary = new Endpoint { Host = "p" };

		// With a parent, the child is a new object that starts with the parent's values, and its
		// own attributes then override them.
		AppSettings child = Create(parent, "count=\"8\"");

		Assert.NotSame(parent, child);
		Assert.Equal("parent", child.Name);
		Assert.Equal(8, child.Count);
		Assert.Equal(7, parent.Count);
		// The copy is shallow: child and parent share one Primary object.
		Assert.Same(parent.Primary, child.Primary);
		// A parent whose type differs from settingsClassType is refused.
		Assert.Throws<ArgumentException>(() => Create(new Endpoint(), "count=\"8\""));

		EndpointList servers = new EndpointList();
		((IList)servers).Add(new Endpoint { Host = "a" });
		// With a list type and a parent list, the child's add element ends up as the last item of
		// the resulting list.
		EndpointList childServers = (EndpointList)new GenericConfigurationSectionHandler().Create(servers, null,
			Node("<s settingsClassType=\"EndpointList, Utilities.Tests\"><add host=\"b\" /></s>"));
		Assert.Equal("b", childServers[childServers.Count - 1].Host);
	}
}

public class WindowTests
{
	/// <summary>
	/// The Windows message numbers for WM_CREATE and WM_USER.
	/// </summary>
	private const int WM_CREATE = 0x0001, WM_USER = 0x0400;

	// Sends a message to a window through Mono's WinForms driver, as another window would.
	private static IntPtr Send(IntPtr handle, int msg)
	{
		// The static SendMessage overload with four parameters whose second is the message enum.
		MethodInfo send = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethods(BindingFlags.NonPublic | BindingFlags.Static)
			.First(m => m.Name == "SendMessage" && m.GetParameters().Length == 4 && m.GetParameters()[1].ParameterType.IsEnum);
		// The int message is converted to that enum type before the call.
		return (IntPtr)send.Invoke(null, new object[] { handle, Enum.ToObject(send.GetParameters()[1].ParameterType, msg), IntPtr.Zero, IntPtr.Zero });
	}

	[Fact]
	public void SubscribersSeeTheWindowsMessagesAndCanHandleThem()
	{
		List<int> seen = new List<int>();
		NativeWindowWithEvent window = new NativeWindowWithEvent();
		// The handler only records each message and leaves handled false, so normal processing
		// continues.
		window.ProcessMessage += delegate(object sender, ref Message m, ref bool handled) { seen.Add(m.Msg); };
		window.CreateHandle(new CreateParams { Caption = "" });
		// Creating the handle must raise WM_CREATE through the event.
		Assert.Contains(WM_CREATE, seen);

		DummyWindowWithEvent dummy = new DummyWindowWithEvent();
		// DummyWindowWithEvent has a handle as soon as it is constructed.
		Assert.NotEqual(IntPtr.Zero, dummy.Handle);
		dummy.ProcessMessage += delegate(object sender, ref Message m, ref bool handled)
		{
			m.Result = (IntPtr)42;
			// Result is set for every message, but it reaches the sender only when handled is
			// true, as the second send shows.
			handled = m.Msg == WM_USER + 1;
		};
		Assert.Equal((IntPtr)42, Send(dummy.Handle, WM_USER + 1));
		Assert.Equal(IntPtr.Zero, Send(dummy.Handle, WM_USER + 2)); // not handled: the default processing answers
	}
}
