using System;
using System.IO;
using EvnoRex;
using Melratro.Dordanor.Tm;
using Melratro.Dordanor.Tm.Util;
using Melratro.Interop.Ras;
using Xunit;

namespace TransferManager.Tests
{
	/// <summary>The EvnoRex dialer (job 29), the engine's XFRFile (job 30) and its path check.</summary>
	public class LibraryTests
	{
		[Fact]
		public void DialerRefusesEmptyPhoneNumberOrEntryName()
		{
			MelratroDialer dialer = MelratroDialer.GetDialerInstance();
			Assert.Throws<ArgumentException>(() => dialer.SetGenericPhoneBookEntry("Entry", "", "Modem"));
			Assert.Throws<ArgumentException>(() => dialer.SetGenericPhoneBookEntry(null, "5551234", "Modem"));
		}

		[Fact]
		public void DialerTakesTheNamedModemBeforeTheSystemModemAndFailsWithNone()
		{
			MelratroDialer dialer = MelratroDialer.GetDialerInstance();
			RASENTRY entry;
			try
			{
				Environment.SetEnvironmentVariable(RasApi.DeviceSetting, "Fax Modem:modem;VPN Port:vpn;Last Modem:modem");
				dialer.SetGenericPhoneBookEntry("Named", "5551234", "Fax Modem");
				RasApi.RasGetEntryProperties(null, "Named", out entry);
				Assert.Equal("Fax Modem", entry.szDeviceName);
				Assert.Equal("5551234", entry.szLocalPhoneNumber);

				dialer.SetGenericPhoneBookEntry("Fallback", "5551234", "fax modem");
				RasApi.RasGetEntryProperties(null, "Fallback", out entry);
				Assert.Equal("Last Modem", entry.szDeviceName);
				Assert.Equal(0x2001, dialer.GetConnectionStatus());
				Assert.Equal("Disconnected.", dialer.GetConnectionStatusText(dialer.GetConnectionStatus()));

				Environment.SetEnvironmentVariable(RasApi.DeviceSetting, null);
				Exception ex = Assert.Throws<Exception>(() => dialer.SetGenericPhoneBookEntry("None", "5551234", "Fax Modem"));
				Assert.Contains("no modem exists", ex.Message);
			}
			finally
			{
				Environment.SetEnvironmentVariable(RasApi.DeviceSetting, null);
			}
		}

		[Fact]
		public void XfrFileWritesSendToLineDataPathAndArchiveId()
		{
			string folder = TestFolder.Create();
			new XFRFile("ACCT", "USER", "/data/a.dat", "CLS", "IE-FTP").CreateXFRFile(folder, "a.dat", "42");
			new XFRFile("EDIPARTNER", "", "/data/b.dat").CreateXFRFile(folder, "b.dat");

			Assert.Equal(new[] { "ACCT.USER@IE-FTP/CLS", "/data/a.dat", "[42]" }, File.ReadAllLines(Path.Combine(folder, "a.dat.xfr")));
			Assert.Equal(new[] { "EDIPARTNER", "/data/b.dat" }, File.ReadAllLines(Path.Combine(folder, "b.dat.xfr")));
			Assert.Throws<ArgumentException>(() => new XFRFile("ACCT", "USER", "/data/a.dat").CreateXFRFile(" ".Trim(), "a.dat"));
		}

		[Fact]
		public void PathIsValidWhenItsRootIsADriveOfThisMachine()
		{
			Assert.True(Path.GetTempPath().IOExtIsPathValid());
			Assert.False("Q".IOExtIsPathValid());
			Assert.False("".IOExtIsPathValid());
		}
	}
}
