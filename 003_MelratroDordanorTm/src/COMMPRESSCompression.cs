using System;
using System.IO;

using Commpress;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// Commpress compression. A send keeps the file's name in the container and, with the CRLF
	/// flag, stores the file as text; a receive restores the one file under its stored name, or
	/// under an IVANSDECOMPNOINFO name when the container keeps none.
	/// </summary>
	public class COMMPRESSCompression : TMFileCompression
	{
		#region Private Data Members

		private bool m_CRLFFlag = false;
		private string m_EncryptKeyIndicator = "";

		#endregion Private Data Members

		#region Public Properties

		/// <summary>
		/// True compresses the file as text: its CR LF line ends are stored as LF and come back as
		/// CR LF. Used by RunCompress; a receive follows the flag kept in the container.
		/// </summary>
		public bool CRLFFlag
		{
			set { m_CRLFFlag = value; }
		}

		/// <summary>
		/// The indicator of the key the sender encrypted the file with (TransferFile.EncryptKey).
		/// Commpress decrypts with the key it names; the stand-in's containers are never encrypted,
		/// so RunDecompress does not need it.
		/// </summary>
		public string EncryptKeyIndicator
		{
			set { m_EncryptKeyIndicator = value; }
		}

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// Compresses the file into a Commpress container that keeps the file's name.
		/// </summary>
		/// <param name="inFilePath">The file to compress.</param>
		/// <param name="outFilePath">The container to write.</param>
		public override void RunCompress(string inFilePath, string outFilePath)
		{
			CommpressFile.Compress(inFilePath, outFilePath, Path.GetFileName(inFilePath), m_CRLFFlag);
		}

		/// <summary>
		/// Restores the container's file into the folder, replacing a file of the same name.
		/// </summary>
		/// <param name="inFilePath">The container.</param>
		/// <param name="outPath">The folder to restore into.</param>
		/// <returns>The full path of the restored file.</returns>
		public override string[] RunDecompress(string inFilePath, string outPath)
		{
			string storedName = CommpressFile.ReadStoredName(inFilePath);
			string outFilePath = TMCompressionFactory.CreateDecompressPath(outPath, storedName);
			CommpressFile.Decompress(inFilePath, outFilePath);
			return new string[] { outFilePath };
		}

		#endregion Public Methods

		#region Internal Methods

		/// <summary>
		/// Tells whether the file is a Commpress container.
		/// </summary>
		/// <param name="filePath">The file to look at.</param>
		/// <returns>True for a Commpress container.</returns>
		internal static bool IsCommpressFile(string filePath)
		{
			return CommpressFile.IsCommpressFile(filePath);
		}

		#endregion Internal Methods
	}
}
