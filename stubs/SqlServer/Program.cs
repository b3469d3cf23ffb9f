// STAND-IN for Microsoft SQL Server, which this machine cannot have. It speaks as much TDS 7.4
// (pre-login, login, SQL batch and RPC requests; LOGINACK, ENVCHANGE, ERROR, RETURNSTATUS and
// DONE replies; no encryption) as the .NET SqlClient needs to open a connection with
// User ID/Password, change its database and run the stored procedures the IntraSeek installer
// calls: sp_attach_db, sp_detach_db, sp_grantlogin, sp_addlogin, sp_grantdbaccess and
// sp_addrolemember. Its catalog (attached databases, logins, users, role members) lives in an
// XML file, so that one run sees what an earlier run did.
//
// usage: SqlServerStandIn.exe ADDRESS PORT CATALOG.xml ADMIN-LOGIN ADMIN-PASSWORD
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

internal sealed class SqlError : Exception
{
	public readonly int Number;
	public SqlError(int number, string message) : base(message) { Number = number; }
}

internal static class Program
{
	private static string catalogFile, adminLogin, adminPassword;
	private static readonly object gate = new object();

	private static int Main(string[] args)
	{
		if (args.Length != 5)
		{
			Console.Error.WriteLine("usage: SqlServerStandIn.exe ADDRESS PORT CATALOG.xml ADMIN-LOGIN ADMIN-PASSWORD");
			return 2;
		}
		catalogFile = args[2];
		adminLogin = args[3];
		adminPassword = args[4];
		if (!File.Exists(catalogFile))
			File.WriteAllText(catalogFile, "<catalog />");
		TcpListener listener = new TcpListener(IPAddress.Parse(args[0]), int.Parse(args[1]));
		listener.Start();
		Console.WriteLine("listening on {0}:{1}", args[0], args[1]);
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			new Thread(() => Serve(client)) { IsBackground = true }.Start();
		}
	}

	private sealed class Session
	{
		public string Login;
		public string Database = "master";
	}

	private static void Serve(TcpClient client)
	{
		using (client)
		{
			NetworkStream stream = client.GetStream();
			Session session = new Session();
			try
			{
				int type;
				byte[] message;
				while ((message = ReadMessage(stream, out type)) != null)
				{
					Reply reply = new Reply();
					switch (type)
					{
						case 0x12: PreLogin(reply); break;
						case 0x10: Login(message, session, reply); break;
						case 0x01: Batch(message, session, reply); break;
						case 0x03: Rpc(message, session, reply); break;
						default: reply.Error(new SqlError(40000, "Unsupported request type " + type), 0xFD); break;
					}
					reply.Send(stream);
				}
			}
			catch (IOException) { }
		}
	}

	// A TDS message: packets with an 8-byte header until the one whose status has end-of-message set.
	private static byte[] ReadMessage(Stream stream, out int type)
	{
		MemoryStream message = new MemoryStream();
		type = 0;
		while (true)
		{
			byte[] header = ReadExactly(stream, 8);
			if (header == null) return null;
			type = header[0];
			int length = (header[2] << 8) | header[3];
			byte[] body = ReadExactly(stream, length - 8);
			if (body == null) return null;
			message.Write(body, 0, body.Length);
			if ((header[1] & 0x01) != 0) return message.ToArray();
		}
	}

	private static byte[] ReadExactly(Stream stream, int count)
	{
		byte[] buffer = new byte[count];
		for (int read = 0, n; read < count; read += n)
			if ((n = stream.Read(buffer, read, count - read)) == 0) return null;
		return buffer;
	}

	private sealed class Reply
	{
		private readonly MemoryStream data = new MemoryStream();

		public void Byte(int value) { data.WriteByte((byte)value); }
		public void UShort(int value) { Byte(value); Byte(value >> 8); }
		public void Int(long value) { UShort((int)(value & 0xFFFF)); UShort((int)((value >> 16) & 0xFFFF)); }
		public void Bytes(byte[] value) { data.Write(value, 0, value.Length); }
		public void BVarChar(string value) { Byte(value.Length); Bytes(Encoding.Unicode.GetBytes(value)); }
		public void UsVarChar(string value) { UShort(value.Length); Bytes(Encoding.Unicode.GetBytes(value)); }

		public void EnvChange(int type, string newValue, string oldValue)
		{
			Byte(0xE3);
			UShort(3 + 2 * (newValue.Length + oldValue.Length));
			Byte(type);
			BVarChar(newValue);
			BVarChar(oldValue);
		}

		public void Done(int token, int status)
		{
			Byte(token);
			UShort(status);
			UShort(0);
			Int(0);
			Int(0);
		}

		public void Error(SqlError error, int doneToken)
		{
			string server = "STANDIN";
			Byte(0xAA);
			UShort(4 + 1 + 1 + 2 + 2 * error.Message.Length + 1 + 2 * server.Length + 1 + 4);
			Int(error.Number);
			Byte(1);
			Byte(16);
			UsVarChar(error.Message);
			BVarChar(server);
			BVarChar("");
			Int(1);
			Done(doneToken, 0x02);
		}

		public void Send(Stream stream)
		{
			byte[] body = data.ToArray();
			byte[] packet = new byte[body.Length + 8];
			packet[0] = 0x04;
			packet[1] = 0x01;
			packet[2] = (byte)(packet.Length >> 8);
			packet[3] = (byte)packet.Length;
			Array.Copy(body, 0, packet, 8, body.Length);
			stream.Write(packet, 0, packet.Length);
		}
	}

	private static void PreLogin(Reply reply)
	{
		// Options VERSION, ENCRYPTION (not supported), INSTOPT (instance matches), THREADID, MARS (off).
		byte[][] values = { new byte[] { 11, 0, 0x0B, 0xB8, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
		int offset = values.Length * 5 + 1;
		for (int i = 0; i < values.Length; i++)
		{
			reply.Byte(i);
			reply.Byte(offset >> 8); reply.Byte(offset);
			reply.Byte(values[i].Length >> 8); reply.Byte(values[i].Length);
			offset += values[i].Length;
		}
		reply.Byte(0xFF);
		foreach (byte[] value in values) reply.Bytes(value);
	}

	private static string Field(byte[] login, int at, bool password)
	{
		int offset = BitConverter.ToUInt16(login, at), length = BitConverter.ToUInt16(login, at + 2) * 2;
		byte[] text = new byte[length];
		Array.Copy(login, offset, text, 0, length);
		if (password)
			for (int i = 0; i < text.Length; i++)
			{
				int b = text[i] ^ 0xA5;
				text[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
			}
		return Encoding.Unicode.GetString(text);
	}

	private static void Login(byte[] login, Session session, Reply reply)
	{
		string user = Field(login, 40, false), password = Field(login, 44, true), database = Field(login, 68, false);
		try
		{
			lock (gate)
			{
				XmlDocument catalog = Load();
				XmlElement known = Find(catalog.DocumentElement, "login", user);
				bool admin = string.Equals(user, adminLogin, StringComparison.OrdinalIgnoreCase) && password == adminPassword;
				// Only password logins are accepted, and a login marked windows="true" always
				// fails. SQL Server lets granted Windows accounts in through integrated
				// authentication.
				if (!admin && (known == null || known.GetAttribute("windows") == "true" || known.GetAttribute("password") != password))
					throw new SqlError(18456, "Login failed for user '" + user + "'.");
				if (database.Length > 0 && database != "master" && Find(catalog.DocumentElement, "database", database) == null)
					throw new SqlError(4060, "Cannot open database \"" + database + "\" requested by the login. The login failed.");
			}
		}
		catch (SqlError error)
		{
			reply.Error(error, 0xFD);
			return;
		}
		session.Login = user;
		session.Database = database.Length > 0 ? database : "master";
		string program = "SQL Server stand-in";
		reply.Byte(0xAD);
		reply.UShort(1 + 4 + 1 + 2 * program.Length + 4);
		reply.Byte(1);
		reply.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
		reply.BVarChar(program);
		reply.Bytes(new byte[] { 11, 0, 0x0B, 0xB8 });
		reply.EnvChange(1, session.Database, "master");
		reply.Byte(0xE3); // collation Latin1_General_CI_AS
		reply.UShort(1 + 1 + 5 + 1);
		reply.Byte(7);
		reply.Byte(5);
		reply.Bytes(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 });
		reply.Byte(0);
		reply.EnvChange(4, "4096", "4096");
		reply.Done(0xFD, 0);
	}

	// Skips the ALL_HEADERS block that starts SQL batch and RPC requests.
	private static int AfterHeaders(byte[] message)
	{
		return BitConverter.ToInt32(message, 0);
	}

	private static void Batch(byte[] message, Session session, Reply reply)
	{
		int start = AfterHeaders(message);
		string text = Encoding.Unicode.GetString(message, start, message.Length - start).Trim().TrimEnd(';');
		try
		{
			// Only a use statement is run, and every other batch gets error 40000, whereas SQL
			// Server executes any T-SQL.
			if (!text.StartsWith("use ", StringComparison.OrdinalIgnoreCase))
				throw new SqlError(40000, "The stand-in runs no SQL but 'use [database]': " + text);
			string name = text.Substring(4).Trim().Trim('[', ']');
			lock (gate)
				if (name != "master" && Find(Load().DocumentElement, "database", name) == null)
					throw new SqlError(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
			reply.EnvChange(1, name, session.Database);
			session.Database = name;
			reply.Done(0xFD, 0);
		}
		catch (SqlError error)
		{
			reply.Error(error, 0xFD);
		}
	}

	private static void Rpc(byte[] message, Session session, Reply reply)
	{
		int at = AfterHeaders(message);
		int nameLength = BitConverter.ToUInt16(message, at);
		string procedure = Encoding.Unicode.GetString(message, at + 2, nameLength * 2);
		at += 2 + nameLength * 2 + 2;
		Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		try
		{
			// A procedure sent by numeric id is refused, although TDS and SQL Server allow calling
			// well-known procedures that way.
			if (nameLength == 0xFFFF)
				throw new SqlError(2812, "Procedures are called by name here.");
			while (at < message.Length)
			{
				int length = message[at];
				string name = Encoding.Unicode.GetString(message, at + 1, length * 2);
				at += 1 + length * 2 + 1;
				parameters[name] = ReadValue(message, ref at);
			}
			lock (gate)
			{
				XmlDocument catalog = Load();
				// No permission is checked, so any logged-in session may run every procedure,
				// whereas SQL Server checks the caller's rights.
				Execute(catalog, procedure, parameters, session);
				catalog.Save(catalogFile);
			}
			reply.Byte(0x79);
			reply.Int(0);
			reply.Done(0xFE, 0);
		}
		catch (SqlError error)
		{
			reply.Error(error, 0xFE);
		}
	}

	// Reads a parameter's TYPE_INFO and value: an NVARCHAR of up to 4000 characters, as the
	// installer's procedures take.
	private static string ReadValue(byte[] message, ref int at)
	{
		int type = message[at++];
		int maxLength = BitConverter.ToUInt16(message, at);
		// Only NVARCHAR parameters are read, whereas SQL Server takes parameters of any TDS type.
		if (type != 0xE7 || maxLength == 0xFFFF)
			throw new SqlError(8016, "The stand-in takes NVARCHAR parameters of up to 4000 characters only (type 0x" + type.ToString("X2") + ").");
		at += 2 + 5;
		int length = BitConverter.ToUInt16(message, at);
		at += 2;
		if (length == 0xFFFF) return null;
		at += length;
		return Encoding.Unicode.GetString(message, at - length, length);
	}

	private static XmlDocument Load()
	{
		XmlDocument catalog = new XmlDocument();
		catalog.Load(catalogFile);
		return catalog;
	}

	private static XmlElement Find(XmlNode parent, string kind, string name)
	{
		foreach (XmlElement element in parent.SelectNodes(kind))
			if (string.Equals(element.GetAttribute("name"), name, StringComparison.OrdinalIgnoreCase))
				return element;
		return null;
	}

	private static XmlElement Add(XmlNode parent, string kind, params string[] attributes)
	{
		XmlElement element = parent.OwnerDocument.CreateElement(kind);
		for (int i = 0; i < attributes.Length; i += 2)
			element.SetAttribute(attributes[i], attributes[i + 1]);
		return (XmlElement)parent.AppendChild(element);
	}

	private static string Required(Dictionary<string, string> parameters, string name)
	{
		string value;
		if (!parameters.TryGetValue(name, out value) || value == null)
			throw new SqlError(201, "Procedure expects parameter '" + name + "', which was not supplied.");
		return value;
	}

	private static XmlElement Database(XmlDocument catalog, string name)
	{
		XmlElement database = Find(catalog.DocumentElement, "database", name);
		if (database == null)
			throw new SqlError(15010, "The database '" + name + "' does not exist. Supply a valid database name.");
		return database;
	}

	private static void Execute(XmlDocument catalog, string procedure, Dictionary<string, string> p, Session session)
	{
		XmlElement root = catalog.DocumentElement;
		switch (procedure.ToLowerInvariant().Replace("dbo.", ""))
		{
			case "sp_attach_db":
			{
				string name = Required(p, "@dbname");
				if (Find(root, "database", name) != null)
					throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
				// Both @filename1 and @filename2 are required here, while SQL Server's
				// sp_attach_db needs only the first and accepts up to sixteen files.
				foreach (string file in new[] { Required(p, "@filename1"), Required(p, "@filename2") })
					if (!File.Exists(file))
						throw new SqlError(5120, "Unable to open the physical file \"" + file + "\". Operating system error 2: \"2(The system cannot find the file specified.)\".");
				Add(root, "database", "name", name, "mdf", p["@filename1"], "ldf", p["@filename2"]);
				break;
			}
			case "sp_detach_db":
				root.RemoveChild(Database(catalog, Required(p, "@dbname")));
				break;
			case "sp_grantlogin":
			{
				string name = Required(p, "@loginame");
				if (name.IndexOf('\\') < 0)
					throw new SqlError(15407, "'" + name + "' is not a valid Windows NT name. Give the complete name: <domain\\username>.");
				if (Find(root, "login", name) != null)
					throw new SqlError(15025, "The server principal '" + name + "' already exists.");
				Add(root, "login", "name", name, "windows", "true");
				break;
			}
			case "sp_addlogin":
			{
				string name = Required(p, "@loginame");
				if (Find(root, "login", name) != null || string.Equals(name, adminLogin, StringComparison.OrdinalIgnoreCase))
					throw new SqlError(15025, "The server principal '" + name + "' already exists.");
				string database;
				if (p.TryGetValue("@defdb", out database) && database != null && database != "master")
					Database(catalog, database);
				Add(root, "login", "name", name, "password", p.ContainsKey("@passwd") ? p["@passwd"] ?? "" : "", "defdb", database ?? "master");
				break;
			}
			case "sp_grantdbaccess":
			{
				string login = Required(p, "@loginame");
				XmlElement database = Database(catalog, session.Database);
				if (Find(root, "login", login) == null)
					throw new SqlError(15007, "'" + login + "' is not a valid login or you do not have permission.");
				if (Find(database, "user", login) != null)
					throw new SqlError(15023, "User, group, or role '" + login + "' already exists in the current database.");
				// The user is always named after the login; the @name_in_db parameter that SQL
				// Server's sp_grantdbaccess takes is ignored.
				Add(database, "user", "name", login, "login", login);
				break;
			}
			case "sp_addrolemember":
			{
				string role = Required(p, "@rolename"), member = Required(p, "@membername");
				XmlElement database = Database(catalog, session.Database);
				// The role is never checked for existence, whereas SQL Server rejects a role that
				// does not exist in the database.
				if (Find(database, "user", member) == null)
					throw new SqlError(15410, "User or role '" + member + "' does not exist in this database.");
				XmlElement existing = null;
				foreach (XmlElement m in database.SelectNodes("member"))
					if (m.GetAttribute("role") == role && m.GetAttribute("name") == member) existing = m;
				if (existing == null)
					Add(database, "member", "role", role, "name", member);
				break;
			}
			default:
				throw new SqlError(2812, "Could not find stored procedure '" + procedure + "'.");
		}
	}
}
