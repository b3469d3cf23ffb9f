namespace BRIRATOR.Utilities.Text
{
	public static class StringExtensions
	{
		/// <summary>
		/// True when the string holds at least one character.
		/// </summary>
		public static bool NotEmpty(this string value)
		{
			return !string.IsNullOrEmpty(value);
		}
	}
}
