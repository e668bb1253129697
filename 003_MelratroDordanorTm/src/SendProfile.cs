using System;

namespace Melratro.Dordanor.Tm
{
	/*
	 * This object contains all the elements contained in a send profile. It can be used outside
	 * the transfer manager module to create profiles that can later be sent by the sendfile method.
	 * Use a send profile creator object to create a new profile from a base file like in:
	 * OUTBOX\\xxx.snd and OUTBOX^\\xxx.txt or from an XFR file.
	 */
	public class SendProfile
	{
		private string m_ID;
		private string m_TriggerFilePath;
		private string m_DataFilePath;
		private string m_ClassCode;
		private string m_OverClassCode;
		private string m_ReceiveAccount;
		private string m_ReceiveUserID;
		private string m_OverSiteCode;
		private string m_EDIAlias;
		private bool m_EDI;

		public string ID
		{
			get
			{
				return m_ID;
			}
			set
			{
				m_ID = value;
			}
		}
		public string TriggerFilePath
		{
			get
			{
				return m_TriggerFilePath;
			}
			set
			{
				m_TriggerFilePath = value;
			}
		}
		public string DataFilePath
		{
			get
			{
				return m_DataFilePath;
			}
			set
			{
				m_DataFilePath = value;
			}
		}
		public string ClassCode
		{
			get
			{
				return m_ClassCode;
			}
			set
			{
				m_ClassCode = value;
				// Class codes are stored trimmed and upper case, so " ab " becomes "AB".
				if (m_ClassCode != null)
				{
					m_ClassCode = m_ClassCode.Trim();
					m_ClassCode = m_ClassCode.ToUpper();
				}
			}
		}
		public string OverClassCode
		{
			get
			{
				return m_OverClassCode;
			}
			set
			{
				m_OverClassCode = value;
				if (m_OverClassCode != null)
				{
					m_OverClassCode = m_OverClassCode.Trim();
					m_OverClassCode = m_OverClassCode.ToUpper();
				}
			}
		}
		public string ReceiveAccount
		{
			get
			{
				return m_ReceiveAccount;
			}
			set
			{
				m_ReceiveAccount = value;
				// Spaces are removed anywhere, so "my acct" becomes "myacct"; assigning null
				// throws.
				m_ReceiveAccount = m_ReceiveAccount.Replace(" ", "");
			}
		}
		public string ReceiveUserID
		{
			get
			{
				return m_ReceiveUserID;
			}
			set
			{
				m_ReceiveUserID = value;
				// Spaces are removed anywhere; assigning null throws.
				m_ReceiveUserID = m_ReceiveUserID.Replace(" ", "");
			}
		}
		public string OverSiteCode
		{
			get
			{
				return m_OverSiteCode;
			}
			set
			{
				m_OverSiteCode = value;
			}
		}
		public string EDIAlias
		{
			get
			{
				return m_EDIAlias;
			}
			set
			{
				m_EDIAlias = value;
			}
		}
		public bool EDI
		{
			get
			{
				return m_EDI;
			}
			set
			{
				m_EDI = value;
			}
		}

		/// <summary>
		/// Every string starts empty, not null, so the validators report missing fields as blank.
		/// EDI starts false.
		/// </summary>
		public SendProfile()
		{
			m_ID = "";
			m_TriggerFilePath = "";
			m_DataFilePath = "";
			m_ClassCode = "";
			m_OverClassCode = "";
			m_ReceiveAccount = "";
			m_ReceiveUserID = "";
			m_OverSiteCode = "";
			m_EDIAlias = "";
		}
	}
}
