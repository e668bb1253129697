// STAND-IN: the Commpress compression library, which this machine does not have. Its own format
// is not known here, so this writes a small container of its own, the work done by
// System.IO.Compression (raw Deflate). Layout:
//   "CMPR" | CRLF flag (1 byte) | stored file name (BinaryWriter string: length, UTF-8) |
//   the data, deflated
// With the CRLF flag the data is treated as text: each CR LF is stored as LF, and on decompress
// every LF comes back as CR LF. The library's encryption is not imitated: these containers are
// never encrypted.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Commpress
{
	/// <summary>
	/// Compresses one file into a Commpress container and restores it.
	/// </summary>
	public static class CommpressFile
	{
		#region Private Constants

		private const string Signature = "CMPR";
		private const byte CR = 13;
		private const byte LF = 10;

		#endregion Private Constants

		#region Public Methods

		/// <summary>
		/// Tells whether the file starts with the container's signature.
		/// </summary>
		public static bool IsCommpressFile(string path)
		{
			using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
			{
				return Encoding.ASCII.GetString(reader.ReadBytes(Signature.Length)) == Signature;
			}
		}

		/// <summary>
		/// Compresses a file into a container, replacing the target.
		/// </summary>
		/// <param name="sourcePath">The file to compress.</param>
		/// <param name="targetPath">The container to write.</param>
		/// <param name="storedName">The file name kept in the container.</param>
		/// <param name="crlfFlag">True to store the file as text (CR LF kept as LF).</param>
		public static void Compress(string sourcePath, string targetPath, string storedName, bool crlfFlag)
		{
			byte[] data = File.ReadAllBytes(sourcePath);
			if (crlfFlag)
			{
				List<byte> text = new List<byte>(data.Length);
				for (int i = 0; i < data.Length; i++)
				{
					if (data[i] != CR || i + 1 == data.Length || data[i + 1] != LF)
					{
						text.Add(data[i]);
					}
				}
				data = text.ToArray();
			}

			using (FileStream output = File.Create(targetPath))
			{
				BinaryWriter writer = new BinaryWriter(output);
				writer.Write(Encoding.ASCII.GetBytes(Signature));
				writer.Write(crlfFlag);
				writer.Write(storedName);
				writer.Flush();
				using (DeflateStream deflate = new DeflateStream(output, CompressionLevel.Optimal))
				{
					deflate.Write(data, 0, data.Length);
				}
			}
		}

		/// <summary>
		/// Reads the file name kept in a container.
		/// </summary>
		public static string ReadStoredName(string path)
		{
			bool crlf;
			using (BinaryReader reader = OpenContainer(path, out crlf))
			{
				return reader.ReadString();
			}
		}

		/// <summary>
		/// Restores the file of a container, replacing the target. A text container (CRLF flag)
		/// comes back with CR LF line ends.
		/// </summary>
		public static void Decompress(string sourcePath, string targetPath)
		{
			MemoryStream data = new MemoryStream();
			bool crlf;
			using (BinaryReader reader = OpenContainer(sourcePath, out crlf))
			{
				reader.ReadString();
				using (DeflateStream inflate = new DeflateStream(reader.BaseStream, CompressionMode.Decompress))
				{
					inflate.CopyTo(data);
				}
			}

			using (FileStream output = File.Create(targetPath))
			{
				foreach (byte b in data.ToArray())
				{
					if (crlf && b == LF)
					{
						output.WriteByte(CR);
					}
					output.WriteByte(b);
				}
			}
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Opens a container and reads its header up to the stored name.
		/// </summary>
		private static BinaryReader OpenContainer(string path, out bool crlf)
		{
			BinaryReader reader = new BinaryReader(File.OpenRead(path));
			reader.ReadBytes(Signature.Length);
			crlf = reader.ReadBoolean();
			return reader;
		}

		#endregion Private Methods
	}
}
