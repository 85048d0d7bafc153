/*
 * Defines three small data holders. SortCriteria keeps a sort key and a direction, and its
 * Ascending and Descending properties read and write one shared flag. PatternKeyError and
 * PatternValueError record a found value and its replacement, and count any non-empty replacement
 * as an automatic fix.
 */
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Common;

namespace PelvoLin.ProcessModeler.Addin.Documentation.Patterns
{
	/// <summary>
	/// Holds the sort direction and the sort key.
	/// </summary>
	public class SortCriteria
	{
		// Class Field Declaration
		string sort;
		/// <summary>
		/// Defaults to ascending; the parameterless constructor leaves sort null.
		/// </summary>
		bool ascending=true;

		// Constructors
		public SortCriteria()
		{
		}
		
		public SortCriteria(bool ascending, string sort)
		{
			this.ascending = ascending;
			this.sort = sort;
		}
		
		#region Properties
		public bool Ascending
		{
			get
			{
				return ascending;
			}
			set
			{
				ascending = value;
			}
		}
		
		public bool Descending
		{
			get
			{
				return !ascending;
			}
			set
			{
				// Setting Descending to true clears ascending, so the two properties always stay
				// opposite.
				ascending = !value;
			}
		}
		
		public string Sort
		{
			get
			{
				return sort;
			}
			set
			{
				sort = value;
			}
		}
		#endregion Properties
	}
	
	
	/// <summary>
	/// Used to report an error associated with the name of a key.
	/// </summary>
	public class PatternKeyError
	{
		string foundVal = string.Empty;
		string fixedVal = string.Empty;
		
		public PatternKeyError (string oldVal, string newVal)
		{
			foundVal = oldVal;
			fixedVal = newVal;
		}
		
		public bool AutoFixed
		{
			// Only an exactly empty replacement means no fix, so passing null for newVal still
			// makes AutoFixed true.
			get { return fixedVal != string.Empty; }
		}
		
		public string FoundVal
		{
			get { return foundVal; }
		}
		public string FixedVal
		{
			get { return fixedVal; }
			
		}
	}
	
	/// <summary>
	/// Used to report errors in an existing value.
	/// </summary>
	public class PatternValueError
	{
		string foundVal = string.Empty;
		string fixedVal = string.Empty;
		string keyValFound = string.Empty;
		string keyValFixed = string.Empty;
		string keyType = string.Empty;
		
		
		/// <summary>
		/// Besides the value pair, this also records a key type and a found and fixed key value.
		/// </summary>
		public PatternValueError (string keyType, string keyValFound, string keyValFixed, string oldVal, string newVal)
		{
			this.keyType = keyType;
			this.keyValFound = keyValFound;
			this.keyValFixed = keyValFixed;
			foundVal = oldVal;
			fixedVal = newVal;
		}
		
		public bool AutoFixed
		{
			// Only the value pair decides this; a key value that changed on its own does not count
			// as a fix.
			get { return fixedVal != string.Empty; }
		}
		public string KeyValFound
		{
			get { return keyValFound; }
		}
		public string KeyType
		{
			get { return keyType; }
		}
		
		public string KeyValFixed
		{
			get { return keyValFixed; }
		}
		public string FoundVal
		{
			get { return foundVal; }
		}
		public string FixedVal
		{
			get { return fixedVal; }
			
		}
	}	
}
