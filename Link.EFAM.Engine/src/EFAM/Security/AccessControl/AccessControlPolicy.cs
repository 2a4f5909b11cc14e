using System;
using System.Collections.Generic;
using System.IO;

namespace Link.EFAM.Security.AccessControl
{
	/// <summary>
	/// The access rules of every managed folder, by folder path. Paths compare without regard to
	/// case or trailing separators.
	/// </summary>
	public sealed class AccessControlPolicy
	{
		private Dictionary<String, DirectorySecurity> m_data = new Dictionary<String, DirectorySecurity>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Returns the rules of the folder, or null when it has none.
		/// </summary>
		public DirectorySecurity GetAccessControl(String path)
		{
			DirectorySecurity security = null;
			m_data.TryGetValue(GetKey(path), out security);
			return security;
		}

		public void SetAccessControl(String path, DirectorySecurity security)
		{
			m_data[GetKey(path)] = security;
		}

		public void RemoveAccessControl(String path)
		{
			m_data.Remove(GetKey(path));
		}

		public String[] GetPaths()
		{
			return new List<String>(m_data.Keys).ToArray();
		}

		/// <summary>
		/// The path without trailing separators, so "C:\Data\" and "C:\Data" name one folder.
		/// </summary>
		internal static String GetKey(String path)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}

			return path.TrimEnd(Path.DirectorySeparatorChar);
		}
	}
}
