#region Using Directives

using System;

#endregion

namespace Link.SELBERIX.Caching
{
	/// <summary>
	/// 캐시에 저장되는 항목을 나타냅니다.
	/// </summary>
	/// <exclude />
	public interface ICacheEntry
	{
		/// <summary>
		/// 캐시 항목의 키를 가져옵니다.
		/// </summary>
		string Key
		{
			get;
		}

		/// <summary>
		/// 캐시 항목이 만료되는 시각을 가져옵니다.
		/// </summary>
		DateTime ExpireDate
		{
			get;
		}
	}
}
