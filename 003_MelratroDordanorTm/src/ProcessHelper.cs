/*
 * Starts an external program, optionally hidden, and either waits for it and returns its exit code
 * or returns 0 at once.
 */
using System.Diagnostics;


namespace Melratro.Dordanor.Tm
{
	class ProcessHelper
	{		
		public ProcessHelper()
		{

		}

		public int LaunchProcess(string processPath, string command, string parameters, string workingDirectory, bool runHidden, bool asynchLaunch)
		{
			int rc = 0;
			ProcessStartInfo processInfo = new ProcessStartInfo();
			processInfo.Arguments = parameters;
			// A trailing backslash on processPath gives a doubled separator here.
			processInfo.FileName = processPath + @"\" + command;

			if(runHidden)
			{
				processInfo.WindowStyle = ProcessWindowStyle.Hidden;
			}
			else
			{
				processInfo.WindowStyle = ProcessWindowStyle.Normal;
			}
			
			processInfo.WorkingDirectory = workingDirectory;

			Process newProcess = Process.Start(processInfo);

			if(newProcess != null)
			{
				// Asynchronous launches return 0, since ExitCode is read only after WaitForExit.
				if(!asynchLaunch)
				{
					newProcess.WaitForExit();
					rc = newProcess.ExitCode;
				}
			}
			else
			{
				// Process.Start returns null when it starts no new process.
				throw new TransferManagerException("Unable to start the process, it might already be running. Process returned from the start call was null.");
			}

			newProcess.Dispose();
			return rc;		
		}
	}
}
