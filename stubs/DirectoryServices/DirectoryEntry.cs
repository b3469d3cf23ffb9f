// STAND-IN for the IIS metabase as System.DirectoryServices reaches it on Windows
// ("IIS://localhost/W3SVC/…" paths through ADSI's IIS provider). Mono's DirectoryEntry speaks
// LDAP only, so this assembly gives, in the same namespace, the members the IntraSeek installer
// calls, over one XML file that holds the W3SVC tree: the file named by the environment variable
// IIS_METABASE, by default iis-metabase.xml in the temporary folder (/tmp/iis-metabase.xml).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace System.DirectoryServices
{
	/// <summary>
	/// A node of the metabase. Property changes are kept until CommitChanges writes them.
	/// </summary>
	public class DirectoryEntry
	{
		private readonly string path;
		private string schemaClassName;
		private PropertyCollection properties;

		public DirectoryEntry(string path)
		{
			this.path = path.TrimEnd('/');
		}

		private DirectoryEntry(string path, string schemaClassName) : this(path)
		{
			this.schemaClassName = schemaClassName;
			properties = new PropertyCollection();
		}

		public static string MetabaseFile
		{
			get { return Environment.GetEnvironmentVariable("IIS_METABASE") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "iis-metabase.xml"); }
		}

		public string Path { get { return path; } }

		public string Name { get { return path.Substring(path.LastIndexOf('/') + 1); } }

		public string SchemaClassName
		{
			get { return schemaClassName ?? Node(Load(), true).GetAttribute("class"); }
		}

		public DirectoryEntry Parent
		{
			get { return new DirectoryEntry(path.Substring(0, path.LastIndexOf('/'))); }
		}

		public DirectoryEntries Children { get { return new DirectoryEntries(this); } }

		public PropertyCollection Properties
		{
			get
			{
				if (properties == null)
					properties = PropertyCollection.Read(Node(Load(), true));
				return properties;
			}
		}

		/// <summary>
		/// Writes this node, with its class and properties, into the metabase file.
		/// </summary>
		public void CommitChanges()
		{
			XmlDocument metabase = Load();
			XmlElement node = Node(metabase, false);
			if (schemaClassName != null)
				node.SetAttribute("class", schemaClassName);
			if (properties != null)
				properties.Write(node);
			metabase.Save(MetabaseFile);
		}

		/// <summary>
		/// "Start" starts a web server (ServerState 2); "Delete" (class, name) deletes a child.
		/// </summary>
		public object Invoke(string methodName, params object[] args)
		{
			XmlDocument metabase = Load();
			XmlElement node = Node(metabase, true);
			// Only Start on an IIsWebServer and a two-argument Delete are carried out, and any
			// other method throws NotSupportedException. The real DirectoryEntry.Invoke hands any
			// method name to the underlying ADSI object.
			if (methodName == "Start" && node.GetAttribute("class") == "IIsWebServer")
			{
				Properties["ServerState"][0] = 2;
				properties.Write(node);
			}
			else if (methodName == "Delete" && args.Length == 2)
			{
				XmlElement child = Child(node, (string)args[1]);
				if (child == null || child.GetAttribute("class") != (string)args[0])
					throw new DirectoryServicesCOMException("No " + args[0] + " " + args[1] + " under " + path);
				node.RemoveChild(child);
			}
			else
				throw new NotSupportedException("The metabase stand-in does not do " + methodName + " on " + path);
			metabase.Save(MetabaseFile);
			return null;
		}

		internal DirectoryEntry NewChild(string name, string schemaClassName)
		{
			return new DirectoryEntry(path + "/" + name, schemaClassName);
		}

		internal static XmlDocument Load()
		{
			XmlDocument metabase = new XmlDocument();
			if (File.Exists(MetabaseFile))
				metabase.Load(MetabaseFile);
			else
				metabase.LoadXml("<metabase><node name=\"W3SVC\" class=\"IIsWebService\" /></metabase>");
			return metabase;
		}

		internal static XmlElement Child(XmlElement node, string name)
		{
			foreach (XmlElement child in node.SelectNodes("node"))
				if (string.Equals(child.GetAttribute("name"), name, StringComparison.OrdinalIgnoreCase))
					return child;
			return null;
		}

		/// <summary>
		/// The node of this path below "IIS://localhost"; a missing one is an error, or is made.
		/// </summary>
		internal XmlElement Node(XmlDocument metabase, bool mustExist)
		{
			const string prefix = "IIS://localhost/";
			if (!path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
				throw new DirectoryServicesCOMException("The metabase stand-in serves IIS://localhost paths only: " + path);
			XmlElement node = metabase.DocumentElement;
			foreach (string name in path.Substring(prefix.Length).Split('/'))
			{
				XmlElement child = Child(node, name);
				if (child == null)
				{
					if (mustExist)
						throw new DirectoryServicesCOMException("The metabase path " + path + " does not exist.");
					child = (XmlElement)node.AppendChild(metabase.CreateElement("node"));
					child.SetAttribute("name", name);
				}
				node = child;
			}
			return node;
		}
	}

	public class DirectoryEntries : IEnumerable
	{
		private readonly DirectoryEntry parent;

		internal DirectoryEntries(DirectoryEntry parent)
		{
			this.parent = parent;
		}

		public DirectoryEntry Add(string name, string schemaClassName)
		{
			return parent.NewChild(name, schemaClassName);
		}

		public IEnumerator GetEnumerator()
		{
			List<DirectoryEntry> children = new List<DirectoryEntry>();
			foreach (XmlElement child in parent.Node(DirectoryEntry.Load(), true).SelectNodes("node"))
				children.Add(new DirectoryEntry(parent.Path + "/" + child.GetAttribute("name")));
			return children.GetEnumerator();
		}
	}

	public class PropertyCollection
	{
		private readonly Dictionary<string, PropertyValueCollection> values = new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

		public PropertyValueCollection this[string propertyName]
		{
			get
			{
				PropertyValueCollection value;
				if (!values.TryGetValue(propertyName, out value))
					values[propertyName] = value = new PropertyValueCollection();
				return value;
			}
		}

		internal static PropertyCollection Read(XmlElement node)
		{
			PropertyCollection properties = new PropertyCollection();
			foreach (XmlElement property in node.SelectNodes("property"))
				foreach (XmlElement value in property.SelectNodes("value"))
					properties[property.GetAttribute("name")].Add(Convert.ChangeType(value.InnerText, Type.GetType(value.GetAttribute("type"))));
			return properties;
		}

		internal void Write(XmlElement node)
		{
			foreach (XmlNode property in node.SelectNodes("property"))
				node.RemoveChild(property);
			foreach (KeyValuePair<string, PropertyValueCollection> pair in values)
			{
				if (pair.Value.Count == 0) continue;
				XmlElement property = (XmlElement)node.AppendChild(node.OwnerDocument.CreateElement("property"));
				property.SetAttribute("name", pair.Key);
				foreach (object item in pair.Value)
				{
					XmlElement value = (XmlElement)property.AppendChild(node.OwnerDocument.CreateElement("value"));
					value.SetAttribute("type", item.GetType().FullName);
					value.InnerText = Convert.ToString(item, Globalization.CultureInfo.InvariantCulture);
				}
			}
		}
	}

	public class PropertyValueCollection : IEnumerable
	{
		private readonly List<object> items = new List<object>();

		public int Count { get { return items.Count; } }

		public object this[int index]
		{
			get { return items[index]; }
			set
			{
				if (index == items.Count) items.Add(value);
				else items[index] = value;
			}
		}

		public int Add(object value)
		{
			items.Add(value);
			return items.Count - 1;
		}

		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}

	public class DirectoryServicesCOMException : Exception
	{
		public DirectoryServicesCOMException(string message) : base(message) { }
	}
}
