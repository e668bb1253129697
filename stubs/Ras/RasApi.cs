// STAND-IN: Windows dial-up networking (rasapi32.dll) and the machine's modems, which this
// machine does not have. Only the calls that EvnoRex's MelratroDialer makes, managed, with the
// shapes of the Windows functions. The devices are read from the environment setting
// RAS_DEVICES ("Name:Type;Name:Type", e.g. "Standard Modem:modem"); unset, there is none.
// Phone-book entries are kept in memory; nothing dials, so no connection exists.
using System;
using System.Collections.Generic;

namespace Melratro.Interop.Ras
{
	/// <summary>A dial-up device, as RASDEVINFO describes it.</summary>
	public struct RASDEVINFO
	{
		public string szDeviceType;
		public string szDeviceName;
	}

	/// <summary>The parts of a phone-book entry (RASENTRY) that the dialer sets.</summary>
	public struct RASENTRY
	{
		public string szLocalPhoneNumber;
		public string szDeviceType;
		public string szDeviceName;
	}

	/// <summary>The state of a connection, as RASCONNSTATUS describes it.</summary>
	public struct RASCONNSTATUS
	{
		public int rasconnstate;
	}

	/// <summary>The RAS functions, managed.</summary>
	public static class RasApi
	{
		public const int ERROR_SUCCESS = 0;
		public const int ERROR_BUFFER_TOO_SMALL = 603;
		private const int ERROR_INVALID_HANDLE = 6;

		/// <summary>The name of the environment setting that lists the devices.</summary>
		public const string DeviceSetting = "RAS_DEVICES";

		private static readonly Dictionary<string, RASENTRY> m_PhoneBook = new Dictionary<string, RASENTRY>();

		/// <summary>
		/// Gives the number of devices, and fills the array when one is given.
		/// </summary>
		public static int RasEnumDevices(RASDEVINFO[] devices, ref int deviceCount)
		{
			string setting = Environment.GetEnvironmentVariable(DeviceSetting);
			string[] items = string.IsNullOrEmpty(setting) ? new string[0] : setting.Split(';');
			for (int i = 0; devices != null && i < items.Length; i++)
			{
				string[] parts = items[i].Split(':');
				devices[i].szDeviceName = parts[0];
				devices[i].szDeviceType = parts[1];
			}
			deviceCount = items.Length;
			return ERROR_SUCCESS;
		}

		/// <summary>Creates or replaces a phone-book entry (the default phone book only).</summary>
		public static int RasSetEntryProperties(string phoneBook, string entryName, RASENTRY entry)
		{
			m_PhoneBook[entryName] = entry;
			return ERROR_SUCCESS;
		}

		/// <summary>
		/// Gets the state of a connection. Nothing dials here, so every handle is unknown.
		/// </summary>
		public static int RasGetConnectStatus(int connectionHandle, ref RASCONNSTATUS status)
		{
			return ERROR_INVALID_HANDLE;
		}
	}
}
