/*
 * Provides one shared dialer object that chooses a modem, writes a phone-book entry for a number
 * with it, and reports the dial connection state. GetDialerInstance creates the instance lazily
 * while holding a static lock, and the LoggingOn setter takes the same lock.
 * SetGenericPhoneBookEntry checks its strings, looks up the named modem by exact name among those
 * GetSystemModems returns, falls back to the last modem in that list, and passes the chosen modem
 * to SetEntry. The connection checks compare GetConnectionStatus with fixed state codes, and
 * GetConnectionStatusText turns those codes into progress messages.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace EvnoRex
{
	/// <summary>
	/// Signature for dial progress notifications: a message id, the current connection state code
	/// and an error code, marshalled as a function pointer through DelegateWrapper.
	/// </summary>
	public delegate void AsyncDialCallback(int message,int currentState,int error);

	#region DialModemClass
	/// <summary>
	/// Plain holder for a modem's name and type description; FindModem matches on Name using exact,
	/// case-sensitive equality.
	/// </summary>
	public sealed class DialModem
	{
		private string m_Name = null;			
		public string Name
		{
			get {return m_Name;}
			set {m_Name=value;}
		}

		private string m_TypeDescription = null;
		public string TypeDescription
		{
			get {return m_TypeDescription;}
			set {m_TypeDescription = value;}
		}			
	}
	#endregion

	public sealed partial class MelratroDialer
	{
		private int m_DialConnectionHandle = 0;
		private bool m_LoggingOn = false;
		private bool m_LoggedError = false;
		/// <summary>
		/// Lazily created single instance, assigned only inside GetDialerInstance while
		/// m_SyncObject is held.
		/// </summary>
		private static MelratroDialer m_MelratroDialInstance = null;
		/// <summary>
		/// Static lock shared by instance creation and the LoggingOn setter, so both go through one
		/// monitor.
		/// </summary>
		private static System.Object m_SyncObject = new System.Object();

		public bool LoggingOn
		{
			set
			{
				try
				{
					System.Threading.Monitor.Enter(m_SyncObject);
					m_LoggingOn = value;
				}
				finally
				{
					System.Threading.Monitor.Exit(m_SyncObject);
				}
			}

		}

		/// <summary>
		/// Private, so instances can only be obtained through GetDialerInstance.
		/// </summary>
		private MelratroDialer()
		{		
			m_DialConnectionHandle = 0;
			m_LoggingOn = false;		
			m_LoggedError = false;			
		}

		#region GetInstance

		/// <summary>
		/// The outer null test skips the lock once the instance exists; the inner test stops two
		/// threads that both saw null from each building an instance.
		/// </summary>
		public static MelratroDialer GetDialerInstance()
		{
			if (m_MelratroDialInstance == null)
			{
				try
				{
					System.Threading.Monitor.Enter(m_SyncObject);

					if (m_MelratroDialInstance == null)
					{
						m_MelratroDialInstance=new MelratroDialer();
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(m_SyncObject);
				}
			}
			return m_MelratroDialInstance;
		}
		#endregion

		#region GetSystemModem
		/// <summary>
		/// Picks the last modem in the list, or returns null when the list is empty; for example,
		/// with three modems the one at index 2 is returned.
		/// </summary>
		public DialModem GetSystemModem()
		{
			ArrayList Modems = GetSystemModems();
			DialModem systemModem;

			if (Modems.Count > 0)
			{
				systemModem = Modems[Modems.Count - 1] as DialModem;				
			}
			else
			{							
				systemModem = null;	
			}
			return systemModem;	
		}
		#endregion

		#region SetGenericPhoneBookEntry
		/// <summary>
		/// A null or empty modemName, or one that matches no modem, falls back to GetSystemModem;
		/// the method throws only when that fallback is also null.
		/// </summary>
		public void SetGenericPhoneBookEntry(string entryName,string phoneNumber,string modemName)
		{
			DialModem localModem = null;

			if (phoneNumber == string.Empty || phoneNumber == null)
			{
				throw new ArgumentException("The phoneNumber cannot be null.",
					"phoneNumber");
			}
			if (entryName == string.Empty || entryName == null)
			{
				throw new ArgumentException("The entryName cannot be null.",
					"entryName");
			}

			bool foundModem=true;
			localModem=FindModem(modemName);

			if (localModem == null)
			{
				localModem=GetSystemModem();
			}
			if (localModem == null)
			{
				foundModem=false;
			}
			if (foundModem)
			{
				SetEntry(entryName,phoneNumber,localModem);	
			}
			else
			{
				throw new Exception("Unable to create the phone-book because no modem exists on the system.");
			}
		}
		#endregion

		#region FindModem
		/// <summary>
		/// Linear scan that returns the first modem whose Name equals modemName, or null when the
		/// name is null or empty or nothing matches.
		/// </summary>
		private DialModem FindModem(string modemName)
		{
			int counter = 0;
			DialModem localModem;
			DialModem matchingModem = null;
			ArrayList systemModems = null;

			localModem = null;
			
			if (modemName != string.Empty && modemName != null)
			{	
				systemModems = GetSystemModems();
				while ( counter < systemModems.Count)
				{
					localModem=(systemModems[counter] as DialModem);

					if (localModem.Name.Equals(modemName))
					{
						matchingModem = localModem;
						break;
					}
					counter++;
				}
			}
			return matchingModem;
		}
		#endregion
		
		#region IsDialConnected,IsDialDisconnected 
		/// <summary>
		/// True only for the final connected code 0x2000; every intermediate dialing state returns
		/// false.
		/// </summary>
		public bool IsDialConnected()
		{	
			const int RASCS_Connected = 0x2000;

			int state = GetConnectionStatus();

			return state == RASCS_Connected;
		}
		
		/// <summary>
		/// True only for the disconnected code 0x2001, so a connection still in progress counts as
		/// neither connected nor disconnected.
		/// </summary>
		public bool IsDialDisconnected()
		{				
			const int RASCS_Disconnected = 0x2001;

			int state = GetConnectionStatus();

			return state == RASCS_Disconnected;
		}
		#endregion

		#region GetConnectionStatusText
		/// <summary>
		/// Codes that are not listed reach the default branch and yield an empty string;
		/// Authenticate and AuthNotify share one message.
		/// </summary>
		public string GetConnectionStatusText(int connectedState)
		{
			
			//Statics support	

			const int RASCS_Connected =  0x2000; 
			const int RASCS_Disconnected = 0x2001; 
			const int RASCS_OpenPort = 0;
			const int RASCS_PortOpened = 1;
			const int RASCS_ConnectDevice = 2;
			const int RASCS_DeviceConnected = 3;
			const int RASCS_Authenticate = 5;
			const int RASCS_AuthNotify = 6;
			const int RASCS_AuthProject = 0xA;
			const int RASCS_AuthLinkSpeed = 0xB;
			const int RASCS_Authenticated = 0xE;

			
			string resultMessage = string.Empty;

			switch (connectedState)
			{
				case RASCS_OpenPort:
					resultMessage = "Opening the communication port...";
					break;
				
				case RASCS_PortOpened:
					resultMessage = "Successfully opened communication port.";
					break;
				
				case RASCS_ConnectDevice:
					resultMessage = "Dialing network...";
					break;
				
				case RASCS_DeviceConnected:
					resultMessage = "Modem connection completed successfully.";
					break;
				
				case RASCS_Authenticate:
					resultMessage = "Authenticating to server...";
					break;
				
				case RASCS_Authenticated:
					resultMessage = "Authentication completed successfully.";
					break;
				
				case RASCS_AuthNotify:
					resultMessage = "Authenticating to server...";
					break;
				
				case RASCS_AuthLinkSpeed:
					resultMessage = "Determining connection speed...";
					break;
				
				case RASCS_AuthProject :
					resultMessage = "Negotiating network connection...";
					break;

				case RASCS_Connected:
					resultMessage = "Connected.";
					break;
				
				case RASCS_Disconnected:
					resultMessage = "Disconnected.";
					break;
				
				default:
					break;
			}
			return resultMessage;
		}
		#endregion

		#region DelegateWrapper
		/// <summary>
		/// Sequential layout, with the delegate marshalled as a function pointer, makes the
		/// callback a single native function-pointer field.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class DelegateWrapper
		{
			[MarshalAs(UnmanagedType.FunctionPtr)]
			public AsyncDialCallback CallBackDel;
		}
		#endregion
	
	}
}
