using System;

namespace Melratro.Dordanor.Tm.Util
{
	/// <summary>Interface to be applied to publishers of exceptions.</summary>
	public interface IExceptionPublisher
	{
		/// <summary>
		/// Publishers receive the exception itself, so each decides how to record it.
		/// </summary>
		void Publish(Exception publishException );
	}
}
