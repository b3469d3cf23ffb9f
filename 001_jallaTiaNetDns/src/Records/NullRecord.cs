/*
 * Relies entirely on the base: the raw data bytes are kept and position is advanced past them.
 */
namespace jallaTia.Net.Dns.Records
{
	public class NullRecord : ResourceRecord	{
		public NullRecord() {}
	}
}
