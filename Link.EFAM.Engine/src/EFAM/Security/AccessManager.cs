using System;
using System.Collections.Generic;
using System.IO;

using Link.EFAM.Security.AccessControl;

namespace Link.EFAM.Security
{
	/// <summary>
	/// Decides the access to a folder from the policy that the server hands out, and keeps that
	/// policy in step with folders that are renamed, moved or deleted. One instance serves the
	/// filter's worker threads; every member locks.
	/// </summary>
	public sealed class AccessManager
	{
		private static AccessManager m_instance = new AccessManager();

		private AccessControlPolicy m_policy = new AccessControlPolicy();
		private HashSet<String> m_fixedFolders = new HashSet<String>(StringComparer.OrdinalIgnoreCase);
		private Object m_syncObject = new Object();

		private AccessManager()
		{
		}

		public static AccessManager GetManager()
		{
			return m_instance;
		}

		/// <summary>
		/// Replaces the policy and the fixed folders, as EFAMService.GetSecurityPolicy and
		/// EFAMService.GetFixedFolders return them.
		/// </summary>
		public void SetPolicy(AccessControlPolicy policy, String[] fixedFolders)
		{
			if (policy == null)
			{
				throw new ArgumentNullException("policy");
			}

			if (fixedFolders == null)
			{
				throw new ArgumentNullException("fixedFolders");
			}

			lock (m_syncObject)
			{
				m_policy = policy;
				m_fixedFolders.Clear();

				foreach (String each in fixedFolders)
				{
					m_fixedFolders.Add(AccessControlPolicy.GetKey(each));
				}
			}
		}

		/// <summary>
		/// The closest folder, the path itself or its nearest ancestor, whose rules reach the path
		/// decides; the rights of those rules are combined. No such folder gives NoAccess.
		/// </summary>
		public FileIOPermissionAccess GetFileIOPermission(String path)
		{
			String folder = AccessControlPolicy.GetKey(path);

			lock (m_syncObject)
			{
				for (int depth = 0; folder.Length > 0; depth++)
				{
					DirectorySecurity security = m_policy.GetAccessControl(folder);

					if (security != null)
					{
						FileIOPermissionAccess access = FileIOPermissionAccess.NoAccess;
						Boolean reached = false;

						foreach (FileSystemAccessRule rule in security.GetAccessRules())
						{
							// A folder's own rules always reach it; an ancestor's reach it unless
							// not inherited, and a not-propagated one only one level down.
							if (depth == 0 || (!rule.NotInherit && (!rule.NotPropagate || depth == 1)))
							{
								access |= (FileIOPermissionAccess)rule.FileSystemRights;
								reached = true;
							}
						}

						if (reached)
						{
							return access;
						}
					}

					int index = folder.LastIndexOf(Path.DirectorySeparatorChar);
					folder = index < 0 ? String.Empty : folder.Substring(0, index);
				}
			}

			return FileIOPermissionAccess.NoAccess;
		}

		public Boolean IsFixedDirectory(String path)
		{
			String key = AccessControlPolicy.GetKey(path);

			lock (m_syncObject)
			{
				return m_fixedFolders.Contains(key);
			}
		}

		/// <summary>
		/// Moves the rules of a folder and of the folders under it to the new path; true when any
		/// moved.
		/// </summary>
		public Boolean Rename(String oldPath, String newPath)
		{
			String oldKey = AccessControlPolicy.GetKey(oldPath);
			String newKey = AccessControlPolicy.GetKey(newPath);
			Dictionary<String, DirectorySecurity> moved = new Dictionary<String, DirectorySecurity>();

			lock (m_syncObject)
			{
				foreach (String each in GetPathsUnder(oldKey))
				{
					moved.Add(newKey + each.Substring(oldKey.Length), m_policy.GetAccessControl(each));
					m_policy.RemoveAccessControl(each);
				}

				foreach (KeyValuePair<String, DirectorySecurity> each in moved)
				{
					m_policy.SetAccessControl(each.Key, each.Value);
				}
			}

			return moved.Count > 0;
		}

		/// <summary>
		/// The rules follow a folder that was moved from oldPath to newPath; true when any moved.
		/// </summary>
		public Boolean OnDirectoryMoved(String newPath, String oldPath)
		{
			return Rename(oldPath, newPath);
		}

		/// <summary>
		/// Drops the rules of a folder and of the folders under it; true when any were dropped.
		/// </summary>
		public Boolean DeleteRules(String path)
		{
			String key = AccessControlPolicy.GetKey(path);

			lock (m_syncObject)
			{
				List<String> paths = GetPathsUnder(key);

				foreach (String each in paths)
				{
					m_policy.RemoveAccessControl(each);
				}

				return paths.Count > 0;
			}
		}

		/// <summary>
		/// The policy's paths that are the folder itself or lie under it.
		/// </summary>
		private List<String> GetPathsUnder(String folder)
		{
			List<String> paths = new List<String>();

			foreach (String each in m_policy.GetPaths())
			{
				if (String.Equals(each, folder, StringComparison.OrdinalIgnoreCase) ||
					each.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
				{
					paths.Add(each);
				}
			}

			return paths;
		}
	}
}
