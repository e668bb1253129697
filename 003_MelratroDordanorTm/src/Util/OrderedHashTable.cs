/*
 * Stores values under lowercased string keys in the hashtable that DictionaryBase supplies, and
 * keeps a second list of those keys in the order they first arrived. Add, Remove, the indexer's
 * setter and Clear keep both stores in step, so GetItemsInAddOrder can walk the list and look up
 * each value. Keys, Values and CopyTo read the hashtable directly, so they follow hash order
 * rather than add order.
 */
using System;
using System.Collections;

namespace Melratro.Dordanor.Tm.Util
{
	/// <summary>
	/// Hashtable with case-insensitive string keys that remembers the order in which items were added.
	/// </summary>
	public class OrderedHashtable : DictionaryBase
	{
		#region Private Data Members

		/// <summary>
		/// Holds the lowercased keys in add order. Add, the indexer's setter, Remove and Clear
		/// maintain it.
		/// </summary>
		private ArrayList m_InternalList;

		#endregion Private Data Members
  

		#region Constructors

		public OrderedHashtable()
		{
			m_InternalList = new ArrayList();
		}

		#endregion Constructors

		#region Public Properties
		
		public object this[string key] 
		{    
			get
			{   
				// Lowercasing makes lookups case-insensitive. A missing key yields null, and a
				// null key throws from ToLower.
				return this.Dictionary[key.ToLower()];
			}
    
			set
			{ 
				string sKey = key.ToLower();
				// This is checked before the write, because afterwards the key always exists. Only
				// a first assignment appends to the list, so setting "A" and then "a" leaves one
				// entry.
				bool newKey = !this.Dictionary.Contains(sKey);
				this.Dictionary[sKey] = value;    
				if (newKey)
				{
					m_InternalList.Add(sKey);
				}
			}
		}  

		public ICollection Keys
		{  
			get
			{
				return Dictionary.Keys;
			}
		}
        
		public ICollection Values
		{
			get
			{
				return Dictionary.Values;
			}
		}
		#endregion Public Properties


		#region Public Methods

		public void Add(string key, object value) 
		{
			if (key == null)
			{
				throw new ArgumentNullException("key", "The parameter cannot be null.");
			}
			string sKey = key.ToLower();
 
			// A duplicate key, after lowercasing, makes the hashtable throw here before the list
			// append, so the list never holds a key twice.
			Dictionary.Add(sKey, value);
			m_InternalList.Add(sKey);
		}

		public bool Contains(string key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key", "The parameter cannot be null.");
			}
			string sKey = key.ToLower();

			return Dictionary.Contains(sKey);    
		}
  
		public bool ContainsKey(string key) 
		{
			// The Dictionary uses .Contains, 
			// so we use .Contains for compatibility with them.
			return this.Contains(key);
		}
      
		public void Remove(string key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key", "The parameter cannot be null.");
			}

			string sKey = key.ToLower();

			Dictionary.Remove(sKey);
			// ArrayList.Remove drops the first match and ignores an absent key, so removing an
			// unknown key leaves both stores unchanged.
			m_InternalList.Remove(sKey);
		}   
		  
		public void CopyTo(string[] array, int startIndex)
		{
			// Keys are copied in hash order, already lowercased.
			Dictionary.Keys.CopyTo(array, startIndex);
		}

		public ArrayList GetItemsInAddOrder()
		{
			ArrayList values = new ArrayList();
			foreach(string key in m_InternalList)
			{
				// Adding "B", "a" and then "c" yields the values for b, a and c in that order.
				values.Add(Dictionary[key]);
			}
			return values;
		}

		#endregion Public Methods

	
		#region Protected Methods

		protected override void OnInsert(Object key, Object value) 
		{
			if (key.GetType() != typeof(System.String))
			{
				throw new ArgumentException("key must be of type String.","key");
			}
		}

		protected override void OnRemove(Object key, Object value) 
		{
			if (key.GetType() != typeof(System.String))
			{
				throw new ArgumentException("key must be of type String.","key");
			}
		}

		protected override void OnSet(Object key, Object oldValue, Object newValue) 
		{
			if (key.GetType() != typeof(System.String))
			{
				throw new ArgumentException("key must be of type String.","key");
			}
		}

		protected override void OnValidate(Object key, Object value) 
		{
			if (key.GetType() != typeof(System.String))
			{
				throw new ArgumentException("key must be of type String.","key");
			}
		}

		protected override void OnClearComplete()
		{
			// This runs after DictionaryBase.Clear empties the hashtable, so the add-order list is
			// emptied along with it.
			m_InternalList.Clear();
		}

		#endregion Protected Methods

	}
}
