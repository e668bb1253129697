/*
 * Builds a table keyed by an enumeration's member names, each value starting at 0, and lets
 * callers read or overwrite any entry by name.
 */
using System;
using System.Collections;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// Dictionary keyed by the names of an enumeration, each initialised to 0.
	/// </summary>
	public class ExtendedEnum : System.Collections.DictionaryBase
	{
		public ExtendedEnum(Type currentEnum)
		{
			string[] enumNames = System.Enum.GetNames(currentEnum);
			for(int i=0;i<enumNames.Length;i++)
			{
				Add(enumNames[i],0);		
			}
		}
		public object this [string key]
		{
			get
			{
				// A name that is not in the table returns null rather than throwing.
				return this.Dictionary[key];
			}
			set
			{
				this.Dictionary[key] = value;
			}
		}
		public void Add(string key, object value)
		{
			if ( key == null )
			{
				throw new ArgumentNullException("key","The parameter cannot be null.");
			}
			this.Dictionary.Add(key,value); 
		}
	}
}
