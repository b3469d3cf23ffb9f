namespace jallaTia.Net.Dns
{
	/// <summary>
	/// Message texts of the resolver.
	/// </summary>
	internal sealed class StringResources
	{
		public const string NoDnsAddresses = "No dns server addresses are given.";
		public const string NoDnsQuestions = "No dns question is given.";
		public const string NoResponseFromDns = "No response from dns server {0}.";
		public const string NoResponseFromDnsTimeout = "No response from dns server {0} within {1} ms.";
		public const string DnsExceptionLogFormat = "{0:u} dns error: {1}";
		public const string DnsServerResponse = "Dns server {0} answered {1}.";

		private StringResources() {}
	}

	/// <summary>
	/// Message texts of the dns message header.
	/// </summary>
	internal sealed class SR
	{
		public const string InvalidDnsMessageHeader = "Invalid dns message header: ";

		private SR() {}
	}
}
