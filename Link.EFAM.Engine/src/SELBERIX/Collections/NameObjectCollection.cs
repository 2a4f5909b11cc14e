#region Using Directives

using System;
using System.Collections;
using System.Collections.Specialized;
using Link.EFAM.Engine;
using LProf = Link.EFAM.Engine.Properties.Resources;

#endregion

namespace Link.SELBERIX.Collections
{
	/// <summary>
	/// 문자열 키로 연결되는 객체의 컬렉션을 나타냅니다.
	/// </summary>
	/// <exclude />
	public class NameObjectCollection : NameObjectCollectionBase
	{
		/// <summary>
		/// <see cref="NameObjectCollection"/> 클래스의 인스턴스를 초기화합니다.
		/// </summary>
		public NameObjectCollection()
			: base()
		{
		}

		/// <summary>
		/// 지정된 용량을 사용 하 여 <see cref="NameObjectCollection"/> 클래스의 인스턴스를 초기화합니다.
		/// </summary>
		/// <param name="capacity">
		/// <see cref="NameObjectCollection"/>이 포함할 수 있는 초기 요소 수입니다.
		/// </param>
		public NameObjectCollection(int capacity)
			: base(capacity)
		{
		}

		/// <summary>
		/// 지정된 사전의 항목을 포함하는 <see cref="NameObjectCollection"/> 클래스의 인스턴스를 초기화하고
		/// 읽기 전용 지정 여부도 나타냅니다.
		/// </summary>
		/// <param name="dic">
		/// 새로운 <see cref="NameObjectCollection"/>을 초기화하는 데 사용하는 <see cref="IDictionary"/>입니다.
		/// </param>
		/// <param name="readOnly">
		/// <see cref="NameObjectCollection"/>이 수정되지 않음을 지정합니다.
		/// </param>
		public NameObjectCollection(IDictionary dic, bool readOnly)
			: base(dic == null ? 0 : dic.Count)
		{
			if (dic == null)
			{
				throw new ArgumentNullException("dic");
			}

			string key = null;
			foreach (DictionaryEntry entry in dic)
			{
				// Only string keys are copied, and entries with any other key type are dropped
				// silently. Keys compare case-insensitively, so source keys differing only in case
				// become two entries and lookups return the first.
				key = entry.Key as string;
				if (key != null)
				{
					BaseAdd(key, entry.Value);
				}
			}

			// This is set last because BaseAdd on a read-only collection throws
			// NotSupportedException.
			IsReadOnly = readOnly;
		}

		#region Property

		/// <summary>
		/// 지정된 키가 있는 요소를 가져오거나 설정합니다.
		/// </summary>
		/// <param name="name">가져오려는 요소의 키입니다.</param>
		/// <returns>
		/// 지정된 키가 있는 요소</returns>
		/// 
		/// <exception cref="ArgumentNullException"><paramref name="name"/>이 <see langword="null"/>인 경우 발생합니다.</exception>
		public object this[string name]
		{
			get
			{
				if (name == null)
				{
					throw new ArgumentNullException("name");
				}

				// Returns null both for a missing key and for a key stored with a null value.
				return BaseGet(name);
			}
			set
			{
				if (name == null)
				{
					throw new ArgumentNullException("name");
				}

				// Adds the key if it is absent, otherwise overwrites the first matching entry.
				BaseSet(name, value);
			}
		}

		/// <summary>
		/// <see cref="NameObjectCollection"/>에 포함된 모든 키를 가져옵니다.
		/// </summary>
		/// <value><see cref="NameObjectCollection"/>에서 참조하는 키가 포함된 String 배열입니다.</value>
		public string[] Keys
		{
			// BaseGetAllKeys returns a new array, so changing it does not change the collection.
			get { return BaseGetAllKeys(); }
		}

		/// <summary>
		/// <see cref="NameObjectCollection"/>에 포함된 모든 값을 가져옵니다.
		/// </summary>
		public object[] Values
		{
			get { return BaseGetAllValues(); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// <see cref="NameObjectCollection"/>에 항목을 추가합니다.
		/// </summary>
		/// <param name="name">추가하려는 항목의 문자열 키입니다.</param>
		/// <param name="value">추가하려는 요소의 객체입니다.</param>
		/// <exception cref="ArgumentNullException"><paramref name="name"/>이 <see langword="null"/>인 경우 발생합니다.</exception>
		/// <exception cref="ArgumentException"><paramref name="name"/>에 해당하는 값이 이미 있는 경우 발생합니다.</exception>
		/// <remarks><para>이 메서드는 항목의 키 뿐 아니라 값도 지정해야 합니다.</para></remarks>
		public void Add(string name, object value)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			// BaseGet returns null for a key stored with a null value too, so the keys are searched
			// as well, ignoring case as the collection does.
			if (BaseGet(name) != null || Array.Exists(BaseGetAllKeys(), key => string.Equals(key, name, StringComparison.InvariantCultureIgnoreCase)))
			{
				throw new ArgumentException(LProf.Error_AlreadyAddedInCollection, "name");
			}

			BaseAdd(name, value);
		}

		/// <summary>
		/// <see cref="NameObjectCollection"/>에서 모든 항목을 제거합니다.
		/// </summary>
		public void Clear()
		{
			BaseClear();
		}

		/// <summary>
		/// 지정된 키를 사용하여 <see cref="NameObjectCollection"/>에서 항목의 값을 가져옵니다.
		/// </summary>
		/// <param name="name">가져오려는 값의 문자열 키입니다.</param>
		/// <returns>지정된 키에 연결된 항목의 값이 있으면 해당 항목의 값, 지정된 키에 해당하는 항목이 없으면 <see langword="null"/>입니다.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="name"/>이 <see langword="null"/>인 경우 발생합니다.
		/// </exception>
		public object Get(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			return BaseGet(name);
		}

		/// <summary>
		/// <see cref="NameObjectCollection"/>에서 지정된 키가 있는 항목을 제거합니다.
		/// </summary>
		/// <param name="name">제거하려는 항목의 문자열 키입니다. 이 키는 <see langword="null"/>일 수 있습니다.</param>
		/// <remarks>지정된 키가 <see cref="NameObjectCollection"/>에 없는 경우 이 메서드는 아무런 영향을 주지 않습니다.</remarks>
		public void Remove(string name)
		{
			BaseRemove(name);
		}

		/// <summary>
		/// 지정된 키에 있는 항목의 값을 설정합니다.
		/// </summary>
		/// <param name="name"><paramref name="value"/>를 추가하거나 덮어쓸 항목의 문자열 키입니다.</param>
		/// <param name="value">항목의 새 값입니다.</param>
		/// <exception cref="ArgumentNullException"><paramref name="name"/>이 <see langword="null"/>인 경우 발생합니다.</exception>
		/// <remarks><para>이 메서드는 지정된 키를 가진 항목이 있으면 해당 항목의 기존 값을 덮어씁니다.</para>
		/// <para>지정된 키를 가진 항목이 <see cref="NameObjectCollection"/>에 없는 경우 이 메서드는
		/// <see cref="NameObjectCollection"/>에 새 항목을 추가합니다.</para></remarks>
		public void Set(string name, object value)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			BaseSet(name, value);
		}

		#endregion
	}
}
