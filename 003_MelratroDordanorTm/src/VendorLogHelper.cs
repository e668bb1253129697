using System;

namespace Melratro.Dordanor.Tm
{
	/*
	 * Stores helper methods for the VendorLogger.
	 */
	internal class VendorLogHelper
	{
		private VendorLogHelper()
		{
		}
		/*
		 * This creates the code for the vendor log from the current numeric code 
		 * passed as a string. Ie... 3 becomes 00003 if the full code length is 5.
		 * Parameters:
		 * fullCodeLength - length of non-fixed part of code. If this is 5 like for TCPC50, then the 
		 *                  number of leading zeros pad to 5 characters.
		 * currentCode - current code in string form.
		 * Returns:
		 * String containing the complete vendor log code.
		 */
		public static string CreateCode(int fullCodeLength, string currentCode)
		{
			// Left-pads with zeros to the given length: 5 and "3" give "00003". A longer code
			// throws rather than being cut. A null code throws.
			if (currentCode.Length > fullCodeLength)
			{
				throw new ArgumentException("The currentCode is an invalid length. It is already longer than the fullCodeLength.", "currentCode");
			}
			if (currentCode.Length == fullCodeLength)
			{
				return currentCode;
			}
			else
			{
				// The loop length is read again each pass, so it stops once the padded length is
				// reached.
				for(int i = currentCode.Length; i < fullCodeLength; i = currentCode.Length)
				{
					currentCode = "0" + currentCode;
				}//end for lessThanFive
				return currentCode;
			}
		}//end CreateCode
	}//end VendorLogHelper
}
