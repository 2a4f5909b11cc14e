/*
 * Base class for network shares: the share name is fixed when the object is made, while the drive
 * name, the fixed-name flag, the volume label, the user name and the password can be set later.
 * SharedDrive passes its path up as the share name. Until they are set, the other properties are
 * null or false, and they are stored without any checks.
 */
using System;

namespace Link.Core.Net
{
	/// <summary>
	/// A network share and how it is mapped to a drive: drive name, label and the login to use.
	/// </summary>
	public abstract class NetworkDrive
	{
		private String m_shareName;
		private String m_driveName;
		private Boolean m_isFixedDriveName;
		private String m_volumeLabel;
		private String m_userName;
		private String m_password;

		protected NetworkDrive(String shareName)
		{
			// A null share name is rejected, so ShareName is never null; an empty string still
			// passes.
			if (shareName == null)
			{
				throw new ArgumentNullException("shareName");
			}

			m_shareName = shareName;
		}

		public String ShareName
		{
			get
			{
				return m_shareName;
			}
		}

		public String DriveName
		{
			get
			{
				return m_driveName;
			}
			set
			{
				m_driveName = value;
			}
		}

		public Boolean IsFixedDriveName
		{
			get
			{
				return m_isFixedDriveName;
			}
			set
			{
				m_isFixedDriveName = value;
			}
		}

		public String VolumeLabel
		{
			get
			{
				return m_volumeLabel;
			}
			set
			{
				m_volumeLabel = value;
			}
		}

		public String UserName
		{
			get
			{
				return m_userName;
			}
			set
			{
				m_userName = value;
			}
		}

		/// <summary>
		/// The password is kept as given; this class does not encrypt it.
		/// </summary>
		public String Password
		{
			get
			{
				return m_password;
			}
			set
			{
				m_password = value;
			}
		}
	}
}
