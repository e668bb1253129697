using System;

namespace Melratro.Dordanor.Tm.Util
{
	/// <summary>
	/// Summary description for TMExceptionManager.
	/// </summary>
	public sealed class TMExceptionManager
	{
		private TMExceptionManager()
		{
		}

		/// <summary>
		/// This is a class level object for publishing internal and external exceptions.
		/// </summary>
		/// <param name="publishException"></param>
		public static void Publish(Exception publishException)
		{
			// Obtain a list of configured exception publisher plugins.
			IExceptionPublisher[] publishers = GetPublishers();

			// Foreach exception publisher available...
			foreach (IExceptionPublisher currentPublisher in publishers)
			{
				// Publishers run in array order. If one throws, the exception propagates and the
				// publishers after it are skipped.
				currentPublisher.Publish(publishException); // Call the current external exception publisher.
			} // Next
		} // Publish

		/// <summary>
		/// This is a class level object for obtaining a list of configured possible 
		/// exception publishers.
		/// </summary>
		/// <returns></returns>
		private static IExceptionPublisher[] GetPublishers()
		{
			IExceptionPublisher[] availablePublishers;

			try
			{
				// Create an array of available exception publishers.
				availablePublishers = new IExceptionPublisher[1];																					// Currently it has one object.  This way other publishers may be added, if needed.
				// The database publisher is the only entry, so every published exception goes to
				// the database log.
				availablePublishers[0] = new DatabaseExceptionPublisher();																// Initialize the first obj. as a Database Pub...
			} // try
			catch (Exception)
			{
				// A bare throw rethrows and keeps the original stack trace, so a failure while
				// constructing a publisher reaches the caller unchanged.
				throw; 
			} // catch

			// Return an array of available exception publishers.
			return availablePublishers;
		} // GetPublishers
	} // TMExceptionManager
} // Melratro.Dordanor.Tm.Util namespace
