using System;
using System.IO;

namespace TransferManager.Tests
{
	/// <summary>Makes an empty folder of its own for a test.</summary>
	internal static class TestFolder
	{
		public static string Create()
		{
			string folder = Path.Combine(Path.GetTempPath(), "tmtests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}
	}
}
