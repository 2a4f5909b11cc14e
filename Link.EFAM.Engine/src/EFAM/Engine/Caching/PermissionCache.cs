using System;
using System.Collections;

using Link.EFAM.Common;
using Link.SELBERIX.Caching;

namespace Link.EFAM.Engine.Caching
{
	/// <summary>
	/// Rights per folder path, shared by the filter's worker threads. Every member locks SyncRoot,
	/// as CacheBase asks. With a CacheDuration of zero an entry stays until Clear.
	/// </summary>
	public class PermissionCache : CacheBase
	{
		private static PermissionCache m_instance = new PermissionCache();

		private object m_syncObject;

		private PermissionCache()
		{
			m_syncObject = ( (ICollection)this ).SyncRoot;
		}

		public static PermissionCache GetPermissionCache()
		{
			return m_instance;
		}

		/// <summary>
		/// Gets the rights cached for a folder, or null when none are; sets them.
		/// </summary>
		public FileAccessRights this[ string dirPath ]
		{
			get
			{
				lock ( m_syncObject )
				{
					Entry entry = (Entry)BaseGet( dirPath );
					return entry != null ? entry.Rights : null;
				}
			}
			set
			{
				lock ( m_syncObject )
				{
					DateTime expireDate = CacheDuration == TimeSpan.Zero ? DateTime.MaxValue : DateTime.Now + CacheDuration;
					BaseAdd( new Entry( dirPath, value, expireDate ) );
				}
			}
		}

		public void Clear()
		{
			lock ( m_syncObject )
			{
				BaseClear();
			}
		}

		private class Entry : ICacheEntry
		{
			private string m_key;
			private FileAccessRights m_rights;
			private DateTime m_expireDate;

			public Entry( string key, FileAccessRights rights, DateTime expireDate )
			{
				m_key = key;
				m_rights = rights;
				m_expireDate = expireDate;
			}

			public string Key
			{
				get
				{
					return m_key;
				}
			}

			public DateTime ExpireDate
			{
				get
				{
					return m_expireDate;
				}
			}

			public FileAccessRights Rights
			{
				get
				{
					return m_rights;
				}
			}
		}
	}
}
