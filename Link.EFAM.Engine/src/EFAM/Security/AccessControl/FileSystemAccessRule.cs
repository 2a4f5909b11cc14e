using System;

using Link.EFAM.Security.Principal;

namespace Link.EFAM.Security.AccessControl
{
	/// <summary>
	/// The rights of one account on a folder. A rule with notInherit does not reach the folders
	/// below; one with notPropagate reaches only the folders directly below.
	/// </summary>
	public sealed class FileSystemAccessRule
	{
		private Account m_identity;
		private FileSystemRights m_rights;
		private Boolean m_notInherit;
		private Boolean m_notPropagate;

		public FileSystemAccessRule(Account identity, FileSystemRights rights, Boolean notInherit, Boolean notPropagate)
		{
			if (identity == null)
			{
				throw new ArgumentNullException("identity");
			}

			m_identity = identity;
			m_rights = rights;
			m_notInherit = notInherit;
			m_notPropagate = notPropagate;
		}

		public Account Identity
		{
			get
			{
				return m_identity;
			}
		}

		public FileSystemRights FileSystemRights
		{
			get
			{
				return m_rights;
			}
		}

		public Boolean NotInherit
		{
			get
			{
				return m_notInherit;
			}
		}

		public Boolean NotPropagate
		{
			get
			{
				return m_notPropagate;
			}
		}
	}
}
