
/*
 * Abstract compress and decompress operations for concrete compressors; decompression returns a
 * string array.
 */
namespace Melratro.Dordanor.Tm
{
	public abstract class TMFileCompression
	{
		public abstract void RunCompress(string inFilePath, string outFilePath);
		public abstract string[] RunDecompress(string inFilePath, string outPath);
	}

}
