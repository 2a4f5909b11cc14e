#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Link.EFAM.Engine;
using LProf = Link.EFAM.Engine.Properties.Resources;

#endregion

namespace Link.SELBERIX.Collections
{
	/// <summary>
	/// 대소문자를 구분하지 않는 문자열의 컬렉션을 나타냅니다.
	/// </summary>
	/// <exclude />
	public class StringCollection : ICollection<string>, ICollection
	{
		#region Fields

		/// <summary>
		/// Two parallel lists: m_valueColl keeps strings as given, and m_keyColl keeps their
		/// lower-case forms for lookup. Index i in both always describes the same item, so every
		/// change must touch both lists at the same index. No locks are taken and IsSynchronized is
		/// false.
		/// </summary>
		private Collection<string> m_keyColl;
		private Collection<string> m_valueColl;
		private object m_syncObject;

		#endregion

		#region Constructor

		/// <summary>
		/// <see cref="StringCollection"/> 클래스의 인스턴스를 초기화합니다.
		/// </summary>
		public StringCollection()
		{
			m_keyColl = new Collection<string>();
			m_valueColl = new Collection<string>();
			m_syncObject = ((ICollection)m_valueColl).SyncRoot;
		}

		#endregion

		#region Methods

		/// <summary>
		/// <see cref="StringCollection"/>에 집합에 있는 문자열을 추가합니다.
		/// </summary>
		/// <param name="value">추가할 문자열.</param>
		public void AddRange(string[] value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			foreach (string item in value)
			{
				// Null items are skipped, whereas Add would throw on them.
				if (item != null)
				{
					Add(item);
				}
			}
		}

		/// <summary>
		/// 지정된 문자열과 일치하는 컬렉션에 있는 첫 번째 항목에 대한 0부터 시작하는 인덱스를 가져옵니다.
		/// </summary>
		/// <param name="value">
		/// 컬렉션에서 찾을 문자열입니다. 문자열은 null일 수 있습니다.
		/// </param>
		/// <returns>
		/// 컬렉션에서 일치하는 문자열이 발견되면 0부터 시작하는 인덱스이고, 그렇지 않으면 -1이 반환됩니다.
		/// </returns>
		public int IndexOf(string value)
		{
			// A null value maps to a null key and only matches entries stored as null through the
			// indexer.
			return m_keyColl.IndexOf(GetKey(value));
		}

		/// <summary>
		/// 컬렉션에서 0부터 시작하는 지정된 인덱스에 있는 문자열을 삭제합니다.
		/// </summary>
		/// <param name="index">삭제할 문자열 요소의 0부터 시작하는 인덱스입니다.</param>
		public void RemoveAt(int index)
		{
			// An out-of-range index throws on the first RemoveAt before anything is removed, so
			// the two lists stay aligned.
			m_valueColl.RemoveAt(index);
			m_keyColl.RemoveAt(index);
		}

		/// <summary>
		/// <see cref="StringCollection"/> 내용이 복사된 문자열 배열입니다.
		/// </summary>
		/// <returns>문자열 배열입니다.</returns>
		public string[] ToArray()
		{
			string[] resultArray = new string[m_valueColl.Count];
			m_valueColl.CopyTo(resultArray, 0);
			return resultArray;
		}

		private string GetKey(string value)
		{
			if (value == null)
			{
				return null;
			}

			// ToLower uses the current culture, so which strings count as equal can vary with
			// culture settings.
			return value.ToLower();
		}

		#endregion

		#region Implements Members

		/// <summary>
		/// <see cref="StringCollection"/> 에 있는 문자열 수를 가져옵니다.
		/// </summary>
		public int Count
		{
			get { return m_valueColl.Count; }
		}

		/// <summary>
		/// <see cref="StringCollection"/>이 읽기 전용인지 여부를 나타내는 값을 가져옵니다.
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// 목록의 끝에 문자열을 추가합니다.
		/// </summary>
		/// <param name="value">추가할 문자열입니다.</param>
		public void Add(string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			string key = GetKey(value);
			int indexOfKey = m_keyColl.IndexOf(key);

			// A case variant of an existing string replaces the stored spelling at its old
			// position. Add("Abc") then Add("ABC") leaves Count 1 holding "ABC".
			if (indexOfKey >= 0)
			{
				m_valueColl[indexOfKey] = value;
				return;
			}

			m_valueColl.Add(value);
			m_keyColl.Add(key);
		}

		/// <summary>
		/// <see cref="StringCollection"/>에 있는 모든 문자열을 지웁니다.
		/// </summary>
		public void Clear()
		{
			m_valueColl.Clear();
			m_keyColl.Clear();
		}

		/// <summary>
		/// 지정된 값이 컬렉션에 있는지 알려줍니다.
		/// </summary>
		/// <param name="value">컬렉션에서 찾는 문자열입니다.</param>
		/// <returns>
		/// 문자열이 컬렉션에 있으면 true고 존재하지 않으면 false입니다.
		/// </returns>
		public bool Contains(string value)
		{
			return m_keyColl.Contains(GetKey(value));
		}

		/// <summary>
		/// 문자열의 컬렉션을 0부터 시작하는 지정된 인덱스에서부터 <see cref="String"/>의 <see cref="Array"/>에 복사합니다.
		/// </summary>
		/// <param name="array">
		/// 복사되는 문자열의 대상이 되는 <see cref="String"/>의 <see cref="Array"/>로 1차원과 0부터 인덱스가 시작되는 배열을 지원합니다.
		/// </param>
		/// <param name="index">0부터 시작하는 인덱스
		/// <paramref name="array"/>를 참조하는 복사가 시작됩니다.
		/// </param>
		public void CopyTo(string[] array, int index)
		{
			m_valueColl.CopyTo(array, index);
		}

		/// <summary>
		/// 처음 발견된 문자열을 <see cref="StringCollection"/>에서 삭제합니다.
		/// </summary>
		/// <param name="value">제거할 문자열.</param>
		/// <returns>
		/// 문자열이 컬렉션에서 성공적으로 삭제되면 true, 문자열이 컬렉션에 존재하지 않으면 false를 반환합니다.
		/// </returns>
		public bool Remove(string value)
		{
			int valueIndex = m_keyColl.IndexOf(GetKey(value));
			bool result = (valueIndex >= 0);

			if (result)
			{
				m_valueColl.RemoveAt(valueIndex);
				m_keyColl.RemoveAt(valueIndex);
			}

			return result;
		}

		/// <summary>
		/// <see cref="StringCollection"/>을 반복하는 <see cref="IEnumerator{T}"/>를 반환합니다.
		/// </summary>
		/// <returns>
		/// <see cref="StringCollection"/>에 대한 <see cref="IEnumerator{T}"/>.
		/// </returns>
		public IEnumerator<string> GetEnumerator()
		{
			// Enumerates the original spellings, not the lookup keys.
			return m_valueColl.GetEnumerator();
		}

		/// <summary>
		/// 컬렉션에 대한 액세스가 동기화되는지 여부를 나타내는 값을 가져옵니다.
		/// </summary>
		public bool IsSynchronized
		{
			get { return false; }
		}

		/// <summary>
		/// 컬렉션에 대한 액세스를 동기화하는 데 사용할 수 있는 개체를 가져옵니다.
		/// </summary>
		public object SyncRoot
		{
			get { return m_syncObject; }
		}

		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)m_valueColl).CopyTo(array, index);
		}

		/// <summary>
		/// <see cref="StringCollection"/>을 반복하는 <see cref="IEnumerator"/>를 반환합니다.
		/// </summary>
		/// <returns>
		/// <see cref="StringCollection"/>에 대한 열거자입니다.
		/// </returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_valueColl.GetEnumerator();
		}

		/// <summary>
		/// 컬렉션에서 0부터 시작하는 지정된 인덱스에 있는 문자열을 가져오거나 설정합니다.
		/// </summary>
		/// <returns>지정된 인덱스에 있는 문자열.</returns>
		/// <param name="index">가져오거나 설정할 문자열이 갖는 0부터 시작되는 인덱스입니다.</param>
		public string this[int index]
		{
			get { return m_valueColl[index]; }
			set
			{
				m_valueColl[index] = value;
				// Unlike Add, this does not look for another index holding the same key.
				m_keyColl[index] = GetKey(value);
			}
		}

		#endregion
	}
}
