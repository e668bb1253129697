/*
 * Checks the dialer singleton, whose device list comes from the environment variable named by
 * RasApi.DeviceSetting. Also checks the lines that XFRFile writes into a .xfr file, and the
 * IOExtIsPathValid path check.
 */
using System;
using System.IO;
using System.Linq;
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
			// A blank phone number and a null entry name are both refused with an
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => dialer.SetGenericPhoneBookEntry("Entry", "", "Modem"));
			Assert.Throws<ArgumentException>(() => dialer.SetGenericPhoneBookEntry(null, "5551234", "Modem"));
		}

		[Fact]
		public void DialerListsOnlyModemsFallsBackToTheLastAndFailsWithNone()
		{
			MelratroDialer dialer = MelratroDialer.GetDialerInstance();
			try
			{
				// Devices are name:type pairs separated by semicolons. Only those of type modem
				// are listed.
				Environment.SetEnvironmentVariable(RasApi.DeviceSetting, "Fax Modem:modem;VPN Port:vpn;Last Modem:modem");
				Assert.Equal(new[] { "Fax Modem", "Last Modem" }, dialer.GetSystemModems().Cast<DialModem>().Select(m => m.Name));
				Assert.Equal("Last Modem", dialer.GetSystemModem().Name);
				// The name given differs in case from the listed "Fax Modem", yet the entry is
				// still made.
				dialer.SetGenericPhoneBookEntry("Fallback", "5551234", "fax modem");
				Assert.Equal(0x2001, dialer.GetConnectionStatus());
				Assert.Equal("Disconnected.", dialer.GetConnectionStatusText(dialer.GetConnectionStatus()));

				// With the variable cleared no modem is listed, so making an entry throws.
				Environment.SetEnvironmentVariable(RasApi.DeviceSetting, null);
				Exception ex = Assert.Throws<Exception>(() => dialer.SetGenericPhoneBookEntry("None", "5551234", "Fax Modem"));
				Assert.Contains("no modem exists", ex.Message);
			}
			finally
			{
				// Cleared again, so other tests never see these devices.
				Environment.SetEnvironmentVariable(RasApi.DeviceSetting, null);
			}
		}

		[Fact]
		public void XfrFileWritesSendToLineDataPathAndArchiveId()
		{
			string folder = TestFolder.Create();
			// With a user, class and site the first line is account.user@site/class, then the data
			// path, then the archive id in brackets. With only an account, the account and the
			// path are written.
			new XFRFile("ACCT", "USER", "/data/a.dat", "CLS", "IE-FTP").CreateXFRFile(folder, "a.dat", "42");
			new XFRFile("EDIPARTNER", "", "/data/b.dat").CreateXFRFile(folder, "b.dat");

			Assert.Equal(new[] { "ACCT.USER@IE-FTP/CLS", "/data/a.dat", "[42]" }, File.ReadAllLines(Path.Combine(folder, "a.dat.xfr")));
			Assert.Equal(new[] { "EDIPARTNER", "/data/b.dat" }, File.ReadAllLines(Path.Combine(folder, "b.dat.xfr")));
			// An empty folder is refused.
			Assert.Throws<ArgumentException>(() => new XFRFile("ACCT", "USER", "/data/a.dat").CreateXFRFile(" ".Trim(), "a.dat"));
		}

		[Fact]
		public void PathIsValidWhenItsRootIsADriveOfThisMachine()
		{
			// The temp path is rooted at an existing drive. "Q" has no root, and an empty string
			// is invalid.
			Assert.True(Path.GetTempPath().IOExtIsPathValid());
			Assert.False("Q".IOExtIsPathValid());
			Assert.False("".IOExtIsPathValid());
		}
	}
}
