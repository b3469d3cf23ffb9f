namespace jallaTia.Net.Dns
{
	/// <summary>
	/// Stand-in for the decoder of the library's hidden strings: it hands its argument back
	/// unchanged, so the encoded literals stay as they are.
	/// </summary>
	internal sealed class StringDecoder
	{
		public static string Decode(string value)
		{
			return value;
		}

		private StringDecoder() {}
	}
}
