using System;
using System.Collections;
using Melratro.Interop.Ras;

namespace EvnoRex
{
	/// <summary>
	/// The half of the dialer that calls Windows dial-up networking: the modems, the phone-book
	/// entry and the state of the connection.
	/// </summary>
	public sealed partial class MelratroDialer
	{
		#region GetSystemModems
		/// <summary>
		/// Lists the modems that dial-up networking knows, in its order. Never null.
		/// </summary>
		public ArrayList GetSystemModems()
		{
			const string RASDT_Modem = "modem";

			ArrayList modems = new ArrayList();
			int deviceCount = 0;
			int rc = RasApi.RasEnumDevices(null, ref deviceCount);
			RASDEVINFO[] devices = new RASDEVINFO[deviceCount];
			if ( (rc == RasApi.ERROR_BUFFER_TOO_SMALL) || (rc == RasApi.ERROR_SUCCESS) )
			{
				rc = RasApi.RasEnumDevices(devices, ref deviceCount);
			}
			if (rc != RasApi.ERROR_SUCCESS)
			{
				throw new Exception("Unable to list the modems, RAS error " + rc + ".");
			}

			for (int counter = 0; counter < deviceCount; counter++)
			{
				// Only modems dial; VPN and other devices are left out.
				if (string.Compare(devices[counter].szDeviceType, RASDT_Modem, true) == 0)
				{
					DialModem modem = new DialModem();
					modem.Name = devices[counter].szDeviceName;
					modem.TypeDescription = devices[counter].szDeviceType;
					modems.Add(modem);
				}
			}
			return modems;
		}
		#endregion

		#region SetEntry
		/// <summary>
		/// Creates or updates the phone-book entry that dials phoneNumber on the modem.
		/// </summary>
		private void SetEntry(string entryName, string phoneNumber, DialModem modem)
		{
			RASENTRY entry = new RASENTRY();
			entry.szLocalPhoneNumber = phoneNumber;
			entry.szDeviceName = modem.Name;
			entry.szDeviceType = modem.TypeDescription;

			int rc = RasApi.RasSetEntryProperties(null, entryName, entry);
			if (rc != RasApi.ERROR_SUCCESS)
			{
				throw new Exception("Unable to set the phone-book entry " + entryName + ", RAS error " + rc + ".");
			}
		}
		#endregion

		#region GetConnectionStatus
		/// <summary>
		/// Gets the RASCONNSTATE of the dialer's connection; without a connection it is
		/// RASCS_Disconnected.
		/// </summary>
		public int GetConnectionStatus()
		{
			const int RASCS_Disconnected = 0x2001;

			RASCONNSTATUS status = new RASCONNSTATUS();
			int rc = RasApi.RasGetConnectStatus(m_DialConnectionHandle, ref status);
			if (rc != RasApi.ERROR_SUCCESS)
			{
				return RASCS_Disconnected;
			}
			return status.rasconnstate;
		}
		#endregion
	}
}
