using System;
using System.Text;
using System.Xml;
using System.IO;

namespace Melratro.Dordanor.Tm
{
    /// <summary>
    /// This sealed class is used to wrap the interface to a .config file that will contain
    /// non-admin, user configurable data about this TMEngine software.  This file will be
    /// located in the directory from which this application is executing.
    /// The purpose of this file is to allow non-admin users of the system to be able to 
    /// configure certain aspects of their usage of the TM via menu selections on the
    /// traditional TM from while still allowing admin users to perform tasks like doing
    /// database maintenance (which may be time consuming or occasionally not critical to
    /// regular, everyday users.)
    /// </summary>
    public sealed class TMUserConfigManager
    {
        //
        // Static Members
        //

        // The path to the user config file
        private static string m_UserFilePath;

        // The User portion of the configuration file
        private static XmlDocument m_UserXMLDoc;

        // Support mode variable
        static private bool m_SupportMode;

        /// <summary>
        /// The static constructor for this class
        /// </summary>
        static TMUserConfigManager()
        {
            // Get the path to the user config file
            m_UserFilePath = TMUserConfigManager.GetTMExecutionPath() + "\\TMUserConfig.xml";

            // Default mode is not support mode
            SupportMode = false;

            // Create the user config file if it doesnt exist
            if (!File.Exists(m_UserFilePath))
            {
                // Runs only when the file is missing, so a file that already exists is never
                // overwritten, even one with no entries.
                using (FileStream fs = new FileStream(m_UserFilePath, FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter sr = new StreamWriter(fs, System.Text.Encoding.Default, 4096))
                    {
                        // An empty UserConfiguration root is enough for Load to succeed.
                        // EnsureUserDocIntegrity then adds every default key under this root.
                        sr.WriteLine("<UserConfiguration>");
                        sr.WriteLine("</UserConfiguration>");
                        sr.Flush();
                    }
                }
            }

            // Load the user doc - this should now never fail because we
            // have made sure that the file exists
            m_UserXMLDoc = new XmlDocument();
            // If the existing file is not well-formed XML, Load throws here, and that failure
            // escapes the static constructor. The class then stays unusable for the rest of the
            // process.
            m_UserXMLDoc.Load(m_UserFilePath);

            // Now, ensure all of the appropriate sections of the user doc exist
            TMUserConfigManager.EnsureUserDocIntegrity();
        }

        //
        // Static Properties
        //

        /// <summary>
        /// If set to true, application must be running in support mode
        /// </summary>
        static public bool SupportMode
        {
            get { return m_SupportMode; }
            set { m_SupportMode = value; }
        }
        
        //
        // Static Methods
        // 

        /// <summary>
        /// Sets an entry into the user config file.  If 'key' already exists, only
        /// change the value of that key.  If it doesnt already exist, add that key
        /// to the file.
        /// </summary>
        /// <param name="key">Name of the variable to save</param>
        /// <param name="configValue">Value of the variable to save</param>
        public static void SetConfigValue(string key, string configValue)
        {
            // Verify that neither parameter is null or blank
            if ((key == null) || (key.Length == 0))
            {
                // An empty value is allowed, but an empty key is not. Several defaults, such as
                // ClientID and the proxy fields, are stored as empty strings.
                throw new ArgumentException("The parameter cannot be null or blank.", "key");
            }

            if (configValue == null)
            {
                throw new ArgumentException("The parameter cannot be null.", "configValue");
            }

            // See if the key already exists
            XmlElement keyElement = FindKeyElement(key);

            XmlAttribute keyAttribute = null;
            XmlAttribute valueAttribute = null;
            
            // Only the first 'add' element with a matching key is ever read or written. Any later
            // duplicates are left as they are.
            if (keyElement == null)
            {
                // This particular key does not exist in the user document, so stick it
                // on the end of the file
                keyElement = m_UserXMLDoc.CreateElement("add");

                keyAttribute = m_UserXMLDoc.CreateAttribute("key");
                keyAttribute.Value = key;
                keyElement.SetAttributeNode(keyAttribute);

                valueAttribute = m_UserXMLDoc.CreateAttribute("value");
                valueAttribute.Value = configValue;
                keyElement.SetAttributeNode(valueAttribute);

                // Appended under the document root, which is the same 'UserConfiguration/add' path
                // that FindKeyElement searches.
                m_UserXMLDoc.DocumentElement.AppendChild(keyElement);
            }
            else
            {
                // There is already an element in the user file with this particular
                // key, so just change this one
                keyAttribute = keyElement.GetAttributeNode("key");
                // A matched element without a value attribute gets one.
                valueAttribute = keyElement.GetAttributeNode("value");
                if (valueAttribute == null)
                {
                    valueAttribute = m_UserXMLDoc.CreateAttribute("value");
                    keyElement.SetAttributeNode(valueAttribute);
                }

                // The key is rewritten with the same text it was matched on, so the element's
                // identity does not change.
                keyAttribute.Value = key;
                valueAttribute.Value = configValue;
            }

            // Write the modified xml document back out to my configuration file
            m_UserXMLDoc.Save(m_UserFilePath);
        }

        /// <summary>
        /// Gets the value for an entry in the user config file defined by 'key'.  If that key
        /// cannot be found in the user config file, throw an exception
        /// </summary>
        /// <param name="key">Key to lookup</param>
        /// <returns>Value of that key</returns>
        public static string GetConfigValue(string key)
        {
            // Verify that the key is not null and not blank
            if (key == null)
            {
                throw new ArgumentNullException("key", "The parameter cannot be null.");
            }

            if (key.Length == 0)
            {
                throw new ArgumentException("The parameter cannot be blank.", "key");
            }

            // Now, attempt to find the node in my xml document
            XmlNode node = FindKeyElement(key);

            if (node != null)
            {
                // Found the node, grab the attribute value from it
                XmlElement keyElement = (XmlElement)node;
                // GetAttribute returns an empty string rather than null when the value attribute
                // is absent. Such an entry therefore reads as blank.
                string value = keyElement.GetAttribute("value");

                DynamicPathParser dynamicPathParser = new DynamicPathParser();
                // The stored text keeps tokens such as !EXEPATH! unchanged. They are only expanded
                // on read, so a value read and then written back may no longer contain the token.
                value = dynamicPathParser.ParseDynamicPath(value);

                // Return whatever value it grabbed
                return value;
            }
            else
            {
                // Could not find the key in the user config file - throw an exception
                throw new TransferManagerException("Key " + key + " does not exist in " + m_UserFilePath);
            }
        }

        /// <summary>
        /// Gets the path to the config directory below the execution path.
        /// The directory is created if it does not exist yet.
        /// </summary>
        /// <returns>Path to the config directory</returns>
        public static string GetTMConfigDirectory()
        {
            // First, get the path to the executable
            string exePath = TMUserConfigManager.GetTMExecutionPath();

            // Now, tack on the config path
            string configPath = exePath + "\\Data\\Config";

            // Make sure that the config directory really exists
            if (!Directory.Exists(configPath))
            {
                // The active config folder doesnt exist - create it
                Directory.CreateDirectory(configPath);
            }

            // Return the active config path to the caller
            return configPath;
        }

        /// <summary>
        /// Gets the path to the send hold directory
        /// </summary>
        /// <returns></returns>
        public static string GetTMSendHoldPath()
        {
            // Every folder getter builds its path from the execution folder and creates the folder
            // on first call. Callers can therefore write into the returned path without checking
            // that it exists.
            string exePath = TMUserConfigManager.GetTMExecutionPath();
            string sendHoldPath = exePath + "\\Data\\SendHold";

            // Verify that the created directory exists - if it doesnt, create it
            if (!Directory.Exists(sendHoldPath))
            {
                Directory.CreateDirectory(sendHoldPath);
            }

            return sendHoldPath;
        }

        /// <summary>
        /// Gets the path to the receive hold directory
        /// </summary>
        /// <returns></returns>
        public static string GetTMRecvHoldPath()
        {
            string exePath = TMUserConfigManager.GetTMExecutionPath();
            string recvHoldPath = exePath + "\\Data\\RecvHold";

            // Verify that the created directory exists - if it doesnt, create it
            if (!Directory.Exists(recvHoldPath))
            {
                Directory.CreateDirectory(recvHoldPath);
            }

            return recvHoldPath;
        }

        /// <summary>
        /// Gets the path to the expedite send directory
        /// </summary>
        /// <returns></returns>
        public static string GetTMExpediteSendPath()
        {
            string exePath = TMUserConfigManager.GetTMExecutionPath();
            string expediteSendPath = exePath + "\\Data\\ExpediteSend";

            // Verify that the created directory exists - if it doesnt, create it
            if (!Directory.Exists(expediteSendPath))
            {
                Directory.CreateDirectory(expediteSendPath);
            }

            return expediteSendPath;
        }

        /// <summary>
        /// Gets the path to the receive decompress holding directory
        /// </summary>
        /// <returns></returns>
        public static string GetTMRecvDecompressPath()
        {
            // Build off of the receive hold directory
            string path = TMUserConfigManager.GetTMRecvHoldPath();
            // GetTMRecvHoldPath has already created the parent folder, so this creates only the
            // last level.
            path = path + "\\Decompress";

            // Make sure that this directory exists too!
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        /// <summary>
        /// Gets the path to the no destination directory
        /// </summary>
        /// <returns></returns>
        public static string GetTMNoDestinationDirectory()
        {
            // Lives beneath RecvHold, so creating it also relies on RecvHold being created first.
            string recvHold = TMUserConfigManager.GetTMRecvHoldPath();
            string noDestinationPath = recvHold + "\\NoDestination";

            if (!Directory.Exists(noDestinationPath))
            {
                Directory.CreateDirectory(noDestinationPath);
            }

            return noDestinationPath;
        }

        /// <summary>
        /// Gets the directory you want to use for support logging
        /// </summary>
        public static string GetTMSupportPath()
        {
            string filepath = TMUserConfigManager.GetTMExecutionPath();
            filepath += "\\SUPPORT";

            // Verify that the created directory exists - if it doesnt, create it
            if (!Directory.Exists(filepath))
            {
                Directory.CreateDirectory(filepath);
            }

            return filepath;
        }

        /// <summary>
        /// Gets the path from which we are executing.
        /// </summary>
        /// <returns>The directory from which this software is executing</returns>
        public static string GetTMExecutionPath()
        {
            // Return the boring old value
            return Melratro.Dordanor.Tm.Util.SystemEnvironmentExtension.GetTMEngineAssemblyPath();
        }

        /// <summary>
        /// Ensures that the user portion file has all of the appropriate
        /// sections created in appropriate format
        /// </summary>
        private static void EnsureUserDocIntegrity()
        {
            // Make sure that all of the appropriate sections exist
            TMUserConfigManager.EnsureClientID();
            // Each Ensure method saves the whole file whenever it adds or repairs a key. On a
            // fresh file this means one save per missing key.
            TMUserConfigManager.EnsureMaxSessionLogs();
            TMUserConfigManager.EnsureArchiveDataPath();
            TMUserConfigManager.EnsureConfigPath();
            TMUserConfigManager.EnsureCompactInterval();
            TMUserConfigManager.EnsureLastCompact();
            TMUserConfigManager.EnsureUseProxyServer();
            TMUserConfigManager.EnsureProxyAddress();
            TMUserConfigManager.EnsureProxyUserID();
            TMUserConfigManager.EnsureProxyPassword();
            TMUserConfigManager.EnsureProxyDomain();
            TMUserConfigManager.EnsureProxyNTLM();
            TMUserConfigManager.EnsureProxyPort();
        }

        /// <summary>
        /// Finds the 'add' element of the user document whose key attribute
        /// equals the given key, or null if there is none
        /// </summary>
        /// <param name="key">Key name</param>
        /// <returns>The matching element or null</returns>
        private static XmlElement FindKeyElement(string key)
        {
            // The XPath is relative to the document node, so it only matches when the root element
            // is exactly UserConfiguration.
            foreach (XmlNode node in m_UserXMLDoc.SelectNodes("UserConfiguration/add"))
            {
                XmlElement element = node as XmlElement;
                // Elements without a key attribute are skipped rather than treated as a match, and
                // the key comparison is case-sensitive.
                if ((element != null) && element.HasAttribute("key") && (element.GetAttribute("key") == key))
                {
                    return element;
                }
            }

            return null;
        }

        /// <summary>
        /// This helper function determines if the key already exists in the
        /// user document.  It returns true if it does and false if it doesnt
        /// </summary>
        /// <param name="key">Key name</param>
        /// <returns>true if the key exists, false otherwise</returns>
        private static bool DoesKeyExist(string key)
        {
            // Try to find the key in the user document
            XmlNode node = FindKeyElement(key);

            if (node == null)
            {
                // Key does not exist, return false
                return false;
            }
            else
            {
                // Key already exists, return true
                return true;
            }
        }

        //
        // These functions make sure that the user.config file contains the
        // appropriate sections
        //

        private static void EnsureClientID()
        {
            // If the key does not exist, stick the value in the document
            string key = "ClientID";
            if (!DoesKeyExist(key))
            {
                // Seeded as blank, so a fresh file has a ClientID entry with an empty value.
                TMUserConfigManager.SetConfigValue(key, "");
            }
        }

        private static void EnsureMaxSessionLogs()
        {
            // If the key does not exist, stick the value in the document
            string key = "MaxSessionLogs";
            // Only existence is checked here. The value itself is validated in the else branch.
            if (!DoesKeyExist(key))
            {
                TMUserConfigManager.SetConfigValue(key, "10");
            }
            else
            {
                // The key does exist - make sure that I can convert the
                // value to an integer value
                string value = TMUserConfigManager.GetConfigValue(key);
                try
                {
                    // The result is discarded; the call only checks that the value parses.
                    // Convert.ToInt32 accepts a leading sign, so "-5" is kept, while "abc" or
                    // "99999999999" is reset to 10.
                    Convert.ToInt32(value);
                }
                catch (ArgumentException)
                {
                    TMUserConfigManager.SetConfigValue(key, "10");
                }
                catch (FormatException)
                {
                    TMUserConfigManager.SetConfigValue(key, "10");
                }
                catch (OverflowException)
                {
                    TMUserConfigManager.SetConfigValue(key, "10");
                }
            }
        }

        private static void EnsureArchiveDataPath()
        {
            // If the key does not exist, stick the value in the document
            string key = "ArchiveDataPath";
            if (!DoesKeyExist(key))
            {
                // Stored with the !EXEPATH! token, which GetConfigValue expands at read time.
                TMUserConfigManager.SetConfigValue(key, "!EXEPATH!\\Data");
            }
        }

        private static void EnsureConfigPath()
        {
            // If the key does not exist, stick the value in the document
            string key = "ConfigPath";
            if (!DoesKeyExist(key))
            {
                TMUserConfigManager.SetConfigValue(key, "!EXEPATH!\\Data\\Config");
            }
        }

        private static void EnsureCompactInterval()
        {
            // If the key does not exist, stick the value in the document
            string key = "DatabaseCompactInterval";
            if (!DoesKeyExist(key))
            {
                TMUserConfigManager.SetConfigValue(key, "7");
            }
            else
            {
                // The key does exist - make sure that I can convert the
                // value to an integer value
                string value = TMUserConfigManager.GetConfigValue(key);
                try
                {
                    // As with MaxSessionLogs, 0 and negative intervals pass this check. Only
                    // unparseable or out-of-range text is reset to 7.
                    Convert.ToInt32(value);
                }
                catch (ArgumentException)
                {
                    TMUserConfigManager.SetConfigValue(key, "7");
                }
                catch (FormatException)
                {
                    TMUserConfigManager.SetConfigValue(key, "7");
                }
                catch (OverflowException)
                {
                    TMUserConfigManager.SetConfigValue(key, "7");
                }
            }
        }

        private static void EnsureLastCompact()
        {
            // If the key does not exist, stick the value in the document
            string key = "LastDatabaseCompact";
            if (!DoesKeyExist(key))
            {
                // This value simply records the last time that the
                // database was compacted
                TMUserConfigManager.SetConfigValue(key, "01/01/1900");
            }
            else
            {
                // The key does exist - make sure that I can convert the
                // value to an datetime value
                string value = TMUserConfigManager.GetConfigValue(key);
                try
                {
                    // Convert.ToDateTime follows the current culture. Under a day-first culture,
                    // "01/01/1900" still parses because day and month are equal.
                    Convert.ToDateTime(value);
                }
                catch (ArgumentException)
                {
                    TMUserConfigManager.SetConfigValue(key, "01/01/1900");
                }
                catch (FormatException)
                {
                    TMUserConfigManager.SetConfigValue(key, "01/01/1900");
                }
                catch (OverflowException)
                {
                    TMUserConfigManager.SetConfigValue(key, "01/01/1900");
                }
            }
        }

        /// <summary>
        /// Seeded in the order of EnsureUserDocIntegrity, after the compaction keys. Order only
        /// affects where new elements land in the file.
        /// </summary>
        private static void EnsureUseProxyServer()
        {
            // If the key does not exist, stick the value in the document
            string key = "UseProxyServer";
            if (!DoesKeyExist(key))
            {
                TMUserConfigManager.SetConfigValue(key, "false");
            }
            else
            {
                // The key does exist - make sure that I can convert the
                // value to a boolean value value
                string value = TMUserConfigManager.GetConfigValue(key);
                try
                {
                    // Convert.ToBoolean accepts only "true" or "false", ignoring case. Text such
                    // as "1" or "yes" is reset to false.
                    Convert.ToBoolean(value);
                }
                catch (ArgumentException)
                {
                    TMUserConfigManager.SetConfigValue(key, "false");
                }
                catch (FormatException)
                {
                    TMUserConfigManager.SetConfigValue(key, "false");
                }
            }
        }

        private static void EnsureProxyAddress()
        {
            // If the key does not exist, stick the value in the document
            string key = "ProxyAddress";
            if (!DoesKeyExist(key))
            {
                TMUserConfigManager.SetConfigValue(key, "");
            }
        }

        private static void EnsureProxyUserID()
        {
            // If the key does not exist, stick the value in the document
            string key = "ProxyUserID";
            if (!DoesKeyExist(key))
            {
                TMUserConfigManager.SetConfigValue(key, "");
            }
        }

        private static void EnsureProxyPassword()
        {
            // If the key does not exist, stick the value in the document
            string key = "ProxyPassword";
            if (!DoesKeyExist(key))
            {
                // The proxy password default is blank, and the value is kept as plain text in the
                // file.
                TMUserConfigManager.SetConfigValue(key, "");
            }
        }

        private static void EnsureProxyDomain()
        {
            // If the key does not exist, stick the value in the document
            string key = "ProxyDomain";
            if (!DoesKeyExist(key))
            {
                TMUserConfigManager.SetConfigValue(key, "");
            }
        }

        private static void EnsureProxyNTLM()
        {
            // If the key does not exist, stick the value in the document
            string key = "ProxyNTLM";
            if (!DoesKeyExist(key))
            {
                TMUserConfigManager.SetConfigValue(key, "false");
            }
            else
            {
                // The key does exist - make sure that I can convert the
                // value to a boolean value value
                string value = TMUserConfigManager.GetConfigValue(key);
                try
                {
                    // The same boolean rule as UseProxyServer applies: anything other than true or
                    // false is reset.
                    Convert.ToBoolean(value);
                }
                catch (ArgumentException)
                {
                    TMUserConfigManager.SetConfigValue(key, "false");
                }
                catch (FormatException)
                {
                    TMUserConfigManager.SetConfigValue(key, "false");
                }
            }
        }

        private static void EnsureProxyPort()
        {
            // If the key does not exist, stick the value in the document
            string key = "ProxyPort";
            if (!DoesKeyExist(key))
            {
                TMUserConfigManager.SetConfigValue(key, "80");
            }
            else
            {
                // The key does exist - make sure that I can convert the
                // value to an integer value
                string value = TMUserConfigManager.GetConfigValue(key);
                try
                {
                    // Any integer passes, including 0, negatives and values above 65535. Only text
                    // that fails to parse or overflows Int32 falls back to 80.
                    Convert.ToInt32(value);
                }
                catch (ArgumentException)
                {
                    TMUserConfigManager.SetConfigValue(key, "80");
                }
                catch (FormatException)
                {
                    TMUserConfigManager.SetConfigValue(key, "80");
                }
                catch (OverflowException)
                {
                    TMUserConfigManager.SetConfigValue(key, "80");
                }
            }
        }
    }
}
