using System;
using System.IO;

namespace Melratro.Dordanor.Tm.Util
{
	/// <summary>
	/// The Path IO class has been extended to provide additional functionality not present
	/// in the Microsoft Path class. This class includes a method for checking path and
	/// drive validity.
	/// </summary>
	///     <threadsafety static="true" instance="true"/>
	public static class PathIOExtension
	{
		#region Constructors

		//This class has all Static Members.
		//The class is static, so no instances can be created.


		#endregion Constructors

		#region Public Static Methods

		/// <summary>
		/// Checks the validity of the path. IOExtIsPathValid validates the drive as existing
		/// and then checks the path on that drive; invalid paths return false.
		/// </summary>
		/// <param name="PathToValidate">
		/// Path to validate IE.) "d:\test\test.doc"
		/// </param>
		/// <returns>
		/// True = valid path
		/// False = invalid path
		/// </returns>
		public static bool IOExtIsPathValid(this string PathToValidate)
		{
			bool bReturn = false;

			// Null or empty input returns false.
			if ( (PathToValidate != null) && (PathToValidate.Length > 0) )
			{
				// Ensure that the path ends with a backslash
				if (!PathToValidate.EndsWith("\\"))
				{
					// A bare drive such as "C:" becomes "C:\". Its root then matches the "C:\"
					// form returned by GetLogicalDrives, compared without case.
					PathToValidate = PathToValidate + "\\";
				}
				// Get the root of the path (the drive prefix, e.g. "C:\") and hope that it exists.
				string drive = Path.GetPathRoot(PathToValidate);
				// The are physical drives on the local machine.
				string[] drives = Directory.GetLogicalDrives();

				// Check to see if the drive exists
				foreach(string d in drives)
				{
					// compare both to uppercase
					if (d.ToUpper() == drive.ToUpper())
					{
						// If the drive letter is matches then the drive exists.  Now check the path.
						// Catch argument exceptions and turn them into a false return
						try
						{
							// Only the drive is checked for existence; the rest of the path only
							// has to parse. GetDirectoryName returns null for a root such as
							// "C:\", which counts as valid. "d:\test\test.doc\" yields
							// "d:\test\test.doc".
							if (Path.GetDirectoryName(PathToValidate) != null)
							{
								if (Path.GetDirectoryName(PathToValidate).Length > 0)
								{
									// path is valid
									bReturn = true;
								}
							}
							else
							{
								// the path is the root directory of the drive
								bReturn = true;
							}
						}
						catch(ArgumentException)
						{
							// Invalid path characters make GetDirectoryName throw
							// ArgumentException, which is reported as false.
							bReturn = false;
						}
					}
				}
			}
			// else return false, because there is a problem with the path.
			return bReturn;
		}

		#endregion Public Static Methods
	}
}
