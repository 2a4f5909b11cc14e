/*
 * Walks the network adapters and returns "IPv4 (MAC)" for the first one that is up and has an IPv4
 * unicast address. The public method calls both private helpers for each such adapter, and returns
 * an empty string when no adapter qualifies.
 */
#region Using Directives

using System.Net.Sockets;
using System.Net.NetworkInformation;

#endregion

namespace Link.EFAM.Engine
{
	/// <summary>
	/// 네트워크 사용을 위한 도우미 기능을 제공합니다.
	/// </summary>
	internal static class NetworkUtility
	{
		#region Public Static Methods

		/// <summary>
		/// 현재 사용되고 있는 IP 주소 문자열을 가져옵니다.
		/// </summary>
		/// <returns>IP 주소 문자열</returns>
		public static string GetIPAddress()
		{
			string ipAddress = null;
			string macAddress = null;
			foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (adapter.OperationalStatus == OperationalStatus.Up)
				{
					ipAddress = GetIPAddress(adapter);
					macAddress = GetMACAddress(adapter);

					// An adapter that is up but has no IPv4 address gives "", so the loop moves on
					// to the next adapter.
					if (ipAddress.Length != 0)
					{
						return ipAddress + " (" + macAddress + ")";
					}
				}
			}

			return "";
		}

		#endregion

		#region Private Static Methods

		private static string GetIPAddress(NetworkInterface adapter)
		{
			IPInterfaceProperties properties = adapter.GetIPProperties();

			// These checks return "" rather than null, because the caller reads Length.
			if (!adapter.Supports(NetworkInterfaceComponent.IPv4))
			{
				return "";
			}

			if (properties.GetIPv4Properties() == null)
			{
				return "";
			}

			foreach (UnicastIPAddressInformation uniCast in properties.UnicastAddresses)
			{
				// Only the first IPv4 address is used, and IPv6 entries are skipped.
				if (uniCast.Address.AddressFamily == AddressFamily.InterNetwork)
				{
					return uniCast.Address.ToString();
				}
			}

			return "";
		}

		private static string GetMACAddress(NetworkInterface adapter)
		{
			string macAddress = string.Empty;

			byte[] macBytes = null;
			int macBytesLastIndex = 0;

			macBytes = adapter.GetPhysicalAddress().GetAddressBytes();
			macBytesLastIndex = macBytes.Length - 1;

			for (int i = 0; i < macBytes.Length; i++)
			{
				// Each byte becomes two uppercase hex digits, with hyphens only between bytes, so
				// six bytes give 17 characters. An empty physical address yields "".
				macAddress += macBytes[i].ToString("X2");

				if (i != macBytesLastIndex)
				{
					macAddress += "-";
				}
			}

			return macAddress;
		}

		#endregion
	}
}
