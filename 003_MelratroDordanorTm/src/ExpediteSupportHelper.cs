/*
 * Imports the mailbox described by a .pro profile file into configuration and can delete the file
 * afterwards, using a fresh ExpediteSupport on every call so separate imports share no parse
 * state.
 */
using System;
using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm
{
    /// <summary>
    /// Helper that imports a parsed .pro profile file into the configuration.
    /// </summary>
    public sealed class ExpediteSupportHelper
    {
        //prevent construction
        private ExpediteSupportHelper()
        {
        }

        /// <summary>
        /// This method creates the necessary configuration information for an .IN21 base_in32.pro file.
        /// </summary>
        /// <param name="profilePath">The path to the base_in32.pro file.</param>
        /// <param name="deleteAfterUpdate">True to delete the .pro file after the update, false otherwise.</param>
        public static void UpdateProfileToConfig(string profilePath, bool deleteAfterUpdate)
        {
            #region Check Arguments
            if (profilePath == null)
            {
                throw new System.ArgumentNullException("profilePath", "The parameter cannot be null.");
            }

            if (profilePath.Length == 0)
            {
                throw new System.ArgumentException("The parameter cannot be blank.", "profilePath");
            }
            #endregion

            ExpediteSupport expediteSupport = new ExpediteSupport();
            // Parsing throws on a wrong extension, an unreadable file or an IDENTIFY command
            // without the IE account or user ID, and in that case nothing is stored or deleted.
            expediteSupport.ParseBaseInPro(profilePath);

            //get the mailbox and dial profile and make it the active dial profile.
            Mailbox mailbox = expediteSupport.GetParsedMailbox();
            DialProfile dp = expediteSupport.GetParsedDialProfile();

            // Each item is stored only when present; a .pro file with no IDENTIFY command leaves
            // the mailbox null and adds nothing.
            if (mailbox != null)
            {
                TMConfigManager.AddItem(mailbox);
            }

            if (dp != null)
            {
                TMConfigManager.AddItem(dp);
            }

            if (deleteAfterUpdate)
            {
                // Deletion runs only after both additions return, so a failed add leaves the file
                // in place.
                FileIOExtension.Delete(profilePath, true);
            }
        }
    }
}
