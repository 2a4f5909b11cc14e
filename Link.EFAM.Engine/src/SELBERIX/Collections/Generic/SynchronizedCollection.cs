#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

#endregion

namespace Link.SELBERIX.Collections.Generic
{
	#region SynchronizedCollection<T> Class

	/// <summary>
	/// 스레드 동기화 기능을 갖춘 컬렉션을 구현합니다.
	/// </summary>
	/// <typeparam name="T">컬렉션의 각 요소의 형식입니다.</typeparam>
	/// <exclude />
	public class SynchronizedCollection<T> : IList<T>, IList
	{
		#region Fields

		/// <summary>
		/// Every member locks the inner collection's SyncRoot for that single call only. A sequence
		/// such as Contains then Add is not atomic, so callers needing that lock SyncRoot
		/// themselves around the sequence. Monitor locks are reentrant, so a thread already holding
		/// SyncRoot can still call these members.
		/// </summary>
		private Collection<T> m_data;
		private object m_syncObject;

		#endregion

		#region Constructors

		/// <summary>
		/// <see cref="SynchronizedCollection{T}"/> 클래스의 새 인스턴스를 초기화합니다.
		/// </summary>
		public SynchronizedCollection()
		{
			m_data = new Collection<T>();
			m_syncObject = ((ICollection)m_data).SyncRoot;
		}

		#endregion

		#region Collection Methods

		/// <summary>
		/// 지정된 요소와 일치하는 첫 번째 요소의 0부터 시작하는 인덱스를 결정합니다.
		/// </summary>
		/// <param name="item">
		/// <see cref="Collection{T}"/>에서 찾을 개체입니다. 이 값은 참조 형식의 경우 null일 수 있습니다.
		/// </param>
		/// <returns>
		/// 컬렉션 전체에서 <paramref name="item"/>이 첫 번째로 발견되는 위치입니다. 0부터 시작합니다.
		/// 그러한 요소를 <see cref="Collection{T}"/>에서 찾지 못하면 -1입니다.
		/// </returns>
		public int IndexOf(T item)
		{
			lock (m_syncObject)
			{
				return m_data.IndexOf(item);
			}
		}

		/// <summary>
		/// 지정된 인덱스에 있는 <see cref="Collection{T}"/>에 요소를 삽입합니다.
		/// </summary>
		/// <param name="index">
		/// <paramref name="item"/>을 삽입할 위치에 있는 0부터 시작하는 인덱스입니다.
		/// </param>
		/// <param name="item">삽입할 개체입니다. 이 값은 참조 형식의 경우 null일 수 있습니다.</param>
		public void Insert(int index, T item)
		{
			lock (m_syncObject)
			{
				m_data.Insert(index, item);
			}
		}

		/// <summary>
		/// 지정된 인덱스에 있는 <see cref="Collection{T}"/> 요소를 제거합니다.
		/// </summary>
		/// <param name="index">제거할 요소의 0부터 시작하는 인덱스입니다.</param>
		public void RemoveAt(int index)
		{
			lock (m_syncObject)
			{
				m_data.RemoveAt(index);
			}
		}

		/// <summary>
		/// 지정된 인덱스에 있는 요소를 가져오거나 설정합니다.
		/// </summary>
		/// <param name="index">가져오거나 설정할 요소의 0부터 시작하는 인덱스입니다.</param>
		/// <returns>
		/// 지정된 인덱스에 있는 요소입니다.
		/// </returns>
		public T this[int index]
		{
			get
			{
				T item;
				lock (m_syncObject)
				{
					// The item is copied out inside the lock and returned after the lock is
					// released.
					item = m_data[index];
				}

				return item;
			}
			set
			{
				lock (m_syncObject)
				{
					m_data[index] = value;
				}
			}
		}

		/// <summary>
		/// <see cref="Collection{T}"/> 끝에 개체를 추가합니다.
		/// </summary>
		/// <param name="item">추가할 개체입니다.</param>
		public void Add(T item)
		{
			lock (m_syncObject)
			{
				m_data.Add(item);
			}
		}

		/// <summary>
		/// <see cref="Collection{T}"/>에서 모든 요소를 제거합니다.
		/// </summary>
		public void Clear()
		{
			lock (m_syncObject)
			{
				m_data.Clear();
			}
		}

		/// <summary>
		/// 특정 값이 <see cref="Collection{T}"/>에 있는지 여부를 확인합니다.
		/// </summary>
		/// <param name="item">
		/// <paramref name="item"/>이 <see cref="Collection{T}"/>에 있는지 여부를
		/// 알아 볼 개체입니다. 이 값은 참조 형식의 경우 null이 될 수 있습니다.
		/// </param>
		/// <returns>
		/// <paramref name="item"/>이 <see cref="Collection{T}"/>에서 발견되면 <see langword="true"/>이고,
		/// 그렇지 않으면 <see langword="false"/>입니다.
		/// </returns>
		public bool Contains(T item)
		{
			bool result;
			lock (m_syncObject)
			{
				result = m_data.Contains(item);
			}

			return result;
		}

		/// <summary>
		/// 호환되는 1차원 배열에 지정된 인덱스에서 시작하는 전체 <see cref="Collection{T}"/> 배열을 복사합니다.
		/// </summary>
		/// <param name="array"> 
		/// <see cref="Collection{T}"/> 요소의 복사 대상인 1차원 <see cref="Array"/>입니다.
		/// 이 <see cref="Array"/>는 0부터 시작하는 인덱스가 있어야 합니다.
		/// </param>
		/// <param name="index">
		/// 그로 인해 복사가 시작되는 <paramref name="array"/>에 있는 0부터 시작하는 인덱스입니다.
		/// </param>
		public void CopyTo(T[] array, int index)
		{
			lock (m_syncObject)
			{
				m_data.CopyTo(array, index);
			}
		}

		/// <summary>
		/// <see cref="Collection{T}"/>에 들어 있는 요소 수를 가져옵니다.
		/// </summary>
		public int Count
		{
			get
			{
				int count;
				lock (m_syncObject)
				{
					count = m_data.Count;
				}

				return count;
			}
		}

		bool ICollection<T>.IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// <see cref="Collection{T}"/>에서 지정된 개체의 첫 항목을 제거합니다.
		/// </summary>
		/// <param name="item">
		/// <see cref="Collection{T}"/>에서 제거할 개체입니다. 이 값은 참조 형식의 경우 null일 수 있습니다.
		/// </param>
		/// <returns>
		/// <paramref name="item"/>이 <see cref="Collection{T}"/>에서 발견되어 성공적으로 제거되면
		/// <see langword="true"/>이고, 그렇지 않으면 <see langword="false"/>입니다.
		/// 이 메서드는 또한 <paramref name="item"/>이 원래 <see cref="Collection{T}"/>에 존재하지 않으면 
		/// <see langword="false"/>를 반환합니다.
		/// </returns>
		public bool Remove(T item)
		{
			bool result;
			lock (m_syncObject)
			{
				result = m_data.Remove(item);
			}

			return result;
		}

		/// <summary>
		/// <see cref="Collection{T}"/>  을(를) 반복합니다.
		/// </summary>
		/// <returns>
		/// <see cref="Collection{T}"/> 에 대한 열거자입니다.
		/// </returns>
		public IEnumerator<T> GetEnumerator()
		{
			// The enumerator locks per MoveNext and per Current, not for the whole loop. If
			// another thread changes the list between steps, the inner List enumerator throws
			// InvalidOperationException on the next MoveNext. Holding SyncRoot across the loop
			// prevents that.
			return new SynchronizedEnumerator<T>(m_syncObject, m_data.GetEnumerator());
		}

		#endregion

		#region IList Interface

		int IList.Add(object value)
		{
			int position;
			lock (m_syncObject)
			{
				// Throws ArgumentException when value is not a T, and returns the index of the
				// added item.
				position = ((IList)m_data).Add(value);
			}

			return position;
		}

		bool IList.Contains(object value)
		{
			bool existed;
			lock (m_syncObject)
			{
				existed = ((IList)m_data).Contains(value);
			}

			return existed;
		}

		int IList.IndexOf(object value)
		{
			int index;
			lock (m_syncObject)
			{
				index = ((IList)m_data).IndexOf(value);
			}

			return index;
		}

		void IList.Insert(int index, object value)
		{
			lock (m_syncObject)
			{
				((IList)m_data).Insert(index, value);
			}
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		bool IList.IsReadOnly
		{
			get { return false; }
		}

		void IList.Remove(object value)
		{
			lock (m_syncObject)
			{
				((IList)m_data).Remove(value);
			}
		}

		object IList.this[int index]
		{
			get
			{
				object item;
				lock (m_syncObject)
				{
					item = ((IList)m_data)[index];
				}

				return item;
			}
			set
			{
				lock (m_syncObject)
				{
					((IList)m_data)[index] = value;
				}
			}
		}

		#endregion

		#region ICollection Interface

		void ICollection.CopyTo(Array array, int index)
		{
			lock (m_syncObject)
			{
				((ICollection)m_data).CopyTo(array, index);
			}
		}

		bool ICollection.IsSynchronized
		{
			// Reports true because each member locks, though multi-call sequences are still not
			// atomic.
			get { return true; }
		}

		object ICollection.SyncRoot
		{
			get { return m_syncObject; }
		}

		#endregion

		#region IEnumerable Interface

		/// <summary>
		/// 컬렉션을 반복합니다.
		/// </summary>
		/// <returns>
		/// 컬렉션에 대한 열거자입니다.
		/// </returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			// Goes through the same SynchronizedEnumerator as the generic form.
			return GetEnumerator();
		}

		#endregion
	}

	#endregion
}
