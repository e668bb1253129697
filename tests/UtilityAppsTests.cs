using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Melratro.Dordanor.Tm;
using Xunit;

namespace TransferManager.Tests
{
	/// <summary>AutoXfr (job 1) and the AES of stored passwords (job 2).</summary>
	public class UtilityAppsTests
	{
		[Fact]
		public void AutoXfrWritesTriggersForMatchingFilesAndSkipsExistingXfr()
		{
			string folder = TestFolder.Create();
			File.WriteAllText(Path.Combine(folder, "one.dat"), "1");
			File.WriteAllText(Path.Combine(folder, "two.dat"), "2");
			File.WriteAllText(Path.Combine(folder, "old.xfr"), "old");
			File.WriteAllText(Path.Combine(folder, "other.txt"), "3");

			var form = new Melratro.Dordanor.Tm.UtilityApps.AutoXfr.AutoXfr();
			form.RecipientString = "ACCT.USER";
			form.SearchString = "*.*";
			form.FilePathString = folder;
			form.OverClassString = "CLASS";
			// The program's own work starts on the form's first activation.
			typeof(Form).GetMethod("OnActivated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { EventArgs.Empty });

			Assert.Equal(new[] { "ACCT.USER/CLASS", Path.Combine(folder, "one.dat") }, File.ReadAllLines(Path.Combine(folder, "one.dat.xfr")));
			Assert.True(File.Exists(Path.Combine(folder, "other.txt.xfr")));
			Assert.False(File.Exists(Path.Combine(folder, "old.xfr.xfr")));
			Assert.Equal("old", File.ReadAllText(Path.Combine(folder, "old.xfr")));
			Label count = (Label)typeof(Melratro.Dordanor.Tm.UtilityApps.AutoXfr.AutoXfr).GetField("lblFileCount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
			Assert.Equal("3 files created.", count.Text);
		}

		[Fact]
		public void AesRoundTripsAPasswordOnOneShortLine()
		{
			AES aes = new AES();
			string password = new string('p', 45) + "=é x1";
			string stored = aes.Encrypt(password);

			Assert.NotEqual(password, stored);
			Assert.True(stored.Length < 255);
			Assert.DoesNotContain("\n", stored);
			Assert.Equal(password, new AES().Decrypt(stored));
		}

		[Fact]
		public void AesDecryptOfEmptyIsEmptyAndOfForeignTextThrows()
		{
			AES aes = new AES();
			Assert.Equal("", aes.Decrypt(""));
			Assert.Throws<FormatException>(() => aes.Decrypt("abc"));
			Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => aes.Decrypt(Convert.ToBase64String(new byte[32])));
		}
	}
}
