/*
 * Holds a user account's name, which is set once and can't be null; two accounts are equal only
 * when their names match exactly, compared ordinally and case-sensitively, and the hash code and
 * text come from the name.
 */
using System;

namespace Link.EFAM.Security.Principal
{
	/// <summary>
	/// A user account, known by its name.
	/// </summary>
	public sealed class Account
	{
		private String m_name;

		public Account(String name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			m_name = name;
		}

		public String Name
		{
			get
			{
				return m_name;
			}
		}

		public override Boolean Equals(Object obj)
		{
			Account other = obj as Account;
			return other != null && other.m_name == m_name;
		}

		public override Int32 GetHashCode()
		{
			return m_name.GetHashCode();
		}

		public override String ToString()
		{
			return m_name;
		}
	}
}
