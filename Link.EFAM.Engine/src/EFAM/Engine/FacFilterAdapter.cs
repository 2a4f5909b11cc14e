/*
 * Connects the file-access filter to the policy engine: it answers permission queries for a
 * process and path, tracks running processes, and reports file actions to the agent web service.
 * GetPermissions looks up a directory's rights in the shared PermissionCache and fills the cache
 * from AccessManager on a miss. It then adjusts a per-call clone for files the process created
 * itself, for the optional behavior and for fixed directories. WriteLog updates directory rules
 * and clears that cache when rules change, keeps each process's created-file list current, and
 * sends the action to the web service unless the behavior vetoes it. OnWorkersStarted and
 * OnProcessCreated register processes with the shared ProcessInfoManager, and OnWorkersExited
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using log4net;

using Link.Core.IO;
using Link.SELBERIX.Win32;
using Link.EFAM.Common;
using Link.EFAM.Core;
using Link.EFAM.Engine.Caching;
using Link.EFAM.Engine.InternalServices;
using Link.EFAM.Security;

namespace Link.EFAM.Engine
{
	public class FacFilterAdapter : IFacFilterAdapter
	{
		/// <summary>
		/// Supplies the server URL for the web-service proxy and the user id sent with every log
		/// entry.
		/// </summary>
		private Credential m_credential;
		private EFAMAgentWebService m_webService;
		private ProcessInfoManager m_infoManager;
		/// <summary>
		/// Optional hook; when null, GetPermissions and WriteLog skip their behavior steps.
		/// </summary>
		private IAccessControlBehavior m_behavior;
		/// <summary>
		/// Local IP address, read once at construction and sent with each log entry.
		/// </summary>
		private string m_ipAddr;

		public IAccessControlBehavior Behavior
		{
			get
			{
				return m_behavior;
			}
			set
			{
				m_behavior = value;
			}
		}

		/// <summary>
		/// Raised by OnWorkersExited after all tracked process info has been cleared.
		/// </summary>
		public event EventHandler WorkersExited;

		/// <summary>
		/// Raised by OnWorkersStarted after every running process has been offered to the manager.
		/// </summary>
		public event EventHandler WorkersStarted;

		/// <summary>
		/// Fails fast on a null credential, since the proxy and every log call depend on it.
		/// </summary>
		internal FacFilterAdapter( Credential credential )
		{
			if ( credential == null )
				throw new ArgumentNullException( "credential" );

			m_credential = credential;
			m_webService = WSClientProxyFactory.CreateAgentWSClientProxy( credential.ServerUrl );
			m_infoManager = ProcessInfoManager.GetProcessInfoManager();
			m_ipAddr = NetworkUtility.GetIPAddress();
		}

		/// <summary>
		/// Maps a FileAction to the verb sent to the web service; file and directory variants share
		/// one verb, so CreateDirectory gives "CREATE", and any action not listed gives an empty
		/// string.
		/// </summary>
		private string GetActionString( FileAction action )
		{
			string actionString = string.Empty;

			switch ( action )
			{
				case FileAction.Open:
					actionString = "OPEN";
					break;
	
				case FileAction.Modify:
					actionString = "MODIFY";
					break;
	
				case FileAction.Create:
				case FileAction.CreateDirectory:
					actionString = "CREATE";
					break;
	
				case FileAction.Delete:
				case FileAction.DeleteDirectory:
					actionString = "DELETE";
					break;
	
				case FileAction.Move:
				case FileAction.MoveDirectory:
					actionString = "MOVE";
					break;
	
				case FileAction.Rename:
				case FileAction.RenameDirectory:
					actionString = "RENAME";
					break;
	
				case FileAction.Copy:
					actionString = "COPY";
					break;
			}

			return actionString;
		}

		/// <summary>
		/// Returns a process's effective rights on a path, keyed by directory: a directory path is
		/// used as is after trimming, and a file path is reduced to its parent. Errors are logged
		/// and turn into a fresh default FileAccessRights rather than an exception.
		/// </summary>
		public FileAccessRights GetPermissions( int processId, string path, bool isDir )
		{
			if ( path == null )
				throw new ArgumentNullException( "path" );

			AccessManager accessManager = AccessManager.GetManager();
			PermissionCache permCache = PermissionCache.GetPermissionCache();
			ProcessInfo processInfo = m_infoManager.Get( processId );
			FileAccessRights permission = null;
			string dirPath = null;

			try
			{
				Trace.WriteLine( "[EFAM.dirPath] dirPath # return isDir :" + isDir + " path: " + path.TrimEnd( m_trimChars ) );

				// Trailing spaces and separators are trimmed so that variants of one directory
				// share a cache entry, e.g. "C:\Data\ " becomes "C:\Data".
				dirPath = isDir ? path.TrimEnd( m_trimChars ) : NtPath.GetDirectoryName( path );
				// Cached rights depend only on the directory and are shared by every process.
				permission = permCache[ dirPath ];
				if ( permission == null )
				{
					FileIOPermissionAccess dirPermission = accessManager.GetFileIOPermission( dirPath );
					permission = new FileAccessRights();
					// Each right needs every bit of its mask, so a composite mask such as
					// DeleteAll counts only when all of its flags are granted.
					permission.AllowRead = ( dirPermission & FileIOPermissionAccess.Read ) == FileIOPermissionAccess.Read;
					permission.AllowWrite = ( dirPermission & FileIOPermissionAccess.Write ) == FileIOPermissionAccess.Write;
					permission.AllowCopyFiles = ( dirPermission & FileIOPermissionAccess.CopyFiles ) == FileIOPermissionAccess.CopyFiles;
					permission.AllowListDirectory = ( dirPermission & FileIOPermissionAccess.ListDirectory ) == FileIOPermissionAccess.ListDirectory;
					permission.AllowCreateDirectories = ( dirPermission & FileIOPermissionAccess.CreateDirectories ) == FileIOPermissionAccess.CreateDirectories;
					permission.AllowDelete = ( dirPermission & FileIOPermissionAccess.DeleteAll ) == FileIOPermissionAccess.DeleteAll;
					permission.AllowRename = ( dirPermission & FileIOPermissionAccess.RenameAll ) == FileIOPermissionAccess.RenameAll;
					permission.AllowMove = ( dirPermission & FileIOPermissionAccess.MoveAll ) == FileIOPermissionAccess.MoveAll;                    
					permCache[ dirPath ] = permission;
				}

				// An untracked process gets default rights, though the cache has already been
				// filled for the directory.
				if ( processInfo == null )
					return new FileAccessRights();

				// The steps below change only this call's copy, never the rights in the cache.
				permission = permission.Clone();

				// Outside Explorer and Acrobat Reader, a process may delete or rename a file it
				// created itself; the lower-cased path matches how WriteLog stores created files.
				if ( processInfo.Kind != ProcessKind.Explorer && processInfo.Kind != ProcessKind.AcrobatReader &&
					! isDir && processInfo.CreatedFiles.Contains( path.ToLower() ) )
				{
					// Granted on this call's copy, so the widened rights reach no other caller.
					permission.AllowDelete = true;
					permission.AllowRename = true;

				}

				// The behavior may change the per-call copy before the fixed-directory limits
				// apply.
				if ( m_behavior != null )
					m_behavior.OnGetPermissions( permission, processInfo, path, isDir );

				// Applied after the behavior, so no behavior can re-grant delete, rename or move
				// on a fixed directory.
				if ( isDir && accessManager.IsFixedDirectory( dirPath ) )
				{
					permission.AllowDelete = false;
					permission.AllowRename = false;
					permission.AllowMove = false;
				}

				if ( m_tracing.Enabled )
					Trace.WriteLine( "[EFAM.Trace] GetPermissions() # return permissions. " + processInfo.FileName + "; " + dirPath + "; " + permission );
					

				return permission;
			}
			catch ( Exception e )
			{
				string message = string.Format( "FacFilterAdapter.GetPermissions() - {0}, {1}\n{2}", processInfo, path, e );
				if ( m_logger.IsErrorEnabled ) m_logger.Error( message );
				if ( m_tracing.Enabled ) Trace.WriteLine( "[EFAM.Error] " + message );

				return new FileAccessRights();
			}
		}

		/// <summary>
		/// Returns Unknown when the manager has no info for the id.
		/// </summary>
		public ProcessKind GetProcessKind( int processId )
		{
			ProcessInfo processInfo;


			processInfo = m_infoManager.Get( processId );
			if ( processInfo == null )
				return ProcessKind.Unknown;

			return processInfo.Kind;
		}

		/// <summary>
		/// Registers a new process and reports its kind back through the event args; any failure is
		/// ignored and leaves e.Kind unchanged.
		/// </summary>
		public void OnProcessCreated( ProcessCreatedEventArgs e )
		{
			ProcessInfo processInfo = null;

			try
			{
				processInfo = m_infoManager.Create( e.ProcessId );
				e.Kind = processInfo.Kind;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Drops all tracked process info before notifying subscribers, so handlers already see an
		/// empty manager.
		/// </summary>
		public void OnWorkersExited()
		{
			m_infoManager.Clear();

			if ( WorkersExited != null )
				WorkersExited( this, EventArgs.Empty );
		}

		public void OnWorkersStarted()
		{
			if ( m_tracing.Enabled )
				Trace.WriteLine( "[EFAM] All processes running on the local computer..." );
			// Each Process from GetProcesses is closed in finally, releasing its handle whether or
			// not registration fails; a failure for one process does not stop the loop.
			foreach ( Process process in Process.GetProcesses() )
			{
				try
				{
					m_infoManager.Create( process.Id );
				}
				catch
				{
				}
				finally
				{
					
					process.Close();
				}
			}

			if ( WorkersStarted != null )
				WorkersStarted( this, EventArgs.Empty );
		}


		/// <summary>
		/// Applies a file action's side effects on policy and process state, then reports the
		/// action to the web service. path must be non-null and not whitespace; newPath must be
		/// non-null but may be empty.
		/// </summary>
		public void WriteLog( int processId, string path, string newPath, FileAction action )
		{
			if ( path == null )
				throw new ArgumentNullException( "path" );
			
			if ( path.Trim().Length == 0 )
				throw new ArgumentException( Properties.Resources.Argument_WhiteSpaceString, "path" );

			if ( newPath == null )
				throw new ArgumentNullException( "newPath" );

			ProcessInfo processInfo = m_infoManager.Get( processId );
			switch ( action )
			{
				// For a directory rename, newPath holds only the new name and is joined to the
				// parent of path; MoveDirectory passes newPath as given.
				case FileAction.RenameDirectory:
					{
					// #01 - 이름 변경 정책이 동작해야 할 경우 동작
					string newDirPath = Path.Combine( NtPath.GetDirectoryName( path ), newPath ); 
					if ( AccessManager.GetManager().Rename( path, newDirPath ) )
						PermissionCache.GetPermissionCache().Clear();
					// #02 - 이동시 정책을 체크할 수 있도록 이동경로를 기록
					AccessManager.GetManager().OnDirectoryMoved( newDirPath, path );
					}
					break;

				case FileAction.DeleteDirectory:
					// 경로 삭제시 정책을 삭제
					if ( AccessManager.GetManager().DeleteRules( path ) )
						PermissionCache.GetPermissionCache().Clear();

					break;

				case FileAction.MoveDirectory:
					// 경로 이동시 정책 이동
					if ( AccessManager.GetManager().OnDirectoryMoved( newPath, path ) )
						PermissionCache.GetPermissionCache().Clear();
					break;
			}

			// Without process info, created-file tracking and the behavior veto are skipped, but
			// the action is still sent to the web service.
			if ( processInfo != null )
			{
				if ( processInfo.Kind != ProcessKind.Explorer && processInfo.Kind != ProcessKind.AcrobatReader )
				{
					ProcessInfo.CreatedFileCollection createdFiles = processInfo.CreatedFiles;

					switch ( action )
					{
						case FileAction.Create:
							// Stored lower-cased so that GetPermissions can match the path and
							// grant delete and rename on it.
							createdFiles.Add( path.ToLower() );
							break;

						case FileAction.Delete:
							createdFiles.Remove( path.ToLower() );
							break;

						case FileAction.Rename:
							{
								int i;

								// A rename of a tracked file moves the entry: the new name is
								// joined to the old parent and added, then the old entry is
								// removed by its index.
								i = createdFiles.IndexOf( path.ToLower() );
								if ( i != -1 )
								{
									string dirPath = NtPath.GetDirectoryName( path.ToLower() );

									createdFiles.Add( Path.Combine( dirPath, newPath.ToLower() ) );
									createdFiles.RemoveAt( i );
								}
							}
							break;
					}
				}


				if ( m_behavior != null )
				{
					// A false return from the behavior suppresses the web-service report.
					if ( ! m_behavior.OnWriteLog( processInfo, path, newPath, action ) )
						return;
				}
			}

			// Failures of the web-service call are logged and swallowed and never reach the
			// caller.
			try
			{
				m_webService.WriteLog( m_credential.UserId, path, newPath, GetActionString( action ), m_ipAddr );
			}
			catch ( Exception e )
			{
				string message = null;

				// Two-path actions log both source and target; all others log only path.
				switch ( action )
				{
					case FileAction.Delete:
					case FileAction.Move:
					case FileAction.Rename:
					case FileAction.Copy:
					case FileAction.MoveDirectory:
					case FileAction.RenameDirectory:
						message = string.Format( "FacFilterAdapter.WriteLog() - {0}, {1}: {2} => {3}\n{4}", processInfo, action, path, newPath, e );
						break;

					default:
						message = string.Format( "FacFilterAdapter.WriteLog() - {0}, {1}: {2}\n{3}", processInfo, action, path, e );
						break;
				}

				if ( m_logger.IsErrorEnabled ) m_logger.Error( message );
				if ( m_tracing.Enabled ) Trace.WriteLine( "[EFAM.Error] " + message );
			}
		}

		/// <summary>
		/// Shared switch named traceSwitch in configuration; when it is off, every trace line here
		/// is skipped.
		/// </summary>
		private static BooleanSwitch m_tracing = new BooleanSwitch( "traceSwitch", "Engine Module" );
		private ILog m_logger = LogManager.GetLogger( typeof( FacFilterAdapter ) );
        
		/// <summary>
		/// Trailing characters that GetPermissions strips from directory paths.
		/// </summary>
		private char[] m_trimChars = new char[] { ' ', Path.DirectorySeparatorChar };
	}
}
