using System;
using System.IO;

namespace Link.Core.IO
{
	/// <summary>
	/// Path helpers that take NT and UNC paths as they are, without validating them.
	/// </summary>
	public static class NtPath
	{
		/// <summary>
		/// The text before the last separator; empty when the path has none.
		/// </summary>
		public static String GetDirectoryName(String path)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}

			int index = path.LastIndexOfAny(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
			return index < 0 ? String.Empty : path.Substring(0, index);
		}
	}
}
