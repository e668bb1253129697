/*
 * Moves a file received from the transfer server into its final receive folder. A caller first
 * copies the incoming stream to a GUID-named .tmp file with SaveRecvStreamToTempFile, then passes
 * that path to ProcessAndSaveRecvFile. That method expands the receive class's path and file-name
 * macros, decompresses the file when asked, and places each resulting file according to the
 * class's save behavior: iterate, append or overwrite. Paths are joined with backslashes, and
 * CombineInsideFolder rejects names that resolve outside the receive folder. The temp file and any
 * decompressed copies are deleted only after every file has been placed.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Melratro.Dordanor.Tm {
	
	/// <summary>
	/// process the receipt of a file here
	/// </summary>
	public class ReceiveFileHandler {
		
		// 
		//  Constants for replace
		// 
		private const string CLASS_CODE_MACRO = "%c";
		/// <summary>
		/// These tokens, together with CLASS_CODE_MACRO (%c, the class code), are replaced by
		/// RunReceiveMacros. %f is the original file name, %s the sender account and user joined by
		/// a dot, %a the sender account, %u the sender user, %r the receive account, %z the receive
		/// user and %v the site code.
		/// </summary>
		private const string ORIG_FILE_NAME_MACRO = "%f";
		private const string SENDER_SEND_FROM_MACRO = "%s";
		private const string SENDER_ACCOUNT_MACRO = "%a";
		private const string SENDER_USER_ID_MACRO = "%u";
		private const string RECEIVE_ACCOUNT_MACRO = "%r";
		private const string SITE_CODE_MACRO = "%v";
		private const string RECEIVE_USER_ID_MACRO = "%z";
		
		// 
		//  Constants for save behavior
		// 
		private const string ITERATE = "I";
		/// <summary>
		/// These save behavior codes are compared with ReceiveClass.SaveBehavior by ordinal
		/// equality, so only these exact upper-case letters match. ITERATE picks a new numbered
		/// name, APPEND adds to an existing file, OVERWRITE replaces it, and any other value is
		/// also treated as an overwrite.
		/// </summary>
		private const string APPEND = "A";
		private const string OVERWRITE = "O";
		
		/// <summary>
		/// constructor
		/// </summary>
		public ReceiveFileHandler() {
		}
		
		/// <summary>
		/// Saves the .Net stream sent in by the TM file server to a file.  This method also
		/// gererates a unique name for the file using a new GUID.
		/// </summary>
		/// <param name="currentStream">
		/// .Net stream containing the file to save
		/// </param>
		/// <param name="savePath">
		/// The path to save the file to
		/// </param>
		/// <returns>
		/// The file has been saved, return the full path
		/// </returns>
		public async Task<string> SaveRecvStreamToTempFile(Stream currentStream, string savePath) {
			// Doing a null and other parameter check
			if (currentStream == null) {
				throw new ArgumentNullException("currentStream", "The parameter cannot be null.");
			}
			
			if (savePath == null) {
				throw new ArgumentNullException("savePath", "The parameter cannot be null.");
			}
			
			if (savePath.Length == 0) {
				throw new ArgumentException("The parameter cannot be blank.", "savePath");
			}
			
			// Make sure the receive path exists
			if (!Directory.Exists(savePath)) {
				// The folder is created before the write so FileMode.Create can succeed on a first
				// run; CreateDirectory also builds any missing parent folders.
				Directory.CreateDirectory(savePath);
			}
			
			// The separator is added so the name can be joined by plain concatenation, e.g.
			// C:\recv becomes C:\recv\ and the file is C:\recv\ followed by a new GUID and .tmp.
			if (!savePath.EndsWith("\\")) {
				savePath += "\\";
			}
			
			// Create a temp file and save the netstream to it
			Guid g = Guid.NewGuid();
			// A fresh GUID on each call keeps concurrent receives from writing to the same temp
			// file.
			string saveFilePath = savePath + g.ToString() + ".tmp";
			
			// create a file stream to the destination file and copy the data into it
			using (FileStream destStream = new FileStream( saveFilePath, FileMode.Create, FileAccess.Write )) {
				// The copy reads from the stream's current position to its end, and the using
				// block closes the destination so the file is complete before its path is
				// returned.
				await currentStream.CopyToAsync( destStream );
			}
			
			// return the path the file was saved to
			return saveFilePath;
		}
		
		/// <summary>
		/// Places a file already saved at recvFilePath, usually the temp file from
		/// SaveRecvStreamToTempFile, under the receive class's expanded path and name, and reports
		/// where it went. Results are joined with semicolons: the first entry is a full path and
		/// later ones are names relative to the same folder. For example, two decompressed files
		/// give C:\in\a.txt;b.txt, and an empty result array gives an empty string.
		/// </summary>
		public string ProcessAndSaveRecvFile( TransferFile currentFile, string recvFilePath, ReceiveClass currentRecvClass, String siteCode ) {
			// do basic parameter checking
			if (currentFile == null) {
				throw new ArgumentNullException("currentFile", "The parameter cannot be null.");
			}
			
			if (recvFilePath == null) {
				throw new ArgumentNullException("recvFilePath", "The parameter cannot be null.");
			}
			
			if (currentRecvClass == null) {
				throw new ArgumentNullException("currentRecvClass", "The parameter cannot be null.");
			}
			
			if (siteCode == null) {
				throw new ArgumentNullException("siteCode", "The parameter cannot be null.");
			}
			
			if (recvFilePath.Length == 0) {
				throw new ArgumentException("The parameter cannot be blank.", "recvFilePath");
			}
			
			if (siteCode.Length == 0) {
				throw new ArgumentException("The parameter cannot be blank.", "siteCode");
			}
			
			// OK, the file has been saved locally, build the name using the system
			// parameters, create the path to save it to and rename the local temp file
			// to the final file
			string savePath = this.ConvertLocalPath( currentFile, currentRecvClass, siteCode );
			
			// The trailing backslash is removed because later steps join folder and name with
			// exactly one backslash, and then strip the folder length plus one character from each
			// saved path to get its relative name.
			if (savePath.EndsWith("\\")) {
				savePath = savePath.Substring(0, (savePath.Length - 1));
			}
			
			if (!Directory.Exists(savePath)) {
				Directory.CreateDirectory(savePath);
			}
			
			// This falls back to the original file name when the class has no local name, and
			// SaveToFinalDestination detects that case by comparing this value with
			// originalFileName.
			string finalFileName = ConvertLocalFileName(currentFile, currentRecvClass, siteCode);
			string originalFileName = currentFile.OriginalFileName;
			string saveBehavior = currentRecvClass.SaveBehavior;
			bool decompressFile = currentRecvClass.DecompressFiles;
			string encryptionKey = currentFile.EncryptKey;
			
			// Save the file(s) as needed
			string[] retFileNames = this.SaveRecvFile( recvFilePath, saveBehavior, savePath, finalFileName, originalFileName, decompressFile, encryptionKey );
			
			// Generate the true receive path name because it might differ from what is in the DB
			string localFullFileName = "";
			
			// Only the first entry gets the folder prefix, and an entry may already include an
			// overflow subfolder, e.g. OverFlow1\report.001.
			foreach (string currString in retFileNames) {
				if (localFullFileName.Length == 0) {
					localFullFileName = savePath + "\\" + currString;
				}
				else {
					localFullFileName = localFullFileName + ";" + currString;
				}
			}
			
			return localFullFileName;
		}
		
		/// <summary>
		/// This method generates an iteration on a file name according to Melratro Transport Manager &#174; spec
		/// </summary>
		/// <param name="fileName">
		/// File name to be iterated
		/// </param>
		/// <param name="destinationPath">
		/// Path to put the file in
		/// </param>
		/// <returns>
		/// New File name.
		/// </returns>
		private string GenerateIteration(String fileName, String destinationPath ) {
			// Do a null check and length test
			if (fileName == null || fileName.Length == 0) {
				throw new ArgumentException("fileName cannot be null.", "fileName");
			}
			
			if (destinationPath == null || destinationPath.Length == 0) {
				throw new ArgumentException("destinationPath cannot be null.", "destinationPath");
			}
			
			if (!destinationPath.EndsWith("\\")) {
				destinationPath += "\\";
			}
			
			// initialize variables
			string baseDestinationPath = destinationPath;
			string newFileName = "";
			// The original extension is dropped and replaced by a three-digit counter, so
			// report.txt becomes report.001, then report.002 and so on.
			string tempFileName = Path.GetFileNameWithoutExtension(fileName);
			int extensionCounter = 0;
			int overFlowCounter = 0;
			bool finished = false;
			
			// Reset the extension counter to 1, we are in the new iteration
			// do a check to see if we've gone through all 999 possible iterations
			// loop until you find one where the file does not exist
			while (!finished) {
				extensionCounter++;
				
				// After .999 the counter restarts at 1 inside a subfolder OverFlow1 of the
				// destination, then OverFlow2 and so on, each created on demand. For example, with
				// report.001 through report.999 already taken in C:\in, the next name is
				// C:\in\OverFlow1\report.001.
				if (extensionCounter > 999) {
					extensionCounter = 1;
					overFlowCounter++;
					
					// create the next overflow folder beside the last and change the destination path
					destinationPath = baseDestinationPath + "OverFlow" + overFlowCounter.ToString() + "\\";
					
					if (!Directory.Exists(destinationPath)) {
						Directory.CreateDirectory(destinationPath);
					}
				}
				
				// construct the iteration
				string iteration = ConvertIntToFileExtension( extensionCounter );
				
				// reconstruct the new name and break if it doesn't exist
				newFileName = destinationPath + tempFileName + "." + iteration;
				// The loop ends at the first name for which no file exists; the file itself is
				// created afterwards by the caller.
				finished = !File.Exists( newFileName );
			}
			
			return newFileName;
		}
		
		/// <summary>
		/// This method converts an int into a file iteration extension according to Melratro
		/// Transport Manager &#174; spec.
		/// </summary>
		/// <param name="extensionCounter">
		/// the iteration that we need to convert
		/// </param>
		/// <returns>
		/// a file iteration extension
		/// </returns>
		private string ConvertIntToFileExtension( int extensionCounter ) {
			// This range matches GenerateIteration's counter, which resets to 1 before it can pass
			// 999.
			if ((extensionCounter < 1) || (extensionCounter > 999)) {
				throw new ArgumentException("The parameter must be an integer between 1 and 999.", "extensionCounter");
			}
			
			// The number is padded to three digits: 7 gives 007, 42 gives 042 and 250 stays 250.
			String returnString = "";
			
			// There has got to be a more efficient way to write this
			if ((extensionCounter >= 1) && (extensionCounter < 10)) {
				returnString = "00" + extensionCounter.ToString();
			}
			
			if ((extensionCounter >= 10) && (extensionCounter < 100)) {
				returnString = "0" + extensionCounter.ToString();
			}
			
			if ((extensionCounter >= 100) && (extensionCounter < 1000)) {
				returnString = extensionCounter.ToString();
			}
			
			return returnString;
		}
		
		/// <summary>
		/// Returns the class's local file name with macros expanded, or the transfer's original
		/// file name when the class leaves it null or empty. For example, %a_%f with sender account
		/// ACC1 and original name data.txt gives ACC1_data.txt.
		/// </summary>
		private string ConvertLocalFileName( TransferFile currentFile, ReceiveClass currentRecvClass, String siteCode ) {
			// OK, replace the values in the file name ret to the local file name
			string returnString = currentRecvClass.LocalFileName;
			
			if ((returnString != null) && (returnString.Length > 0)) {
				returnString = RunReceiveMacros(returnString, currentFile, currentRecvClass, siteCode);
			} else {
				returnString = currentFile.OriginalFileName;
			}
			
			return returnString;
		}
		
		/// <summary>
		/// Expands the macros in the class's local path and checks that the expanded part cannot
		/// leave the folder written before the first macro.
		/// </summary>
		private string ConvertLocalPath( TransferFile currentFile, ReceiveClass currentRecvClass, String siteCode ) {
			// OK, replace the macros on the local path and return
			string localPath = currentRecvClass.LocalPath;
			string resolvedPath = RunReceiveMacros(localPath, currentFile, currentRecvClass, siteCode);
			
			// What the macros put in stays inside the folder that the path names before them
			int firstMacro = localPath.IndexOf('%');
			// The folder part is kept up to the last slash before the first %. For C:\recv\%c\ the
			// first macro is at index 8 and the last backslash at 7, so the folder is C:\recv\.
			// When there is no macro, or the path starts with one, the length is 0 and no check is
			// made.
			int folderLength = firstMacro > 0 ? localPath.LastIndexOfAny(new char[] { '\\', '/' }, firstMacro) + 1 : 0;
			if (folderLength > 0) {
				// The combined path is discarded, because the call is made only for the exception
				// it throws when the expansion resolves outside the folder, e.g. a class code of
				// ..\other.
				CombineInsideFolder(localPath.Substring(0, folderLength), resolvedPath.Substring(folderLength));
			}
			
			return resolvedPath;
		}
		
		/// <summary>
		/// Each token is replaced with ordinal, case-sensitive String.Replace, in a fixed order, on
		/// the running result, so text inserted by an earlier macro is also scanned by later ones.
		/// A null field value removes its token, and stringWithMacros itself must not be null.
		/// </summary>
		private string RunReceiveMacros( string stringWithMacros, TransferFile currentFile, ReceiveClass currentRecvClass, String siteCode ) {
			string returnString = stringWithMacros;
			string replaceWith = currentRecvClass.ClassCode;
			string replaceString = CLASS_CODE_MACRO;
			returnString = returnString.Replace(replaceString, replaceWith);
			
			replaceWith = currentFile.OriginalFileName;
			replaceString = ORIG_FILE_NAME_MACRO;
			returnString = returnString.Replace(replaceString, replaceWith);
			
			// %s joins the sender account and user with a dot, e.g. ACC1.U1.
			replaceWith = currentFile.SendAccount + "." + currentFile.SendUserID;
			replaceString = SENDER_SEND_FROM_MACRO;
			returnString = returnString.Replace(replaceString, replaceWith);

			replaceWith = currentFile.SendAccount;
			replaceString = SENDER_ACCOUNT_MACRO;
			returnString = returnString.Replace(replaceString, replaceWith);

			replaceWith = currentFile.SendUserID;
			replaceString = SENDER_USER_ID_MACRO;
			returnString = returnString.Replace(replaceString, replaceWith);

			replaceWith = currentFile.ReceiveAccount;
			replaceString = RECEIVE_ACCOUNT_MACRO;
			returnString = returnString.Replace(replaceString, replaceWith);
			
			replaceWith = currentFile.ReceiveUserID;
			replaceString = RECEIVE_USER_ID_MACRO;
			returnString = returnString.Replace(replaceString, replaceWith);
			
			replaceWith = siteCode;
			replaceString = SITE_CODE_MACRO;
			returnString = returnString.Replace(replaceString, replaceWith);
			
			return returnString;
		}
		
		/// <summary>
		/// Saves the local class file save to the destination base dir and makes
		/// all adjustments necessary to achieve the desired output for the TM
		/// attribute.  If the file needs decompressing it is decompressed here
		/// the method takes the incoming file as a parameter, decompresses (if needed)
		/// and moves it where it belongs
		/// </summary>
		/// <param name="currentFilePath">
		/// file we are currently working with
		/// </param>
		/// <returns>
		/// The names of the file(s) as saved in the destination directory
		/// </returns>
		private string[] SaveRecvFile( string currentFilePath, string saveBehavior, string recvClassLocalDir, string localName, string originalName, bool DecompressFile, string encryptKey ) {
			string[] filesToSave = null;
			string[] returnValues = null;
			bool receiveItemDecompressed = false;
			string decompressedFilesReceiveDir = TMUserConfigManager.GetTMRecvDecompressPath();
			// A null decompressor means the received file is saved as is, whatever the class's
			// decompress setting says.
			TMFileCompression decompressionClass = TMCompressionFactory.CreateDecompressionClass( currentFilePath );
			
			if ((decompressionClass != null) & DecompressFile) {
				receiveItemDecompressed = true;
				// Before you decompress, begin any instruction set processing
				// that is needed for the file
				if (decompressionClass is COMMPRESSCompression) {
					COMMPRESSCompression curCOMMClass = (COMMPRESSCompression)decompressionClass;
					// The encryption key indicator is set before RunDecompress so the
					// COMMPRESSCompression instance already holds it while decompressing.
					curCOMMClass.EncryptKeyIndicator = encryptKey;
				}
				
				// Decompressed output goes to the configured decompress folder and may be several
				// files, each placed separately below.
				filesToSave = decompressionClass.RunDecompress(currentFilePath, decompressedFilesReceiveDir);
			} else {
				// Without decompression, the received file itself is the only file to place.
				filesToSave = new string[1];
				filesToSave[0] = currentFilePath;
			}
			
			// .Result blocks this synchronous method until the async placement finishes; an
			// exception thrown inside it arrives wrapped in an AggregateException.
			returnValues = this.SaveToFinalDestination(filesToSave, saveBehavior, recvClassLocalDir, localName, originalName, receiveItemDecompressed).Result;
			
			// Delete the freaking temp files we have laying around
			Melratro.Dordanor.Tm.Util.FileIOExtension.Delete(currentFilePath, true);
			
			// Placement copies rather than moves, so the sources are deleted here, only after
			// every file has been placed.
			foreach (string filePath in filesToSave) {
				Melratro.Dordanor.Tm.Util.FileIOExtension.Delete(filePath, true);
			}
			
			return returnValues;
		}
		
		/// <summary>
		/// Saves the file(s) to their final destination based on the save behaviour and
		/// persists here.  The business logic for creating the new unique file name is
		/// here.
		/// </summary>
		/// <param name="filesToSave">
		/// Array of Strings containing the file paths of the file(s) to save
		/// </param>
		/// <returns>
		/// The names of the file(s) as saved in the destination directory
		/// </returns>
		private async Task<string[]> SaveToFinalDestination(string[] filesToSave, string saveBehavior, string recvClassLocalDir, string localName, string originalName, bool receiveItemCompressed) {
			
			// loop thru the file(s) here
			int filesLength = filesToSave.Length;
			// This holds one relative name for each input file, in the same order.
			string[] returnFiles = new string[filesLength];
			string newFileName = "";
			bool useOriginalName = false;
			int fileCounter = 0;
			
			//if localFileName is empty then use the originalName
			if (localName == originalName) {
				// Equal names mean ConvertLocalFileName fell back to the original name, and an
				// empty original then becomes NoName so the saved file still has a name.
				useOriginalName = true;
				if (originalName.Length == 0) {
					originalName = "NoName";
				}
			}
			
			foreach (string currentFile in filesToSave) {
				// A decompressed item saved under original names keeps each file's own extracted
				// name, so several files do not collapse onto one name. Only a path containing the
				// marker string checked below, after its first character, uses the transfer's
				// original name instead.
				if (receiveItemCompressed) {
					if (useOriginalName) {
						//since compressed, need to hold filename in archive to avoid overwrite of same name
						if (currentFile.IndexOf("IVANSDECOMPNOINFO") > 0) {
							newFileName = originalName;
						} else {
							newFileName = Path.GetFileName(currentFile);
						}
					} else {
						// A configured local name is shared by every file, so with several
						// decompressed files the save behavior decides whether they iterate,
						// append to or replace one another.
						newFileName = localName;
					}
				} else {
					if (useOriginalName) {
						newFileName = originalName;
					} else {
						newFileName = localName;
					}
				}
				
				string finalFullFileName = "";
				
				// set the newFullFileName based on the save behavior
				if (saveBehavior == ITERATE) {
					// ITERATE may place the file in an OverFlow subfolder, and the relative name
					// returned below keeps that subfolder.
					finalFullFileName = GenerateIteration( newFileName, recvClassLocalDir );
				} else {
					// Other behaviors use the name as given, but CombineInsideFolder throws if it
					// would resolve outside the receive folder.
					finalFullFileName = CombineInsideFolder(recvClassLocalDir, newFileName);
				}
				
				if (saveBehavior == APPEND) {
					// See if the file exists, if not simply move the file and move on
					if (File.Exists( finalFullFileName )) {
						// open a source stream and a dest stream open the file to append to
						using (FileStream appendStream = new FileStream( finalFullFileName, FileMode.Append, FileAccess.Write, FileShare.None )) {
							using (FileStream readStream = new FileStream( currentFile, FileMode.Open, FileAccess.Read, FileShare.None )) {
								// Both streams are opened with FileShare.None, so if another
								// process holds either file this call fails rather than
								// interleaving writes.
								await readStream.CopyToAsync( appendStream );
							}
						}
					} else {
						File.Copy( currentFile, finalFullFileName );
					}
				} else if (saveBehavior == OVERWRITE) {
					// Check to see if we want to save the file(s) over the destination
					if (File.Exists( finalFullFileName )) {
						// Either branch leaves the destination replaced or newly created.
						File.Copy( currentFile, finalFullFileName, true );
					} else {
						File.Copy( currentFile, finalFullFileName );
					}
				} else {
					// Just do an overwrite since we don't understand the request
					File.Copy( currentFile, finalFullFileName, true );
				}
				
				// Set the return value for the final file name, with its overflow folder if any
				returnFiles[fileCounter] = finalFullFileName.Substring( recvClassLocalDir.Length + 1 );
				
				// increment the counter to go to the next item
				fileCounter++;
			}
			return returnFiles;
		}
		
		/// <summary>
		/// Joins a file name to a folder and makes sure the result stays inside that folder (or is
		/// that folder)
		/// </summary>
		private static string CombineInsideFolder(string folder, string fileName) {
			string combined = folder + "\\" + fileName;
			// Both paths are made absolute and end with exactly one separator, so C:\in is not
			// treated as containing C:\inbox.
			string fullFolder = Path.GetFullPath(folder).TrimEnd('\\', Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(combined) + Path.DirectorySeparatorChar;
			
			// Because fullPath also gets a trailing separator, a name that resolves to the folder
			// itself passes. The comparison ignores case.
			if (!fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase)) {
				throw new IOException("The file name resolves to a location outside the receive folder.");
			}
			
			return combined;
		}
	}
}
