using System;

namespace Link.EFAM.Security.AccessControl
{
	/// <summary>
	/// The rights of an access rule; each flag has the bit of its FileIOPermissionAccess twin.
	/// </summary>
	[Flags]
	public enum FileSystemRights
	{
		Read = 0x01,
		Write = 0x02,
		Copy = 0x04,
		ListDirectory = 0x08,
		CreateDirectories = 0x10,
		Delete = 0x20,
		Rename = 0x40,
		Move = 0x80
	}
}
