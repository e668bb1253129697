using System;
using System.Data.OleDb;

namespace Melratro.Dordanor.Tm.Util
{
	/// <summary>
	/// Publishes exceptions to the [ExceptionLog] table of the logging database. It never throws:
	/// it runs inside the catch blocks of the whole program, start-up's included, when the
	/// database itself may be what failed.
	/// </summary>
	public class DatabaseExceptionPublisher : IExceptionPublisher
	{
		#region Private Constants

		private const string INSERT_EXCEPTION = "INSERT INTO [ExceptionLog] ([LoggedAt], [ExceptionType], [Message], [Source], [StackTrace], [InnerException]) VALUES (?, ?, ?, ?, ?, ?)";

		#endregion Private Constants

		#region IExceptionPublisher Members

		/// <summary>
		/// Writes the exception as one row of the exception log. A failure to write is dropped.
		/// </summary>
		/// <param name="publishException">The exception to record.</param>
		public void Publish(Exception publishException)
		{
			try
			{
				using (OleDbConnection connection = new OleDbConnection(TMDatabaseHelper.GetLoggingConnectionString()))
				{
					connection.Open();
					using (OleDbCommand command = new OleDbCommand(INSERT_EXCEPTION, connection))
					{
						command.Parameters.AddWithValue("@LoggedAt", DateTime.Now);
						command.Parameters.AddWithValue("@ExceptionType", publishException.GetType().FullName);
						command.Parameters.AddWithValue("@Message", publishException.Message ?? string.Empty);
						command.Parameters.AddWithValue("@Source", publishException.Source ?? string.Empty);
						command.Parameters.AddWithValue("@StackTrace", publishException.StackTrace ?? string.Empty);
						command.Parameters.AddWithValue("@InnerException", (publishException.InnerException != null) ? publishException.InnerException.ToString() : string.Empty);
						command.ExecuteNonQuery();
					}
				}
			}
			catch (Exception)
			{
				// Publishing must never raise a second error inside the caller's catch block.
			}
		}

		#endregion IExceptionPublisher Members
	}
}
