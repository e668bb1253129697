// STAND-IN: the Commpress compression library, which this machine does not have. Its own format
// is not known here, so this writes a small container of its own, the work done by
// System.IO.Compression (raw Deflate). Layout, little-endian:
//   "CMPR" | version 1 (1 byte) | flags (1 byte; bit 0 = CRLF) | name length (2 bytes) |
//   stored file name (UTF-8) | data length (8 bytes) | the data, deflated
// With the CRLF flag the data is treated as text: each CR LF is stored as LF, and on decompress
// every LF comes back as CR LF. The data length counts the stored (inflated) bytes and is checked
// on decompress. The library's encryption is not imitated: these containers are never encrypted.
using System;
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

		private static readonly byte[] m_Signature = new byte[] { (byte)'C', (byte)'M', (byte)'P', (byte)'R' };
		private static readonly Encoding m_NameEncoding = new UTF8Encoding(false, true);
		private const byte FORMAT_VERSION = 1;
		private const byte CRLF_FLAG = 0x01;
		private const byte CR = 13;
		private const byte LF = 10;
		private const int BUFFER_SIZE = 81920;

		#endregion Private Constants

		#region Public Methods

		/// <summary>
		/// Tells whether the file starts with a valid container header.
		/// </summary>
		/// <param name="path">The file to look at.</param>
		/// <returns>True for a Commpress container.</returns>
		public static bool IsCommpressFile(string path)
		{
			using (FileStream input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				try
				{
					ReadHeader(input);
					return true;
				}
				catch (InvalidDataException)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Compresses a file into a container, replacing the target.
		/// </summary>
		/// <param name="sourcePath">The file to compress.</param>
		/// <param name="targetPath">The container to write.</param>
		/// <param name="storedName">The file name kept in the container; empty keeps none.</param>
		/// <param name="crlfFlag">True to store the file as text (CR LF kept as LF).</param>
		public static void Compress(string sourcePath, string targetPath, string storedName, bool crlfFlag)
		{
			byte[] name = m_NameEncoding.GetBytes(storedName == null ? "" : storedName);
			if (name.Length > ushort.MaxValue)
			{
				throw new ArgumentException("The stored name is too long.", "storedName");
			}

			try
			{
				using (FileStream input = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				using (FileStream output = new FileStream(targetPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
				using (BinaryWriter writer = new BinaryWriter(output, Encoding.UTF8, true))
				{
					writer.Write(m_Signature);
					writer.Write(FORMAT_VERSION);
					writer.Write(crlfFlag ? CRLF_FLAG : (byte)0);
					writer.Write((ushort)name.Length);
					writer.Write(name);
					long lengthPosition = output.Position;
					writer.Write(0L);
					writer.Flush();

					long dataLength;
					using (DeflateStream deflate = new DeflateStream(output, CompressionLevel.Optimal, true))
					{
						dataLength = crlfFlag ? CopyWithoutCarriageReturns(input, deflate) : Copy(input, deflate);
					}

					// the length is known only now, so it is written back into the header
					output.Position = lengthPosition;
					writer.Write(dataLength);
				}
			}
			catch
			{
				DeleteQuietly(targetPath);
				throw;
			}
		}

		/// <summary>
		/// Reads the file name kept in a container.
		/// </summary>
		/// <param name="path">The container.</param>
		/// <returns>The stored name, empty when the container keeps none.</returns>
		/// <exception cref="InvalidDataException">The file is not a container.</exception>
		public static string ReadStoredName(string path)
		{
			using (FileStream input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				return ReadHeader(input).Name;
			}
		}

		/// <summary>
		/// Restores the file of a container, replacing the target. A text container (CRLF flag)
		/// comes back with CR LF line ends.
		/// </summary>
		/// <param name="sourcePath">The container.</param>
		/// <param name="targetPath">The file to write.</param>
		/// <exception cref="InvalidDataException">The file is not a container or is damaged.</exception>
		public static void Decompress(string sourcePath, string targetPath)
		{
			try
			{
				using (FileStream input = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					Header header = ReadHeader(input);
					using (DeflateStream inflate = new DeflateStream(input, CompressionMode.Decompress, true))
					using (FileStream output = new FileStream(targetPath, FileMode.Create, FileAccess.Write, FileShare.None))
					{
						long dataLength = header.Crlf ? CopyWithCarriageReturns(inflate, output) : Copy(inflate, output);
						if (dataLength != header.DataLength)
						{
							throw new InvalidDataException("The Commpress container " + sourcePath + " is damaged: it holds " + dataLength + " of " + header.DataLength + " bytes.");
						}
					}
				}
			}
			catch
			{
				DeleteQuietly(targetPath);
				throw;
			}
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// The header fields of a container.
		/// </summary>
		private sealed class Header
		{
			public string Name;
			public bool Crlf;
			public long DataLength;
		}

		/// <summary>
		/// Reads and checks the header, leaving the stream at the deflated data.
		/// </summary>
		private static Header ReadHeader(Stream input)
		{
			try
			{
				using (BinaryReader reader = new BinaryReader(input, Encoding.UTF8, true))
				{
					byte[] signature = reader.ReadBytes(m_Signature.Length);
					for (int i = 0; i < m_Signature.Length; i++)
					{
						if (signature.Length != m_Signature.Length || signature[i] != m_Signature[i])
						{
							throw new InvalidDataException("The file is not a Commpress container.");
						}
					}

					byte version = reader.ReadByte();
					byte flags = reader.ReadByte();
					if (version != FORMAT_VERSION || (flags & ~CRLF_FLAG) != 0)
					{
						throw new InvalidDataException("The Commpress container has an unknown version or flags.");
					}

					int nameLength = reader.ReadUInt16();
					if (nameLength + 8 > input.Length - input.Position)
					{
						throw new InvalidDataException("The Commpress container header is cut short.");
					}

					Header header = new Header();
					header.Name = m_NameEncoding.GetString(reader.ReadBytes(nameLength));
					header.Crlf = (flags & CRLF_FLAG) != 0;
					header.DataLength = reader.ReadInt64();
					if (header.DataLength < 0)
					{
						throw new InvalidDataException("The Commpress container has a negative data length.");
					}
					return header;
				}
			}
			catch (EndOfStreamException ex)
			{
				throw new InvalidDataException("The Commpress container header is cut short.", ex);
			}
			catch (DecoderFallbackException ex)
			{
				throw new InvalidDataException("The Commpress container's file name is not UTF-8.", ex);
			}
		}

		/// <summary>
		/// Copies a stream as it is; returns the bytes copied.
		/// </summary>
		private static long Copy(Stream input, Stream output)
		{
			byte[] buffer = new byte[BUFFER_SIZE];
			long copied = 0;
			int read;
			while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				output.Write(buffer, 0, read);
				copied += read;
			}
			return copied;
		}

		/// <summary>
		/// Copies a stream, writing each CR LF as LF (a CR not before LF stays); returns the bytes
		/// written.
		/// </summary>
		private static long CopyWithoutCarriageReturns(Stream input, Stream output)
		{
			byte[] buffer = new byte[BUFFER_SIZE];
			byte[] converted = new byte[BUFFER_SIZE + 1];
			bool pendingCR = false;
			long written = 0;
			int read;
			while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				int count = 0;
				for (int i = 0; i < read; i++)
				{
					// a CR is held back until the next byte shows whether it ends a line
					if (pendingCR && buffer[i] != LF)
					{
						converted[count++] = CR;
					}
					pendingCR = buffer[i] == CR;
					if (!pendingCR)
					{
						converted[count++] = buffer[i];
					}
				}
				output.Write(converted, 0, count);
				written += count;
			}
			if (pendingCR)
			{
				output.WriteByte(CR);
				written++;
			}
			return written;
		}

		/// <summary>
		/// Copies a stream, writing each LF as CR LF; returns the bytes read.
		/// </summary>
		private static long CopyWithCarriageReturns(Stream input, Stream output)
		{
			byte[] buffer = new byte[BUFFER_SIZE];
			byte[] converted = new byte[BUFFER_SIZE * 2];
			long copied = 0;
			int read;
			while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				int count = 0;
				for (int i = 0; i < read; i++)
				{
					if (buffer[i] == LF)
					{
						converted[count++] = CR;
					}
					converted[count++] = buffer[i];
				}
				output.Write(converted, 0, count);
				copied += read;
			}
			return copied;
		}

		/// <summary>
		/// Removes a half-written file after a failure; a file that cannot be removed stays.
		/// </summary>
		private static void DeleteQuietly(string path)
		{
			try
			{
				File.Delete(path);
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
		}

		#endregion Private Methods
	}
}
