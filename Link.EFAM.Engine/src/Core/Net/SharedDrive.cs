using System;

namespace Link.Core.Net
{
	/// <summary>
	/// A managed folder that the server shares with the user.
	/// </summary>
	public class SharedDrive : NetworkDrive
	{
		public SharedDrive(String path)
			: base(path)
		{
		}
	}
}
