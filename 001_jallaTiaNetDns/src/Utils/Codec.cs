using System;
using System.IO;
using System.Net;
using System.Text;

namespace jallaTia.Net.Dns.Utils
{
	/// <summary>
	/// Reads and writes the wire format of dns messages (rfc1035, network byte order).
	/// </summary>
	public sealed class Codec
	{
		private Codec() {}

		/// <summary>
		/// Writes the low 16 bits of value, high byte first
		/// </summary>
		public static void WriteInt16(Stream stream, int value)
		{
			stream.WriteByte((byte)((value >> 8) & 0xFF));
			stream.WriteByte((byte)(value & 0xFF));
		}

		/// <summary>
		/// Writes the low 16 bits of value at offset, high byte first, and moves offset past them
		/// </summary>
		public static void WriteInt16(byte[] data, ref int offset, int value)
		{
			data[offset++] = (byte)((value >> 8) & 0xFF);
			data[offset++] = (byte)(value & 0xFF);
		}

		/// <summary>
		/// Writes a label as its length followed by its characters; an empty label writes nothing,
		/// since a zero length would end the name
		/// </summary>
		public static void WriteCharString(Stream stream, string value)
		{
			if(value == null || value.Length == 0)
			{
				return;
			}

			byte[] bytes = Encoding.ASCII.GetBytes(value);

			stream.WriteByte((byte)bytes.Length);
			stream.Write(bytes, 0, bytes.Length);
		}

		[CLSCompliant(false)]
		public static ushort ExtractInt16(byte[] data, ref int offset)
		{
			ushort value = (ushort)((data[offset] << 8) | data[offset + 1]);
			offset += 2;
			return value;
		}

		[CLSCompliant(false)]
		public static uint ExtractUInt32(byte[] data, ref int offset)
		{
			uint value = ((uint)data[offset] << 24) | ((uint)data[offset + 1] << 16) | ((uint)data[offset + 2] << 8) | data[offset + 3];
			offset += 4;
			return value;
		}

		public static IPAddress ExtractIPAddress(byte[] data, ref int offset)
		{
			byte[] address = new byte[4];
			Buffer.BlockCopy(data, offset, address, 0, 4);
			offset += 4;
			return new IPAddress(address);
		}

		/// <summary>
		/// Reads a domain name of labels, following compression pointers (rfc1035 4.1.4);
		/// offset moves past the name as it stands at offset
		/// </summary>
		public static string ExtractDomain(byte[] data, ref int offset)
		{
			StringBuilder name = new StringBuilder();
			int position = offset;
			int jumps = 0;
			bool jumped = false;

			while(true)
			{
				int length = data[position];

				if((length & 0xC0) == 0xC0)
				{
					if(++jumps > 64)
					{
						throw new Exception(Locale.GetText("Dns name compression loops"));
					}

					if(!jumped)
					{
						offset = position + 2;
						jumped = true;
					}

					position = ((length & 0x3F) << 8) | data[position + 1];
					continue;
				}

				position++;

				if(length == 0)
				{
					break;
				}

				if(name.Length > 0)
				{
					name.Append('.');
				}

				name.Append(Encoding.ASCII.GetString(data, position, length));
				position += length;
			}

			if(!jumped)
			{
				offset = position;
			}

			return name.ToString();
		}

		/// <summary>
		/// Reads a character string: a length byte and that many characters
		/// </summary>
		public static string ExtractString(byte[] data, ref int offset)
		{
			int length = data[offset++];
			string value = Encoding.ASCII.GetString(data, offset, length);
			offset += length;
			return value;
		}

		/// <summary>
		/// Formats up to 16 bytes as an ipv6 address; fewer bytes are the low-order end of the address
		/// </summary>
		public static string GetIPv6Address(byte[] data)
		{
			byte[] address = new byte[16];
			int length = Math.Min(data.Length, 16);
			Buffer.BlockCopy(data, 0, address, 16 - length, length);
			return new IPAddress(address).ToString();
		}

		public static string ToHexBinary(byte[] data)
		{
			StringBuilder hex = new StringBuilder(data.Length * 2);

			foreach(byte b in data)
			{
				hex.Append(b.ToString("X2"));
			}

			return hex.ToString();
		}
	}

	/// <summary>
	/// Looks up the text to show for a message; the library ships its messages in English only.
	/// </summary>
	public sealed class Locale
	{
		private Locale() {}

		public static string GetText(string msg)
		{
			return msg;
		}
	}
}
