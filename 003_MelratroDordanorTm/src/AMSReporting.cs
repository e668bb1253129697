using System.Xml.Serialization;

namespace Melratro.Dordanor.Tm
{
    /// <summary>
    /// This class is used to store customer data about the AMS system.  The data
    /// is needed when generating statistic file headers
    /// </summary>
    public class AMSReporting
    {
        //
        //  Property data
        //

        /// <summary>
        /// The data about the ams system
        /// </summary>
        private AgencyManagementSystem m_AgencyManagementSystem;

        //
        //  Property accessor functions
        //

        /// <summary>
        /// Gets and sets the data about the AMS system
        /// </summary>
        public AgencyManagementSystem AgencyManagementSystem
        {
            get { return m_AgencyManagementSystem; }
            set { m_AgencyManagementSystem = value; }
        }

        /// <summary>
        /// The customer data field - used to just copy basic information over
        /// from the mailbox
        /// </summary>
        private string m_CustomerData;

        /// <summary>
        /// Gets and sets the customer data
        /// </summary>
        public string CustomerData
        {
            get { return m_CustomerData; }
            set { m_CustomerData = value; }
        }

        /// <summary>
        /// This function is used to initialize this class from a mailbox and the
        /// active AMS configuration
        /// </summary>
        /// <param name="mailbox"></param>
        public static AMSReporting InitializeFrom(Mailbox mailbox)
        {
            // Create a new instance of this object
            AMSReporting AMSData = new AMSReporting();

            // Get the active AMS system
            AMSData.AgencyManagementSystem = TMConfigSearcher.FindActiveAms();

            // First of all, see if the parent mailbox allows a temporary customer data override
            if (mailbox.CustomerData.Length > 0)
            {
                // A non-empty mailbox value takes precedence over the AMS setting. If
                // mailbox.CustomerData is null, this check throws.
                AMSData.CustomerData = mailbox.CustomerData;
            }
            else
            {
                // The parent mailbox does not have an override to the AMS id, make sure
                // that the ams configuration exists, then pull the server id from there
                if (AMSData.AgencyManagementSystem != null)
                {
                    // When there is no active AMS and no mailbox override, CustomerData stays
                    // null.
                    AMSData.CustomerData = AMSData.AgencyManagementSystem.CustomerData;
                }
            }

            // Return the newly created instance
            return AMSData;
        }
    }
}
