using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Xml;
using System.Xml.XPath;

using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// Parses .tmc configuration files and applies their contents to the TransferManager configuration database.
	/// </summary>
	public class TMCFileParser
	{
		// File locations //
		private string[] m_TMCFilePaths;

		// XML Doc //
		private System.Xml.XmlDocument m_TMCXmlDoc;

		// Existing Lists //
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_ExistingProfiles;
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_ExistingSites;
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_ExistingMailboxes;
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_ExistingGroups;
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_ExistingPreProcesses;
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_ExistingPostProcesses;

		// Current Add Lists //
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_CurrentAddSendClasses;
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_CurrentAddReceiveClasses;
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_CurrentAddGroups;
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_CurrentAddPreProcesses;
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_CurrentAddPostProcesses;
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_CurrentAddProfiles;
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_CurrentAddSites;
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_CurrentAddMailboxes;
		// Blacklisted Endpoints List //
		private BlacklistedEndpoints _blacklistedEndpoints;

		#region Public Methods/Wrapper Functions
        /// <summary>
        /// TMCFileParser constructor
        /// </summary>
		public TMCFileParser()
		{
			// One blacklist is built per parser and used for every site it reads.
			_blacklistedEndpoints = new BlacklistedEndpoints();
		}

        /// <summary>
        /// Takes all of the .tmc files in the directoryPath, turns the contents into XML DataSets, then updates the
        /// TransferManager database with that configuration data.
        /// </summary>
        /// <param name="directoryPath">The directory that houses the .tmc files to be processed.</param>
        /// <param name="deleteAfterProcess">A flag representing whether the files should be sent to the recycle bin after processing.</param>
		public void UpdateConfigFromDirectory(string directoryPath, bool deleteAfterProcess)
		{
			// Null and empty paths are rejected before the directory is searched.
			if (directoryPath == null)
			{
				throw new ArgumentNullException("directoryPath", "The parameter cannot be null.");
			}
			if (directoryPath.Length == 0)
			{
				throw new ArgumentException("The parameter cannot be blank.", "directoryPath");
			}

			// On Windows a three-letter extension pattern also matches longer extensions, so
			// "*.tmc" picks up names such as "a.tmcx" as well.
			string[] filenames = Directory.GetFiles(directoryPath, "*.tmc");
			try
			{
				UpdateConfig(filenames);
			}
			catch (Exception e)
			{
				// Any failure is wrapped with the directory name. Because the throw skips the
				// block below, files are only deleted after a run that did not throw.
				throw new TransferManagerException("Unable to process the .tmc file(s) in " + directoryPath + ". Error : " + e.Message, e);
			} //end try/catch

			//send all found .tmc files to the recycle bin //
			if (deleteAfterProcess)
			{
				foreach (string tmcFile in filenames)
				{
					// The true flag asks FileIOExtension for recycle-bin deletion rather than a
					// permanent delete.
					FileIOExtension.Delete(tmcFile, true);
				} //end foreach
			} //end if
		}

        /// <summary>
        /// A wrapper function around the underlying calls needed to parse the incoming TMCCommand objects and add/update/or delete
        ///     objects from/to the TransferManager database, access file, or whatever exists on the backend.
        /// </summary>
        /// <param name="TMCFilePaths">A string array of file paths to .tmc files (can be one .tmc file or multiple ones)</param>
		public void UpdateConfig(string[] TMCFilePaths)
		{
			if (TMCFilePaths == null)
			{
				throw new ArgumentNullException("TMCFilePaths", "The parameter cannot be null.");
			}
			// An empty array is a no-op and does not open the configuration database.
			if (TMCFilePaths.Length == 0)
			{
				return;
			}

			// get an active connection stream to walk through the //
			// existing configuration values in the Transfer Manager database //
			string connString = TMDatabaseHelper.GetConfigConnectionString();
			// Existing items are read once up front, and the connection is closed before parsing.
			// Later lookups see only this snapshot, not changes made while the files are applied.
			using(OleDbConnection configConn = new OleDbConnection(connString))
			{
				configConn.Open();

				// get the full list of items currently in the configuration database //
				m_ExistingSites = TMConfigManager.GetFullConfigList(new TMSite(), configConn);
				m_ExistingMailboxes = TMConfigManager.GetFullConfigList(new Mailbox(), configConn);
				m_ExistingProfiles = TMConfigManager.GetFullConfigList(new DialProfile(), configConn);
				m_ExistingGroups = TMConfigManager.GetFullConfigList(new Group(), configConn);
				m_ExistingPreProcesses = TMConfigManager.GetFullConfigList(new PreProcess(), configConn);
				m_ExistingPostProcesses = TMConfigManager.GetFullConfigList(new PostProcess(), configConn);
			} //end using
			
			// create a new ordered hashtables to hold what will be added //
			m_CurrentAddSites = new OrderedHashtable();
			m_CurrentAddMailboxes = new OrderedHashtable();
			m_CurrentAddProfiles = new OrderedHashtable();
			m_CurrentAddGroups = new OrderedHashtable();
			m_CurrentAddPreProcesses = new OrderedHashtable();
			m_CurrentAddPostProcesses = new OrderedHashtable();
			m_CurrentAddSendClasses = new OrderedHashtable();
			m_CurrentAddReceiveClasses = new OrderedHashtable();

			// cache the array of tmc file paths //
			m_TMCFilePaths = TMCFilePaths;

			// get the list of commands found in the .tmc file(s) //
			ArrayList configList = CreateFileContentList();
			// Files holding only comments or blank lines produce no commands and change nothing in
			// the database.
			if (configList.Count > 0)
			{
				// create the TMCCommand XML document //
				m_TMCXmlDoc = CreateConfigXML(configList);

				// determine what items to add, update, and delete //
				ProcessConfigXML();
			} //end if
		}
		#endregion //end Public Methods

		#region Private Methods: XML Manipulation
		/// <summary>
		/// Retrieves XPathNavigator and computes the specified XPATH, then returns a node iterator.
		/// </summary>
		/// <param name="XPath">The XPath to use on a TransferManager .tmc file</param>
		/// <returns>An XPathNodeIterator object.</returns>
		private XPathNodeIterator GetTMCXMLIterator(string XPath)
		{
			XPathNavigator nav = m_TMCXmlDoc.CreateNavigator();
			return nav.Select( XPath);
		}
		/// <summary>
		/// Gets the value stored within the "Value" attribute. 
		/// Specifically built to work with Property Nodes from TMC files.
		/// </summary>
		/// <param name="Iter">Node Iterator</param>
		/// <returns>Value stored within attribute "Value" or an empty string.</returns>
		private string GetCurrentPropertyValue(XPathNodeIterator Iter)
		{
			string retVal = "";
			// A Property node always gets a Value attribute from AddCommandProperty, so the
			// empty-string fallback matters mainly for nodes built some other way.
			XPathNodeIterator tempIter = Iter.Current.Select("@Value");
			if ( tempIter.Count == 1 )
			{
				tempIter.MoveNext();
				retVal = tempIter.Current.Value;
			} //end if
			return retVal;
		}
		/// <summary>
		/// Gets a String value for the specified property.
		/// Must be used in this order : DoesPropertyExist then GetStringSpecificPropertyValue
		/// </summary>
		/// <param name="Iter"></param>
		/// <param name="Nav"></param>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		private string GetStringSpecificPropertyValue(XPathNodeIterator Iter, XPathNavigator Nav, string propertyName)
		{
			string retVal = "";

			// Iter is this method's own copy of the reference, so the reselection inside
			// DoesPropertyExist never moves the caller's iterator.
			if ( DoesPropertyExist(ref Iter, Nav, propertyName) )
			{
				// move to the next position //
				Iter.MoveNext();

				// get the property value //
				string tempValue = GetCurrentPropertyValue(Iter);
				// An empty Value keeps the empty-string default, so a present but blank property
				// reads the same as a missing one.
				if ( tempValue.Length > 0 )
				{
					retVal = tempValue;
				} //end if
			} //end if

			return retVal;
		}
		/// <summary>
		/// Gets an integer value for the specified property.
		/// Must be used in this order : DoesPropertyExist then GetIntSpecificPropertyValue
		/// </summary>
		/// <param name="Iter"></param>
		/// <param name="Nav"></param>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		private int GetIntSpecificPropertyValue(XPathNodeIterator Iter, XPathNavigator Nav, string propertyName)
		{
			int retVal = 0; 

			// Iter is a local copy here as well, so callers looping over sections keep their own
			// position.
			if ( DoesPropertyExist(ref Iter, Nav, propertyName) )
			{
				// move to the next position //
				Iter.MoveNext();

				// get the property value //
				string tempValue = GetCurrentPropertyValue(Iter);
				if ( tempValue.Length > 0 )
				{
					// Any unparsable text gives 0, so "abc" and "99999999999" (beyond Int32) both
					// read as 0, the same as a missing property.
					try
					{
						retVal = Convert.ToInt32(tempValue);
					}
					catch (System.ArgumentException)
					{
						retVal = 0;
					}
					catch (System.FormatException)
					{
						retVal = 0;
					}
					catch (System.OverflowException)
					{
						retVal = 0;
					} //end try/catch
				} //end if
			} //end if

			return retVal;
		}
		/// <summary>
		/// Gets a boolean value for the specified property.
		/// Must be used in this order : DoesPropertyExist then GetBoolSpecificPropertyValue
		/// </summary>
		/// <param name="Iter"></param>
		/// <param name="Nav"></param>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		private bool GetBoolSpecificPropertyValue(XPathNodeIterator Iter, XPathNavigator Nav, string propertyName)
		{
			bool retVal = false; 

			if ( DoesPropertyExist(ref Iter, Nav, propertyName) )
			{
				// move to the next position //
				Iter.MoveNext();

				// get the property value //
				string tempValue = GetCurrentPropertyValue(Iter);

				// clean up simple cases where someone enters t or f for true or false //
				// doesn't cover all cases (1 for true, 0 for false) but it's mostly for convenience //
				if (tempValue == "T" || tempValue == "t")
				{
					tempValue = "True";
				}
				else if (tempValue == "F" || tempValue == "f")
				{
					tempValue = "False";
				} //end if
				
				// convert it //
				if ( tempValue.Length > 0 )
				{
					try
					{
						retVal = Convert.ToBoolean(tempValue);
					}
					catch (System.FormatException)
					{
						retVal = false;
					} //end try/catch
				} //end if
			} //end if

			return retVal;
		}

		/// <summary>
		/// A convenience function to handle config files sent by customers and from
		/// version 2.X of TransferManager
		/// </summary>
		/// <param name="oldValue">The old Config File value for the elementKey parameter</param>
		/// <param name="newValue">The new Config File value for the elementKey parameter</param>
		/// <param name="Iter">The XPath node iterator</param>
		/// <param name="Nav">The XPath navigator</param>
		/// <returns>The value to use in the other functions for TM 2.X and 3.X</returns>
		private string GetCorrectTMCPropertyValue(string oldValue, string newValue, ref XPathNodeIterator Iter, XPathNavigator Nav)
		{
			string retVal = "";

			// The old name is tried first, so when a section carries both spellings the old one
			// wins.
			if ( DoesPropertyExist(ref Iter, Nav, oldValue) )
			{
				retVal = oldValue;
			}
			else if ( DoesPropertyExist(ref Iter, Nav, newValue) )
			{
				// With neither spelling present the result is empty. The getters then look for a
				// property named "", find none and return their default.
				retVal = newValue;
			} //end if

			return retVal;
		}

		/// <summary>
		/// Determines if a particular property exists within the XML structure.
		/// </summary>
		/// <param name="Iter"></param>
		/// <param name="Nav"></param>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		private bool DoesPropertyExist(ref XPathNodeIterator Iter, XPathNavigator Nav, string propertyName)
		{
			// Replaces the caller's iterator with one over the Property children of Nav named
			// propertyName and moves it onto the match. A name that appears twice gives a count of
			// 2 and is treated as absent, so a duplicated line in a section makes that property
			// read as missing.
			Iter = Nav.Select("Property[@Name='" + propertyName + "']");
			if (Iter.Count == 1)
			{
				Iter.MoveNext();
				return true;
			} //end if
			return false;
		}
		#region Private Methods: Parsing the TMC File/TMC XML
		/// <summary>
		/// Reads all the lines of the .tmc file(s) and populates an array list with the contents.
		/// </summary>
		/// <returns>An array list with all the .tmc file(s) contents.</returns>
		private ArrayList CreateFileContentList()
		{
			ArrayList configList = new ArrayList();

			foreach (string currentFile in m_TMCFilePaths)
			{
				using(StreamReader tmcReader = new StreamReader(currentFile))
				{
					string tmcLine = "";
					while((tmcLine = tmcReader.ReadLine()) != null)
					{
						// Lines from every file go into one list in the order the paths were
						// given, so the files act as a single stream.
						configList = ProcessLine(tmcLine, configList);
					} //end while
				} // end using
			} //end foreach

			return configList;
		}

		/// <summary>
		/// Trims the current line, checks it against a comment, then adds it to the current array list if it is not a comment.
		/// </summary>
		/// <param name="currentLine">A .tmc file line</param>
		/// <param name="currentList">The current array list</param>
		/// <returns>An array list with all the .tmc file(s) contents</returns>
		private ArrayList ProcessLine(string currentLine, ArrayList currentList)
		{
			string strippedLine = currentLine.Trim();

			// Blank lines are dropped, and only a leading ';' marks a comment. A ';' later in a
			// line stays part of the value.
			if (strippedLine.Length > 0)
			{
				string isItAComment = strippedLine.Substring(0, 1);
				if (isItAComment != ";")
				{
					currentList.Add(strippedLine);
				} //end if
			} //end if

			return currentList;
		}


		/// <summary>
		/// Creates a XML document out of the TMC files.
		/// </summary>
		/// <param name="configList">A list of .tmc file contents.</param>
		/// <returns>An XML document</returns>
		private System.Xml.XmlDocument CreateConfigXML(ArrayList configList)
		{
			// create the new XML document //
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

			// create the root TMCCommands element and append it to the XML document //
			System.Xml.XmlNode commandsElement = doc.CreateElement( "TMCCommands" );
			doc.AppendChild(commandsElement);

			// create a new placeholder for the TMCCommand node //
			System.Xml.XmlNode currentTMCCommandItem = null;

			// loop through and create new TMCCommand nodes within the XML doc //
			foreach (string configListItem in configList)
			{
				// add the current command node //
				doc = TurnTMCItemToXML(doc, configListItem, ref currentTMCCommandItem);
			} //end foreach
			return doc;
		}

		/// <summary>
		/// Adds one trimmed line to the document. A bracketed line starts a new section, and any
		/// other line becomes a property of the current section. The section node is passed by ref
		/// so it carries over to the next line.
		/// </summary>
		private System.Xml.XmlDocument TurnTMCItemToXML(System.Xml.XmlDocument Doc, string TMCItem, ref System.Xml.XmlNode currentCommandNode) {
			// make a string from the item we were passed in //
			string currentItem = TMCItem;

			// make a copy of the referenced document //
			System.Xml.XmlDocument currentDoc = Doc;

			// see if we have the beginning of a command node //
			if ( currentItem.Substring(0, 1) == "[" && currentItem.Substring(currentItem.Length-1, 1) == "]" ) {
				// add the command node to the document //
				currentCommandNode = AddCommandNode(currentItem, currentDoc);
			} else {
				// make sure that we have a command node //
				if ( currentCommandNode == null ) return currentDoc;

				// now add on the properties //
				AddCommandProperty(currentItem, currentCommandNode, currentDoc);
			} //end if

			// return the xml document to the calling function //
			return currentDoc;
		}

		/// <summary>
		/// Adds a TMCCommand node to the XML document.
		/// </summary>
		/// <param name="currentItem">The current TMCCommand line.</param>
		/// <param name="currentDoc">The current XML document</param>
		/// <returns></returns>
		private System.Xml.XmlNode AddCommandNode(string currentItem, System.Xml.XmlDocument currentDoc) {
			// Sections are always appended to the root element, so nesting in the file is not
			// possible.
			System.Xml.XmlNode newCommandNode = null;

			// split the command node into the headers //
			System.Xml.XmlElement command = currentDoc.CreateElement("TMCCommand");
			System.Xml.XmlAttribute commandType = currentDoc.CreateAttribute("Type");
			// The brackets stay in the Type value, so XPath lookups must use "[SITE]", not "SITE".
			commandType.Value = currentItem;
			command.SetAttributeNode(commandType);

			// append it as a child of the root node //
			newCommandNode = currentDoc.DocumentElement.AppendChild(command);

			return newCommandNode;
		}

		/// <summary>
		/// Add a Property Node to the TMCCOmmand XML node
		/// </summary>
		/// <param name="currentItem">The property line (example : DataPath=.\)</param>
		/// <param name="currentCommandNode">The current command node</param>
		/// <param name="currentDoc">The current document node</param>
		private void AddCommandProperty(string currentItem, System.Xml.XmlNode currentCommandNode, System.Xml.XmlDocument currentDoc) {
			// determine where the equal is at //
			int equalLocation = currentItem.IndexOf("=");
			// A line with no '=' or one starting with '=' (no name) is ignored. Splitting at the
			// first '=' lets the value itself hold '=' characters. For example, "DataPath=.\"
			// gives Name "DataPath" and Value ".\".
			if (equalLocation > 0) {
				// split the item into the Name=Value portions //
				string splitName = currentItem.Substring(0, equalLocation).Trim();
				string splitValue = currentItem.Substring(equalLocation+1, currentItem.Length-1-equalLocation).Trim();

				// see if it's an action code //
				if (splitName == "ActionCode") {
					System.Xml.XmlAttribute actionCode = currentDoc.CreateAttribute("ActionCode");
					actionCode.Value = splitValue;

					// the element is now a little different //
					System.Xml.XmlElement currentNode = (System.Xml.XmlElement) currentCommandNode;
					currentNode.SetAttributeNode(actionCode);
				} else {
					// element type //
					System.Xml.XmlElement property = currentDoc.CreateElement("Property");

					// set the name and value attributes //
					System.Xml.XmlAttribute name = currentDoc.CreateAttribute("Name");
					name.Value = splitName;
					property.SetAttributeNode(name);

					// The same variable is reused for the Value attribute. Both attributes end up
					// on the Property element.
					name = currentDoc.CreateAttribute("Value");
					name.Value = splitValue;
					property.SetAttributeNode(name);

					// this is how you have to get it to cooperate //
					System.Xml.XmlNode tempNode = (System.Xml.XmlNode) property;
					tempNode = currentCommandNode.AppendChild(tempNode);
				} //end if
			} //end if
		}
		#endregion // end Parsing the TMC File/TMC XML

		#endregion // End Private: Handle the XML Documents

		#region Private Methods: Determining Add/Update/Delete Commands
		/// <summary>
		/// Builds the add, update and delete lists from the TMC XML document and applies them to the configuration database.
		/// </summary>
		private void ProcessConfigXML()
		{
			// build the lists of items to add, update and delete //
			System.Collections.ArrayList addList = ProduceAddList();
			System.Collections.ArrayList updateList = ProduceUpdateList();
			System.Collections.ArrayList deleteList = ProduceDeleteList();

			// cache the additions and remove invalid link references //
			PopulateAddOrderedHashtables(addList);
			ReviseAddListsSpecialCases();

			// determine the active sites, profile and AMS //
			DetermineActiveSites(addList);
			DetermineActiveProfile(addList);
			AgencyManagementSystem activeAms = DetermineActiveAms(addList, updateList);

			// apply the changes to the configuration database //
			TMConfigManager.AddUpdateDeleteLists(addList, updateList, deleteList);
			// The chosen AMS is passed on even when null, which happens when no MANAGEMENT section
			// had a Company value.
			TMConfigManager.CleanAgencyManagementSystems(activeAms);
		}

		/// <summary>
		/// Indexes the add list by combination key so link checks and active-site choice can look
		/// items up. On a duplicate key the first item kept wins; later duplicates stay in the add
		/// list but are not indexed.
		/// </summary>
		private void PopulateAddOrderedHashtables(System.Collections.ArrayList configAddList)
		{
			string currentCombinationKey = "";

			foreach (IConfigurable currentAdd in configAddList)
			{
				if (currentAdd is TMSite)
				{
					currentCombinationKey = currentAdd.GetConfigCombinationKey();
					if (!(m_CurrentAddSites.ContainsKey(currentCombinationKey)))
					{
						m_CurrentAddSites.Add(currentCombinationKey, currentAdd);
					} //end if
				}
				else if (currentAdd is Mailbox)
				{
					currentCombinationKey = currentAdd.GetConfigCombinationKey();
					if (!(m_CurrentAddMailboxes.ContainsKey(currentCombinationKey)))
					{
						m_CurrentAddMailboxes.Add(currentCombinationKey, currentAdd);
					} //end if
				}
				else if (currentAdd is DialProfile)
				{
					currentCombinationKey = currentAdd.GetConfigCombinationKey();
					if (!(m_CurrentAddProfiles.ContainsKey(currentCombinationKey)))
					{
						m_CurrentAddProfiles.Add(currentCombinationKey, currentAdd);
					} //end if
				}
				else if (currentAdd is Group)
				{
					currentCombinationKey = currentAdd.GetConfigCombinationKey();
					if (!(m_CurrentAddGroups.ContainsKey(currentCombinationKey)))
					{
						m_CurrentAddGroups.Add(currentCombinationKey, currentAdd);
					} //end if
				}
				else if (currentAdd is PreProcess)
				{
					currentCombinationKey = currentAdd.GetConfigCombinationKey();
					if (!(m_CurrentAddPreProcesses.ContainsKey(currentCombinationKey)))
					{
						m_CurrentAddPreProcesses.Add(currentCombinationKey, currentAdd);
					} //end if
				}
				else if (currentAdd is PostProcess)
				{
					currentCombinationKey = currentAdd.GetConfigCombinationKey();
					if (!(m_CurrentAddPostProcesses.ContainsKey(currentCombinationKey)))
					{
						m_CurrentAddPostProcesses.Add(currentCombinationKey, currentAdd);
					} //end if
				}
				else if (currentAdd is SendClass)
				{
					currentCombinationKey = currentAdd.GetConfigCombinationKey();
					if (!(m_CurrentAddSendClasses.ContainsKey(currentCombinationKey)))
					{
						m_CurrentAddSendClasses.Add(currentCombinationKey, currentAdd);
					} //end if
				}
				else if (currentAdd is ReceiveClass)
				{
					currentCombinationKey = currentAdd.GetConfigCombinationKey();
					if (!(m_CurrentAddReceiveClasses.ContainsKey(currentCombinationKey)))
					{
						m_CurrentAddReceiveClasses.Add(currentCombinationKey, currentAdd);
					} //end if
				} //end if
			} //end foreach
		}

		/// <summary>
		/// Blanks any group or process reference on added classes that names neither an item
		/// already in the database nor one being added in this run. Existence is checked by looking
		/// the code up as a key in those tables. The "0" that the class getters substitute for a
		/// missing Group or ProcessCode is cleared here too, unless an item with key "0" exists.
		/// </summary>
		private void ReviseAddListsSpecialCases()
		{
			string groupCode = "";
			string receiveProcessCode = "";
			string sendProcessCode = "";

			/* REMOVING INVALID LINK REFERENCES */
			// Look at all of the Send Classes and if the Group or Process doesn't exist, remove the field //
			foreach (SendClass currentSendClassAdd in m_CurrentAddSendClasses.Values)
			{
				groupCode = currentSendClassAdd.GroupCode;
				if (groupCode != null && groupCode.Length > 0)
				{
					if ((m_ExistingGroups.ContainsKey(groupCode) == false) && (m_CurrentAddGroups.ContainsKey(groupCode) == false))
					{
						currentSendClassAdd.GroupCode = String.Empty;
					} //end if
				} //end if
				sendProcessCode = currentSendClassAdd.ProcessCode;
				if (sendProcessCode != null && sendProcessCode.Length > 0)
				{
					// Send classes are only matched against pre-processes and receive classes only
					// against post-processes, so a code that exists only as the other kind is
					// cleared.
					if ((m_ExistingPreProcesses.ContainsKey(sendProcessCode) == false) && (m_CurrentAddPreProcesses.ContainsKey(sendProcessCode) == false))
					{
						currentSendClassAdd.ProcessCode = String.Empty;
					} //end if
				} //end if
			} //end foreach

			// Look at all of the Receive Classes and if the Group or Process doesn't exist, remove the field //
			foreach (ReceiveClass currentReceiveClassAdd in m_CurrentAddReceiveClasses.Values)
			{
				groupCode = currentReceiveClassAdd.GroupCode;
				if (groupCode != null && groupCode.Length > 0)
				{
					if ((m_ExistingGroups.ContainsKey(groupCode) == false) && (m_CurrentAddGroups.ContainsKey(groupCode) == false))
					{
						currentReceiveClassAdd.GroupCode = String.Empty;
					} //end if
				} //end if
				receiveProcessCode = currentReceiveClassAdd.ProcessCode;
				if (receiveProcessCode != null && receiveProcessCode.Length > 0)
				{
					if ((m_ExistingPostProcesses.ContainsKey(receiveProcessCode) == false) && (m_CurrentAddPostProcesses.ContainsKey(receiveProcessCode) == false))
					{
						currentReceiveClassAdd.ProcessCode = String.Empty;
					} //end if
				} //end if
			} //end foreach
		}

		/// <summary>
		/// Determine which dial profile to have as active if none
		/// </summary>
		/// <param name="configAddList">Current Config Add List</param>
		private void DetermineActiveProfile(System.Collections.ArrayList configAddList)
		{
			// if order of addition for the dial profiles, if there are no active dial profile in the system then
			// we'll always set the first added dial profile to active
			if (m_ExistingProfiles.Count == 0)
			{
				bool foundActiveProfile = false;
				foreach (DialProfile currentProfile in m_CurrentAddProfiles.Values)
				{
					if (currentProfile.Active == true)
					{
						foundActiveProfile = true;
						break;
					} //end if
				} //end foreach
				// no active profile was found so find the first profile added to the system and make it active //
				if (foundActiveProfile == false)
				{
					DialProfile firstProfile = null;
					// The first profile in configAddList wins. ProduceAddList puts profiles after
					// sites and mailboxes but keeps file order among profiles, and profiles that
					// failed IsProfileValid are not in the list.
					foreach (IConfigurable currentConfig in configAddList)
					{
						if (currentConfig is DialProfile)
						{
							firstProfile = (DialProfile)currentConfig;
							firstProfile.Active = true;
							break;
						} //end if
					} //end foreach
					return;
				} //end if
			} //end if
		}

		/// <summary>
		/// Used to determine the active site in the transfer manager (IE/DORDANOR)
		/// </summary>
		/// <param name="configAddList">The list of current items to be added to the DB.</param>
		private void DetermineActiveSites(System.Collections.ArrayList configAddList)
		{
			string activeDORDANORSiteCode = "";
			string activeIESiteCode = "";

			// An explicitly active added site of a kind blocks any automatic choice for that kind.
			// SetAddListActiveSites then gets an empty code and leaves that kind's flags as read.
			if (ActiveAddIESiteExists() == false)
			{
				activeIESiteCode = DetermineActiveIESite();
			} //end if

			if (ActiveAddDORDANORSiteExists() == false)
			{
				activeDORDANORSiteCode = DetermineActiveDORDANORSite();
			} //end if

			SetAddListActiveSites(configAddList, activeDORDANORSiteCode, activeIESiteCode);
		}

		/// <summary>
		/// Determines if there's an active IE site in the current list of mailboxes
		/// </summary>
		/// <returns>The active IE site or a blank string</returns>
		private string DetermineActiveIESite()
		{
			// With an IE site already active in the database, its code is returned and no added
			// site is changed here. SetAddListActiveSites then deactivates every added IE site
			// with a different code.
			TMSite foundSite = null;
			TMSite activeCandidateSite = null;
			string activeIE = "";
			int activeCounter = 0;
			string existingActiveIESite = GetExistingActiveIESite();

			// determine what the active site candidate should be //
			if (existingActiveIESite.Length == 0)
			{
				foreach (Mailbox thisMbox in m_CurrentAddMailboxes.Values)
				{
					string thisSiteCode = thisMbox.SiteCode;
					// The site is looked up by the mailbox's site code. A mailbox whose site is
					// not being added in this run is skipped.
					foundSite = (TMSite)m_CurrentAddSites[thisSiteCode];
					if (foundSite != null && !(foundSite.DORDANOR) && (foundSite.Active == false) && (thisMbox.Online == true))
					{
						// The first qualifying online mailbox marks its site active. On the
						// second, that site becomes active, the first is reset, and the loop
						// stops, so with two or more candidates the second one's site is the one
						// returned.
						if (activeCounter == 0)
						{
							activeCounter++;
							foundSite.Active = true;
							activeCandidateSite = foundSite;
							activeIE = thisSiteCode;
							continue;
						}
						else
						{
							foundSite.Active = true;
							activeCandidateSite.Active = false;
							activeIE = thisSiteCode;
							break;
						} //end if
					} //end if
				} //end foreach
			}
			else
			{
				activeIE = existingActiveIESite;
			} //end if

			return activeIE;
		}

		/// <summary>
		/// Retrieves the active IE site.
		/// </summary>
		/// <returns>The active IE site or a blank string if there is none.</returns>
		private string GetExistingActiveIESite()
		{
			string activeIE = "";
			// Takes the first active non-DORDANOR site in the table's order. Only one is expected, and
			// any others are not reported.
			foreach (TMSite existingSite in m_ExistingSites.Values)
			{
				if (existingSite.DORDANOR == false && existingSite.Active == true)
				{
					activeIE = existingSite.SiteCode;
					break;
				} //end if
			} //end foreach
			return activeIE;
		}

		/// <summary>
		/// Retrieves the active DORDANOR site.
		/// </summary>
		/// <returns>The active DORDANOR site or a blank string if there is none.</returns>
		private string GetExistingActiveDORDANORSite()
		{
			string activeDORDANOR = "";
			foreach (TMSite existingSite in m_ExistingSites.Values)
			{
				if (existingSite.DORDANOR == true && existingSite.Active == true)
				{
					activeDORDANOR = existingSite.SiteCode;
					break;
				} //end if
			} //end foreach
			return activeDORDANOR;
		}

		/// <summary>
		/// Sets the active sites in the current addition hashtble
		/// </summary>
		/// <param name="configAddList">The list of current items to be added to the DB.</param>
		/// <param name="activeDORDANORSiteCode">The Active DORDANOR site code</param>
		/// <param name="activeIESiteCode">The Active IE site code</param>
		private void SetAddListActiveSites(System.Collections.ArrayList configAddList, string activeDORDANORSiteCode, string activeIESiteCode)
		{
			TMSite currentSite = null;
			foreach (IConfigurable currentConfig in configAddList)
			{
				if (currentConfig is TMSite)
				{
					currentSite = (TMSite)currentConfig;
					// determine what type of site this is //
					if (currentSite.DORDANOR == true)
					{
						// disable all DORDANOR sites if a new active one is identified //
						if (activeDORDANORSiteCode.Length > 0)
						{
							// Exact, case-sensitive match on SiteCode. Every other added site of
							// the same kind is forced inactive, even one the file marked Active.
							if (currentSite.SiteCode == activeDORDANORSiteCode)
							{
								currentSite.Active = true;
							}
							else
							{
								currentSite.Active = false;
							} //end if
						} //end if
					}
					else
					{
						// disable all IE sites if a new active one is identified //
						if (activeIESiteCode.Length > 0)
						{
							if (currentSite.SiteCode == activeIESiteCode)
							{
								currentSite.Active = true;
							}
							else
							{
								currentSite.Active = false;
							} //end if
						} //end if

					} //end if
				} //end if
			} //end foreach
		}

		/// <summary>
		/// Checks the Add List for the existence of an active IE Site.
		/// </summary>
		/// <returns>True/false depending on the existence of an IE Site.</returns>
		private bool ActiveAddIESiteExists()
		{
			bool activeSiteExists = false;
			// Checks the indexed add table, so a duplicate site dropped by
			// PopulateAddOrderedHashtables does not count.
			foreach (TMSite currentSite in m_CurrentAddSites.Values)
			{
				if ((currentSite.Active == true) && (currentSite.DORDANOR == false))
				{
					activeSiteExists = true;
					break;
				} //end if
			} //end foreach
			return activeSiteExists;
		}

		/// <summary>
		/// Determines if there's an active DORDANOR site in the current list of mailboxes
		/// </summary>
		/// <returns>The active DORDANOR site or a blank string</returns>
		private string DetermineActiveDORDANORSite()
		{
			TMSite foundSite = null;
			TMSite activeCandidateSite = null;
			string activeDORDANOR = string.Empty;
			// Null means no API site has been seen yet. Once one has, plain DORDANOR sites can no
			// longer become the candidate.
			string floatToTopDORDANORSiteCode = null;
			string existingActiveDORDANORSite = GetExistingActiveDORDANORSite();

			// determine what the active site candidate should be //
			if (existingActiveDORDANORSite.Length == 0)
			{
				foreach (Mailbox thisMbox in m_CurrentAddMailboxes.Values)
				{
					if (thisMbox.Online == true)
					{
						string thisSiteCode = thisMbox.SiteCode;
						foundSite = (TMSite)m_CurrentAddSites[thisSiteCode];
						if (foundSite != null && (foundSite.DORDANOR == true && foundSite.Active == false))
						{
							// Case-insensitive substring test, so "MyApiSite" counts as an API
							// site as well as "API-1".
							if ( thisSiteCode.IndexOf("API", System.StringComparison.OrdinalIgnoreCase) >= 0 ) {
								// It's an API site and we need that to float to the top //
								if (floatToTopDORDANORSiteCode == null) {
									floatToTopDORDANORSiteCode = thisSiteCode;
								} else {
									// Among API sites the alphabetically greatest code wins,
									// ignoring case. For example, "API-A" then "API-B" ends with
									// API-B active, and "API-B" then "API-A" also keeps API-B.
									if (string.Compare(floatToTopDORDANORSiteCode, thisSiteCode, true) >= 0) {
										// they're the same or the float-to-top code is alphabetically after the current one //
										// so don't allow this one to be set as the new active DORDANOR site //
										continue;
									} else {
										floatToTopDORDANORSiteCode = thisSiteCode;
									} //end if
								}; //end if

								// if the floatToTop site code is set, then we know for sure we only want this one
								//  so disable the previous candidate
								if (activeCandidateSite != null) {
									activeCandidateSite.Active = false;
								} //end if

								activeCandidateSite = foundSite;
								activeDORDANOR = thisSiteCode;
								activeCandidateSite.Active = true;
							} else {
								// Before any API site is found, each later plain DORDANOR site replaces
								// the earlier one, so the last one listed wins.
								if (floatToTopDORDANORSiteCode == null) {
									// disable the last active candidate site if it exists //
									if (activeCandidateSite != null) {
										activeCandidateSite.Active = false;
									} //end if
									activeCandidateSite = foundSite;
									activeDORDANOR = thisSiteCode;
									activeCandidateSite.Active = true;
								} //end if
							}; //end if
						} //end if
					} //end if
				} //end foreach
			}
			else
			{
				activeDORDANOR = existingActiveDORDANORSite;
			} //end if

			return activeDORDANOR;
		}

		/// <summary>
		/// Checks to see if there's an Active DORDANOR site in the system.
		/// </summary>
		/// <returns>True/false for existence of an DORDANOR site.</returns>
		private bool ActiveAddDORDANORSiteExists()
		{
			bool activeSiteExists = false;
			foreach (TMSite currentSite in m_CurrentAddSites.Values)
			{
				if (currentSite.Active == true && currentSite.DORDANOR == true)
				{
					activeSiteExists = true;
					break;
				} //end if
			} //end foreach
			return activeSiteExists;
		}

		/// <summary>
		/// Determines the currently active AMS from the list of AMS inserts and updates while honoring the timestamp.
		/// </summary>
		/// <param name="configAddList">The add list</param>
		/// <param name="configUpdateList">The update list</param>
		/// <returns>An agency management object.  If more than one AMS object exists with a timestamp within 1 second of each other,
		///     then only the last-discovered AMS will be active.</returns>
		private AgencyManagementSystem DetermineActiveAms(System.Collections.ArrayList configAddList, System.Collections.ArrayList configUpdateList)
		{
			// A later item replaces the current one only with a strictly greater timestamp. Ties
			// keep the item found first, and the null check makes the first AMS win when none is
			// chosen yet.
			System.DateTime lastUpdateTime = DateTime.MinValue;
			AgencyManagementSystem ams = null;
			// Inserts // 
			if (configAddList.Count > 0) {
				foreach (IConfigurable configItem in configAddList) {
					if (configItem is AgencyManagementSystem) {
						if (((AgencyManagementSystem) configItem).UpdateTimestamp > lastUpdateTime || ams == null) {
							ams = (AgencyManagementSystem) configItem;
							lastUpdateTime = ams.UpdateTimestamp;
						} //end if
					} //end if
				} //end foreach
			} //end if

			// Updates //
			if (configUpdateList.Count > 0) {
				// Update sections are parsed after add sections (ProduceUpdateList runs second)
				// and are stamped with DateTime.Now then. An update therefore beats an add unless
				// the two timestamps are equal.
				foreach (IConfigurable configItem in configUpdateList) {
					if (configItem is AgencyManagementSystem) {
						if (((AgencyManagementSystem) configItem).UpdateTimestamp > lastUpdateTime || ams == null) {
							ams = (AgencyManagementSystem) configItem;
							lastUpdateTime = ams.UpdateTimestamp;
						} //end if
					} //end if
				} //end foreach
			} //end if

			return ams;
		}
		#endregion // End Private Methods: Determine Add/Update/Delete

		/* ADD AND EDIT FUNCTIONS */
		#region Private Methods: Add/Edit Order Lists from TMC XML Document
		/// <summary>
		/// Produces an array list with the "Add" contents of the TMC XML Document
		/// </summary>
		/// <returns>An array list containing the add XML node contents.</returns>
		private System.Collections.ArrayList ProduceAddList()
		{
			// create new lists, just to be safe //
			System.Collections.ArrayList addList = new System.Collections.ArrayList();
			// "A" also selects sections with no ActionCode at all (see GetTMCCommandXPath).
			string addCode = "A";

			// Get the proper sites from the settings XML document //
			GetSites(addCode, ref addList);

			// Get the proper mailboxes from the settings XML document //
			GetMailboxes(addCode, ref addList);

			// Get the proper dial profiles from the settings XML document //
			GetDialProfiles(addCode, ref addList);

			// Get the proper groups from the settings XML document //
			GetGroups(addCode, ref addList);

			// Get the proper preprocesses from the settings XML document //
			GetPreProcesses(addCode, ref addList);

			// Get the proper postprocess from the settings XML document //
			GetPostProcesses(addCode, ref addList);

			// Get the proper receive class from the settings XML document //
			GetReceiveClasses(addCode, ref addList);

			// Get the proper send classes from the settings XML document //
			GetSendClasses(addCode, ref addList);

			// Get the proper AMSes from the settings XML document //
			GetAmses(addCode, ref addList);

			// return the new add list //
			return addList;
		}

		/// <summary>
		/// Produces an array list with the "Update" contents of the TMC XML Document
		/// </summary>
		/// <returns>An array list containing the update XML node contents.</returns>
		private System.Collections.ArrayList ProduceUpdateList()
		{
			// create new lists, just to be safe //
			System.Collections.ArrayList updateList = new System.Collections.ArrayList();
			string updateCode = "U";

			// Get the proper sites from the settings XML document //
			GetSites(updateCode, ref updateList);

			// Get the proper mailboxes from the settings XML document //
			GetMailboxes(updateCode, ref updateList);

			// Get the proper dial profiles from the settings XML document //
			GetDialProfiles(updateCode, ref updateList);

			// Get the proper groups from the settings XML document //
			GetGroups(updateCode, ref updateList);

			// Get the proper preprocesses from the settings XML document //
			GetPreProcesses(updateCode, ref updateList);

			// Get the proper postprocess from the settings XML document //
			GetPostProcesses(updateCode, ref updateList);

			// Get the proper receive class from the settings XML document //
			GetReceiveClasses(updateCode, ref updateList);

			// Get the proper send classes from the settings XML document //
			GetSendClasses(updateCode, ref updateList);

			// Get the proper AMS from the settings XML document //
			GetAmses(updateCode, ref updateList);

			// return the new update list //
			return updateList;
		}

		/// <summary>
		/// Produces an array list with the "Delete" contents of the TMC XML Document
		/// </summary>
		/// <returns>An array list containing the delete XML node contents.</returns>
		private System.Collections.ArrayList ProduceDeleteList()
		{
			// create new lists, just to be safe //
			System.Collections.ArrayList deleteList = new System.Collections.ArrayList();
			string deleteCode = "D";

			// Get the proper mailboxes from the settings XML document //
			// mailboxes are first deleted to minimize overhead when a site is deleted and the
			//  mailbox presence is checked //
			GetMailboxes(deleteCode, ref deleteList);

			// Get the proper sites from the settings XML document //
			GetSites(deleteCode, ref deleteList);

			// Get the proper dial profiles from the settings XML document //
			GetDialProfiles(deleteCode, ref deleteList);

			// Get the proper receive class from the settings XML document //
			GetReceiveClasses(deleteCode, ref deleteList);

			// Get the proper send classes from the settings XML document //
			GetSendClasses(deleteCode, ref deleteList);

			// Get the proper preprocesses from the settings XML document //
			GetPreProcesses(deleteCode, ref deleteList);

			// Get the proper postprocess from the settings XML document //
			GetPostProcesses(deleteCode, ref deleteList);

			// Get the proper groups from the settings XML document //
			GetGroups(deleteCode, ref deleteList);

			// Get the proper AMSes from the settings XML document //
			GetAmses(deleteCode, ref deleteList);

			// return the new delete list //
			return deleteList;
		}

		/// <summary>
		/// Provides an XPath statement for a given TMCCommand type and the type of item to retrieve (add/delete/update).
		/// </summary>
		/// <param name="TMCCommand">The TMCCommand such as [MANAGEMENT], [NETWORK], [SENDCLASS], etc.</param>
		/// <param name="itemType">The type of item to retrieve in the xpath (A/U/D)  Anything that isn't one of those is treated as U.</param>
		/// <returns>An XPath statement.</returns>
		private string GetTMCCommandXPath(string TMCCommand, string itemType)
		{
			string xpath = "";

			// determine what you want //
			switch (itemType)
			{
				// An absent ActionCode counts as an add. Codes are matched case-sensitively, so a
				// section with ActionCode "a" or "X" matches none of the three lists and is
				// ignored.
				case "A":
					// add is always TMCCommand and no action code (isn't required) or an action code of "A" //
					xpath = ".//TMCCommand[@Type='" + TMCCommand + "' and not(@ActionCode)] | .//TMCCommand[@Type='" + TMCCommand + "' and @ActionCode='A']";
					break;
				case "U":
					xpath = ".//TMCCommand[@Type='" + TMCCommand + "' and @ActionCode='U']";
					break;
				case "D":
					xpath = ".//TMCCommand[@Type='" + TMCCommand + "' and @ActionCode='D']";
					break;
				// Unreachable from this class, which only passes "A", "U" or "D". Any other value
				// is treated as "U".
				default:
					xpath = ".//TMCCommand[@Type='" + TMCCommand + "' and @ActionCode='U']";
					break;
			} //end switch

			return xpath;
		}

		/// <summary>
		/// Retrieves a list of post processes for the particular action mode (A/U/D)
		/// </summary>
		/// <param name="itemType">The action mode (A/U/D)</param>
		/// <param name="List">The list to populate with the results</param>
		private void GetPostProcesses(string itemType, ref System.Collections.ArrayList List)
		{
			// find all the processes //
			// The ".//" path searches the whole document, so matches from all files come back in
			// document order.
			XPathNodeIterator iter = GetTMCXMLIterator(GetTMCCommandXPath("[POSTPROC]", itemType));

			// loop through and collect the processes //
			while (iter.MoveNext()) {
				// add the postprocess to the list //
				PostProcess new_process = CopyXMLContentsToPostProcess(iter, iter.Current);
				if (new_process != null) {
					List.Add(new_process);
				} //end if
			} //end while
		}

		/// <summary>
		/// Retrieves a list of pre processes for the particular action mode (A/U/D)
		/// </summary>
		/// <param name="itemType">The action mode (A/U/D)</param>
		/// <param name="List">The list to populate with the results</param>
		private void GetPreProcesses(string itemType, ref System.Collections.ArrayList List)
		{
			// find all the processes //
			XPathNodeIterator iter = GetTMCXMLIterator(GetTMCCommandXPath("[PREPROC]", itemType));

			// loop through and collect the processes //
			while (iter.MoveNext()) {
				// add the preprocess to the list //
				PreProcess new_process = CopyXMLContentsToPreProcess(iter, iter.Current);
				if (new_process != null) {
					List.Add(new_process);
				} //end if
			} //end while
		}

		/// <summary>
		/// Retrieves a list of sites for the particular action mode (A/U/D)
		/// </summary>
		/// <param name="itemType">The action mode (A/U/D)</param>
		/// <param name="List">The list to populate with the results</param>
		private void GetSites(string itemType, ref System.Collections.ArrayList List)
		{
			// find all the sites //
			XPathNodeIterator iter = GetTMCXMLIterator(GetTMCCommandXPath("[SITE]", itemType));

			// loop through and collect the sites //
			while (iter.MoveNext()) {
				// add the site to the list //
				TMSite new_site = CopyXMLContentsToSite(iter, iter.Current);
				if (new_site != null) {
					List.Add(new_site);
				} //end if
			} //end while
		}

		/// <summary>
		/// Retrieves a list of send classes for the particular action mode (A/U/D)
		/// </summary>
		/// <param name="itemType">The action mode (A/U/D)</param>
		/// <param name="List">The list to populate with the results</param>
		private void GetSendClasses(string itemType, ref System.Collections.ArrayList List)
		{
			// find all the send classes //
			XPathNodeIterator iter = GetTMCXMLIterator(GetTMCCommandXPath("[SENDCLASS]", itemType));

			// loop through and collect the send classes //
			while (iter.MoveNext()) {
				// add the send class to the list //
				SendClass new_send = CopyXMLContentsToSend(iter, iter.Current);
				if (new_send != null) {
					List.Add(new_send);
				} //end if
			} //end while
		}

		/// <summary>
		/// Retrieves a list of receive classes for the particular action mode (A/U/D)
		/// </summary>
		/// <param name="itemType">The action mode (A/U/D)</param>
		/// <param name="List">The list to populate with the results</param>
		private void GetReceiveClasses(string itemType, ref System.Collections.ArrayList List)
		{
			// find all the receive classes //
			XPathNodeIterator iter = GetTMCXMLIterator(GetTMCCommandXPath("[RECVCLASS]", itemType));

			// loop through and collect the receive classes //
			while (iter.MoveNext()) {
				// add the receive class to the list //
				ReceiveClass new_recv = CopyXMLContentsToRecv(iter, iter.Current);
				if (new_recv != null) {
					List.Add(new_recv);
				} //end if
			} //end while
		}

		/// <summary>
		/// Retrieves a list of groups for the particular action mode (A/U/D)
		/// </summary>
		/// <param name="itemType">The action mode (A/U/D)</param>
		/// <param name="List">The list to populate with the results</param>
		private void GetGroups(string itemType, ref System.Collections.ArrayList List)
		{
			// find all the groups //
			XPathNodeIterator iter = GetTMCXMLIterator(GetTMCCommandXPath("[GROUP]", itemType));

			// loop through and collect the groups //
			while (iter.MoveNext()) {
				// add the group list item //
				Group new_group = CopyXMLContentsToGroup(iter, iter.Current);
				if (new_group != null) {
					List.Add(new_group);
				} //end if
			} //end while
		}

		/// <summary>
		/// Retrieves a list of mailboxes for the particular action mode (A/U/D)
		/// </summary>
		/// <param name="itemType">The action mode (A/U/D)</param>
		/// <param name="List">The list to populate with the results</param>
		private void GetMailboxes(string itemType, ref System.Collections.ArrayList List)
		{
			// find all the mailboxes //
			XPathNodeIterator iter = GetTMCXMLIterator(GetTMCCommandXPath("[MAILBOX]", itemType));

			// loop through and create a new mailbox based on the properties //
			// add the mailbox to the list //
			while (iter.MoveNext()) {
				Mailbox newbox = CopyXMLContentsToMailbox(iter, iter.Current);
				if (newbox != null) {
					List.Add(newbox);
				} //end if
			} //end while
		}

		/// <summary>
		/// Retrieves a list of dial profiles for the particular action mode (A/U/D)
		/// </summary>
		/// <param name="itemType">The action mode (A/U/D)</param>
		/// <param name="List">The list to populate with the results</param>
		private void GetDialProfiles(string itemType, ref System.Collections.ArrayList List)
		{
			// find all the dial profiles //
			XPathNodeIterator iter = GetTMCXMLIterator(GetTMCCommandXPath("[PROFILE]", itemType));
			while (iter.MoveNext()) {
				DialProfile newdial = CopyXMLContentsToProfile(iter, iter.Current);
				// determine if the profile is valid //
				if (newdial != null && IsProfileValid(newdial)) {
					List.Add(newdial);
				} //end if
			} //end while
		}

		/// <summary>
		/// Retrieves a list of AMSes for the particular action mode (A/U/D)
		/// </summary>
		/// <param name="itemType">The action mode (A/U/D)</param>
		/// <param name="List">The list to populate with the results</param>
		private void GetAmses(string itemType, ref System.Collections.ArrayList List)
		{
			// find all the AMSes //
			XPathNodeIterator iter = GetTMCXMLIterator(GetTMCCommandXPath("[MANAGEMENT]", itemType));
			
			// loop through and create a new AMS based on the properties //
			// add the AMS to the list //
			while (iter.MoveNext()) {
				AgencyManagementSystem newAms = CopyXMLContentsToAms(iter, iter.Current);
				if (newAms != null) {
					List.Add(newAms);
				} //end if
			} //end while
		}

		/// <summary>
		/// Determines if the profile has the proper configuration for addition
		/// </summary>
		/// <param name="profile">A dial profile object</param>
		/// <returns>True/False depending on if the profile has the proper configuration.</returns>
		private bool IsProfileValid(DialProfile profile)
		{
			// All three fields must be non-empty. These are the values after Key splitting and
			// old/new name resolution.
			bool isValid = true;
			// account check //
			if (profile.Account == null || profile.Account.Length == 0) {
				isValid = false;
			} //end if

			// userid check //
			if (profile.UserID == null || profile.UserID.Length == 0) {
				isValid = false;
			} //end if

			// phone number check //
			if (profile.PrimaryPhoneNumber == null || profile.PrimaryPhoneNumber.Length == 0) {
				isValid = false;
			} //end if

			return isValid;
		}

		/// <summary>
		/// Takes a collection of nodes and returns a populated dial profile object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>A dial profile object</returns>
		private DialProfile CopyXMLContentsToProfile(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav) {
			// Process Property Nodes //
			return ProcessProfileItem(Iter, Nav);
		}

		/// <summary>
		/// Takes a collection of nodes from the TMC XML file and creates a populated dial profile object.
		/// </summary>
		/// <param name="Iter">An XPath Node Iterator</param>
		/// <param name="Nav">An XPath Navigator</param>
		/// <returns>A dial profile object based on the TMC XML node creation.</returns>
		private DialProfile ProcessProfileItem(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav) 
		{
			// dial profile attribute initializations //
			string accountCode = "";
			// The empty defaults are kept when neither Key nor Account is present, and the profile
			// then fails IsProfileValid.
			string userIDCode = "";
			string password = "";
			string primaryPhoneNumber = "";
			string secondaryPhoneNumber = "";
			string modem = "";
			int phoneRetry = 0;
			bool active = false;

			// Create the profile and fill it below //
			DialProfile thisProfile = new DialProfile();

			// Determine what key to look for //
			if ( DoesPropertyExist(ref Iter, Nav, "Key")) 
			{
				string tempValue = GetCurrentPropertyValue(Iter);
				if ( tempValue.Length > 0 )
				{
					int period = tempValue.LastIndexOf(".");
					if ( period > 0 )
					{
						accountCode = tempValue.Substring(0, period);
						userIDCode = tempValue.Substring(period+1, tempValue.Length-1-period);
					} //end if
				} //end if
			} 
			else if (DoesPropertyExist(ref Iter, Nav, "Account")) 
			{
				accountCode = GetCurrentPropertyValue(Iter);
				userIDCode = "";
				if (DoesPropertyExist(ref Iter, Nav, "UserID")) 
				{
					userIDCode = GetCurrentPropertyValue(Iter);
				} //end if
			} //end if

			// get the phone retry count (default is 0) values are from 0 - 3 //
			phoneRetry	= GetProfilePhoneRetryValue(Iter, Nav);
			// Clamped to 0-3. For example, 5 becomes 3 and -1 becomes 0. An unparsable value
			// already reads as 0.
			if ( phoneRetry < 0 )
			{
				phoneRetry = 0;
			} 
			else if (phoneRetry > 3)
			{
				phoneRetry = 3;
			} //end if

			// this property is always present and is always an Alpha-Numeric Encrypted value which needs no special treatment //
			password = GetProfilePasswordValue(Iter, Nav);

			// this property may or may not be present and is always an Alpha-Numeric Encrypted value which needs no special treatment //
			primaryPhoneNumber = GetProfilePrimePhoneValue(Iter, Nav);

			// this property is new with 3.3 and may or may not always be there //
			secondaryPhoneNumber = GetProfileSecPhoneValue(Iter, Nav);

			// this property is always present and is always an Alpha-Numeric Encrypted value which needs no special treatment //
			modem = GetProfileModemValue(Iter, Nav);

			// this property needs some additional processing to determine if the dial profile
			// is active, so it gets done here //
			active = GetProfileActiveValue(Iter, Nav, accountCode, userIDCode);

			// set the object properties //
			thisProfile.Password = password;
			thisProfile.PrimaryPhoneNumber = primaryPhoneNumber;
			thisProfile.SecondaryPhoneNumber = secondaryPhoneNumber;
			thisProfile.Modem = modem;
					
			thisProfile.Account = accountCode;
			thisProfile.UserID = userIDCode;
			thisProfile.PhoneRetry = phoneRetry;
			thisProfile.Active = active;

			return thisProfile;
		}


		/// <summary>
		/// Gets the Phone Retry property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Integer containing value</returns>
		private int GetProfilePhoneRetryValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			int retVal = 0;

			// there's two possibilities: RetryCount1 = old, or PhoneRetry = current //
			string oldValue = "RetryCount1";
			string newValue = "PhoneRetry";
			string propertyValue = "";	

			// get the correct value based on old or new cust. config. standards //
			propertyValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetIntSpecificPropertyValue(Iter, Nav, propertyValue);

			return retVal;
		}

		/// <summary>
		/// Gets the Password property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetProfilePasswordValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// Returned still encrypted. Profile passwords, unlike mailbox ones, are not decrypted
			// here.
			return GetStringSpecificPropertyValue(Iter, Nav, "Password");
		}

		/// <summary>
		/// Gets the Phone property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetProfilePrimePhoneValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: PhoneNumber1 = old, or PrimaryPhoneNumber = current //
			string oldValue = "PhoneNumber1";
			string newValue = "PrimaryPhoneNumber";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			return retVal;
		}

		/// <summary>
		/// Gets the Modem property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetProfileModemValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: ModemName1 = old, or Modem = current //
			string oldValue = "ModemName1";
			string newValue = "Modem";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			return retVal;
		}

		/// <summary>
		/// Gets the Phone property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetProfileSecPhoneValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: PhoneNumber2 = old, or SecondaryPhoneNumber = current //
			string oldValue = "PhoneNumber2";
			string newValue = "SecondaryPhoneNumber";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			return retVal;
		}

		/// <summary>
		/// Retrieves the boolean state of the Dial Profile "Active" field
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <param name="account">DialProfile.Account</param>
		/// <param name="userID">DialProfile.UserID</param>
		/// <returns>Returns T/F depending on whether there are profiles available.</returns>
		private bool GetProfileActiveValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav, string account, string userID) {
			bool retVal = false;

			// check to see if the profile has an explicit "Active" designation in the config file //
			if (DoesPropertyExist(ref Iter, Nav, "Active")) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, "Active");
			} else {
				// determine if this profile has been identified as active //
				retVal = IsProfileActive(account, userID);
			} //end if
			return retVal;
		}

		/// <summary>
		/// Determines if the profile (account.userid) is actively part of the network(s) //
		/// </summary>
		/// <param name="account"></param>
		/// <param name="userID"></param>
		/// <returns>True/False</returns>
		private bool IsProfileActive(string account, string userID) {
			// Networks refer to a profile by "account.userid". For example, account "ABC" and user
			// "X1" match a network with Profile=ABC.X1, compared case-sensitively.
			string thisProfileKey = account + "." + userID;
			bool profileActive = false;
			// Reads every NETWORK section regardless of ActionCode, so deleted or updated networks
			// count too.
			XPathNodeIterator networkIter = GetTMCXMLIterator(".//TMCCommand[@Type='[NETWORK]']");
			while (networkIter.MoveNext()) {
				// aIter is the same iterator object as networkIter. The helpers only reassign
				// their own copies, so the loop position is kept.
				XPathNodeIterator aIter = networkIter;
				XPathNavigator aNav = aIter.Current;
				
				// get the profile key //
				string profileKey = GetStringSpecificPropertyValue(aIter, aNav, "Profile");
				if (profileKey.Length > 0 && thisProfileKey == profileKey) {
					// get the network's key value //
					string networkKey = GetStringSpecificPropertyValue(aIter, aNav, "Key");

					// get the site's site code value //
					string networkSiteCode = GetNetworkSiteCode(networkKey);

					// determine if there's a mailbox online for that site code //
					if (networkSiteCode.Length > 0 && HasOnlineMailbox(networkSiteCode)) {
						profileActive = true;
						break;
					} //end if
				} //end if
			} //end while
			return profileActive;
		}

		/// <summary>
		/// Retrieves a site code for the specified Network key.
		/// </summary>
		/// <param name="networkKey">The Network Key.</param>
		/// <returns>The site code the network is associated with or a blank string.</returns>
		private string GetNetworkSiteCode(string networkKey) {
			string siteCode = "";

			// get a node navigator for sites //
			XPathNodeIterator siteIter = GetTMCXMLIterator(".//TMCCommand[@Type='[SITE]']");
			// The first site with a matching Network wins, and its Key (not SiteCode) is returned.
			while (siteIter.MoveNext()) {
				XPathNodeIterator aIter = siteIter;
				XPathNavigator aNav = aIter.Current;

				// Only the site's Network and Key properties are read here. A site written with
				// SiteCode instead of Key yields an empty code, and the profile then stays
				// inactive.
				string siteNetwork = GetStringSpecificPropertyValue(aIter, aNav, "Network");
				if (siteNetwork.Length > 0 && networkKey == siteNetwork) {
					siteCode = GetStringSpecificPropertyValue(aIter, aNav, "Key");
					break;
				} //end if
			} //end while
			return siteCode;
		}

		/// <summary>
		/// Determines if there is an online mailbox for the specified site code.
		/// </summary>
		/// <param name="siteCode">The site code to look for.</param>
		/// <returns>true/false based on the presence of an online mailbox for the particular site</returns>
		private bool HasOnlineMailbox(string siteCode) {
			bool hasOnlineMailbox = false;
			// Mailbox sections are read regardless of ActionCode, so a mailbox being deleted can
			// still make a profile look active.
			XPathNodeIterator mboxIter = GetTMCXMLIterator(".//TMCCommand[@Type='[MAILBOX]']");
			while (mboxIter.MoveNext()) {
				XPathNodeIterator aIter = mboxIter;
				XPathNavigator aNav = aIter.Current;
				
				// get the site code value for the mailbox //
				string mboxSiteCode = GetStringSpecificPropertyValue(aIter, aNav, "Key2");

				// if the sitecode is there and it matches the site code, then determine
				//  if it's online or not //
				if (mboxSiteCode.Length > 0 && siteCode == mboxSiteCode) {
					bool mboxOffline = GetBoolSpecificPropertyValue(aIter, aNav, "OffLine");
					if (!mboxOffline) {
						hasOnlineMailbox = true;
						break;
					} //end if
				} //end if
			} //end while
			return hasOnlineMailbox;
		}

		/// <summary>
		/// Takes a collection of nodes and returns a populated mailbox object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>A mailbox object</returns>
		private Mailbox CopyXMLContentsToMailbox(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav) {
			// Process Property Nodes //
			return ProcessMailboxItem(Iter, Nav);
		}

		/// <summary>
		/// Takes a collection of nodes and returns a populated mailbox object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>A mailbox object</returns>
		private Mailbox ProcessMailboxItem(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// mailbox attribute initializations //
			string accountCode = "";
			// Empty defaults are kept when the section has neither Key1 nor Account.
			string userIDCode = "";
			string password = "";
			string authKey1 = "";
			string authKey2 = "";
			// Null marks CustomerData as absent, so the mailbox's CustomerData is only assigned
			// when the property exists.
			string customerData = null;
			string siteCode = "";
			bool online = false;

			// Create the mailbox and fill it below //
			Mailbox thisMbox = new Mailbox();

			// Determine what key to look for //
			if ( DoesPropertyExist(ref Iter, Nav, "Key1")) 
			{
				string tempValue = GetCurrentPropertyValue(Iter);
				if ( tempValue.Length > 0 ) {
					int period = tempValue.LastIndexOf(".");
					if ( period > 0 ) {
						accountCode = tempValue.Substring(0, period);
						userIDCode = tempValue.Substring(period+1, tempValue.Length-1-period);
					} //end if
				} //end if
			} 
			else if (DoesPropertyExist(ref Iter, Nav, "Account")) 
			{
				accountCode = GetCurrentPropertyValue(Iter);
				userIDCode = "";
				if (DoesPropertyExist(ref Iter, Nav, "UserID"))
				{
					userIDCode = GetCurrentPropertyValue(Iter);
				} //end if
			} //end if

			// Determine the Online value //
			online = GetMailboxOnlineValue(Iter, Nav);

			// Determine the Site Code //
			siteCode = GetMailboxSiteCodeValue(Iter, Nav);

			// Determine the password value //
			password = GetMailboxPasswordValue(Iter, Nav);
			// Determine the ak1 value //
			authKey1 = GetMailboxAuthKey1Value(Iter, Nav);
			// Determine the ak2 value //
			authKey2 = GetMailboxAuthKey2Value(Iter, Nav);

			// Determine if the CustomerData field exists and obtain it if it does //
			if (DoesPropertyExist(ref Iter, Nav, "CustomerData")) {
				customerData = GetMailboxCustomerDataValue(Iter, Nav);
			} //end if

			// set the object properties //
			thisMbox.Account = accountCode;
			thisMbox.UserID = userIDCode;
			thisMbox.Online = online;
			thisMbox.SiteCode = siteCode;
			
			// Decrypt all the values (AKs and Passwords) read from the config file //
			AES myAES = new AES();
			thisMbox.Password = myAES.Decrypt(password);
			thisMbox.AuthKey1 = myAES.Decrypt(authKey1);
			thisMbox.AuthKey2 = myAES.Decrypt(authKey2);

			if (customerData != null) {
				thisMbox.CustomerData = customerData.Trim();
			} //end if

			return thisMbox;
		}

		/// <summary>
		/// Gets a boolean value that determines whether the mailbox is online or offline.  Checks the OffLine 
		/// property and the Online property to determine this property.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>true/false for Online/Offline</returns>
		private bool GetMailboxOnlineValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// determine if this mailbox is online/offline property //
			bool online = true;

			// determine old or new cust. config. standards based on the propery
			// Old = OffLine (True/False)
			// New = Online (True/False)
			string oldValue = "OffLine";
			string newValue = "Online";

			// test the old value and set the online value //
			if ( DoesPropertyExist(ref Iter, Nav, oldValue) ) {
				// OffLine is inverted: OffLine=T gives online false, and an unparsable OffLine
				// reads as false and so gives online true.
				online = GetBoolSpecificPropertyValue(Iter, Nav, oldValue);
				if (online) {
					online = false;
				} else {
					online = true;
				} //end if
			}
			// test the new value and set the online value //
			else if ( DoesPropertyExist(ref Iter, Nav, newValue) ) {
				online = GetBoolSpecificPropertyValue(Iter, Nav, newValue);
			} //end if
			return online;
		}

		/// <summary>
		/// Gets the Site Code property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetMailboxSiteCodeValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: Key2 = old, or SiteCode = current //
			string oldValue = "Key2";
			string newValue = "SiteCode";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			return retVal;
		}

		/// <summary>
		/// Gets the Password property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetMailboxPasswordValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			return GetStringSpecificPropertyValue(Iter, Nav, "Password");
		}

		/// <summary>
		/// Gets the AuthKey1 property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetMailboxAuthKey1Value(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			return GetStringSpecificPropertyValue(Iter, Nav, "AuthKey1");
		}

		/// <summary>
		/// Gets the AuthKey2 property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetMailboxAuthKey2Value(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			return GetStringSpecificPropertyValue(Iter, Nav, "AuthKey2");
		}

		/// <summary>
		/// Gets the Customer Data property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetMailboxCustomerDataValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			return GetStringSpecificPropertyValue(Iter, Nav, "CustomerData");
		}

		/// <summary>
		/// Takes a collection of nodes and returns a populated Group object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>A Group object</returns>
		private Group CopyXMLContentsToGroup(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav) {
			// Process Property Nodes //
			return ProcessGroupItem(Iter, Nav);
		}

		/// <summary>
		/// Takes a collection of nodes and returns a populated group object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>A group object</returns>
		private Group ProcessGroupItem(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// Create the group and fill it below //
			Group thisGroup = new Group();

			// group attribute initializations //
			string groupCode = "";
			string groupName = "";

			// Get the key/group name values from the XML doc //
			groupCode = GetGroupCodeValue(Iter, Nav);
			groupName = GetGroupNameValue(Iter, Nav);

			// set the object properties //
			thisGroup.GroupCode = groupCode;
			thisGroup.Name = groupName;

			return thisGroup;
		}

		/// <summary>
		/// Gets the Group Code value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetGroupCodeValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: Key = old, or Group = current //
			string oldValue = "Key";
			string newValue = "Group";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			return retVal;
		}

		/// <summary>
		/// Gets the Group Name property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetGroupNameValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: GroupName = old, or Name = current //
			string oldValue = "GroupName";
			string newValue = "Name";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			return retVal;
		}

		/// <summary>
		/// Takes a collection of nodes and returns a populated receive class object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>A receive class object</returns>
		private ReceiveClass CopyXMLContentsToRecv(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav) {
			// Process Property Nodes //
			return ProcessReceiveItem(Iter, Nav);
		}

		/// <summary>
		/// Takes a collection of nodes and returns a populated receive class object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>A receive class object</returns>
		private ReceiveClass ProcessReceiveItem(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// Create the receive class and fill it below //
			ReceiveClass thisRecv = new ReceiveClass();

			// receive attribute initializations //
			string classCode = "";
			string className = "";
			string localPath = "";
			string localFileName = "";
			string groupCode = "";
			string processCode = "";
			string batchMode = "";
			string saveBehavior = "";
			bool receiveBinary = false;
			bool defaultIEClass = false;

			// Get the class values //
			classCode = GetClassCodeValue(Iter, Nav);
			className = GetClassNameValue(Iter, Nav);
			localPath = GetClassLocalPathValue(Iter, Nav);
			localFileName = GetRecvClassLocalFileNameValue(Iter, Nav);
			groupCode = GetClassGroupCodeValue(Iter, Nav);
			processCode = GetClassProcessCodeValue(Iter, Nav);
			batchMode = GetClassBatchModeValue(Iter, Nav);
			saveBehavior = GetRecvClassSaveBehaveValue(Iter, Nav);
			receiveBinary = GetClassReceiveBinaryValue(Iter, Nav);
			defaultIEClass = GetRecvClassDefaultIEValue(Iter, Nav);

			// generate a proper path if one is not specified //
			if ((localPath == null) || (localPath.Length == 0))
			{
				// A class without LocalPath gets a folder named after its class code (see
				// GenerateDefaultLocalPath).
				localPath = GenerateDefaultLocalPath(classCode);
			} //end if

			// set the object properties //
			thisRecv.ClassCode = classCode;
			thisRecv.Name = className;
			thisRecv.LocalPath = localPath;
			thisRecv.LocalFileName = localFileName;
			thisRecv.GroupCode = groupCode;
			thisRecv.ProcessCode = processCode;
			thisRecv.BatchMode = batchMode;
			thisRecv.SaveBehavior = saveBehavior;
			thisRecv.ReceiveBinary = receiveBinary;
			thisRecv.DefaultIEClass = defaultIEClass;

			return thisRecv;
		}

		/// <summary>
		/// Gets the class code value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetClassCodeValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: Key = old, or ClassCode = current //
			string oldValue = "Key";
			string newValue = "ClassCode";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			return retVal;
		}

		/// <summary>
		/// Gets the class name value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetClassNameValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: ClassName = old, or Name = current //
			string oldValue = "ClassName";
			string newValue = "Name";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			return retVal;
		}

		/// <summary>
		/// Gets the local path value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetClassLocalPathValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = GetStringSpecificPropertyValue(Iter, Nav, "LocalPath");

			// parse the dynamic string into an actual path if needed //
			DynamicPathParser parse = new DynamicPathParser();
			// Paths may contain dynamic tokens, which DynamicPathParser expands at parse time. The
			// stored path is therefore the expanded one.
			retVal = parse.ParseDynamicPath(retVal);

			return retVal;
		}

		/// <summary>
		/// Gets the local file name value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetRecvClassLocalFileNameValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			return GetStringSpecificPropertyValue(Iter, Nav, "LocalFileName");
		}

		/// <summary>
		/// Gets the group code value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetClassGroupCodeValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// always a group, good //
			string retVal = GetStringSpecificPropertyValue(Iter, Nav, "Group");
			// A missing group becomes "0", which ReviseAddListsSpecialCases later clears unless a
			// group keyed "0" exists.
			if (retVal.Length == 0) {
				retVal = "0";
			} //end if
			return retVal;
		}

		/// <summary>
		/// Gets the process code value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetClassProcessCodeValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = GetStringSpecificPropertyValue(Iter, Nav, "ProcessCode");
			// A missing process code becomes "0" for the same reason as the group code.
			if (retVal.Length == 0) {
				retVal = "0";
			} //end if
			return retVal;
		}

		/// <summary>
		/// Gets the batch mode value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetClassBatchModeValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: AllowBatch = old, or BatchMode = current //
			string oldValue = "AllowBatch";
			string newValue = "BatchMode";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			// Maps "N" to "S". Every other value, including empty, passes through unchanged and is
			// case-sensitive.
			if (retVal == "N")
			{
				retVal = "S";
			} //end if
			return retVal;
		}

		/// <summary>
		/// Gets the Save Behavior property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetRecvClassSaveBehaveValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: LocalFileBehavior = old, or SaveBehavior = current //
			string oldValue = "LocalFileBehavior";
			string newValue = "SaveBehavior";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			return retVal;
		}

		/// <summary>
		/// Gets the Receive Binary property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Boolean containing value</returns>
		private bool GetClassReceiveBinaryValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// default is true //
			bool retVal = true;

			// there's two possibilities: ReceiveBinary = new, or IsBinary = old //
			if (DoesPropertyExist(ref Iter, Nav, "ReceiveBinary")) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, "ReceiveBinary");
			} else if (DoesPropertyExist(ref Iter, Nav, "IsBinary")) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, "IsBinary");
			} //end if

			return retVal;
		}

		/// <summary>
		/// Gets the default send class value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Boolean containing value</returns>
		private bool GetSendClassDefaultValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			bool retVal = false;
			string propValue = "";

			// there's two possibilities: DefaultIE_Class = old, or DefaultClass = current //
			string oldValue = "DefaultIE_Class";
			string newValue = "DefaultClass";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			if (propValue.Length > 0)
			{
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, propValue);
			} //end if
			return retVal;
		}

		/// <summary>
		/// Gets the default IE receive class value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Boolean containing value</returns>
		private bool GetRecvClassDefaultIEValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			bool retVal = false;
			string propValue = "";

			// there's two possibilities: DefaultIE_Class = old, or DefaultIEClass = current //
			string oldValue = "DefaultIE_Class";
			string newValue = "DefaultIEClass";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			if (propValue.Length > 0)
			{
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, propValue);
			} //end if
			return retVal;
		}


		/// <summary>
		/// Takes a collection of nodes and returns a populated send class object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>A send class object</returns>
		private SendClass CopyXMLContentsToSend(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav) {
			// Process Property Nodes //
			return ProcessSendItem(Iter, Nav);
		}

		/// <summary>
		/// Takes a collection of nodes and returns a populated send class object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>A send object</returns>
		private SendClass ProcessSendItem(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// Create the send and fill it below //
			SendClass thisSend = new SendClass();

			// send attribute initializations //
			string classCode = "";
			string className = "";
			string localPath = "";
			string sendFrom = "";
			string groupCode = "";
			string processCode = "";
			string batchMode = "";
			int archiveDays = 0;
			bool sendBinary = false;
			bool defaultClass = false;
			bool deleteAfterSend = false;
			bool useCompression = false;
			bool compressCRLF = false;

			// Get the class values //
			classCode = GetClassCodeValue(Iter, Nav);
			className = GetClassNameValue(Iter, Nav);
			localPath = GetClassLocalPathValue(Iter, Nav);
			sendFrom = GetClassSendFromValue(Iter, Nav);
			groupCode = GetClassGroupCodeValue(Iter, Nav);
			processCode = GetClassProcessCodeValue(Iter, Nav);
			batchMode = GetClassBatchModeValue(Iter, Nav);
			archiveDays = GetClassArchiveDaysValue(Iter, Nav);
			sendBinary = GetClassSendBinaryValue(Iter, Nav);
			defaultClass = GetSendClassDefaultValue(Iter, Nav);
			deleteAfterSend = GetClassDeleteAfterSendValue(Iter, Nav);
			useCompression = GetClassCompressionValue(Iter, Nav);
			compressCRLF = GetClassCompressCRLFValue(Iter, Nav);

			// generate a proper path if one is not specified //
			if ((localPath == null) || (localPath.Length == 0))
			{
				localPath = GenerateDefaultLocalPath(classCode);
			} //end if

			// set the object properties //
			thisSend.ClassCode = classCode;
			thisSend.Name = className;
			thisSend.LocalPath = localPath;
			thisSend.SendFrom = sendFrom;
			thisSend.GroupCode = groupCode;
			thisSend.ProcessCode = processCode;
			thisSend.BatchMode = batchMode;
			thisSend.ArchiveDays = archiveDays;
			thisSend.SendBinary = sendBinary;
			thisSend.DefaultClass = defaultClass;
			thisSend.DeleteAfterSend = deleteAfterSend;
			thisSend.Compression = useCompression;
			thisSend.CompressCRLF = compressCRLF;

			return thisSend;
		}

		/// <summary>
		/// Generates a default local path based on a classcode.
		/// </summary>
		/// <param name="classCode">A class code to act as a file identifier and directory.</param>
		/// <returns>A locally dynamic local path based off of the executable path.</returns>
		private string GenerateDefaultLocalPath(string classCode)
		{
			// For example, class code "INV" gives "!EXEPATH!\INV" before the dynamic part is
			// expanded. An empty class code leaves just the executable-path directory.
			string path = "!EXEPATH!\\" + classCode;
			DynamicPathParser parse = new DynamicPathParser();
			return parse.ParseDynamicPath(path);
		}

		/// <summary>
		/// Gets the send from value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetClassSendFromValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: Mailbox = old, or SendFrom = current //
			string oldValue = "Mailbox";
			string newValue = "SendFrom";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			return retVal;
		}

		/// <summary>
		/// Gets the ArchiveDays save value from the node based on the current file
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>The number of archive days</returns>
		private int GetClassArchiveDaysValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			int retVal = 0;
			if (DoesPropertyExist(ref Iter, Nav, "ArchiveDays"))
			{
				retVal = GetIntSpecificPropertyValue(Iter, Nav, "ArchiveDays");
			} //end if
			return retVal;
		}

		/// <summary>
		/// Gets the Send Binary property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Boolean containing value</returns>
		private bool GetClassSendBinaryValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// default is true //
			bool retVal = true;

			// there's two possibilities: SendBinary = new, or IsBinary = old //
			if (DoesPropertyExist(ref Iter, Nav, "SendBinary")) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, "SendBinary");
			} else if (DoesPropertyExist(ref Iter, Nav, "IsBinary")) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, "IsBinary");
			} //end if

			return retVal;
		}

		/// <summary>
		/// Gets the Delete After Send property value from the node based on the current file.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>True or False depending on the state of the delete after send flag.</returns>
		private bool GetClassDeleteAfterSendValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// default is true  //
			bool retVal = true;

			// Files are deleted after sending unless DeleteAfterSend is given and reads false. An
			// unparsable value reads false.
			if (DoesPropertyExist(ref Iter, Nav, "DeleteAfterSend")) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, "DeleteAfterSend");
			} //end if

			return retVal;
		}

		/// <summary>
		/// Gets the use compression property value from the node based on the current file.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>True or False depending on the state of the use compression flag.</returns>
		private bool GetClassCompressionValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// default is True //
			bool retVal = true;

			// Compression defaults to on, and any unparsable value turns it off.
			if (DoesPropertyExist(ref Iter, Nav, "Compression")) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, "Compression");
			} //end if

			return retVal;
		}

		/// <summary>
		/// Gets the compress CRLF property value from the node based on the current file.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>True or False depending on the state of the compress CRLF flag.</returns>
		private bool GetClassCompressCRLFValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			bool retVal = false;

			if (DoesPropertyExist(ref Iter, Nav, "CompressCRLF")) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, "CompressCRLF");
			} //end if

			return retVal;
		}

		/// <summary>
		/// Takes a collection of nodes and returns a populated site object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>A site object</returns>
		private TMSite CopyXMLContentsToSite(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav) {
			// Process Property Nodes //
			return ProcessSiteItem(Iter, Nav);
		}

		/// <summary>
		/// Takes a collection of nodes and returns a populated site object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>A site object</returns>
		private TMSite ProcessSiteItem(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// Create the site and fill it below //
			TMSite thisSite = new TMSite();

			// site attribute initializations //
			string siteCode = "";
			string siteName = "";
			string serverAddress = "";
			bool dialRequired = false;
			bool dordaNor = false;
			bool ssl = false;
			bool isPrivate = false;
			bool active = false;

			// Get the site values //
			siteCode = GetSiteCodeValue(Iter, Nav);
			siteName = GetSiteNameValue(Iter, Nav);

			// Check for endpoints that should have a specific site name
			//
			string finalSiteName = ForceSiteName( siteCode, siteName);

			serverAddress = GetSiteServerAddressValue(Iter, Nav);
			dialRequired = GetSiteDialRequirementValue(Iter, Nav);
			isPrivate = GetSitePrivateValue(Iter, Nav);
			active = GetSiteActiveValue(Iter, Nav);
			// siteCode is passed but only the DORDANOR property decides. Missing DORDANOR means an IE site.
			dordaNor = GetSiteDORDANORValue(siteCode, Iter, Nav);
			ssl = GetSiteSSLValue(siteCode, Iter, Nav);

			// set the object properties //
			thisSite.SiteCode = siteCode;
			thisSite.Name = finalSiteName;
			thisSite.ServerAddress = serverAddress;
			thisSite.DialRequired = dialRequired;
			thisSite.DORDANOR = dordaNor;
			thisSite.SSL = ssl;
			thisSite.Private = isPrivate;
			thisSite.Active = active;
			// Blacklisting is decided from the server address alone, each time the site is parsed.
			thisSite.Blacklisted = _blacklistedEndpoints.IsBlacklisted(thisSite.ServerAddress);

			return thisSite;
		}

		/// <summary>
		/// Gets the SiteCode from the node
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Returns the SiteCode</returns>
		private string GetSiteCodeValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: Key = old, or SiteCode = current //
			string oldValue = "Key";
			string newValue = "SiteCode";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			return retVal;
		}

		/// <summary>
		/// Old SiteName beats new Name when both are present, and an empty result is kept unless
		/// the site code is IE-INT.
		/// </summary>
		private string GetSiteNameValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: SiteName = old, or Name = current //
			string oldValue = "SiteName";
			string newValue = "Name";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			return retVal;
		}

		/// <summary>
		/// Gets the ServerAddress from the node
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Returns the ServerAddress</returns>
		private string GetSiteServerAddressValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: ServerName = old, or ServerAddress = current //
			string oldValue = "ServerName";
			string newValue = "ServerAddress";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			return retVal;
		}
		/// <summary>
		/// Checks whether or not an end-point should be forced to a certain Site Name
		/// </summary>
		/// <param name="siteCode">Site Code</param>
		/// <param name="originalSiteName">Site Name specified in the config file</param>
		/// <returns>The forced site name if necessary, returns the original name otherwise</returns>
		private string ForceSiteName( string siteCode, string originalSiteName ){
			System.Configuration.AppSettingsReader appSettings = new System.Configuration.AppSettingsReader();

			string forceSiteName = originalSiteName;

			// Exact, case-sensitive match. AppSettingsReader.GetValue throws when the
			// IEINTSiteName key is missing from the application configuration, so that key must
			// exist wherever IE-INT sites are imported.
			if( siteCode == "IE-INT" )
				forceSiteName = (string)appSettings.GetValue("IEINTSiteName", typeof(System.String) );

			return forceSiteName;
		}

		/// <summary>
		/// Gets the Dial Requirement from the node
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Returns the DialRequirement</returns>
		private bool GetSiteDialRequirementValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav) {
			bool retVal = false;
			// An explicit DialRequired wins. Otherwise the answer comes from the site's Network,
			// and a site with no Network does not dial.
			if (DoesPropertyExist(ref Iter, Nav, "DialRequired")) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, "DialRequired");
			} else {
				string networkKey = GetStringSpecificPropertyValue(Iter, Nav, "Network");
				if (networkKey.Length > 0 && IsNetworkDialRequired(Iter, Nav, networkKey)) {
					retVal = true;
				} //end if
			} //end if
			return retVal;
		}

		/* SITE HELPER FUNCTIONS */
		private bool IsNetworkDialRequired(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav, string NetworkCode){
			bool retVal = false;

			// determine if the site has a dialrequired value first //
			string siteCode = GetStringSpecificPropertyValue(Iter, Nav, "Key");
			if ( siteCode.Length > 0 ) {
				TMSite foundSite = (TMSite) m_ExistingSites[siteCode];
				if ( foundSite != null ) {
					retVal = foundSite.DialRequired;
				} //end if
			} //end if

			// get a node navigator for networks //
			XPathNodeIterator networkIter = GetTMCXMLIterator(".//TMCCommand[@Type='[NETWORK]']");
			while ( networkIter.MoveNext() )
			{
				XPathNodeIterator aIter = networkIter;
				XPathNavigator aNav = aIter.Current;

				// also, get the profile key //
				string NetworkKey = GetStringSpecificPropertyValue(aIter, aNav, "Key");
				// Only the first network with this key is used. Its dialer type is compared in
				// upper case, so "local" and "Local" both mean no dialing.
				if (NetworkKey.Length > 0 && NetworkKey == NetworkCode) {
					// get the dialer type //
					string dialerType = GetStringSpecificPropertyValue(aIter, aNav, "Dialer");

					// if it's local, then it's NOT dial-upping //
					if ( dialerType.ToUpper() != "LOCAL" ) {
						// no dial required if it doesn't have a profile //
						string networkProfileKey = GetStringSpecificPropertyValue(aIter, aNav, "Profile");
						if (networkProfileKey.Length > 0) {
							// Dialing is required only when the network names a profile present as
							// a PROFILE section in the files. A profile that exists only in the
							// database gives false.
							if (ProfileExists(networkProfileKey))
							{
								retVal = true;
							}
							else
							{
								retVal = false;
							} //end if
						} //end if
					} else {
						// local dialer - no dial required //
						retVal = false;
					} //end if
					break;
				} //end if
			} //end while
			return retVal;
		}

		/// <summary>
		/// True when any PROFILE section in the files has a Key equal to profileKey.
		/// </summary>
		private bool ProfileExists(string profileKey){
			bool retVal = false;
			XPathNodeIterator profileIter = GetTMCXMLIterator(".//TMCCommand[@Type='[PROFILE]']");
			// Scans every profile without stopping at a match. The profile's Key is compared to
			// the network's Profile as a whole "account.userid" string, case-sensitively, and
			// profiles given as Account/UserID are not found.
			while ( profileIter.MoveNext() )
			{
				XPathNodeIterator aIter = profileIter;
				XPathNavigator aNav = aIter.Current;
				if (DoesPropertyExist(ref aIter, aNav, "Key")) {
					// get the profile key //
					string profileKeyValue = GetStringSpecificPropertyValue(aIter, aNav, "Key");
					if (profileKey == profileKeyValue) {
						retVal = true;
					} //end if
				} //end if
			} //end while
			return retVal;
		}

		/// <summary>
		/// Gets the Private status from the node
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Returns the Private status</returns>
		private bool GetSitePrivateValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// private is default true //
			bool retVal = true;
			// A site is private unless Private is given and reads false.
			if (DoesPropertyExist(ref Iter, Nav, "Private")) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, "Private");
			} //end if
			return retVal;
		}

		/// <summary>
		/// Gets the SSL status from the node
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Returns the SSL status</returns>
		private bool GetSiteSSLValue(string siteCode, System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			bool retVal = false;

			if (DoesPropertyExist(ref Iter, Nav, "SSL")) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, "SSL");
			} //end if

			return retVal;
		}

		/// <summary>
		/// Gets the DORDANOR status from the node
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Returns the DORDANOR status</returns>
		private bool GetSiteDORDANORValue(string siteCode, System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			bool retVal = false;
			if (DoesPropertyExist(ref Iter, Nav, "DORDANOR")) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, "DORDANOR");
			} //end if
			return retVal;
		}

		/// <summary>
		/// Gets the Active status from the node
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Returns the Active status</returns>
		private bool GetSiteActiveValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			bool retVal = false;
			if (DoesPropertyExist(ref Iter, Nav, "Active")) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, "Active");
			} //end if
			return retVal;
		}


		/// <summary>
		/// Takes a collection of nodes and returns a populated pre-process object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>A pre-process object</returns>
		private PreProcess CopyXMLContentsToPreProcess(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav) {
			// Process Property Nodes //
			return ProcessPreProcessItem(Iter, Nav);
		}

		/// <summary>
		/// Takes a collection of nodes and returns a populated pre-process object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>A pre-process object</returns>
		private PreProcess ProcessPreProcessItem(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// Create the process and fill it below //
			PreProcess thisProc = new PreProcess();

			// process attribute initializations //
			string processCode = "";
			string processPath = "";
			string command = "";
			string parameters = "";
			string workingDirectory = "";
			bool runHidden = false;

			// Get the process values //
			processCode = GetProcCodeValue(Iter, Nav);
			processPath = GetProcProcessPathValue(Iter, Nav);
			command = GetProcCommandValue(Iter, Nav);
			parameters = GetProcParamValue(Iter, Nav);
			// Pre-processes borrow a missing working directory from send classes, while
			// post-processes use receive classes.
			workingDirectory = GetProcWorkingDirValue(".//TMCCommand[@Type='[SENDCLASS]']", Iter, Nav);
			runHidden = GetProcRunHiddenValue(Iter, Nav);

			// set the object properties //
			thisProc.ProcessCode = processCode;
			thisProc.ProcessPath = processPath;
			thisProc.Command = command;
			thisProc.Parameters = parameters;
			thisProc.WorkingDirectory = workingDirectory;
			thisProc.RunHidden = runHidden;

			return thisProc;
		}

		/// <summary>
		/// Gets the ProcessCode from the node
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Returns the ProcessCode</returns>
		private string GetProcCodeValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: Key = old, or ProcessCode = current //
			string oldValue = "Key";
			string newValue = "ProcessCode";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			return retVal;
		}

		/// <summary>
		/// Gets the ProcessPath from the node
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Returns the ProcessPath</returns>
		private string GetProcProcessPathValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: Path = old, or ProcessPath = current //
			string oldValue = "Path";
			string newValue = "ProcessPath";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			DynamicPathParser parse = new DynamicPathParser();
			// Expanded at parse time like LocalPath, so the stored path no longer holds the token.
			retVal = parse.ParseDynamicPath(retVal);

			return retVal;
		}


		/// <summary>
		/// Get the command from the node
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Returns the Command</returns>
		private string GetProcCommandValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			return GetStringSpecificPropertyValue(Iter, Nav, "Command");
		}

		/// <summary>
		/// Gets the Parameters from the node
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Returns the Parameters</returns>
		private string GetProcParamValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			string propValue = "";

			// there's two possibilities: Params = old, or Parameters = current //
			string oldValue = "Params";
			string newValue = "Parameters";

			// get the correct value based on old or new cust. config. standards //
			propValue = GetCorrectTMCPropertyValue(oldValue, newValue, ref Iter, Nav);

			// get the property value //
			retVal = GetStringSpecificPropertyValue(Iter, Nav, propValue);

			DynamicPathParser parse = new DynamicPathParser();
			// Parameters go through the same token expansion as paths.
			retVal = parse.ParseDynamicPath(retVal);
			return retVal;
		}

		/// <summary>
		/// Gets the Working Directory from the node
		/// </summary>
		/// <param name="classTMCCommand">The type of TMCCommand such as [SENDCLASS] or [RECVCLASS]</param>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Returns the Working Directory</returns>
		private string GetProcWorkingDirValue(string classTMCCommand, System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			string retVal = "";
			if (DoesPropertyExist(ref Iter, Nav, "WorkingDirectory")) {
				retVal = GetStringSpecificPropertyValue(Iter, Nav, "WorkingDirectory");
			} else {
				// Falls back to a ProcessWorkDir on a class whose ProcessCode equals this
				// process's Key. A process written with ProcessCode instead of Key gets no
				// fallback.
				string processCode = GetProcProcessCode(Iter, Nav);
				if (processCode.Length > 0) {
					retVal = GetProcPropertyValueFromClass(classTMCCommand, "ProcessWorkDir", processCode);
				} //end if
			} //end if
			// Expansion runs on whichever source supplied the directory, including the class
			// fallback.
			DynamicPathParser parse = new DynamicPathParser();
			retVal = parse.ParseDynamicPath(retVal);
			return retVal;
		}

		/// <summary>
		/// Gets the process mode from the node
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Returns the process mode</returns>
		private string GetPostProcProcessMode(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// "S" is kept only when no process code is found. If the code exists but no class
			// supplies ProcessMode, the result is empty rather than "S".
			string retVal = "S";
			string classTMCCommand = ".//TMCCommand[@Type='[RECVCLASS]']";
			if (DoesPropertyExist(ref Iter, Nav, "ProcessMode")) {
				retVal = GetStringSpecificPropertyValue(Iter, Nav, "ProcessMode");
			} else {
				string processCode = GetProcProcessCode(Iter, Nav);
				if (processCode.Length > 0) {
					retVal = GetProcPropertyValueFromClass(classTMCCommand, "ProcessMode", processCode);
				} //end if
			} //end if
			return retVal;
		}

		/// <summary>
		/// Gets the run hidden property value from the node based on the current file.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>True or False depending on the state of the run hidden flag.</returns>
		private bool GetProcRunHiddenValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			bool retVal = false;

			if (DoesPropertyExist(ref Iter, Nav, "RunHidden")) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, "RunHidden");
			} //end if

			return retVal;
		}

		/// <summary>
		/// Reads only the old Key name. It serves the working-directory and process-mode fallbacks,
		/// which match classes by that code.
		/// </summary>
		private string GetProcProcessCode(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			return GetStringSpecificPropertyValue(Iter, Nav, "Key");
		}

		/// <summary>
		/// Finds a class section whose ProcessCode equals processCode and returns its named
		/// property. The result is empty when no class matches or the property is missing.
		/// </summary>
		private string GetProcPropertyValueFromClass(string classTMCCommand, string property, string processCode)
		{
			string retVal = "";
			XPathNodeIterator classIter = GetTMCXMLIterator(classTMCCommand);
			// Every class is scanned without stopping, so when several classes share the process
			// code, the last one with the property supplies the value.
			while ( classIter.MoveNext() )
			{
				XPathNodeIterator aIter = classIter;
				XPathNavigator aNav = aIter.Current;

				// now go after the class's process code //
				if (DoesPropertyExist(ref aIter, aNav, "ProcessCode"))
				{
					string tmpValue = GetStringSpecificPropertyValue(aIter, aNav, "ProcessCode");
					if (tmpValue == processCode)
					{
						if (DoesPropertyExist(ref aIter, aNav, property)) {
							retVal = GetStringSpecificPropertyValue(aIter, aNav, property);
						} //end if
					} //end if
				} //end if
			} //end while
			return retVal;
		}

		/// <summary>
		/// Takes a collection of nodes and returns a populated post-process object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>A post-process object</returns>
		private PostProcess CopyXMLContentsToPostProcess(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav) {
			// Process Property Nodes //
			return ProcessPostProcessItem(Iter, Nav);
		}

		/// <summary>
		/// Takes a collection of nodes and returns a populated post-process object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>A post-process object</returns>
		private PostProcess ProcessPostProcessItem(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// Create the process and fill it below //
			PostProcess thisProc = new PostProcess();

			// process attribute initializations //
			string processCode = "";
			string processPath = "";
			string command = "";
			string parameters = "";
			string workingDirectory = "";
			// Always assigned by GetPostProcProcessMode below, so no default is needed.
			string processMode;
			bool asynchLaunch = false;
			bool runHidden = false;
			bool requireFiles = false;

			// Get the process values //
			processCode = GetProcCodeValue(Iter, Nav);
			processPath = GetProcProcessPathValue(Iter, Nav);
			command = GetProcCommandValue(Iter, Nav);
			parameters = GetProcParamValue(Iter, Nav);
			workingDirectory = GetProcWorkingDirValue(".//TMCCommand[@Type='[RECVCLASS]']", Iter, Nav);
			processMode = GetPostProcProcessMode(Iter, Nav);
			asynchLaunch = GetPostProcAsynchLaunchValue(Iter, Nav);
			runHidden = GetProcRunHiddenValue(Iter, Nav);
			requireFiles = GetPostProcRequireFilesValue(Iter, Nav);

			// set the object properties //
			thisProc.ProcessCode = processCode;
			thisProc.ProcessPath = processPath;
			thisProc.Command = command;
			thisProc.Parameters = parameters;
			thisProc.WorkingDirectory = workingDirectory;
			thisProc.ProcessMode = processMode;
			thisProc.AsynchLaunch = asynchLaunch;
			thisProc.RunHidden = runHidden;
			thisProc.RequireFiles = requireFiles;

			return thisProc;
		}

		/// <summary>
		/// Gets the Asynch Launch property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Boolean containing value</returns>
		private bool GetPostProcAsynchLaunchValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// default is true because we don't want to wait //
			bool retVal = true;

			// there's two possibilities: Waitfor = old, or AsynchLaunch = current //
			string oldValue = "Waitfor";
			string newValue = "AsynchLaunch";

			// test the old value and set the asynchLaunch value
			if ( DoesPropertyExist(ref Iter, Nav, oldValue) ) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, oldValue);
				if (retVal) {
					retVal = false;
				} else {
					retVal = true;
				} //end if
			}
				// test the new value and set the asynchLaunch value
			else if ( DoesPropertyExist(ref Iter, Nav, newValue) ) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, newValue);
			} //end if
			return retVal;
		}

		/// <summary>
		/// Gets the Require Files property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>Boolean containing value</returns>
		private bool GetPostProcRequireFilesValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// default is false because transfers happen regularly and we don't want to wait //
			bool retVal = false;

			if (DoesPropertyExist(ref Iter, Nav, "RequireFiles")) {
				retVal = GetBoolSpecificPropertyValue(Iter, Nav, "RequireFiles");
			} //end if

			return retVal;
		}

		/// <summary>
		/// Takes a collection of nodes and returns a populated AMS object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>An AMS object</returns>
		private AgencyManagementSystem CopyXMLContentsToAms(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav) {
			// Process Property Nodes //
			return ProcessAmsItem(Iter, Nav);
		}

		/// <summary>
		/// Takes a collection of nodes and returns a populated AMS object from the contents.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>An AMS object, or null if the company is blank</returns>
		private AgencyManagementSystem ProcessAmsItem(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// Create the AMS and fill it below //
			AgencyManagementSystem thisAms = new AgencyManagementSystem();

			// ams attribute initializations //
			string company = "";
			string product = "";
			string version = "";
			string customerData = "";

			// Get the AMS values //
			company = GetAmsCompanyValue(Iter, Nav);
			product = GetAmsProductValue(Iter, Nav);
			version = GetAmsVersionValue(Iter, Nav);
			customerData = GetAmsCustomerDataValue(Iter, Nav);

			// set the object properties //
			thisAms.Company = company.Trim();
			thisAms.Product = product.Trim();
			thisAms.Version = version.Trim();
			thisAms.CustomerData = customerData.Trim();

			// Every parsed AMS starts active. DetermineActiveAms and CleanAgencyManagementSystems
			// decide which one stays active.
			thisAms.Active = true;
			
			// add a simple timestamp to the object //
			thisAms.UpdateTimestamp = System.DateTime.Now;

			// if the company name is blank, then nullify the object //
			if (thisAms.Company.Length == 0) {
				thisAms = null;
			} //end if

			return thisAms;
		}

		/// <summary>
		/// Gets the Company property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetAmsCompanyValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			// Blank when Company is missing, which makes ProcessAmsItem return null.
			return GetStringSpecificPropertyValue(Iter, Nav, "Company");
		}

		/// <summary>
		/// Gets the Product property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetAmsProductValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			return GetStringSpecificPropertyValue(Iter, Nav, "Product");
		}

		/// <summary>
		/// Gets the Version property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetAmsVersionValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			return GetStringSpecificPropertyValue(Iter, Nav, "Version");
		}

		/// <summary>
		/// Gets the customer data property value from the nodes based on the current TMC XML file format.
		/// </summary>
		/// <param name="Iter">XPath Node Iterator</param>
		/// <param name="Nav">XPath Navigator</param>
		/// <returns>String containing value</returns>
		private string GetAmsCustomerDataValue(System.Xml.XPath.XPathNodeIterator Iter, System.Xml.XPath.XPathNavigator Nav)
		{
			return GetStringSpecificPropertyValue(Iter, Nav, "CustomerData");
		}
		#endregion // End Private Methods: Add/Update/Delete Operations
	}
}
