using System;
using System.IO;

using Melratro.Dordanor.Tm.Archive;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// Picks the compression for a file to send and the decompression for a received file. The
	/// formats are told apart by content (ZIP, Commpress), never by the file's extension.
	/// </summary>
	public static class TMCompressionFactory
	{
		#region Private Constants

		/// <summary>
		/// The start of the name given to a decompressed file whose archive keeps no name;
		/// ReceiveFileHandler saves such a file under the original name of the transfer.
		/// </summary>
		private const string NO_INFO_NAME = "IVANSDECOMPNOINFO";

		#endregion Private Constants

		#region Public Methods

		/// <summary>
		/// Gives the compression for a file to send. A file that is already compressed in a known
		/// format is marked so on the archive (Compressed and CompressedType) and gets null, since
		/// the session sends it as it is. Otherwise the destination decides: ZIP for a DORDANOR
		/// mailbox that runs the .NET client, Commpress for every other mailbox.
		/// </summary>
		/// <param name="archive">The send archive; OriginalFilePath, DORDANORDestination and
		/// ReceiveAccountDotNet are read.</param>
		/// <returns>The compression to run, or null for an already compressed file.</returns>
		public static TMFileCompression CreateCompressionClass(SessionSendArchive archive)
		{
			CompressionType existingType = DetectCompressionType(archive.OriginalFilePath);
			if (existingType != CompressionType.None)
			{
				archive.Compressed = true;
				archive.CompressedType = existingType;
				return null;
			}

			if (archive.DORDANORDestination && archive.ReceiveAccountDotNet)
			{
				return new ZIPCompression();
			}
			return new COMMPRESSCompression();
		}

		/// <summary>
		/// Gives the decompression for a received file, from its content.
		/// </summary>
		/// <param name="filePath">The received file.</param>
		/// <returns>The decompression, or null when the file is not compressed.</returns>
		public static TMFileCompression CreateDecompressionClass(string filePath)
		{
			switch (DetectCompressionType(filePath))
			{
				case CompressionType.ZIP:
					return new ZIPCompression();
				case CompressionType.COMMPRESS:
					return new COMMPRESSCompression();
				default:
					return null;
			}
		}

		#endregion Public Methods

		#region Internal Methods

		/// <summary>
		/// Tells whether the file starts with the given bytes.
		/// </summary>
		internal static bool StartsWith(string filePath, byte[] signature)
		{
			byte[] start = new byte[signature.Length];
			using (FileStream input = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				input.Read(start, 0, start.Length);
			}
			for (int i = 0; i < start.Length; i++)
			{
				if (start[i] != signature[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Gives the path for a decompressed file in the decompress folder: the stored name without
		/// its folders. An empty name becomes an IVANSDECOMPNOINFO name.
		/// </summary>
		/// <param name="outPath">The decompress folder.</param>
		/// <param name="storedName">The name kept in the archive.</param>
		/// <returns>The full path to write.</returns>
		internal static string CreateDecompressPath(string outPath, string storedName)
		{
			string fileName = (storedName ?? "").Substring((storedName ?? "").LastIndexOfAny(new char[] { '/', '\\' }) + 1);
			if (fileName.Length == 0)
			{
				fileName = NO_INFO_NAME + "_" + Guid.NewGuid().ToString("N");
			}
			return Path.Combine(outPath, fileName);
		}

		#endregion Internal Methods

		#region Private Methods

		/// <summary>
		/// Tells the compression format of a file from its content.
		/// </summary>
		private static CompressionType DetectCompressionType(string filePath)
		{
			if (ZIPCompression.IsZipArchive(filePath))
			{
				return CompressionType.ZIP;
			}
			if (COMMPRESSCompression.IsCommpressFile(filePath))
			{
				return CompressionType.COMMPRESS;
			}
			return CompressionType.None;
		}

		#endregion Private Methods
	}
}
