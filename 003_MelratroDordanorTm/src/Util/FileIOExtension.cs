using System;
using System.IO;

namespace Melratro.Dordanor.Tm.Util
{
	/// <summary>
	/// The File class has been extended to provide additional functionality not present
	/// in the Microsoft File class. This class includes a method for deleting read only
	/// files.
	/// </summary>
	///     <threadsafety static="true" instance="true"/>
	public sealed class FileIOExtension
	{
		#region Constructor(s)
		
		// Private constructor. Creating an instance is forbidden FileIOExtension.
		// The member functions available are static.
		
		private FileIOExtension() 
		{
		}
		
		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Provides the ability to delete read-only files.
		/// </summary>
		/// <param name="path">Path to the file to delete.</param>
		/// <param name="forceDelete">True indicated that the read-only attribute will be removed before
		/// deleting the file.</param>
		public static void Delete(string path, bool forceDelete)
		{
			if ( (path == null) || (path.Length == 0) )
			{
				throw new ArgumentException("The parameter cannot be null or blank.", "path");
			}

			// A missing file is not an error; nothing happens.
			if (File.Exists(path))
			{
				if (forceDelete)
				{
					// Resetting the attributes clears read-only, so File.Delete succeeds on a
					// read-only file.
					File.SetAttributes(path, FileAttributes.Normal);
					File.Delete(path);
					return;
				}
				// Without forceDelete, a read-only file makes File.Delete throw.
				File.Delete(path);
			}
		}

		#endregion Public Methods
	}
}
