namespace Melratro.Dordanor.Tm
{
    // ***********************************************************************
    // Summary ....: Allows implementation of interface ISessionLoggable
    /// <summary>Interface to be used when writing log files</summary> 
    // ***********************************************************************
    public interface ISessionLoggable
    {
        /// <summary>
        /// Log text and type number are returned as strings for writing to session log files.
        /// </summary>
        string GetLogItemText();
        string GetTypeNumber();
    }
}
