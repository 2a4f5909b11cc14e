#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using Link.EFAM.Engine;
using LProf = Link.EFAM.Engine.Properties.Resources;

#endregion

namespace Link.SELBERIX.Caching
{
	/// <summary>
	/// 데이터 캐싱을 구현하기위해 필요한 기능들을 제공합니다.
	/// </summary>
	/// <exclude />
	public abstract class CacheBase : ICollection
	{
		#region Fields

		/// <summary>
		/// Keys compare with OrdinalIgnoreCase, so "A.TXT" and "a.txt" name the same entry. Nothing
		/// in this class takes a lock and IsSynchronized reports false. Callers lock SyncRoot
		/// around every call, reads included, because BaseGet can remove entries.
		/// </summary>
		private Dictionary<string, ICacheEntry> m_data;
		private object m_syncObject;
		private TimeSpan m_duration = TimeSpan.Zero;

		#endregion

		#region Constructor

		/// <summary>
		/// <see cref="CacheBase"/> 클래스의 인스턴스를 초기화합니다.
		/// </summary>
		protected CacheBase()
			: this(128)
		{
		}

		/// <summary>
		/// <see cref="CacheBase"/> 클래스의 인스턴스를 초기화합니다.
		/// </summary>
		/// <param name="capacity">초기 크기입니다.</param>
		protected CacheBase(int capacity)
		{
			m_data = new Dictionary<string, ICacheEntry>(capacity, StringComparer.OrdinalIgnoreCase);
			// SyncRoot is the dictionary's own, so derived classes and outside callers serialize
			// on one object.
			m_syncObject = ((ICollection)m_data).SyncRoot;
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// 캐시에 새 항목을 추가합니다.
		/// </summary>
		/// <param name="entry">캐시 항목</param>
		protected void BaseAdd(ICacheEntry entry)
		{
			if (entry == null)
			{
				throw new ArgumentNullException("entry");
			}

			// Indexer assignment is used instead of Add, so a key already present in any letter
			// case is replaced instead of throwing.
			m_data[entry.Key] = entry;
		}

		/// <summary>
		/// 캐시에서 첫 번째로 발견된 특정 키와 연결된 항목을 가져옵니다.
		/// </summary>
		/// <param name="key">캐시 항목의 키입니다.</param>
		/// <returns>
		/// 캐시 항목입니다.
		/// </returns>
		protected ICacheEntry BaseGet(string key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			ICacheEntry entry = null;
			m_data.TryGetValue(key, out entry);

			// Expiry is checked lazily on read. An entry whose ExpireDate equals the current time
			// already counts as expired and is dropped here.
			if (entry != null && entry.ExpireDate <= DateTime.Now)
			{
				m_data.Remove(key);
				entry = null;
			}

			return entry;
		}

		/// <summary>
		/// 전체 캐시에서 특정 키가 참조하는 항목을 제거합니다.
		/// </summary>
		/// <param name="key">캐시 항목의 키입니다.</param>
		/// <returns>
		/// 발견될 경우 캐시 항목, 발견되지 않은 경우 <see langword="null"/>입니다.
		/// </returns>
		protected ICacheEntry BaseRemove(string key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			ICacheEntry entry = null;
			if (m_data.TryGetValue(key, out entry))
			{
				m_data.Remove(key);
			}

			return entry;
		}

		/// <summary>
		/// 캐시에서 모든 항목을 제거합니다.
		/// </summary>
		protected void BaseClear()
		{
			m_data.Clear();
		}

		/// <summary>
		/// 캐시에서 만료된 항목을 제거합니다.
		/// </summary>
		protected void ClearExpiredCaches()
		{
			// Keys are gathered first because removing from the dictionary while enumerating
			// Values throws InvalidOperationException. Count and enumeration still include expired
			// entries until this runs or BaseGet meets them.
			List<string> removedKeys = new List<string>(m_data.Count);
			DateTime current = DateTime.Now;
			foreach (ICacheEntry entry in m_data.Values)
			{
				if (entry.ExpireDate <= current)
				{
					removedKeys.Add(entry.Key);
				}
			}

			foreach (string key in removedKeys)
			{
				m_data.Remove(key);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// 캐시 항목들이 캐시에 유지되는 시간을 결정하는 시간 범위를 가져오거나 설정합니다.
		/// </summary>
		/// <value>시간 범위입니다.</value>
		/// <exception cref="ArgumentOutOfRangeException">시간이 0보다 작은 경우 발생합니다.</exception>
		public virtual TimeSpan CacheDuration
		{
			get { return m_duration; }
			set
			{
				// Zero is accepted; only negative spans are rejected.
				if (value < TimeSpan.Zero)
				{
					throw new ArgumentOutOfRangeException("value", string.Format(LProf.Error_OutOfRangeProperty_GtOrEq, "CacheDuration", "TimeSpan.Zero"));
				}

				m_duration = value;
			}
		}

		#endregion

		#region Implements Members

		/// <summary>
		/// <see cref="CacheBase"/>의 캐시에 저장되는 요소의 수를 가져옵니다.
		/// </summary>
		public int Count
		{
			get { return m_data.Count; }
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return m_syncObject; }
		}

		/// <summary>
		/// <see cref="CacheBase"/>의 캐시 항목을 대상 배열로 복사합니다. 대상 배열에서 특정 인덱스부터 복사하기 시작합니다.
		/// </summary>
		/// <param name="array">
		/// <see cref="CacheBase"/>의 캐시 항목의 대상인 일차원 <see cref="Array"/>입니다. <see cref="Array"/>에는 0부터
		/// 시작하는 인덱스가 있어야 합니다.
		/// </param>
		/// <param name="index">0부터 인덱싱을 시작하는 <paramref name="array"/>에 있는 인덱스로, 여기에 복사가 시작됩니다.</param>
		public void CopyTo(Array array, int index)
		{
			((ICollection)m_data.Values).CopyTo(array, index);
		}

		/// <summary>
		/// <see cref="CacheBase"/>의 캐시 항목을 반복합니다.
		/// </summary>
		/// <returns>
		/// <see cref="CacheBase"/>에 대한 열거자입니다.
		/// </returns>
		public virtual IEnumerator GetEnumerator()
		{
			return m_data.Values.GetEnumerator();
		}

		#endregion
	}
}
