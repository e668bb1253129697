using System;
using EvnoRex;

namespace EvnoRexExample
{
	/// <summary>
	/// Gets the shared dialer, sets a phone-book entry on a named modem and on the system modem,
	/// and prints the connection state. Usage: EvnoRexExample.exe ENTRY PHONE [MODEM]
	/// (the modems come from the RAS stand-in's RAS_DEVICES setting).
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			string entryName = (args.Length > 0) ? args[0] : "TransferManager";
			string phoneNumber = (args.Length > 1) ? args[1] : "5551234";
			string modemName = (args.Length > 2) ? args[2] : null;

			MelratroDialer dialer = MelratroDialer.GetDialerInstance();
			foreach (DialModem modem in dialer.GetSystemModems())
			{
				Console.WriteLine("Modem: " + modem.Name + " (" + modem.TypeDescription + ")");
			}
			try
			{
				dialer.SetGenericPhoneBookEntry(entryName, phoneNumber, modemName);
				Console.WriteLine("Entry " + entryName + " set on " + (modemName ?? "the system modem") + ".");
				dialer.SetGenericPhoneBookEntry(entryName + "-System", phoneNumber, null);
				Console.WriteLine("Entry " + entryName + "-System set on the system modem " + dialer.GetSystemModem().Name + ".");
			}
			catch (Exception ex)
			{
				Console.WriteLine("Error: " + ex.Message);
			}
			int state = dialer.GetConnectionStatus();
			Console.WriteLine("Connection state 0x" + state.ToString("X") + ": " + dialer.GetConnectionStatusText(state)
				+ " Connected: " + dialer.IsDialConnected() + ", disconnected: " + dialer.IsDialDisconnected());
			return 0;
		}
	}
}
