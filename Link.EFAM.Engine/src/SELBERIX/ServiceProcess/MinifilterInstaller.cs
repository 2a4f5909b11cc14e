#region Using Directives

using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using LProf = Link.EFAM.Engine.Properties.Resources;

#endregion

namespace Link.SELBERIX.ServiceProcess
{
	/// <summary>
	/// Minifilter 드라이버 설치 및 제거 기능을 제공합니다.
	/// </summary>
	/// <exclude />
	public class MinifilterInstaller
	{
		#region Win32 Constants, Structures and Functions

		private const int SC_MANAGER_ALL_ACCESS = 0xF003F;
		private const int SC_MANAGER_CREATE_SERVICE = 0x0002;
		private const int SC_MANAGER_CONNECT = 0x0001;

		private const int SERVICE_ALL_ACCESS = 0xF01FF;

		private const int SERVICE_FILE_SYSTEM_DRIVER = 0x00000002;

		private const int DELETE = 0x10000;

		// Win32 errors
		private const int ERROR_SERVICE_DOES_NOT_EXIST = 1060;
		private const int ERROR_SERVICE_MARKED_FOR_DELETE = 1072;

		/// <summary>
		/// 로컬 컴퓨터의 데이터베이스에 대한 핸들 또는 지정된 컴퓨터에서 사용할 수 있는 서비스 제어 관리자 데이터베이스에 대한 핸들을 엽니다.
		/// </summary>
		/// <param name="lpMachineName">서비스 제어 관리자 데이터베이스에 연결할 컴퓨터의 이름입니다. 이 매개 변수가 <b>NULL</b>인 경우 로컬 컴퓨터가 사용됩니다.</param>
		/// <param name="lpDatabaseName">데이터베이스의 이름 또는 <b>NULL</b>입니다. <b>NULL</b>이면 SERVICES_ACTIVE_DATABASE 데이터베이스가 사용됩니다.</param>
		/// <param name="dwDesiredAccess">서비스 제어 관리자에 대한 액세스 형식입니다.</param>
		[DllImport("Advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		static internal extern IntPtr OpenSCManager([MarshalAs(UnmanagedType.LPWStr)] string lpMachineName, [MarshalAs(UnmanagedType.LPWStr)] string lpDatabaseName, int dwDesiredAccess);

		/// <summary>
		/// 서비스 개체를 만들고 서비스 제어 관리자 데이터베이스에 추가합니다.
		/// </summary>
		/// <param name="hSCManager">SC_MANAGER_CREATE_SERVICE 액세스 권한으로 열린 서비스 제어 관리자 데이터베이스의 핸들입니다.</param>
		/// <param name="lpServiceName">설치할 서비스의 이름입니다.</param>
		/// <param name="lpDisplayName">서비스의 표시 이름입니다.</param>
		/// <param name="dwDesiredAccess">서비스에 대해 요청하는 액세스 형식입니다.</param>
		/// <param name="dwServiceType">서비스 유형입니다.</param>
		/// <param name="dwStartType">서비스의 시작 옵션입니다.</param>
		/// <param name="dwErrorControl">서비스 시작에 실패한 경우의 오류 제어 수준입니다.</param>
		/// <param name="lpBinaryPathName">서비스 바이너리 파일의 전체 경로입니다.</param>
		/// <param name="lpLoadOrderGroup">서비스가 속한 로드 순서 그룹의 이름이거나, 그룹에 속하지 않는 경우 NULL입니다.</param>
		/// <param name="lpdwTagId">로드 순서 그룹 안의 태그 값을 받는 변수의 주소이거나 NULL입니다.</param>
		/// <param name="lpDependencies">
		/// 이 서비스가 시작되기 전에 먼저 시작되어야 하는 서비스 또는 로드 순서 그룹 이름의 배열입니다.
		/// 각 이름은 null로 끝나며 배열은 두 개의 null 문자로 끝납니다.
		/// </param>
		/// <param name="lpServiceStartName">서비스를 실행할 계정의 이름입니다. 드라이버 서비스의 경우 NULL입니다.</param>
		/// <param name="lpPassword">서비스를 실행할 계정의 암호입니다.</param>
		/// <returns>
		/// 성공하면 서비스의 핸들, 호출 실패 시 NULL이 반환됩니다. 자세한 오류 정보를 가져오려면 GetLastError 함수를 사용합니다.
		/// </returns>
		[DllImport("Advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		static internal extern IntPtr CreateService(IntPtr hSCManager, [MarshalAs(UnmanagedType.LPWStr)] string lpServiceName,
			[MarshalAs(UnmanagedType.LPWStr)] string lpDisplayName, int dwDesiredAccess, int dwServiceType,
			int dwStartType, int dwErrorControl, [MarshalAs(UnmanagedType.LPWStr)] string lpBinaryPathName,
			[MarshalAs(UnmanagedType.LPWStr)] string lpLoadOrderGroup, [Out()]IntPtr lpdwTagId,
			[MarshalAs(UnmanagedType.LPWStr)] string lpDependencies, [MarshalAs(UnmanagedType.LPWStr)] string lpServiceStartName,
			[MarshalAs(UnmanagedType.LPWStr)] string lpPassword);

		/// <summary>
		/// 서비스를 엽니다.
		/// </summary>
		/// <param name="hSCManager">
		/// 서비스 제어 관리자 데이터 베이스의 핸들입니다.
		/// OpenSCManager 함수에 의해 반환된 SC_HANDLE 핸들입니다.
		/// </param>
		/// <param name="lpServiceName">
		/// 열 서비스의 이름입니다.
		/// </param>
		/// <param name="dwDesiredAccess">
		/// 서비스에 대해 요청된 액세스 형식입니다.
		/// </param>
		/// <returns>
		/// 함수가 성공하는 경우 지정된 서비스의 핸들이 반환되고 실패하는 경우 NULL이 반환됩니다.
		/// 더 자세한 오류 정보를 얻고자 할 경우 GetLastError 함수를 사용합니다.
		/// </returns>
		[DllImport("Advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		static internal extern IntPtr OpenService(IntPtr hSCManager, [MarshalAs(UnmanagedType.LPWStr)]string lpServiceName, int dwDesiredAccess);

		/// <summary>
		/// 지정된 서비스를 서비스 제어 관리자 데이터베이스에서 삭제하도록 표시합니다.
		/// </summary>
		/// <param name="hService">
		/// DELETE 액세스 권한을 가진 서비스 핸들입니다.
		/// <note>
		/// 이 핸들은 OpenService 또는 CreateService 함수에 의해 리턴됩니다.
		/// 서비스는 서비스에 대한 모든 핸들이 닫힌 후에 실제로 제거됩니다.</note></param>
		/// <returns>
		///  함수가 성공할 경우 TRUE가 리턴되고 실패하는 경우 FALSE가 반환됩니다.
		///  좀 더 자세한 오류 정보를 얻고자 할 경우 GetLastError 함수를 사용합니다.
		/// </returns>
		[DllImport("Advapi32.dll", SetLastError = true)]
		static internal extern bool DeleteService(IntPtr hService);

		/// <summary>
		/// 서비스 오브젝트 핸들을 닫습니다.
		/// </summary>
		/// <param name="hSCObject">
		/// OpenSCManager 함수에 의해 오픈된 SC_HANDLE 핸들 또는
		/// OpenService 함수 또는 CreateService 함수에 의해 생성된 서비스 오브젝트 핸들.
		/// </param>
		/// <returns>함수가 성공하는 경우 True를 반환하고 실패하는 경우 False를 반환합니다.</returns>
		[DllImport("Advapi32.dll", SetLastError = true)]
		static internal extern bool CloseServiceHandle(IntPtr hSCObject);

		#endregion

		#region Fields

		/// <summary>
		/// The manager handle is opened once per instance and closed only by the finalizer, so it
		/// stays open until this object is collected.
		/// </summary>
		private IntPtr m_hSCManager = IntPtr.Zero;
		private string m_serviceName;
		private string m_groupName;
		private int m_altitude;

		#endregion

		#region Constructors

		/// <summary>
		/// <see cref="MinifilterInstaller"/> 클래스의 인스턴스를 초기화합니다.
		/// </summary>
		public MinifilterInstaller()
		{
			// A null machine name and a null database name mean the local active database. Create
			// and connect rights cover CreateService here, while Uninstall asks for DELETE on the
			// service handle itself. On failure this throws with the last Win32 error.
			m_hSCManager = OpenSCManager(null, null, SC_MANAGER_CREATE_SERVICE | SC_MANAGER_CONNECT);

			if (m_hSCManager == IntPtr.Zero)
			{
				throw new Win32Exception();
			}
		}

		/// <summary>
		/// <see cref="MinifilterInstaller"/> 클래스의 인스턴스를 소멸합니다.
		/// </summary>
		~MinifilterInstaller()
		{
			if (m_hSCManager != IntPtr.Zero)
			{
				CloseServiceHandle(m_hSCManager);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// 서비스 이름을 가져오거나 설정합니다.
		/// </summary>
		public string ServiceName
		{
			get { return m_serviceName; }
			set
			{
				if (value == null || value.Trim().Length == 0)
				{
					throw new ArgumentException(LProf.Error_InvalidProperty, "ServiceName");
				}

				m_serviceName = value;
			}
		}

		/// <summary>
		/// 그룹 이름을 나타내는 값을 가져오거나 지정합니다.
		/// </summary>
		public string GroupName
		{
			get { return m_groupName; }
			set { m_groupName = value; }
		}

		/// <summary>
		/// 고도 값을 가져오거나 설정합니다.
		/// </summary>
		public int Altitude
		{
			get { return m_altitude; }
			set
			{
				// Values below 30000 are rejected. The value is later written to the registry as a
				// decimal string, e.g. 30000 becomes "30000".
				if (value < 30000)
				{
					throw new ArgumentException(LProf.Error_InvalidProperty, "Altitude");
				}

				m_altitude = value;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Minifilter 드라이버를 지정된 위치에 설치합니다.
		/// </summary>
		/// <param name="fileName">
		/// Minifilter 드라이버 파일의 전체 경로를 포함하는 문자열입니다.
		/// </param>
		/// <returns>함수가 성공할 경우 <see langword="true"/>, 실패할 경우 <see langword="false"/>를 반환합니다.</returns>
		/// <exception cref="Win32Exception">서비스를 만들 수 없는 경우 발생합니다.</exception>
		public bool Install(string fileName)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}

			if (fileName.Trim().Length == 0)
			{
				throw new ArgumentException(LProf.Argument_WhiteSpaceString, "fileName");
			}

			IntPtr hService = IntPtr.Zero;
			bool result = false;
			try
			{
				// The service name doubles as the display name. The dependency list is double-null
				// terminated and names FltMgr, so the filter manager loads first. No account or
				// password is passed, as for driver services. A null GroupName puts the service in
				// no load order group.
				hService = CreateService(m_hSCManager, m_serviceName, m_serviceName, SERVICE_ALL_ACCESS,
					SERVICE_FILE_SYSTEM_DRIVER, 1, 0x00000001, fileName, m_groupName, IntPtr.Zero,
					"FltMgr\0\0", null, null);

				if (hService == IntPtr.Zero)
				{
					throw new Win32Exception();
				}

				// If DefineInstance returns false or throws, result stays false and the finally
				// block marks the new service for deletion.
				result = DefineInstance();
			}
			finally
			{
				if (result == false)
				{
					DeleteService(hService);
				}

				CloseServiceHandle(hService);
			}

			return result;
		}

		private bool DefineInstance()
		{
			RegistryKey hInstances = null;
			RegistryKey hInstance = null;
			string instancePath = null;
			try
			{
				// For ServiceName "Foo", this writes
				// HKLM\SYSTEM\CurrentControlSet\services\Foo\Instances with DefaultInstance = "Foo
				// Instance". It also writes a subkey "Foo Instance" holding Altitude and Flags =
				// 0.
				string instanceName = m_serviceName + " Instance";
				instancePath = string.Format(@"SYSTEM\CurrentControlSet\services\{0}\Instances", m_serviceName);
				hInstances = Registry.LocalMachine.CreateSubKey(instancePath);

				// A null key yields false, so Install removes the service it just created.
				if (hInstances == null)
				{
					return false;
				}

				hInstances.SetValue("DefaultInstance", instanceName, RegistryValueKind.String);
				hInstance = hInstances.CreateSubKey(instanceName);

				if (hInstance == null)
				{
					return false;
				}

				hInstance.SetValue("Altitude", m_altitude.ToString(), RegistryValueKind.String);
				hInstance.SetValue("Flags", 0, RegistryValueKind.DWord);
			}
			finally
			{
				if (hInstances != null)
				{
					hInstances.Close();
				}

				if (hInstance != null)
				{
					hInstance.Close();
				}
			}

			return true;
		}

		/// <summary>
		/// Minifilter 드라이버를 제거합니다.
		/// </summary>
		/// <exception cref="Win32Exception">Minifilter 드라이버를 제거할 수 없는 경우 발생합니다.</exception>
		public void Uninstall()
		{
			IntPtr hService = IntPtr.Zero;
			try
			{
				// Only DELETE access is requested, which is what DeleteService needs.
				hService = OpenService(m_hSCManager, m_serviceName, DELETE);

				if (hService == IntPtr.Zero)
				{
					int lastError = Marshal.GetLastWin32Error();
					// A service that does not exist counts as already uninstalled and the method
					// returns quietly. Other errors propagate.
					if (lastError != ERROR_SERVICE_DOES_NOT_EXIST)
					{
						throw new Win32Exception(lastError);
					}

					return;
				}

				if (DeleteService(hService) == false)
				{
					int lastError = Marshal.GetLastWin32Error();
					// A service already marked for deletion is treated as success. The entry
					// disappears only after every open handle to it is closed.
					if (lastError != ERROR_SERVICE_MARKED_FOR_DELETE)
					{
						throw new Win32Exception(lastError);
					}
				}
			}
			finally
			{
				if (hService != IntPtr.Zero)
				{
					CloseServiceHandle(hService);
				}
			}
		}

		#endregion
	}
}
