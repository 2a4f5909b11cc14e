#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

#endregion

namespace Link.SELBERIX.Collections.Generic
{
	#region SynchronizedEnumerator<T> Class

	/// <summary>
	/// 스레드 동기화 기능을 갖춘 열거자를 나타냅니다.
	/// </summary>
	/// <typeparam name="T">컬렉션의 각 요소의 형식입니다.</typeparam>
	/// <exclude />
	public class SynchronizedEnumerator<T> : IEnumerator<T>
	{
		#region Fields

		/// <summary>
		/// Each member takes the lock on its own, so Current may reflect a list another thread
		/// changed after MoveNext. syncRoot must be the same object that writers lock, or these
		/// locks exclude nothing.
		/// </summary>
		private IEnumerator<T> m_enumerator;
		private object m_syncObject;

		#endregion

		#region Constructors

		/// <summary>
		/// <see cref="SynchronizedEnumerator{T}"/> 클래스의 인스턴스를 초기화합니다.
		/// </summary>
		/// <param name="syncRoot">스레드 동기화에 사용할 개체입니다.</param>
		/// <param name="enumerator">열거자입니다.</param>
		public SynchronizedEnumerator(object syncRoot, IEnumerator<T> enumerator)
		{
			if (syncRoot == null)
			{
				throw new ArgumentNullException("syncRoot");
			}

			if (enumerator == null)
			{
				throw new ArgumentNullException("enumerator");
			}

			m_enumerator = enumerator;
			m_syncObject = syncRoot;
		}

		#endregion

		#region Implements Members

		/// <summary>
		/// <see cref="Collection{T}"/>에서 현재 요소를 가져옵니다. 
		/// 이 속성은 <see cref="MoveNext"/>가 처음으로 호출되어 이 컬렉션에서 요소를 탐색하기 전에는 정의되지 않습니다.
		/// </summary>
		public T Current
		{
			get
			{
				T current;

				lock (m_syncObject)
				{
					current = m_enumerator.Current;
				}

				return current;
			}
		}

		/// <summary>
		/// 이 인스턴스에서 사용하는 모든 리소스를 해제합니다.
		/// </summary>
		public void Dispose()
		{
			// Dispose takes no lock.
			m_enumerator.Dispose();
		}

		object IEnumerator.Current
		{
			get { return Current; }
		}

		/// <summary>
		/// 열거자를 다음 요소로 이동합니다.
		/// </summary>
		/// <returns>
		/// 다음 요소를 발견해 성공적으로 이동할 수 있으면 true 이고, 컬렉션의 끝에 도달해서 이동할 수 없으면 false입니다.
		/// </returns>
		public bool MoveNext()
		{
			bool hasNext;
			lock (m_syncObject)
			{
				hasNext = m_enumerator.MoveNext();
			}

			return hasNext;
		}

		/// <summary>
		/// 컬렉션의 첫 번째 요소 앞의 초기 위치로 열거자를 설정합니다.
		/// </summary>
		public void Reset()
		{
			lock (m_syncObject)
			{
				m_enumerator.Reset();
			}
		}

		#endregion
	}

	#endregion
}
