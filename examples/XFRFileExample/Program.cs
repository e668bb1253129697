using System;
using System.IO;
using Melratro.Dordanor.Tm;

namespace XFRFileExample
{
	/// <summary>
	/// Writes an .xfr trigger that sends a data file to a mailbox, with a class and an archive
	/// ID. Usage: XFRFileExample.exe ACCOUNT USERID DATAFILE FOLDER [CLASS]
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length < 4)
			{
				Console.WriteLine("Usage: XFRFileExample ACCOUNT USERID DATAFILE FOLDER [CLASS]");
				return 1;
			}
			string overClass = (args.Length > 4) ? args[4] : null;
			XFRFile trigger = new XFRFile(args[0], args[1], Path.GetFullPath(args[2]), overClass, null);
			string name = Path.GetFileName(args[2]);
			trigger.CreateXFRFile(args[3], name, DateTime.Now.ToString("yyyyMMddHHmmss"));
			string written = Path.Combine(args[3], name + ".xfr");
			Console.WriteLine("Wrote " + written + ":");
			Console.Write(File.ReadAllText(written));
			return 0;
		}
	}
}
