// STAND-IN for the ActiveDs COM type library (ADSI), whose ADsSecurityUtility reads and writes
// the security descriptors of files and folders on Windows. There is no COM and no Windows ACL
// here: this assembly gives, in the namespace ActiveDs, the members the IntraSeek installer
// calls, and keeps each path's access list in an XML store, the file named by the environment
// variable ADS_SECURITY_STORE, by default adsi-security.xml in the temporary folder
// (/tmp/adsi-security.xml), so that a later run finds the entries an earlier one added.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ActiveDs
{
	public interface IADsAccessControlEntry
	{
		string Trustee { get; set; }
		int AceType { get; set; }
		int AceFlags { get; set; }
		int AccessMask { get; set; }
	}

	public class AccessControlEntryClass : IADsAccessControlEntry
	{
		public string Trustee { get; set; }
		public int AceType { get; set; }
		public int AceFlags { get; set; }
		public int AccessMask { get; set; }
	}

	public interface IADsAccessControlList : IEnumerable
	{
		void AddAce(object vAccessControlEntry);
	}

	public interface IADsSecurityDescriptor
	{
		object DiscretionaryAcl { get; set; }
	}

	internal class AccessControlList : IADsAccessControlList
	{
		internal readonly List<IADsAccessControlEntry> Entries = new List<IADsAccessControlEntry>();

		public void AddAce(object vAccessControlEntry) { Entries.Add((IADsAccessControlEntry)vAccessControlEntry); }

		public IEnumerator GetEnumerator() { return Entries.GetEnumerator(); }
	}

	internal class SecurityDescriptor : IADsSecurityDescriptor
	{
		public object DiscretionaryAcl { get; set; }
	}

	/// <summary>
	/// Reads and writes the access list of a file or folder (path format 1, descriptor format 1).
	/// </summary>
	public class ADsSecurityUtilityClass
	{
		public static string StoreFile
		{
			get { return Environment.GetEnvironmentVariable("ADS_SECURITY_STORE") ?? Path.Combine(Path.GetTempPath(), "adsi-security.xml"); }
		}

		private static string Key(object varPath, int lPathFormat, int lFormat)
		{
			string path = (string)varPath;
			if (lPathFormat != 1 || lFormat != 1)
				throw new NotSupportedException("The ADSI stand-in reads file and folder paths as descriptor objects only.");
			if (!File.Exists(path) && !Directory.Exists(path))
				throw new FileNotFoundException("The system cannot find the path specified.", path);
			return Path.GetFullPath(path).TrimEnd('/');
		}

		private static XmlDocument Load()
		{
			XmlDocument store = new XmlDocument();
			if (File.Exists(StoreFile)) store.Load(StoreFile);
			else store.LoadXml("<security />");
			return store;
		}

		private static XmlElement Find(XmlDocument store, string key)
		{
			foreach (XmlElement path in store.DocumentElement.SelectNodes("path"))
				if (path.GetAttribute("name") == key) return path;
			return null;
		}

		public object GetSecurityDescriptor(object varPath, int lPathFormat, int lFormat)
		{
			AccessControlList acl = new AccessControlList();
			XmlElement path = Find(Load(), Key(varPath, lPathFormat, lFormat));
			if (path != null)
				foreach (XmlElement ace in path.SelectNodes("ace"))
					acl.AddAce(new AccessControlEntryClass { Trustee = ace.GetAttribute("trustee"), AceType = int.Parse(ace.GetAttribute("type")),
						AceFlags = int.Parse(ace.GetAttribute("flags")), AccessMask = int.Parse(ace.GetAttribute("mask")) });
			return new SecurityDescriptor { DiscretionaryAcl = acl };
		}

		public void SetSecurityDescriptor(object varPath, int lPathFormat, object varData, int lDataFormat)
		{
			string key = Key(varPath, lPathFormat, lDataFormat);
			XmlDocument store = Load();
			XmlElement path = Find(store, key);
			if (path != null) store.DocumentElement.RemoveChild(path);
			path = (XmlElement)store.DocumentElement.AppendChild(store.CreateElement("path"));
			path.SetAttribute("name", key);
			foreach (IADsAccessControlEntry entry in (IADsAccessControlList)((IADsSecurityDescriptor)varData).DiscretionaryAcl)
			{
				XmlElement ace = (XmlElement)path.AppendChild(store.CreateElement("ace"));
				ace.SetAttribute("trustee", entry.Trustee);
				ace.SetAttribute("type", entry.AceType.ToString());
				ace.SetAttribute("flags", entry.AceFlags.ToString());
				ace.SetAttribute("mask", entry.AccessMask.ToString());
			}
			store.Save(StoreFile);
		}
	}
}
