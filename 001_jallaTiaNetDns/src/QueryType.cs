namespace jallaTia.Net.Dns
{
	/// <summary>
	/// DNS resource record type codes (rfc1035 and its successors).
	/// </summary>
	public enum QueryType
	{
		A = 1,
		NS = 2,
		MD = 3,
		MF = 4,
		CNAME = 5,
		SOA = 6,
		MB = 7,
		MG = 8,
		MR = 9,
		NULL = 10,
		WKS = 11,
		PTR = 12,
		HINFO = 13,
		MINFO = 14,
		MX = 15,
		TXT = 16,
		RP = 17,
		AFSDB = 18,
		X25 = 19,
		ISDN = 20,
		RT = 21,
		NSAP = 22,
		NSAPPTR = 23,
		PX = 26,
		GPOS = 27,
		AAAA = 28,
		LOC = 29,
		SRV = 33,
		A6 = 38,
		ALL = 255,
		UnKnown = 65535
	}

	/// <summary>
	/// DNS response codes (RCODE, rfc1035 4.1.1).
	/// </summary>
	public enum ResponseCode
	{
		NoError = 0,
		FormatError = 1,
		ServerFailure = 2,
		NameError = 3,
		NotImplemented = 4,
		Refused = 5
	}

	/// <summary>
	/// Bit masks of the flags word in the DNS message header.
	/// </summary>
	internal sealed class FlagMasks
	{
		public const ushort SignBit = 0x8000;
		public const ushort ClearSignBit = 0x7FFF;
		public const ushort OpcodeMask = 0x7800;
		public const ushort ClearOpcodeMask = 0x87FF;
		public const ushort Bit10 = 0x0400;
		public const ushort ClearBit10 = 0xFBFF;
		public const ushort Bit9 = 0x0200;
		public const ushort ClearBit9 = 0xFDFF;
		public const ushort Bit8 = 0x0100;
		public const ushort ClearBit8 = 0xFEFF;
		public const ushort Bit7 = 0x0080;
		public const ushort ClearBit7 = 0xFF7F;
		public const ushort LowNibble = 0x000F;
		public const ushort ClearLowNibble = 0xFFF0;

		private FlagMasks() {}
	}
}
