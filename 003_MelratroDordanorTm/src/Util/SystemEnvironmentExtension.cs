using System;
using System.IO;

namespace Melratro.Dordanor.Tm.Util
{
	/// <summary>
	/// Extends the Environment class with the folder of the engine and a readable name of the
	/// operating system.
	/// </summary>
	///     <threadsafety static="true" instance="true"/>
	public static class SystemEnvironmentExtension
	{
		#region Public Methods

		/// <summary>
		/// Gets the folder that holds the engine assembly, with no trailing separator.
		/// </summary>
		/// <returns>The full path of the engine assembly's folder.</returns>
		public static string GetTMEngineAssemblyPath()
		{
			string assemblyPath = typeof(SystemEnvironmentExtension).Assembly.Location;
			return Path.GetDirectoryName(Path.GetFullPath(assemblyPath));
		}

		/// <summary>
		/// Gets the name and version of the operating system, e.g. "Microsoft Windows NT 10.0.19045.0".
		/// </summary>
		/// <returns>The operating system as a reader would name it.</returns>
		public static string GetReadableWindowsVersion()
		{
			return Environment.OSVersion.VersionString;
		}

		#endregion Public Methods
	}
}
