namespace Melratro.Dordanor.Tm
{
  /// <summary>Defines the compression types used for transferred files.</summary>
  public enum CompressionType
  {
    /// <summary>
    /// Values keep declaration order, so None is zero and the default choice.
    /// </summary>
    None, //No compression, just copy the files over
    COMMPRESS, //Compress using the Commpress library
    ZIP, //ZIP compression
  }
}
