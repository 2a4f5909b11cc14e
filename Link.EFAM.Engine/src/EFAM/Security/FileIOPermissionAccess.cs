using System;

namespace Link.EFAM.Security
{
	/// <summary>
	/// The access a folder's rules grant; each value matches the FileSystemRights flag of the
	/// same bit.
	/// </summary>
	[Flags]
	public enum FileIOPermissionAccess
	{
		NoAccess = 0,
		Read = 0x01,
		Write = 0x02,
		CopyFiles = 0x04,
		ListDirectory = 0x08,
		CreateDirectories = 0x10,
		DeleteAll = 0x20,
		RenameAll = 0x40,
		MoveAll = 0x80
	}
}
