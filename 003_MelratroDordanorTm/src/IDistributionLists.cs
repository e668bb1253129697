using System.Collections;

namespace Melratro.Dordanor.Tm
{
    // ***********************************************************************
    /// <summary>
    /// The interface for classes for sessions, vendors, and mailboxes
    /// so the Distribution Lists can be applied
    /// </summary>
    // ***********************************************************************
    public interface IDistributionLists
    {
        /// <summary>
        /// Called with the distribution lists so the session, vendor or mailbox can apply them.
        /// </summary>
        void ApplyDistributionLists(ArrayList DistributionLists);
    }
}
