#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using Link.SELBERIX.Collections;
using Link.EFAM.Engine;
using LProf = Link.EFAM.Engine.Properties.Resources;

#endregion

namespace Link.SELBERIX.Win32
{
	/// <summary>
	/// 윈도우 사용을 위한 도우미 메서드를 제공합니다.
	/// </summary>
	/// <exclude />
	public static class WindowsUtility
	{
		#region Win32 Constants, Structures and Functions

		private const string REGKEY_RUN = @"Software\Microsoft\Windows\CurrentVersion\Run";
		/// <summary>
		/// Major version 6 or higher means Vista onward. It decides which redirector device prefix
		/// network image paths carry.
		/// </summary>
		private static bool m_isVistaOrLater = Environment.OSVersion.Version.Major >= 6;
		private const string DEVICENAME_MUP = @"\Device\Mup";
		private const string DEVICENAME_LANMAN = @"\Device\LanmanRedirector";

		/// <summary>
		/// 지정된 프로세스의 실행 파일 이름을 검색합니다.
		/// </summary>
		/// <param name="hProcess">프로세스에 대한 핸들입니다. 핸들은 PROCESS_QUERY_INFORMATION 또는 PROCESS_QUERY_LIMITED_INFORMATION 액세스 권한을 가져야 합니다.</param>
		/// <param name="lpImageFileName">파일 경로를 받는 버퍼입니다. 이 경로는 드라이브 문자 대신 장치 이름을 사용하는 형식입니다.</param>
		/// <param name="nSize">lpImageFileName 버퍼의 크기(문자 기준)입니다.</param>
		/// <returns>
		/// 함수가 성공하면 반환되는 문자열의 길이입니다. 그렇지 않으면 0입니다.
		/// GetLastError를 사용하여 자세한 오류 내용을 확인할 수 있습니다.
		/// </returns>
		[DllImport("Psapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		static internal extern int GetProcessImageFileName(IntPtr hProcess, [Out]StringBuilder lpImageFileName, int nSize);

		/// <summary>
		/// 입력된 경로에 있는 드라이브의 볼륨 마운팅 포인트를 검색합니다.
		/// </summary>
		/// <param name="lpszFileName">볼륨의 마운팅 포인트를 검색할 입력 경로 문자열입니다.</param>
		/// <param name="lpszVolumePathName">마운팅 포인트를 받는 문자열 버퍼입니다.</param>
		/// <param name="cchBufferLength">마운트 포인트 문자열 버퍼의 길이입니다.</param>
		/// <returns>함수가 성공한 경우 0이 아닌값이고, 실패한 경우 0입니다.</returns>
		[DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern bool GetVolumePathName([MarshalAs(UnmanagedType.LPWStr)]string lpszFileName, [Out]StringBuilder lpszVolumePathName, int cchBufferLength);

		/// <summary>
		/// DOS 디바이스 명에 대응하는 장치 이름을 검색합니다.
		/// </summary>
		/// <param name="lpDeviceName">DOS 디바이스 명입니다.</param>
		/// <param name="lpTargetPath">장치 이름을 받는 버퍼입니다.</param>
		/// <param name="ucchMax">장치 이름을 받는 버퍼의 제한된 최대 길이</param>
		/// <returns>성공하면 버퍼에 저장된 문자 수이고 그렇지 않으면 0입니다.</returns>
		[DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern int QueryDosDevice([MarshalAs(UnmanagedType.LPWStr)]string lpDeviceName, [Out]StringBuilder lpTargetPath, int ucchMax);
		#endregion

		#region Public Methods

		/// <summary>
		/// 시스템 시작(Startup) 시점에 프로그램을 시작하도록 등록합니다.
		/// 이 메서드는 윈도우 시스템(Registry)에 등록하는 방식입니다.
		/// 현재 사용자 계정에 대한 등록인 경우에만 가능합니다. ( <c>HKEY_LOCAL_MACHINE</c>은 수정할 수 없습니다.)
		/// 이 정책은 설정 시스템 관리자 정책(GroupPolicies) 또는 제한된 계정(UAC)에 대한 접근 권한에 영향을 받습니다.
		/// </summary>
		/// <param name="appName">시작 프로그램의 이름입니다.</param>
		/// <param name="command">시작 명령 경로 및 인수를 설정합니다.</param>
		/// <exception cref="ArgumentNullException">appName이나 command가 null인 경우 발생합니다.</exception>
		/// <exception cref="ArgumentException">appName이 비어 있는 경우 발생합니다.</exception>
		public static void AddStartupProgram(string appName, string command)
		{
			if (appName == null)
			{
				throw new ArgumentNullException("appName");
			}

			if (appName.Trim().Length == 0)
			{
				throw new ArgumentException(LProf.Argument_EmptyString, "appName");
			}

			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			RegistryKey key = null;
			try
			{
				// This is the per-user Run key, whose values run at that user's logon. An existing
				// value with the same name is overwritten. If the key cannot be opened, nothing is
				// written and no error is raised.
				key = Registry.CurrentUser.OpenSubKey(REGKEY_RUN, true);

				if (key != null)
				{
					key.SetValue(appName, command, RegistryValueKind.String);
				}
			}
			finally
			{
				if (key != null)
				{
					key.Close();
				}
			}
		}

		/// <summary>
		/// 시스템 시작(Startup) 시점에 프로그램을 시작하는 등록을 제거합니다.
		/// 이 메서드는 윈도우 시스템(Registry)에 등록을 제거하는 방식입니다.
		/// 현재 사용자 계정에 대한 등록인 경우에만 가능합니다. ( <c>HKEY_LOCAL_MACHINE</c>은 수정할 수 없습니다.)
		/// 이 정책은 설정 시스템 관리자 정책(GroupPolicies) 또는 제한된 계정(UAC)에 대한 접근 권한에 영향을 받습니다.
		/// </summary>
		/// <param name="appName">시작 프로그램의 이름입니다.</param>
		/// <exception cref="ArgumentNullException">appName이 null인 경우 발생합니다.</exception>
		/// <exception cref="ArgumentException">appName이 빈 문자열인 경우 발생합니다.</exception>
		public static void RemoveStartupProgram(string appName)
		{
			if (appName == null)
			{
				throw new ArgumentNullException("appName");
			}

			if (appName.Trim().Length == 0)
			{
				throw new ArgumentException(LProf.Argument_WhiteSpaceString, "appName");
			}

			RegistryKey key = null;
			try
			{
				key = Registry.CurrentUser.OpenSubKey(REGKEY_RUN, true);
				if (key != null)
				{
					try
					{
						// DeleteValue throws ArgumentException when the value is absent. It is
						// swallowed, so removing an unregistered program is a no-op.
						key.DeleteValue(appName);
					}
					catch (ArgumentException)
					{
					}
				}
			}
			finally
			{
				if (key != null)
				{
					key.Close();
				}
			}
		}

		/// <summary>
		/// 사용자 로그온 시점에 프로그램을 시작하는 작업을 작업 스케줄러에 등록합니다.
		/// 작업 스케줄러에 작업하기 위해서는 관리자 권한이 필요합니다.
		/// </summary>
		/// <param name="taskName">작업 스케줄러의 작업 목록에 추가될 작업 이름입니다.</param>
		/// <param name="taskRun">실행될 내용으로 실행 파일 경로과 실행 인수를 포함합니다.</param>
		/// <exception cref="ArgumentNullException">taskName나 taskRun이 null인 경우 발생합니다.</exception>
		/// <exception cref="ArgumentException">taskName이나 taskRun이 빈 문자열인 경우 발생합니다.</exception>
		public static void AddTaskToScheduler(string taskName, string taskRun)
		{
			if (taskName == null)
			{
				throw new ArgumentNullException("taskName");
			}

			if (taskName.Trim().Length == 0)
			{
				throw new ArgumentException(LProf.Argument_WhiteSpaceString, "taskName");
			}

			if (taskRun == null)
			{
				throw new ArgumentNullException("taskRun");
			}

			if (taskRun.Trim().Length == 0)
			{
				throw new ArgumentException(LProf.Argument_WhiteSpaceString, "taskRun");
			}

			using (Process proc = new Process())
			{
				proc.StartInfo.FileName = "schtasks";
				// /sc ONLOGON runs the task at each logon, and /rl HIGHEST runs it with the
				// highest privileges available. Both values are quoted so names with spaces stay
				// one argument.
				proc.StartInfo.Arguments = string.Format("/create /tn {0} /tr {1} /sc ONLOGON /rl HIGHEST", QuoteArgument(taskName), QuoteArgument(taskRun));
				proc.StartInfo.UseShellExecute = true;
				proc.StartInfo.CreateNoWindow = true;
				proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				// Start does not wait, and schtasks' exit code and output are never read, so a
				// failed creation goes unreported. Disposing the Process releases only this
				// object, not the started process.
				proc.Start();
			}
		}

		/// <summary>
		/// 작업 스케줄러에서 작업을 제거합니다.
		/// 작업 스케줄러에 작업하기 위해서는 관리자 권한이 필요합니다.
		/// </summary>
		/// <param name="taskName">작업 스케줄러에서 삭제할 작업의 이름입니다.</param>
		/// <exception cref="ArgumentNullException">taskName이 null인 경우 발생합니다.</exception>
		/// <exception cref="ArgumentException">taskName이 빈 문자열인 경우 발생합니다.</exception>
		public static void RemoveTaskFromScheduler(string taskName)
		{
			if (taskName == null)
			{
				throw new ArgumentNullException("taskName");
			}

			if (taskName.Trim().Length == 0)
			{
				throw new ArgumentException(LProf.Argument_WhiteSpaceString, "taskName");
			}

			using (Process proc = new Process())
			{
				proc.StartInfo.FileName = "schtasks";
				proc.StartInfo.Arguments = string.Format("/delete /tn {0} /f", QuoteArgument(taskName));
				proc.StartInfo.UseShellExecute = true;
				proc.StartInfo.CreateNoWindow = true;
				proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				proc.Start();
			}
		}

		/// <summary>
		/// 사용하지 않는 드라이브 문자 목록 컬렉션을 구성합니다.
		/// </summary>
		/// <returns>사용하지 않는 드라이브 문자 문자열 컬렉션을 반환합니다.</returns>
		public static StringCollection GetUsableDriveNames()
		{
			StringCollection collection = new StringCollection();

			// Yields Z: down to D:, so A:, B: and C: are never offered. The result is ordered from
			// Z downward.
			for (char ch = 'Z'; ch > 'C'; ch--)
			{
				collection.Add(ch + ":");
			}

			foreach (string driveName in Environment.GetLogicalDrives())
			{
				// GetLogicalDrives returns roots like "C:\", and trimming the backslash gives "C:"
				// to match. Removal is case-insensitive.
				collection.Remove(driveName.TrimEnd('\\'));
			}

			return collection;
		}

		/// <summary>
		/// 프로세스 핸들을 사용하여 실행 파일의 일반 파일 경로를 검색합니다.
		/// 장치 이름 형식의 경로를 드라이브 문자 또는 네트워크 경로로 변환합니다.
		/// </summary>
		/// <param name="processHandle">
		/// 프로세스 핸들입니다. 핸들은 PROCESS_QUERY_INFORMATION 또는 PROCESS_QUERY_LIMITED_INFORMATION
		/// 접근 권한을 가져야합니다.
		/// </param>
		/// <returns>프로세스의 실행 파일 경로를 반환합니다.</returns>
		public static string GetExecutablePath(IntPtr processHandle)
		{
			StringBuilder stringBuilder = new StringBuilder();
			string path = null;
			// One 1024-character buffer is reused by every call, and each call overwrites its
			// contents.
			int bufferSize = 1024;
			stringBuilder.Capacity = bufferSize;

			string ntPath = null;
			int result = 0;
			result = GetProcessImageFileName(processHandle, stringBuilder, bufferSize);

			if (result == 0)
			{
				throw new Win32Exception();
			}

			ntPath = stringBuilder.ToString();
			string deviceName = m_isVistaOrLater ? DEVICENAME_MUP : DEVICENAME_LANMAN;
			// For a network image path, "\Device\Mup\srv\share\a.exe" becomes "\\srv\share\a.exe":
			// the device prefix is replaced by one backslash.
			if (ntPath.StartsWith(deviceName))
			{
				path = ntPath.Replace(deviceName, @"\");
			}
			else
			{
				string volumeName = null;
				string dosName = null;

				// QueryDosDevice maps each drive, e.g. "C:", to its device name, such as
				// "\Device\HarddiskVolume2". The drive whose device name begins the image path
				// replaces it there; a path on no lettered drive is returned as it is.
				path = ntPath;
				foreach (string driveName in Environment.GetLogicalDrives())
				{
					volumeName = driveName.Substring(0, 2);
					result = QueryDosDevice(volumeName, stringBuilder, bufferSize);

					if (result == 0)
					{
						throw new Win32Exception();
					}

					dosName = stringBuilder.ToString();
					if (ntPath.StartsWith(dosName + @"\", StringComparison.OrdinalIgnoreCase))
					{
						path = volumeName + ntPath.Substring(dosName.Length);
						break;
					}
				}
			}

			return path;
		}

		#endregion

		#region Private Methods

		private static string QuoteArgument(string value)
		{
			// Embedded quotes become \" and a trailing backslash is doubled so it does not escape
			// the closing quote. C:\dir\ becomes "C:\dir\\", and a"b becomes "a\"b".
			string escaped = value.Replace("\"", "\\\"");
			if (escaped.EndsWith("\\"))
			{
				escaped += "\\";
			}

			return "\"" + escaped + "\"";
		}

		#endregion
	}
}
