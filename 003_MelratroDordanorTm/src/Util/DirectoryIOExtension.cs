using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

namespace Melratro.Dordanor.Tm.Util
{
	/// <summary>
	/// The Directory IO class has been extended to provide additional functionality not present
	/// in the Microsoft Directory class. This class includes methods for getting the drive type,
	/// and getting all files of a specific extension.
	/// </summary>
	///     <threadsafety static="true" instance="true"/>
	public static class DirectoryIOExtension
	{
		#region Constructor(s)
		
		// Static class. Creating an instance is forbidden DirectoryIOExtension.
		// The member functions available are static.

		#endregion Constructor(s)

		#region Private InteropSrv Methods

		// Used by GetDriveType to return the drive type.
		[DllImport("kernel32.dll")]
		private static extern long GetDriveType(string driveLetter);

		#endregion Private InteropSrv Methods

		#region Public Methods

		/// <summary>
		/// Used to get the type of drive that is passed in. This method uses InteropServices to
		/// call the kernel32 function GetDriveType. This function calls the interop service
		/// which must have permission to execute.
		/// </summary>
		/// <param name="driveLetter">Drive letter including the colon and backslash i.e.)"a:\</param>
		/// <returns>0 = Unknown drive type,
		/// 1 = The root directory does not exist,
		/// 2 = Removable drive,
		/// 3 = HardDrive, fixed,
		/// 4 = Remote Drive,
		/// 5 = CD-ROM drive,
		/// 6 = RAM disk.
		/// </returns>
		public static int IOExtGetDriveType(this string driveLetter)
		{
			if ( (driveLetter == null) || (driveLetter.Length == 0) )
			{
				throw new ArgumentException("The parameter cannot be null or blank.", "driveLetter");
			}
			return (int)GetDriveType(driveLetter);
		}

		/// <summary>
		/// The method accepts a 3 letter extension without the "." and returns an ArrayList of
		/// Strings containing the names of the files that have that extension. The search pattern
		/// is provided to the Directory.GetFiles method, and then the results are filtered
		/// so that only files with exactly that extension are kept.
		/// </summary>
		/// <param name="extension"></param>
		/// <param name="path"></param>
		/// <returns>ArrayList containing Strings, the path to each file found.</returns>
		public static ArrayList GetFilesByExtension(string path, string extension)
		{
			if ( (path == null) || (path.Length == 0) )
			{
				throw new ArgumentException("Argument cannot be null or blank.", "path");
			}

			if ( (extension == null) || (extension.Length == 0) )
			{
				throw new ArgumentException("Argument cannot be null or blank.", "extension");
			}

			if ( (extension != null) && (extension.Length > 3) )
			{
				throw new ArgumentException("Argument cannot be more than 3 characters.", "extension");
			}

			// With a three-character extension, the Windows search pattern also matches longer
			// extensions, e.g. "*.log" returns "a.logx". The loop below keeps only exact matches.
			string strExt = "*." + extension;
			ArrayList alReturn = new ArrayList();
			
			// Don't get the files with no extensions, and / or the directories. 
			string[] foundFiles = Directory.GetFiles(path, strExt);
			string strDotExt = "." + extension;
			foreach(string fileFound in foundFiles)
			{	
				string strFoundFileExt  = Path.GetExtension(fileFound);
				// Case-insensitive, as Windows file names are: "A.LOG" is kept for "log".
				if (string.Compare(strFoundFileExt, strDotExt, true) == 0)
				{
					alReturn.Add(fileFound);
				}
			}			
			// Drops spare capacity, since the list is handed to the caller as is.
			alReturn.TrimToSize();
			return alReturn;						
		}		

		#endregion Public Methods
	}
}
