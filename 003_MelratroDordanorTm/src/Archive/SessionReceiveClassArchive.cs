namespace Melratro.Dordanor.Tm.Archive
{
	/// <summary>
	/// One row of the [SessionReceiveClass] table: a receive class a session queued. A row is known
	/// by its session and class code; saving the same class again keeps one row. The columns,
	/// statements and ISessionArchive methods are those of SessionClassArchive.
	/// </summary>
	public class SessionReceiveClassArchive : SessionClassArchive
	{
		#region Constructor(s)

		/// <summary>
		/// Creates an empty archive: blank texts and an unset (DateTime.MinValue) session.
		/// </summary>
		public SessionReceiveClassArchive()
			: base("SessionReceiveClass")
		{
		}

		#endregion Constructor(s)

		#region Internal Methods

		/// <summary>
		/// Creates an empty SessionReceiveClassArchive, for a row that GetFullSessionArchiveList
		/// reads.
		/// </summary>
		internal override SessionClassArchive CreateArchive()
		{
			return new SessionReceiveClassArchive();
		}

		#endregion Internal Methods
	}
}
