/*
 * Parity tests for integers and doubles, each deciding by whether the remainder after division by
 * 2 is zero.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace BRIRATOR.Utilities.Algorithms
{
	public class ExtendedMath
	{
		public static bool Even(int value)
		{
			return (value % 2 == 0);
		}

		public static bool Even(double value)
		{
			return (value % 2 == 0);
		}

		public static bool Odd(int value)
		{
			return !(value % 2 == 0);
		}

		/// <summary>
		/// Any non-integral double counts as odd, since for example 3.5 % 2 is 1.5 and not zero.
		/// </summary>
		public static bool Odd(double value)
		{
			return !(value % 2 == 0);
		}
	}
}
