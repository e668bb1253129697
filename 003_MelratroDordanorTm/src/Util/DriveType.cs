using System.IO;

namespace Melratro.Dordanor.Tm.Util
{
    /// <summary>
    /// Used by the Windows GetDriveType() function.
    /// </summary>
    public enum DriveType
    {
        /// <summary>
        /// Starts at one because the Windows values zero and one are both folded into Unknown here.
        /// </summary>
        Unknown    = 1,
        Removable  = 2,
        Fixed      = 3,
        Remote     = 4,
        CDRom      = 5,
        RAMDisk    = 6,
    }
}
