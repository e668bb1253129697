namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>
	/// One row of the [SessionSendClass] table: a send class a session queued. A row is known
	/// by its session and class code; saving the same class again keeps one row. The columns,
	/// statements and ISessionArchive methods are those of SessionClassArchive.
	/// </summary>
	public class SessionSendClassArchive : SessionClassArchive
	{
		#region Constructor(s)

		/// <summary>
		/// Creates an empty archive: blank texts and an unset (DateTime.MinValue) session.
		/// </summary>
		public SessionSendClassArchive()
			: base("SessionSendClass")
		{
		}

		#endregion Constructor(s)

		#region Internal Methods

		/// <summary>
		/// Creates an empty SessionSendClassArchive, for a row that GetFullSessionArchiveList
		/// reads.
		/// </summary>
		internal override SessionClassArchive CreateArchive()
		{
			return new SessionSendClassArchive();
		}

		#endregion Internal Methods
	}
}
