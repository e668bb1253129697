using System;
using System.Collections;

using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// IEDistributionList : Represents an IE Distribution List
	/// </summary>
	public class IEDistributionList
	{

		#region Fields
			// m_DistMailboxes : Collection of DistributionMailbox
			private ArrayList	m_DistMailboxes;

			private string		m_Name;
			private string		m_FunctionCommand;  // defaults to "N" functioncommand: define=N, append=A, delete=D
			private string		m_Type;		// type: O=Outbound

		#endregion

		#region Accessor functions
			public string Name
			{
				set { m_Name = value; }
				get { return m_Name; }
			}

			public string FunctionCommand 
			{
				set { m_FunctionCommand = value; }
				get { return m_FunctionCommand; }
			}

			public string Type
			{
				set { m_Type = value; }
				get { return m_Type; }
			}

            public int Count
            {
                get { return m_DistMailboxes.Count; }
            }
		#endregion

		#region Constructor
			public IEDistributionList()
			{
				m_DistMailboxes = new ArrayList();
				m_FunctionCommand = "N";
				m_Type = "";
			}
		#endregion

		#region Methods
			/// <summary>
			/// Add : Adds a Distribution Mailbox object to the list
			/// </summary>
			public void	Add(DistributionMailbox box)
			{
				if (box != null)
				{
					m_DistMailboxes.Add(box);
				}
				else
				{
					// A null mailbox is rejected here because building the command reads its
					// Account and UserID.
					throw new System.ArgumentException("Distribution box cannot be null.", "box");
				}
			}
			/// <summary>
			/// GetIEDefine : Builds the JCL for to define the Distribution list
			/// </summary>
			public string GetIEDefineCommand()
			{
				string		strIEDist	= "";
				string		strAccount	= "";
				string		strUserID	= "";
				
				// An empty list yields an empty string rather than a command with a zero count, so
				// callers must check for "" before sending.
				if (m_DistMailboxes.Count > 0)
				{
					foreach(DistributionMailbox mbox in m_DistMailboxes)
					{
						strAccount = mbox.Account;
						strUserID = mbox.UserID;
						// Each member takes a fixed 20 characters (4 blanks, 8 account, 8 user
						// id), so two mailboxes add 40 characters after the header.
						strIEDist = strIEDist + "".PadRightMax(4)		// skip the first 4 blanks
							+ strAccount.PadRightMax(8)
							+ strUserID.PadRightMax(8);

					}
					// The count is zero-padded to four digits, e.g. 3 mailboxes gives "0003".
					string dCount = m_DistMailboxes.Count.ToString();
					// The header is 8 name, 1 function, 1 type, the "1" and 4 count characters, 15
					// in all, and must stay in this order.
					return "site passthru s SDILSTD '" +
						m_Name.PadRightMax(8) +
						m_FunctionCommand.PadRightMax(1) +
						m_Type.PadRightMax(1) +
						"1" +                           // always 1 for IMS
						dCount.PadLeftZeroMax(4) +
						strIEDist +
						"'";
				}
				return "";
			}
		#endregion
	}
}
