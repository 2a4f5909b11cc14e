using System;
using System.Collections.Generic;

using Link.EFAM.Common;

namespace Link.EFAM.Engine
{
	/// <summary>
	/// The agent's hook into access control: told of activation, may change the rights given to a
	/// process, and decides whether an action is reported to the server.
	/// </summary>
	public interface IAccessControlBehavior
	{
		void OnActivate( List<String> shareNames );

		void OnGetPermissions( FileAccessRights permission, ProcessInfo processInfo, String path, Boolean isDir );

		/// <summary>
		/// Returns false to keep the action from being reported to the server.
		/// </summary>
		Boolean OnWriteLog( ProcessInfo processInfo, String path, String newPath, FileAction action );
	}
}
