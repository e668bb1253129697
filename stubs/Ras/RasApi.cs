// STAND-IN: Windows dial-up networking (rasapi32.dll) and the machine's modems, which this
// machine does not have. Only the calls that EvnoRex's MelratroDialer makes, managed, with the
// shapes and return codes of the Windows functions. The modems are read from the environment
// setting RAS_DEVICES ("Name:Type;Name:Type", e.g. "Standard Modem:modem"); unset, there is no
// modem. Phone-book entries are kept in memory; nothing dials, so no connection exists.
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
		public int dwError;
	}

	/// <summary>The RAS functions, managed.</summary>
	public static class RasApi
	{
		public const int ERROR_SUCCESS = 0;
		public const int ERROR_INVALID_HANDLE = 6;
		public const int ERROR_CANNOT_FIND_PHONEBOOK_ENTRY = 623;
		public const int ERROR_BUFFER_TOO_SMALL = 603;

		/// <summary>The name of the environment setting that lists the modems.</summary>
		public const string DeviceSetting = "RAS_DEVICES";

		private static readonly Dictionary<string, RASENTRY> m_PhoneBook = new Dictionary<string, RASENTRY>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Lists the devices. With a null or too small buffer it returns ERROR_BUFFER_TOO_SMALL
		/// and the count needed, as the Windows function does.
		/// </summary>
		public static int RasEnumDevices(RASDEVINFO[] devices, ref int deviceCount)
		{
			List<RASDEVINFO> found = new List<RASDEVINFO>();
			string setting = Environment.GetEnvironmentVariable(DeviceSetting);
			if (!string.IsNullOrEmpty(setting))
			{
				foreach (string item in setting.Split(';'))
				{
					if (item.Trim().Length == 0)
					{
						continue;
					}
					string[] parts = item.Split(':');
					RASDEVINFO device = new RASDEVINFO();
					device.szDeviceName = parts[0].Trim();
					device.szDeviceType = (parts.Length > 1) ? parts[1].Trim() : "modem";
					found.Add(device);
				}
			}
			if ( (devices == null) || (devices.Length < found.Count) )
			{
				deviceCount = found.Count;
				return (found.Count == 0) ? ERROR_SUCCESS : ERROR_BUFFER_TOO_SMALL;
			}
			found.CopyTo(devices);
			deviceCount = found.Count;
			return ERROR_SUCCESS;
		}

		/// <summary>Creates or replaces a phone-book entry.</summary>
		public static int RasSetEntryProperties(string phoneBook, string entryName, RASENTRY entry)
		{
			lock (m_PhoneBook)
			{
				m_PhoneBook[(phoneBook ?? string.Empty) + "|" + entryName] = entry;
			}
			return ERROR_SUCCESS;
		}

		/// <summary>Reads a phone-book entry.</summary>
		public static int RasGetEntryProperties(string phoneBook, string entryName, out RASENTRY entry)
		{
			lock (m_PhoneBook)
			{
				if (m_PhoneBook.TryGetValue((phoneBook ?? string.Empty) + "|" + entryName, out entry))
				{
					return ERROR_SUCCESS;
				}
			}
			return ERROR_CANNOT_FIND_PHONEBOOK_ENTRY;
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
