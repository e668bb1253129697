/*
 * Turns a path written with a leading bracket pair into a real path by probing the machine's
 * drives or the execution path. ParseDynamicPath picks the closing bracket from the first
 * character. RunTheParse then splits the text into the part inside the brackets and an optional
 * tail that starts with a backslash. ResolveThePath joins a found drive with those parts and
 * checks the result with IOExtIsPathValid. The drive lookup walks fixed and remote drives and
 * takes the first where drive plus inner text exists, as a directory or, for the ( and < forms, as
 * a file. When no real path results, the caller gets its input back unchanged.
 */
using System;
using System.IO;
using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
    /// Helper class that deciphers the dynamic path strings into real paths.
	/// </summary>
	public class DynamicPathParser
	{
		#region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public DynamicPathParser()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Retrieves the real path from a dynamic path string.  If a real path cannot be created, 
        /// the dynamic path value is returned.
        /// </summary>
        /// <param name="dynamicPath">The dynamic path string value.</param>
        /// <returns>The real path.</returns>
        public string ParseDynamicPath(string dynamicPath)
        {
            //on entry, assume that we cannot parse the dynamic path
            //and just return what was entered.
            string realPath = dynamicPath;

            // Null, empty, or a first character other than { [ ( < ! returns the input as given.
            if (dynamicPath != null && dynamicPath.Length > 0)
            {
                //test the first character which is the beginning of the
                //open brace.  If it is a recognized character, then we will
                //try to parse this dynamic path.
                string beginBrace = dynamicPath.Substring(0, 1);
                string endBrace = GetRequiredEndBrace(beginBrace);

                if (endBrace.Length > 0)
                {
                    //paths in ( ) or < > refer to a file, all others refer to a directory.
                    bool searchForFile = false;

                    if (endBrace == ")" || endBrace == ">")
                    {
                        searchForFile = true;
                    }

                    string pathResult = this.RunTheParse(dynamicPath, beginBrace, endBrace, searchForFile);

                    // An empty result means resolution failed, so the original string is kept.
                    if (pathResult.Length > 0)
                    {
                        realPath = pathResult;
                    }
                }
            }

            return realPath;
        }

		#endregion

        #region Private Methods

        /// <summary>
        /// General function that is run when a dynamic path is to be evaluated.  The dynamic path is
        /// parsed and then each drive that has been included in the path is inserted until a file's directory
        /// path can be found or a directory exists, depending upon the value of the secondary flag (searchForFile).
        /// </summary>
        /// <param name="dynamicPath">The dynamic path.</param>
        /// <param name="beginBrace">The beginning brace symbol.</param>
        /// <param name="endBrace">The ending brace symbol.</param>
        /// <param name="searchForFile">If true, parse path to determine if it is a file path, if false, parse path to determine 
        /// if it's a directory that exists.</param>
        /// <returns>The system path to the file or directory.  "" if not found.</returns>
        private string RunTheParse(string dynamicPath, string beginBrace, string endBrace, bool searchForFile)
        {
            string realPath = "";

            //if the first brace is less than the last one, we are ok.
            int firstBrace = 1;
            // The opening bracket is taken to be at index 0, so the inner text starts at index 1
            // and ends before the last closing bracket; for "!EXEPATH!\bin" the last '!' is at
            // index 8, giving inner text "EXEPATH".
            int lastBrace = dynamicPath.LastIndexOf(endBrace);

            int length = lastBrace - firstBrace;

            // A closing bracket right after the opening one, or none at all, gives a length of
            // zero or less and an empty result; a lone "!" finds itself at index 0 and fails here.
            if (lastBrace > 0 && length > 0)
            {
                //the string that will be evaluated is found between the { }
                //Note: the middle is the important part!
                int begin = firstBrace;
                int endlen = lastBrace - begin;

                string middleString = dynamicPath.Substring(begin, endlen);

                if (middleString.Length > 0)
                {
                    //if there are characters outside the first and second braces, record them.
                    //These characters would be appended to the discovered drive letter and used 
                    //in this validation.
                    string termStr = "";

                    // Example: in "[\Data]\Out" the last ']' is at index 6, so the inner text is
                    // "\Data" and the tail is "\Out".
                    if (dynamicPath.Length > lastBrace + 1)
                    {
                        begin = lastBrace + 1;
                        endlen = dynamicPath.Length - begin;

                        termStr = dynamicPath.Substring(begin, endlen);

                        //if the string is not a backslash then only the middle 
                        //string was to be evaluated.  The outside part is 
                        //not part of the path.
                        if (termStr.Substring(0, 1) != @"\")
                        {
                            termStr = "";
                        }
                    }

                    realPath = ResolveThePath(middleString, termStr, beginBrace, searchForFile);
                }
            }

            return realPath;
        }


        /// <summary>
        /// Resolves the inner string and the outer string if present to determine the correct path.  This
        /// method is called when the DynamicPathParser object detects a dynamic path.
        /// </summary>
        /// <param name="stringInBraces">The middle string that will be used is constructing a file or directory path.</param>
        /// <param name="pathAfterBraces">The pare of the full path that was outside the braces.</param>
        /// <param name="beginBrace">The beginning brace for this path.</param>
        /// <param name="searchForFile">If true, parse path to determine if it is a file path, if false, parse path to determine 
        /// if it's a directory that exists.</param>
        /// <returns>The resolved path.  Otherwise, an empty string.</returns>
        private string ResolveThePath(string stringInBraces, string pathAfterBraces, string beginBrace, bool searchForFile)
        {
            string realPath = "";

            string drive = "";

            //determine if the given string is a special token
            //like EXEPATH=
            if (beginBrace != "!")
            {
                // For every bracket except ! the inner text is used to choose a drive by probing
                // each drive for it.
                drive = GetDriveThatContainsPath(stringInBraces, searchForFile);
            }
            else
            {
                //we are working on an exe path request.
                if (stringInBraces.ToUpper() == "EXEPATH")
                {
                    // Only the token EXEPATH, in any case, is recognised; any other text between !
                    // marks leaves the drive empty and the result empty.
                    drive = TMUserConfigManager.GetTMExecutionPath();
                }
            }


            if (drive.Length > 0)
            {
                //check to see if the given string is a path or a directive
                if (beginBrace != "[" && beginBrace != "<")
                {
                    // For the { ( and ! forms the inner text is not part of the result:
                    // "{\Data}\Out" becomes "C:\Out" when C: holds \Data, and "!EXEPATH!\bin"
                    // becomes the execution path plus "\bin".
                    realPath = drive + pathAfterBraces;
                }
                else
                {
                    //we are working with a drive letter directive
                    if (beginBrace == "<")
                    {
                        // The < form keeps the inner file path and drops any tail: "<\in\a.txt>"
                        // becomes "C:\in\a.txt".
                        realPath = drive + stringInBraces;
                    }
                    else
                    {
                        // The [ form keeps both parts: "[\Data]\Out" becomes "C:\Data\Out".
                        realPath = drive + stringInBraces + pathAfterBraces;
                    }
                }
            }

            //test for a root path.  A user could enter {C} and attempt to 
            //resolve this path.  If it is a root path, check to determine if
            //it contains a succeeding backslash. 
            if (realPath.Length > 0)
            {
                //if we are looking at a root path, and it has
                //no backslash, insert one.  The validity check
                //below will fail if there is no backslash.
                if (realPath.Length == 2 && !realPath.EndsWith(@"\"))
                {
                    // A bare drive such as "C:", produced when there is no tail, becomes "C:\".
                    realPath += @"\";
                }

                //make sure the path is valid
                if (!realPath.IOExtIsPathValid())
                {
                    // A built path that fails IOExtIsPathValid is discarded, so the whole parse
                    // returns the input unchanged.
                    realPath = "";
                }
            }

            return realPath;
        }

        /// <summary>
        /// Gets the required end brace for the given beginning brace.
        /// </summary>
        /// <param name="beginBrace">The beginning brace.</param>
        /// <returns>The end brace or "" is none found.</returns>
        private string GetRequiredEndBrace(string beginBrace)
        {
            string endBrace = "";
            // The ! form is the only one whose opening and closing characters are the same; any
            // other character yields "", which ParseDynamicPath treats as not dynamic.
            switch (beginBrace)
            {
                case "{":
                    endBrace = "}";
                    break;
                case "[":
                    endBrace = "]";
                    break;
                case "(":
                    endBrace = ")";
                    break;
                case "<":
                    endBrace = ">";
                    break;
                case "!":
                    endBrace = "!";
                    break;
                default:
                    endBrace = "";
                    break;
            }

            return endBrace;
        }

        /// <summary>
        /// Returns the drive letter (with the , if exists) that contains a given current path.  If the path does
        /// not exist or the drive does not exist the empty string is returned.
        /// </summary>
        /// <param name="currentPath">The path to search for.</param>
        /// <param name="searchForFile"> If true, parse path to determine if it is a file path, if false, parse path to determine 
        /// if it's a directory that exists.</param>
        /// <returns>The drive that the path exists on or the empty string.</returns>
        private string GetDriveThatContainsPath(string currentPath, bool searchForFile)
        {
            string driveThatContainsPath = "";
            string[] driveList = null;

            if (currentPath != null || currentPath.Length > 0)
            {
                //go through each drive in the array of drives and determine if the path is valid
                //if the path is valid, record the drive.
                driveList = Directory.GetLogicalDrives();

                foreach (string drive in driveList)
                {
                    //we are only handling local hard disk or network type drives.  Ignore drives not using these types.
                    if (IsDriveValid(drive))
                    {
                        // GetLogicalDrives names look like "C:\"; dropping the backslash lets
                        // inner text that starts with one be appended directly, as in "C:" +
                        // "\Data".
                        string cleanDrive = CleanDriveString(drive);

                        //we want to test the validity of the path.  We want
                        //to test both the drive the root of the drive to determine
                        //the true nature of the path.
                        string searchRootPath = cleanDrive + currentPath;

                        // IOExtIsPathValid screens the combined text before GetFinalDriveLetter
                        // checks that it exists.
                        if (searchRootPath.IOExtIsPathValid())
                        {
                            driveThatContainsPath = GetFinalDriveLetter(cleanDrive, searchRootPath, searchForFile);
                            if (driveThatContainsPath.Length > 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return driveThatContainsPath;
        }

        /// <summary>
        /// Determines the Drive if the appropiate element of value is found at the search path.  The appropiate element is either
        /// the directory containing the file or the directory of the file minues the file name.
        /// </summary>
        /// <param name="Drive">The drive to test as a possible return value.</param>
        /// <param name="searchPath">The search path.</param>
        /// <param name="searchForFile">If true, parse path to determine if it is a file path, if false, parse path to determine 
        /// if it's a directory that exists.</param>
        /// <returns>The drive or the emptry string.</returns>
        private string GetFinalDriveLetter(string Drive, string searchPath, bool searchForFile)
        {
            string finalPath = "";
            //first test to see if the search path is valid.  If it is we will go with this drive.
            //may need to test for file name, or parent directory.
            if (searchForFile == false)
            {
                //test the directory.
                string folderString = Path.GetDirectoryName(searchPath);

                if (folderString.Length > 0)
                {
                    if (System.IO.Directory.Exists(searchPath))
                    {
                        finalPath = Drive;
                    }
                }
            }
            else
            {
                //test file exists
                string fileName = Path.GetFileName(searchPath);

                //we have a file name, see if it exists
                if (fileName.Length > 0)
                {
                    // File mode needs a file-name part and an existing file; a directory at that
                    // path does not count.
                    if (File.Exists(searchPath))
                    {
                        finalPath = Drive;
                    }
                }
            }

            return finalPath;
        }


        /// <summary>
        /// This method removes the trailing backslash from a drive string.  It is necessary to be able to
        /// build the paths correctly for the dynamic path create for the user interface for the
        /// Drive Address Dialog.
        /// </summary>
        /// <param name="Drive">The drive that is being tested.</param>
        /// <returns>The drive with the trailing backslash removed.</returns>
        private string CleanDriveString(string Drive)
        {
            string cleanDrive = "";

            int lastSlashPos = Drive.LastIndexOf(@"\");
            // Only a backslash after index 0 is cut, so "C:\" gives "C:" while a string with no
            // backslash gives "".
            if (lastSlashPos > 0)
            {
                cleanDrive = Drive.Substring(0, lastSlashPos);
            }

            return cleanDrive;
        }


        /// <summary>
        /// This method allows us to determine if a drive letter is valid without testing for its validity.  It does
        /// not return actual validity, only some known valid types.  Some other devices would be valid.
        /// </summary>
        /// <param name="drive">The drive letter to test.</param>
        /// <returns>True if valid, false otherwise.</returns>
        private bool IsDriveValid(string drive)
        {
            bool driveIsValid = false;

            // Drives of any type other than Fixed or Remote, such as removable or optical drives,
            // are skipped and never probed.
            int driveType = drive.IOExtGetDriveType();

            if (driveType == (int)Util.DriveType.Fixed || driveType == (int)Util.DriveType.Remote)
            {
                //must be a local hard disk (3) or remote drive (4) to continue.
                driveIsValid = true;
            }

            return driveIsValid;
        }

        #endregion
    }
}
