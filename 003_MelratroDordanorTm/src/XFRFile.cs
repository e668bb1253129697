/*
 * Builds a small text instruction file with a .xfr extension that names the receiver and the file
 * definition for a transfer. A constructor validates and stores the receiver account, user and
 * definition, plus optional site and class overrides. CreateXFRFile then writes the file, with an
 * archive ID line when one is given. Accounts starting with SENDEDI or EDI, in any case, are
 * written without a user ID and need none.
 */
using System;
using System.IO;
using System.Text;

namespace Melratro.Dordanor.Tm {
	/// <summary>
	/// This class represents an instruction set file to send our TM
	/// See the Transport Manager instruction set documentation for
	/// informationon how to generate este file
	/// </summary>
	public class XFRFile 
	{
		// Member variables related to the file
		private string m_ReceiveAccount;
		private string m_ReceiveUserID;
		private string m_OverClass;
		private string m_OverSite;
		private string m_FileDefinition;
		
		/// <summary>
		/// Constructor
		/// </summary>
	/// <param name="receiveAccount">The receiver's account id</param>
	/// <param name="receiveUserID">The receiver's user id</param>
	/// <param name="fileDefinition">The ADL file to use with the transfer</param>
		public XFRFile( String receiveAccount, String receiveUserID, String fileDefinition )
		{
			// Check the parms
			CheckRequiredParams( receiveAccount, receiveUserID, fileDefinition );
			
			// Set member variables
			this.m_ReceiveAccount = receiveAccount;
			this.m_ReceiveUserID = receiveUserID;
			this.m_FileDefinition = fileDefinition;
		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="receiveAccount">The receiver's account id</param>
		/// <param name="receiveUserID">The receiver's user id</param>
		/// <param name="fileDefinition">The ADL file to use with the transfer</param>
		/// <param name="overClass">The overridden class code in TM</param>
		/// <param name="overSite">The overridden site code in TM</param>
		public XFRFile( String receiveAccount, String receiveUserID, String fileDefinition, String overClass, String overSite )
		{
			// Check the parms
			CheckRequiredParams( receiveAccount, receiveUserID, fileDefinition );
			
			// Set member variables
			this.m_ReceiveAccount = receiveAccount;
			this.m_ReceiveUserID = receiveUserID;
			this.m_FileDefinition = fileDefinition;

			// The overrides are not validated; null or empty values are simply skipped when the
			// file is written.
			this.m_OverClass = overClass;
			this.m_OverSite = overSite;
		}
		
		/// <summary>
		/// Create the XFR file on the local file system
		/// </summary>
		/// <param name="destinationPath">The path to write the file to</param>
		/// <param name="XFRFileName">The file name to use</param>
		/// <param name="archiveID">The archive ID to use if you want to override the one in the ADL</param>
		public void CreateXFRFile( String destinationPath, String XFRFileName, String archiveID )
		{
			// do some basic parameter checking
			if ((destinationPath == null) || (destinationPath.Length == 0)) {
				throw new ArgumentException("destinationPath cannot be null or blank.", "destinationPath");
			}
			
			if ((XFRFileName == null) || (XFRFileName.Length == 0)) {
				throw new ArgumentException("XFRFileName cannot be null or blank.", "XFRFileName");
			}
			
			if ((archiveID == null) || (archiveID.Length == 0)) {
				throw new ArgumentException("archiveID cannot be null or blank.", "archiveID");
			}
			
			// Unlike the two-argument overload, this one requires an archive ID, so the written
			// file always ends with an archive line.
			this.CreateTheXFRFile(destinationPath, XFRFileName, archiveID);
		}
		
		/// <summary>
		/// Create the XFR file on the local file system
		/// </summary>
		/// <param name="destinationPath">The path to write the file to</param>
		/// <param name="XFRFileName">The file name to use</param>
		public void CreateXFRFile( String destinationPath, String XFRFileName )
		{
			// do some basic parameter checking
			if ((destinationPath == null) || (destinationPath.Length == 0)) {
				throw new ArgumentException("destinationPath cannot be null or blank.", "destinationPath");
			}
			
			if ((XFRFileName == null) || (XFRFileName.Length == 0)) {
				throw new ArgumentException("XFRFileName cannot be null or blank.", "XFRFileName");
			}
			
			// OK, write the file
			this.CreateTheXFRFile(destinationPath, XFRFileName, null);
		}
		
		/// <summary>
		/// Private method
		/// </summary>
		/// <param name="destinationPath">The path to write the file to</param>
		/// <param name="XFRFileName">The file name to use</param>
		/// <param name="archiveID">The archive ID to use if you want to override the one in the ADL</param>
		private void CreateTheXFRFile( String destinationPath, String XFRFileName, String archiveID ) {
			// OK, write the file and close it
			
			// Append a slash to the path if it does not exist
			if (!destinationPath.EndsWith(@"\")) {
				// The path is joined by concatenation, so C:\out with the name job1 gives
				// C:\out\job1.xfr.
				destinationPath += @"\";
			}
			
			// write the files out
			using (FileStream fs = File.Create(destinationPath + XFRFileName + ".xfr")) {
				// File.Create replaces any existing file of that name and does not create a
				// missing folder. The text is written in the platform's default encoding.
				using (StreamWriter w = new StreamWriter(fs, Encoding.Default)) {
					// Construct the Receiver's account information
					string receiveInstructionLine = "";
					
					// EDI-type accounts are written alone, and every other account is written as
					// account.user.
					if ( this.m_ReceiveAccount.ToUpper().StartsWith("SENDEDI") || this.m_ReceiveAccount.ToUpper().StartsWith("EDI")) {
						receiveInstructionLine = this.m_ReceiveAccount;
					}
					else {
						receiveInstructionLine = this.m_ReceiveAccount + "." + this.m_ReceiveUserID;
					}
					// Check and see if there is a site override
					if ((this.m_OverSite != null) && (this.m_OverSite.Length > 0)) {
						// With account ACC1, user U1, site S2 and class C3, the line becomes
						// ACC1.U1@S2/C3.
						receiveInstructionLine = receiveInstructionLine + "@" + this.m_OverSite;
					}
					
					// Check and see if there is a class override
					if ((this.m_OverClass != null) && (this.m_OverClass.Length > 0)) {
						// The exact value Z*BLK*Z writes a slash with no class after it, e.g.
						// ACC1.U1/.
						if(this.m_OverClass == "Z*BLK*Z"){
							receiveInstructionLine = receiveInstructionLine + "/";
						}
						else{
							receiveInstructionLine = receiveInstructionLine + "/" + this.m_OverClass;
						}
					}
					// write out the receive account and mailbox line
					w.WriteLine(receiveInstructionLine);
					
					// write out the file definition line
					w.WriteLine(this.m_FileDefinition);
					
					// Check and see if an archive flag is needed
					if ((archiveID != null) && (archiveID.Length > 0)) {
						// need to write the archive line
						w.WriteLine("[" + archiveID + "]");
					}
					
					// flush the stream writer
					w.Flush();
				}
			}
		}
		
		/// <summary>
		/// Check required parameters and if anything is wrong toss an exception back
		/// to the caller
		/// </summary>
		/// <param name="receiveAccount">receive account id</param>
		/// <param name="receiveUserID">receive user id</param>
		/// <param name="fileDefinition">ADL file name</param>
		private void CheckRequiredParams( String receiveAccount, String receiveUserID, String fileDefinition ) {
			// Do some basic parameter checking
			bool isEdiType = false;
			
			// Only an EDI-type account may omit the user ID; every other account needs a non-empty
			// one, and the file definition is always required.
			if ((receiveAccount == null) || (receiveAccount.Length == 0)) {
				throw new ArgumentException("receiveAccount cannot be null or blank.", "receiveAccount");
			}
			
			// This is the same case-insensitive prefix test that CreateTheXFRFile uses, so a
			// constructed object always has what its receive line needs.
			if (receiveAccount.ToUpper().StartsWith("SENDEDI") || receiveAccount.ToUpper().StartsWith("EDI")) {
				isEdiType = true;
			}
			
			if (!isEdiType) {
				if ((receiveUserID == null) || (receiveUserID.Length == 0)) {
					throw new ArgumentException("receiveUserID cannot be null or blank.", "receiveUserID");
				}
			}
			else {
				receiveUserID = "";
			}
			
			if ((fileDefinition == null) || (fileDefinition.Length == 0)) {
				throw new ArgumentException("fileDefinition cannot be null or blank.", "fileDefinition");
			}
		}
	}
}
