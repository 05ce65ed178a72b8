/*
 * Formats a string with ZString and returns it through Intern, with typed overloads for every mix
 * of int and string arguments from one to three. Each overload opens a ZString.Block scope,
 * formats inside it, and returns str.Intern() before the using block ends.
 */
using System.Runtime.CompilerServices;

namespace calrivio {
	public class ZStringEx {
		/// <summary>
		/// Typed parameters let each call reach ZString.Format with the same argument types,
		/// instead of going through a params object array.
		/// </summary>
		public static string CachedFormat(string format, int p)
		{
			using (ZString.Block())
			{
				var str = ZString.Format(format, p);
				// Intern is called inside the scope, before the Block is disposed at the closing
				// brace; its result is the string the caller keeps.
				return str.Intern();
			}
		}

		public static string CachedFormat(string format, string p)
		{
			using (ZString.Block())
			{
				var str = ZString.Format(format, p);
				return str.Intern();
			}
		}

		public static string CachedFormat(string format, int p, int p1)
		{
			using (ZString.Block())
			{
				var str = ZString.Format(format, p, p1);
				return str.Intern();
			}
		}

		public static string CachedFormat(string format, string p, int p1)
		{
			using (ZString.Block())
			{
				var str = ZString.Format(format, p, p1);
				return str.Intern();
			}
		}

		public static string CachedFormat(string format, int p, string p1)
		{
			using (ZString.Block())
			{
				var str = ZString.Format(format, p, p1);
				return str.Intern();
			}
		}

		public static string CachedFormat(string format, string p, string p1)
		{
			using (ZString.Block())
			{
				var str = ZString.Format(format, p, p1);
				return str.Intern();
			}
		}

		/// <summary>
		/// The three-argument overloads cover all eight orders of int and string, such as the
		/// string, int, string form.
		/// </summary>
		public static string CachedFormat(string format, int p, int p1, int p2)
		{
			using (ZString.Block())
			{
				var str = ZString.Format(format, p, p1, p2);
				return str.Intern();
			}
		}

		public static string CachedFormat(string format, string p, int p1, int p2)
		{
			using (ZString.Block())
			{
				var str = ZString.Format(format, p, p1, p2);
				return str.Intern();
			}
		}

		public static string CachedFormat(string format, int p, string p1, int p2)
		{
			using (ZString.Block())
			{
				var str = ZString.Format(format, p, p1, p2);
				return str.Intern();
			}
		}

		public static string CachedFormat(string format, int p, int p1, string p2)
		{
			using (ZString.Block())
			{
				var str = ZString.Format(format, p, p1, p2);
				return str.Intern();
			}
		}

		public static string CachedFormat(string format, string p, string p1, int p2)
		{
			using (ZString.Block())
			{
				var str = ZString.Format(format, p, p1, p2);
				return str.Intern();
			}
		}

		public static string CachedFormat(string format, string p, int p1, string p2)
		{
			using (ZString.Block())
			{
				var str = ZString.Format(format, p, p1, p2);
				return str.Intern();
			}
		}

		public static string CachedFormat(string format, int p, string p1, string p2)
		{
			using (ZString.Block())
			{
				var str = ZString.Format(format, p, p1, p2);
				return str.Intern();
			}
		}

		public static string CachedFormat(string format, string p, string p1, string p2)
		{
			using (ZString.Block())
			{
				var str = ZString.Format(format, p, p1, p2);
				return str.Intern();
			}
		}
	}
}
