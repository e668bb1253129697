using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// ZIP compression (System.IO.Compression). A send is one file stored under its own name in a
	/// new archive; a receive extracts every file of the archive into the decompress folder, without
	/// the archive's folders.
	/// </summary>
	public class ZIPCompression : TMFileCompression
	{
		#region Private Constants

		/// <summary>
		/// The first bytes of a ZIP file that holds at least one entry (a local file header).
		/// </summary>
		private static readonly byte[] m_LocalHeaderSignature = new byte[] { 0x50, 0x4B, 0x03, 0x04 };

		#endregion Private Constants

		#region Public Methods

		/// <summary>
		/// Writes a ZIP archive holding the file under its own name, replacing the output.
		/// </summary>
		/// <param name="inFilePath">The file to compress.</param>
		/// <param name="outFilePath">The archive to write.</param>
		public override void RunCompress(string inFilePath, string outFilePath)
		{
			using (FileStream input = new FileStream(inFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (FileStream output = new FileStream(outFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
			using (ZipArchive archive = new ZipArchive(output, ZipArchiveMode.Create))
			{
				ZipArchiveEntry entry = archive.CreateEntry(Path.GetFileName(inFilePath), CompressionLevel.Optimal);
				entry.LastWriteTime = File.GetLastWriteTime(inFilePath);
				using (Stream entryStream = entry.Open())
				{
					input.CopyTo(entryStream);
				}
			}
		}

		/// <summary>
		/// Extracts every file of the archive into the folder, replacing files of the same name.
		/// </summary>
		/// <param name="inFilePath">The archive.</param>
		/// <param name="outPath">The folder to extract into.</param>
		/// <returns>The full paths of the extracted files.</returns>
		public override string[] RunDecompress(string inFilePath, string outPath)
		{
			List<string> extracted = new List<string>();
			using (ZipArchive archive = new ZipArchive(File.OpenRead(inFilePath), ZipArchiveMode.Read))
			{
				foreach (ZipArchiveEntry entry in archive.Entries)
				{
					if (IsFolderEntry(entry))
					{
						continue;
					}
					string outFilePath = TMCompressionFactory.CreateDecompressPath(outPath, entry.FullName);
					using (Stream entryStream = entry.Open())
					using (FileStream output = new FileStream(outFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
					{
						entryStream.CopyTo(output);
					}
					extracted.Add(outFilePath);
				}
			}
			return extracted.ToArray();
		}

		#endregion Public Methods

		#region Internal Methods

		/// <summary>
		/// Tells whether the file is a ZIP archive: it starts with a local file header.
		/// </summary>
		/// <param name="filePath">The file to look at.</param>
		/// <returns>True for a ZIP archive to extract.</returns>
		internal static bool IsZipArchive(string filePath)
		{
			return TMCompressionFactory.StartsWith(filePath, m_LocalHeaderSignature);
		}

		#endregion Internal Methods

		#region Private Methods

		/// <summary>
		/// A folder entry has a name ending in a slash and no file name.
		/// </summary>
		private static bool IsFolderEntry(ZipArchiveEntry entry)
		{
			return entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\");
		}

		#endregion Private Methods
	}
}
