using System;
using System.Globalization;
using System.Text;

namespace Melratro.Dordanor.Tm.Util
{
	/// <summary>
	/// The static class's extension helpers build fixed-width record
	/// fields and count characters.
	/// </summary>
	public static class SystemStringExtension
	{
		/// <summary>
		/// Returns the count of the specified character instance within the string.
		/// </summary>
		/// <param name="stringToCheck">A string.</param>
		/// <param name="character">An individual character, within the string.</param>
		/// <returns>Returns the count of the char instance within the string.</returns>
		public static int GetCharCount(this string stringToCheck, char character)
		{
			// Null is rejected here rather than counted as zero occurrences.
			if (stringToCheck == null)
			{
				throw new ArgumentNullException("stringToCheck", "The parameter cannot be null.");
			}	

			int charCount = 0;
			char[] stringCharArray = stringToCheck.ToCharArray();						// Convert string to individually accessable chars.

			foreach (char currentChar in stringCharArray)   // parse thru each individual element within the array
			{
				if (character == currentChar) // If the character is found
				{
					charCount++;																// Increment cout
				}
			} // foreach, next
			return charCount;					// Return result of char count.
		} // GetCharCount

		/// <summary>
		/// Retrieves the decimal(base 10) value for an ASCII character.
		/// </summary>
		/// <param name="currentChar">Character value, to retrieve in decimal format.	</param>
		/// <returns>Decimal value of the character, from the ASCII table.</returns>
		public static int GetOrdinalValue(char currentChar)
		{
			string currentCharToString = currentChar.ToString();									// Convert char to string format.
			byte[] byteArrayFromCurrentString = Encoding.ASCII.GetBytes(currentCharToString);	// Break it down to byte array.
			string hexString = BitConverter.ToString(byteArrayFromCurrentString);							// Convert byte array to hex string.
			// BitConverter joins bytes with dashes, so parsing works only because a single char
			// yields one ASCII byte; 'A' gives "41", which parses to 65. Characters outside ASCII
			// encode as '?', so they return 63.
			return int.Parse(hexString, NumberStyles.HexNumber);															// Convert hex string to int value, and return it.
		}

    /// <summary>
    /// Pads left with z max.
    /// </summary>
    /// <param name="lineSegment">The line segment.</param>
    /// <param name="maxSegmentLength">Length of the max segment.</param>
    /// <returns></returns>
		public static string PadLeftZeroMax(this string lineSegment, int maxSegmentLength)
		{
			if (lineSegment == null)
			{
				throw new ArgumentNullException("lineSegment", "The parameter cannot be null.");
			}	

			// An empty result means the text is shorter than the field and still needs padding.
			// Any other result is already the exact width and is returned as is.
			string resultString = GetNoPadSegment(lineSegment, maxSegmentLength);
			if (resultString.Length > 0)
			{
				return resultString;
			}
			else
			{
				// Create the left padded string with enough '0' to fill a segment with max length.
				int newSegmentLength = lineSegment.Length + (maxSegmentLength - lineSegment.Length);	// The size of the additional characters should be the remainder between the string lenth and the field size.
				char pad = '0';																																			// Pad with 0.
				// Zero padding goes on the left, so a numeric field keeps its value: "42" with
				// width 5 becomes "00042".
				return lineSegment.PadLeft(newSegmentLength, pad);																			// Create left padded string with zeros.
			}
		} // PadLeftZeroMax

		/// <summary>
		/// For pad left usage with maximum field length, then trunc as necesary.
		/// </summary>
		/// <param name="lineSegment"></param>
		/// <param name="maxSegmentLength"></param>
		/// <returns></returns>
		public static string PadLeftMax(string lineSegment, int maxSegmentLength)
		{
			if (lineSegment == null)
			{
				throw new ArgumentNullException("lineSegment", "The parameter cannot be null.");
			}	

			string resultString = GetNoPadSegment(lineSegment, maxSegmentLength);
			if (resultString.Length > 0)
			{
				return resultString;	// String length is as required, or longer than required, so don't do anything with it.
			}
			else
			{
				// Create the left padded string with enough ' ' to fill a segment with max length.
				// A left pad with specified length size will result in the same size string to be padded with max, then truncated.
				int newSegmentLength = lineSegment.Length + (maxSegmentLength - lineSegment.Length);	// The size of the additional characters should be the remainder between the string lenth and the field size.
				// Spaces go on the left, which right-aligns the text within the field.
				return lineSegment.PadLeft(newSegmentLength);
			}
		} // PadLeftMax

		/// <summary>
		/// For pad right usage with maximum field length, then trunc as necesary.
		/// </summary>
		/// <param name="lineSegment"></param>
		/// <param name="maxSegmentLength"></param>
		/// <returns></returns>
		public static string PadRightMax(this string lineSegment, int maxSegmentLength)
		{
			if (lineSegment == null)
			{
				throw new ArgumentNullException("lineSegment", "The parameter cannot be null.");
			}	

			string resultString = GetNoPadSegment(lineSegment, maxSegmentLength);
			if (resultString.Length > 0)
			{
				return resultString;	// String length is as required, or longer than required, so don't do anything with it.
			}
			else
			{
				// Create the right padded string with enough ' ' to fill a segment with max length.
				// A right pad with specified length size will result in the same size string to be padded with max, then truncated.
				int newSegmentLength = lineSegment.Length + (maxSegmentLength - lineSegment.Length);	// The size of the additional characters should be the remainder between the string lenth and the field size.
				// Spaces go on the right, which left-aligns the text, as in "AB" with width 5
				// giving "AB   ".
				return lineSegment.PadRight(newSegmentLength);																				// Create the right padded string.
			}
		} // PadRightMax

		/// <summary>
		/// Gets the no pad segment.
		/// </summary>
		/// <param name="lineSegment">The line segment.</param>
		/// <param name="maxSegmentLength">Length of the max segment.</param>
		/// <returns></returns>
		private static string GetNoPadSegment(string lineSegment, int maxSegmentLength)
		{
			// Text that is too long is cut from the right, keeping its leading characters:
			// "ABCDEFG" with width 4 gives "ABCD".
			if (lineSegment.Length > maxSegmentLength)
			{
				// Return truncated substring from left-most char up to max field size.
				return lineSegment.Substring(0, maxSegmentLength);
			}
			else if (lineSegment.Length == maxSegmentLength)
			{
				return lineSegment;
			}
			else
			{
				// The empty string tells callers that padding is still needed. An empty input with
				// a field width of zero matches the branch above, so it returns itself, which is
				// also empty, and then gets padded to width zero.
				return "";
			} // End if, else if, else
		} // GetNoPadSegment
	} // SystemStringExtension class
} // Melratro.Dordanor.Tm.Util namespace
