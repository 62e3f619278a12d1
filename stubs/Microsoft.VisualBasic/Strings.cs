// Stand-in for the Visual Basic runtime, which Debian's Mono does not ship:
// only the members that PMWebUpdate calls when it runs, with their real behaviour.
using System;

namespace Microsoft.VisualBasic
{
	public static class Strings
	{
		public static int Len(string Expression)
		{
			return Expression == null ? 0 : Expression.Length;
		}

		public static string Left(string str, int Length)
		{
			if (Length < 0)
			{
				throw new ArgumentException("Argument 'Length' must be greater or equal to zero.", "Length");
			}
			if (str == null || Length == 0)
			{
				return "";
			}
			return Length >= str.Length ? str : str.Substring(0, Length);
		}
	}
}
