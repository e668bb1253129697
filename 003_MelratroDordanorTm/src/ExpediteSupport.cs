/*
 * Reads command files of two kinds and turns their commands into configuration objects held until
 * the caller collects them. A .msg file yields send profiles, send and receive classes and
 * distribution lists from SEND, RECEIVE and LIST commands, and a .pro file yields a mailbox from
 * an IDENTIFY command. Both go through ReadAndParseCurrentBaseFile, which strips # comments and
 * splits on ';'. ParseCommands and MassageParams then rebuild space-split tokens into balanced
 * NAME(value) clauses, and ParseParams dispatches on the first token by the extension of
 * m_CurrentBasePath. Results stay in fields until a later Parse call resets those its file type
 * produces.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm
{

	/// <summary>
    /// Class that will parse an IN21 .msg or .pro file.  Retrieved data is stored in parsed data lists.
	/// </summary>
	public class ExpediteSupport
	{
        #region Fields

        /// <summary>
        /// Class codes already seen in the current .msg parse, so each code yields only one send or
        /// receive class however many commands use it; both tables are recreated by ParseBaseInMsg.
        /// </summary>
        private OrderedHashtable m_ExistingSendClasses;
        private OrderedHashtable m_ExistingRecvClasses;
        /// <summary>
        /// These lists are returned directly by the Get methods, so callers hold this instance's
        /// lists; ParseBaseInMsg replaces them with new lists rather than clearing them.
        /// </summary>
        private ArrayList m_ParsedSendClasses;
        private ArrayList m_ParsedRecvClasses;
        private ArrayList m_ParsedSendProfiles;
        private ArrayList m_ParsedDistLists;
        /// <summary>
        /// Both are cleared at the start of each .pro parse, and an IDENTIFY command sets the
        /// mailbox.
        /// </summary>
        private Mailbox m_ParsedMailbox;
        private DialProfile m_ParsedDialProfile;
        /// <summary>
        /// Path of the file being parsed; its extension decides how ParseParams dispatches, and it
        /// is passed to SendProfileCreator for each send profile.
        /// </summary>
        private string m_CurrentBasePath;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public ExpediteSupport()
        {
            // The lists start empty, so the Get methods return empty lists rather than null before
            // any parse; the existing-class tables are created only by ParseBaseInMsg.
            this.InitMessageParsedLists();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// This method creates the send classes, receive classes, send profiles and distribution lists profiles necessary for a base_inXX.msg file.
        /// </summary>
        /// <param name="baseInMsgPath">The path to the base_inXX.msg file.</param>
        public void ParseBaseInMsg(string baseInMsgPath)
        {
            #region Check Arguments

            if (baseInMsgPath == null)
            {
                throw new System.ArgumentNullException("baseInMsgPath", "The parameter cannot be null.");
            }

            if (baseInMsgPath.Length == 0)
            {
                throw new System.ArgumentException("The parameter cannot be blank.", "baseInMsgPath.");
            }

            #endregion

            string ext = System.IO.Path.GetExtension(baseInMsgPath);
            // The extension check ignores case, so "BASE_IN32.MSG" is accepted; any other
            // extension throws before any state is touched.
            if (ext.ToLower() == ".msg")
            {
                // Fresh lists and class tables make each .msg parse independent of earlier ones,
                // while a mailbox from an earlier .pro parse is left as it was.
                this.InitMessageParsedLists();

                m_ExistingSendClasses = new OrderedHashtable();
                m_ExistingRecvClasses = new OrderedHashtable();

                m_CurrentBasePath = baseInMsgPath;
                this.ReadAndParseCurrentBaseFile();
            }
            else
            {
                throw new TransferManagerException("The file " + baseInMsgPath + " does not have a valid .msg extension.");
            }
        }


        /// <summary>
        /// Returns the list of parsed send classes.
        /// </summary>
        /// <returns>The list of Send Classes.</returns>
        public ArrayList GetParsedSendClasses()
        {
            return m_ParsedSendClasses;
        }

        /// <summary>
        /// Returns the list of parsed receive classes.
        /// </summary>
        /// <returns>The list of Receive Classes.</returns>
        public ArrayList GetParsedReceiveClasses()
        {
            return m_ParsedRecvClasses;
        }

        
        /// <summary>
        /// Returns the list of parsed send profiles.
        /// </summary>
        /// <returns>The list of Send Profiles.</returns>
        public ArrayList GetParsedSendProfiles()
        {
            return m_ParsedSendProfiles;
        }

        /// <summary>
        /// Returns the list of parsed distribution lists.
        /// </summary>
        /// <returns>The list of Distribution List.</returns>
        public ArrayList GetParsedDistributionLists()
        {
            return m_ParsedDistLists;
        }

        
        /// <summary>
        /// Gets the parsed mailbox.
        /// </summary>
        /// <returns>The Mailbox.</returns>
        public Mailbox GetParsedMailbox()
        {
            return m_ParsedMailbox;
        }

        
        /// <summary>
        /// Gets the parsed dial profile.
        /// </summary>
        /// <returns>The Dial Profile.</returns>
        public DialProfile GetParsedDialProfile()
        {
            return m_ParsedDialProfile;
        }
        

        /// <summary>
        /// This method parses a base_in32.pro file consisting of only a log on ID and a password and 
        /// creates a mailbox which can be used to query DORDANOR for available trading partners as well as
        /// for downloading of new release version of the TM.NET Client API.
        /// </summary>
        /// <param name="baseInProPath">The path to the .pro file.</param>
        public void ParseBaseInPro(string baseInProPath)
        {
            #region Check Arguments
            if (baseInProPath == null)
            {
                throw new System.ArgumentNullException("baseInProPath", "The parameter cannot be null.");
            }

            if (baseInProPath.Length == 0)
            {
                throw new System.ArgumentException("The parameter cannot be blank.", "baseInProPath");
            }
            #endregion

            string ext = System.IO.Path.GetExtension(baseInProPath);
            if (ext.ToLower() == ".pro")
            {
                // Only the mailbox and dial profile are reset here; lists from an earlier .msg
                // parse stay available through the Get methods.
                m_ParsedMailbox = null;
                m_ParsedDialProfile = null;

                m_CurrentBasePath = baseInProPath;
                this.ReadAndParseCurrentBaseFile();
            }
            else
            {
                throw new TransferManagerException("The file " + baseInProPath + " does not have a valid .pro extension.");
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// This method initializes the parsed message list for send, receive, send profile and
        /// distribution lists.
        /// </summary>
        private void InitMessageParsedLists()
        {
            m_ParsedSendClasses = new ArrayList();
            m_ParsedRecvClasses = new ArrayList();

            m_ParsedSendProfiles = new ArrayList();

            m_ParsedDistLists = new ArrayList();
        }


        /// <summary>
        /// Reads (e.g., as bytes) the current base-in message file and parses the strings found.
        /// </summary>
        private void ReadAndParseCurrentBaseFile()
        {
            string fileString = "";
            string filePath = m_CurrentBasePath;
            

            // A missing or locked file makes the FileStream constructor throw, and nothing is
            // parsed.
            using (FileStream aFile = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                int lastAsc = 0;
                string currChar = "";
                bool processingComment = false;
                
                if (aFile.CanRead)
                {
                    //only converting one byte at a time to increase accuracy.
                    //use a string builder to increase performance.
                    StringBuilder aBuilder = new StringBuilder();

                    // Each byte is cast straight to a char, so bytes map one-to-one onto
                    // characters U+0000 to U+00FF with no text decoding.
                    while ((lastAsc = aFile.ReadByte()) != -1)
                    {
                        currChar = "";
                        currChar += ((char)lastAsc).ToString();

                        //check for commented line.
                        if (currChar == "#")
                        {
                            // A '#' anywhere, even inside a value, starts a comment that runs to
                            // the next line feed; the line feed itself is kept, so "A;#x\nB;"
                            // becomes "A;\nB;".
                            processingComment = true;
                        }
                        else
                        {
                            if (processingComment && currChar == "\n")
                            {
                                //comment has ended.
                                processingComment = false;
                            }
                        }

                        if (!processingComment)
                        {
                            aBuilder.Append(currChar);
                        }

                        lastAsc++;
                    }

                    fileString = aBuilder.ToString();
                }
            }

            if (fileString.Length > 0)
            {
                //split the file at the semi colons and parse out the commands.
                string semiColon = ";";
                char[] splitSemiColon = semiColon.ToCharArray();

                // A semicolon inside a value also ends a command, and any text after the final ';'
                // forms one more command.
                string[] commands = fileString.Split(splitSemiColon);

                if (commands.Length != 0)
                {
                    this.ParseCommands(commands);
                }
            }
        }

        /// <summary>
        /// Address issues with the clean up of the string before the semi colon is stripped and 
        /// begin parsing each
        /// command, e.g., s
        ///     SEND(fileID(INPUT.TXT)ACCOUNT(00XX0000)USERID(SAMPLE)msgtype(0))
        /// </summary>
        /// <param name="commands"></param>
        private void ParseCommands(string[] commands)
        {
            string seperator = " ";
            char[] charSep = seperator.ToCharArray();

            string[] parsedParams = null;

            foreach (string command in commands)
            {
                // Line breaks become spaces so a command spread over several lines is parsed as
                // one.
                string tempString = command.Replace("\n", seperator);
                tempString = tempString.Replace("\r", seperator);

                string trimString = tempString.Trim();

                if (trimString.Length > 0)
                {
                    // Splitting on single spaces leaves empty tokens for runs of spaces;
                    // MassageParams turns those into " ", which SetParamNameAndValue later
                    // rejects.
                    parsedParams = trimString.Split(charSep);

                    if (parsedParams.Length != 0)
                    {
                        parsedParams = this.MassageParams(parsedParams);
                        
                        ParseParams(parsedParams);
                    }
                }
            }
        }


        /// <summary>
        /// Performs clean up on each parameter which might have been
        /// affected in the extraction process.
        /// </summary>
        /// <param name="parameters">The array of parameters.</param>
        /// <returns>A string array containing the fixed parameters.</returns>
        private string[] MassageParams(string[] parameters)
        {
            ArrayList fixedParams = new ArrayList();

            StringBuilder currentParam = null;
            
            int totalParams = parameters.Length;
            int numOpens = 0;
            int numCloses = 0;
            string tempParam = "";
            string appendString = "";

            for (int i = 0; i < totalParams; i++)
            {
                currentParam = new StringBuilder();
                tempParam = parameters[i];

                //make sure there is at least one space in the new parameter
                //if there aren't any spaces in the string, then we need
                //to insert some.
                if (tempParam.Length == 0)
                {
                    // An empty token from a double space becomes a single space, which later
                    // parses as no clause.
                    tempParam = " ";
                }

                currentParam.Append(tempParam);

                //get the number of opens.
                numOpens = tempParam.GetCharCount('(');

                //set to close to avoid the initial revalidation if nothing
                //is found in the current parameter being validated.
                numCloses = tempParam.GetCharCount(')');

                //find the number of open elements where there were spaces between
                //commands and resolve each space.
                if (numCloses < numOpens)
                {
                    // Trace for tokens SEND, FILEID(MY, FILE.TXT), ACCOUNT(A): at i=1 there is one
                    // '(' and no ')', so i moves to 2, " FILE.TXT)" is appended and i ends at 3;
                    // stepping back to 2 lets the outer loop resume at ACCOUNT(A).
                    i++;

                    // If the parentheses never balance, every remaining token is merged into this
                    // parameter.
                    for (; i < totalParams && numCloses < numOpens; i++)
                    {
                        //the split removed the space before each part, so it goes back in
                        appendString = " " + parameters[i];

                        currentParam.Append(appendString);

                        numOpens += appendString.GetCharCount('(');
                        numCloses += appendString.GetCharCount(')');
                    }

                    //decrement the tcount by one because it has run by one too far
                    //when we leave the for loop.
                    i--;
                }


                tempParam = currentParam.ToString();

                fixedParams.Add(tempParam);
            }

            return (string[])fixedParams.ToArray(typeof(string));
        }
        

        /// <summary>
        /// This method is called after the semi colon has been extracted and dispatches
        /// the command to the matching processing method.
        /// </summary>
        /// <param name="parameters">The array of string parameters.</param>
        void ParseParams(string[] parameters)
        {
            string extension = System.IO.Path.GetExtension(this.m_CurrentBasePath);

            // The first token is matched ignoring case and surrounding spaces; commands other than
            // SEND, RECEIVE and LIST in a .msg file, or other than IDENTIFY in any other file, are
            // dropped.
            if (extension.ToLower() == ".msg")
            {
                if (parameters[0].ToUpper().Trim() == "SEND")
                {
                    ProcessSendParameters(parameters);
                }
                else
                {
                    if (parameters[0].ToUpper().Trim() == "RECEIVE")
                    {
                        ProcessRecvParameters(parameters);
                    }
                    else
                    {
                        if (parameters[0].ToUpper().Trim() == "LIST")
                        {
                            ProcessListParameters(parameters);
                        }
                    }
                }
            }
            else //is .pro
            {
                if (parameters[0].ToUpper().Trim() == "IDENTIFY")
                {
                    ProcessIdentifyParameters(parameters);
                }
            }
        }

        /// <summary>
        /// This method determines if a clause will be like "OUTPATH" and "'filename'".
        /// </summary>
        /// <param name="parameter">The original string.</param>
        /// <param name="paramName">The parameter name OUTPATH.</param>
        /// <param name="paramValue">The parameter 'filename'.</param>
        /// <returns>True if the method will parse something; false otherwise.</returns>
        bool SetParamNameAndValue(string parameter, ref string paramName, ref string paramValue)
        {
            bool paramSet = true;

            // Worked example: "FILEID(C:\IN(1).TXT)" has two '(' and two ')', so the name is
            // "FILEID" and the value runs from after the first '(' to before the last ')', giving
            // "C:\IN(1).TXT".
            int firstOpen = parameter.IndexOf("(");
            int lastClose = parameter.LastIndexOf(")");

            //find the number of parenths in the param.
            int numOpens = parameter.GetCharCount('(');
            int numCloses = parameter.GetCharCount(')');

            // A token without parentheses, such as the command word itself, or with unequal counts
            // returns false and leaves paramName and paramValue holding the previous clause's
            // values, which callers ignore when false is returned.
            if (numOpens != 0 && numCloses != 0)
            {
                if (numOpens == numCloses)
                {
                    try
                    {
                        paramName = parameter.Substring(0, firstOpen);
                        paramName = paramName.Trim();

                        paramValue = parameter.Substring(firstOpen + 1, lastClose - (firstOpen + 1));
                    }
                    catch (System.ArgumentOutOfRangeException ex)
                    {
                        // A ')' before the first '(', as in ")A(", gives a negative length; the
                        // exception is published and only this clause is skipped.
                        TMExceptionManager.Publish(ex);
                        paramSet = false;
                    }
                }
                else
                {
                    paramSet = false;
                }
            }
            else
            {
                paramSet = false;
            }

            return paramSet;
        }

        /// <summary>
        /// This method parses the identify parameters to the dial profile and mailbox.
        /// </summary>
        /// <param name="parameters"></param>
        void ProcessIdentifyParameters(string[] parameters)
        {
            string inAccount = "";
            string inUserID = "";
            string inPassword = "";
            string ieAccount = "";
            string ieUserID = "";
            string ieEncPassword = "";
            string paramName = "";
            string paramValue = "";
            
            bool pswdEncrypted = false;

            foreach (string param in parameters)
            {
                // Names match regardless of case, and a later clause of the same name overwrites
                // an earlier one.
                if (SetParamNameAndValue(param, ref paramName, ref paramValue))
                {
                    switch (paramName.ToUpper().Trim())
                    {
                        case "ENCRYPT":
                            // Only Y or y turns on decryption; any other value leaves the password
                            // as written.
                            if (paramValue.Trim() == "Y" || paramValue.Trim() == "y")
                            {
                                pswdEncrypted = true;
                            }
                            break;

                        case "INACCOUNT":
                            inAccount = paramValue.Trim();
                            break;

                        case "INUSERID":
                            inUserID = paramValue.Trim();
                            break;

                        case "INPASSWORD":
                            inPassword = paramValue.Trim();
                            break;

                        case "IEACCOUNT":
                            ieAccount = paramValue.Trim();
                            break;

                        case "IEUSERID":
                            ieUserID = paramValue.Trim();
                            break;

                        case "IEPASSWORD":

                            ieEncPassword = paramValue.Trim();
                            break;

                    }
                }
            }

            // Only the IE account and user ID are required; a missing IEPASSWORD gives a mailbox
            // with an empty password.
            if (ieAccount.Length > 0 && ieUserID.Length > 0)
            {
                m_ParsedMailbox = this.CreateMailbox(ieAccount, ieUserID, ieEncPassword, pswdEncrypted);
            }
            else
            {
                throw new TransferManagerException("Unable to extract dial profile information because the IE Account or UserID was missing.");
            }
        }

        /// <summary>
        /// This method parses the parameters for the distribution list.
        /// </summary>
        /// <param name="parameters"></param>
        void ProcessListParameters(string[] parameters)
        {
            string account = "";
            string userId = "";
            string listName = "";
            string paramName = "";
            string paramValue = "";

            IEDistributionList distList = new IEDistributionList();

            foreach (string param in parameters)
            {
                if (SetParamNameAndValue(param, ref paramName, ref paramValue))
                {
                    switch (paramName.ToUpper().Trim())
                    {
                        case "LISTNAME":

                            listName = paramValue.Trim();
                            distList.Name = listName;
                            break;

                        case "ACCOUNT":

                            account = paramValue.Trim();
                            break;

                        case "USERID":
                            
                            userId = paramValue.Trim();
                            break;
                    }
 
                    // A member is emitted each time both ACCOUNT and USERID have been seen, then
                    // both reset, so "LIST LISTNAME(L1) ACCOUNT(A1) USERID(U1) ACCOUNT(A2)
                    // USERID(U2)" yields two members; an account with no matching user ID is
                    // dropped.
                    if (account.Length > 0 && userId.Length > 0)
                    {
                        DistributionMailbox distMailBox = new DistributionMailbox();

                        distMailBox.Account = account;
                        distMailBox.UserID = userId;

                        distList.Add(distMailBox);

                        account = "";
                        userId = "";
                    }
                }
            }

            // A list with no complete member is not kept, even when it has a name.
            if (distList.Count > 0)
            {
                m_ParsedDistLists.Add(distList);
           }
        }

        /// <summary>
        /// Processes the INEXCHNG RECEIVE commands.
        /// </summary>
        /// <param name="parameters">The array of string parameters.</param>
        void ProcessRecvParameters(string[] parameters)
        {
            string fileID = "";
            string multFiles = "";
            string classType = "";
            string paramName = "";
            string paramValue = "";

            foreach (string param in parameters)
            {
                if (SetParamNameAndValue(param, ref paramName, ref paramValue))
                {
                    switch (paramName.ToUpper().Trim())
                    {
                        case "FILEID":
                            fileID = paramValue.Trim();
                            break;

                        case "MULTFILES":
                            multFiles = paramValue.Trim();
                            break;

                        case "CLASS":
                            classType = paramValue.Trim();
                            break;
                    }
                }
            }

            // Commands without CLASS share the code USETHEDEFAULT, so only the first such RECEIVE
            // creates a class.
            if (classType.Length == 0)
            {
                classType = "USETHEDEFAULT";
            }

            // A RECEIVE without FILEID, or whose class code was already taken in this parse, adds
            // nothing; the first command for a code decides its path and save behaviour.
            if (fileID.Length > 0 && !this.RecvClassExists(classType))
            {
                ReceiveClass recvClass = this.CreateRecvClass(classType, fileID, multFiles);
                m_ParsedRecvClasses.Add(recvClass);

                m_ExistingRecvClasses.Add(classType, recvClass);
            }
        }
        
        
        /// <summary>
        /// Processes the INEXCHNG SEND commands.
        /// </summary>
        /// <param name="parameters">The array of string parameters.</param>
        void ProcessSendParameters(string[] parameters)
        {
            string fileID = "";
            string account = "";
            string userId = "";
            string classType = "";
            string paramName = "";
            string paramValue = "";
            SendProfileCreator creator = new SendProfileCreator();

            foreach (string param in parameters)
            {
                if (SetParamNameAndValue(param, ref paramName, ref paramValue))
                {
                    switch (paramName.ToUpper().Trim())
                    {
                        case "LISTNAME":
                            // LISTNAME addresses a distribution list by putting "(list)" in the
                            // account and the list name in the user ID; a later ACCOUNT or USERID
                            // clause in the same command overwrites these.
                            account = "(list)";
                            userId = paramValue.Trim();
                            break;

                        case "FILEID":
                            fileID = paramValue.Trim();
                            break;

                        case "ACCOUNT":
                            account = paramValue.Trim();
                            break;

                        case "USERID":
                            userId = paramValue.Trim();
                            break;

                        case "CLASS":
                            classType = paramValue.Trim();
                            break;
                    }
                }
            }

            if (classType.Length == 0)
            {
                classType = "USETHEDEFAULT";
            }

            // Every complete SEND adds its own send profile, but the send class for its code is
            // created only once per parse; a SEND missing FILEID, account or user ID adds neither.
            if (fileID.Length > 0 && account.Length > 0 && userId.Length > 0 && classType.Length > 0)
            {
                SendProfile baseProfile = creator.CreateSendProfileFromBaseIn(fileID, account, userId, classType, m_CurrentBasePath);
                m_ParsedSendProfiles.Add(baseProfile);

                if (!SendClassExists(classType))
                {
                    SendClass sendClass = this.CreateSendClass(classType);
                    m_ParsedSendClasses.Add(sendClass);

                    m_ExistingSendClasses.Add(classType, sendClass);
                }
            }
        }

        /// <summary>
        /// This method decrypts the passed encrypted password.
        /// </summary>
        /// <param name="password">The password to be decrypted.</param>
        /// <param name="key">The appropriate key.</param>
        /// <returns>The decrypted password.</returns>
        private string DecryptPassword(string password, int key)
        {
            int passLen = password.Length;

            if (passLen > 0)
            {
                int subValue = 0;
                int charCode = 0;

                char internalChar;
                string internalStr = "";

                //Stack used because it is LIFO
                Stack decryptStack = new Stack();

                // The key is reduced with % 246 and made non-negative; for key 151, appKey stays
                // 151.
                int appKey = Math.Abs(key % 246);

                //go through the key
                for (int i = 0; i < passLen; i++)
                {
                    // Each character is shifted down by appKey plus the remaining length mod 11,
                    // and 256 is added when it would go below zero; for a three-character input
                    // the first shift is 3 % 11 + 151 = 154.
                    subValue = (((passLen - i) % 11) + appKey);
                    charCode = System.Convert.ToInt32(password[i]);

                    if (charCode < subValue)
                    {
                        charCode = charCode + 256 - subValue;
                    }
                    else
                    {
                        charCode -= subValue;
                    }
                    internalChar = (char)charCode;
                    internalStr = internalChar.ToString();

                    // Pushing onto the stack and popping below reverses the order, so the last
                    // input character becomes the first output character.
                    decryptStack.Push(internalStr);
                }

                StringBuilder originalPassSB = new StringBuilder();

                int count = decryptStack.Count;

                for (int i = 0; i < count; i++)
                {
                    internalStr = (string)decryptStack.Pop();
                    originalPassSB.Append(internalStr);
                }

                // Surrounding white space is trimmed from the result, and an empty input returns
                // an empty string.
                return originalPassSB.ToString().Trim();
            }
            return "";
        }


        /// <summary>
        /// This method creates a web mailbox based on the input from the parsed strings.
        /// </summary>
        /// <param name="IEAccount">The sites account.</param>
        /// <param name="IEUserID">The site's user id.</param>
        /// <param name="IEPassword">The sites password.</param>
        /// <param name="encrypted">If true, the IEPassword is encrypted.</param>
        /// <returns>The created Mailbox.</returns>
        Mailbox CreateMailbox(string IEAccount, string IEUserID, string IEPassword, bool encrypted)
        {
            Mailbox newMailbox = new Mailbox();

            string password = "";

            if (encrypted)
            {
                // A password marked as encrypted goes through DecryptPassword with the fixed key
                // 151.
                password = this.DecryptPassword(IEPassword, 151);
            }
            else
            {
                password = IEPassword;
            }

            newMailbox.Account = IEAccount;
            newMailbox.UserID = IEUserID;
            newMailbox.Password = password;
            // Every mailbox from a .pro file gets the site code "IE-FTP" and is marked online.
            newMailbox.SiteCode = "IE-FTP";
            newMailbox.Online = true;
            return newMailbox;
        }

        /// <summary>
        /// This method helps create the actual receive class that is to be saved in the database.
        /// </summary>
        /// <param name="classCode">The class code for the receive class.</param>
        /// <param name="fileID">The ..filename in base_in.</param>
        /// <param name="saveBehavior">The class behavior for the receive class.</param>
        /// <returns>The new receive class.</returns>
        ReceiveClass CreateRecvClass(string classCode, string fileID, string saveBehavior)
        {

            ReceiveClass newClass = new ReceiveClass();
            newClass.ClassCode = classCode;

            //get the directory of the file id
            string filePath = Path.GetDirectoryName(fileID);

            // A FILEID with no directory part, such as "IN.TXT", takes the support path as its
            // location.
            if (filePath == null || filePath.Length == 0)
            {
                filePath = TMUserConfigManager.GetTMSupportPath();
            }

    			newClass.LocalPath = filePath;
    			newClass.LocalFileName = Path.GetFileName(fileID);


            // MULTFILES Y maps to save behaviour I; N, any other value, the empty string left when
            // the clause is absent, or null all map to A.
            if (saveBehavior != null)
            {
                if (saveBehavior.ToUpper() == "N")
                {
                    saveBehavior = "A";
                }
                else if (saveBehavior.ToUpper() == "Y")
                {
                    saveBehavior = "I";
                }
                else
                {
                    saveBehavior = "A";
                }
            }
            else
            {
                saveBehavior = "A";
            }

            newClass.SaveBehavior = saveBehavior;
            newClass.BatchMode = "A";

            return newClass;
        }


        /// <summary>
        /// This determines of the Send class exists.
        /// </summary>
        /// <param name="Class"></param>
        /// <returns></returns>
        bool SendClassExists(string Class)
        {
            // Valid only during a .msg parse, since the table is created by ParseBaseInMsg;
            // RecvClassExists below has the same requirement.
            bool exists = m_ExistingSendClasses.ContainsKey(Class);

            return exists;
        }

        /// <summary>
        /// This determines of the Recv class exists.
        /// </summary>
        /// <param name="Class"></param>
        /// <returns></returns>
        bool RecvClassExists(string Class)
        {
            bool exists = m_ExistingRecvClasses.ContainsKey(Class);

            return exists;
        }

        /// <summary>
        /// This method creates a send class based on classCode
        /// </summary>
        /// <param name="classCode">The class Code.</param>
        /// <returns>The created Send Class.</returns>
        SendClass CreateSendClass(string classCode)
        {
            SendClass newClass = new SendClass();

            newClass.ClassCode = classCode;
            return newClass;
        }
        #endregion
	}

    /// <summary>
    /// Class used to create a DistributionMailbox when processing the distribution list files.
    /// </summary>
    public class DistributionMailbox
    {
        #region Field
        /// <summary>
        /// Holds one list member's account and user ID as set by ProcessListParameters.
        /// </summary>
        private string m_Account;
        private string m_UserID;
        #endregion

        #region Publics

        /// <summary>
        /// Gets/sets the Account field.
        /// </summary>
        public string Account
        {
            get
            {
                return m_Account;
            }
            set
            {
                m_Account = value;
            }
        }

        /// <summary>
        /// Gets/sets the UserID field.
        /// </summary>
        public string UserID
        {
            get
            {
                return m_UserID;
            }
            set
            {
                m_UserID = value;
            }
        }
        #endregion
    }


}
