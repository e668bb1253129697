/*
 * Tests drive the AutoXfr and DecryptTool forms through their own event paths: AutoXfr runs on
 * activation with its properties set first, while DecryptTool is shown, filled with a stored
 * value, then triggered by Enter or its button. Results are checked on disk and in private
 * controls read by reflection through ConfigScreenTests helpers.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Melratro.Dordanor.Tm;
using Melratro.Dordanor.Tm.UtilityApps.DecryptTool;
using Xunit;

namespace TransferManager.Tests
{
	/// <summary>AutoXfr (job 1) and DecryptTool (job 2), through their forms.</summary>
	public class UtilityAppsTests
	{
		[Fact]
		public void AutoXfrWritesTriggersForMatchingFilesAndSkipsExistingXfr()
		{
			string folder = TestFolder.Create();
			// Of these four files, one.dat, two.dat and other.txt match "*.*" and get triggers,
			// while old.xfr is skipped and left as is, so the label must read 3.
			File.WriteAllText(Path.Combine(folder, "one.dat"), "1");
			File.WriteAllText(Path.Combine(folder, "two.dat"), "2");
			File.WriteAllText(Path.Combine(folder, "old.xfr"), "old");
			File.WriteAllText(Path.Combine(folder, "other.txt"), "3");

			var form = new Melratro.Dordanor.Tm.UtilityApps.AutoXfr.AutoXfr();
			form.RecipientString = "ACCT.USER";
			form.SearchString = "*.*";
			form.FilePathString = folder;
			// These must be set before activation, because activation starts the work.
			form.OverClassString = "CLASS";
			// The program's own work starts on the form's first activation.
			typeof(Form).GetMethod("OnActivated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { EventArgs.Empty });

			// A trigger holds two lines: recipient and class joined by a slash, then the source
			// file's full path.
			Assert.Equal(new[] { "ACCT.USER/CLASS", Path.Combine(folder, "one.dat") }, File.ReadAllLines(Path.Combine(folder, "one.dat.xfr")));
			Assert.True(File.Exists(Path.Combine(folder, "other.txt.xfr")));
			Assert.False(File.Exists(Path.Combine(folder, "old.xfr.xfr")));
			Assert.Equal("old", File.ReadAllText(Path.Combine(folder, "old.xfr")));
			Label count = (Label)typeof(Melratro.Dordanor.Tm.UtilityApps.AutoXfr.AutoXfr).GetField("lblFileCount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
			Assert.Equal("3 files created.", count.Text);
		}

		/// <summary>
		/// Shows the form and fills the encrypted box; each caller closes the returned form.
		/// </summary>
		private static frmDecryptTool DecryptTool(string stored)
		{
			frmDecryptTool tool = new frmDecryptTool();
			tool.Show();
			ConfigScreenTests.Field<TextBox>(tool, "m_EncryptedDataTextBox").Text = stored;
			return tool;
		}

		[Fact]
		public void DecryptToolShowsThePlainTextOfAStoredValueOnEnter()
		{
			// The leading space, trailing CRLF and "é" require trimming and a non-ASCII round
			// trip.
			frmDecryptTool tool = DecryptTool(" " + new AES().Encrypt("Secret=1 é") + "\r\n");
			// Enter reaches the form's accept button, as a key press does.
			Assert.True((bool)typeof(Form).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tool, new object[] { Keys.Enter }));

			Assert.Equal("Secret=1 é", ConfigScreenTests.Field<TextBox>(tool, "m_DecryptedDataTextBox").Text);
			tool.Close();
		}

		[Fact]
		public void DecryptToolShowsDecryptionErrorForAValueThatIsNoStoredForm()
		{
			// "abc" is no stored value, so decrypting must raise the error box and leave the
			// output empty.
			frmDecryptTool tool = DecryptTool("abc");

			Assert.Equal("Decryption Error", ConfigScreenTests.MessageBoxCaption(() => ConfigScreenTests.Click(tool, "m_DecryptButton")));
			Assert.Equal("", ConfigScreenTests.Field<TextBox>(tool, "m_DecryptedDataTextBox").Text);
			tool.Close();
		}
	}
}
