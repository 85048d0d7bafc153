/*
 * Defines the shared base for risk and control records. The setters cap Id at 255 characters and
 * ignore DateTime.MaxValue for the lock time. A subclass supplies the backing value list. Values
 * asks DBAccess to initialize that list before returning it. GetValueDataByAttributeName scans the
 * same list by attribute name inside a global operation, opening one only if none is already
 * running. Equality and hashing both depend on the runtime type and Id.
 */
using System;
using System.Collections;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
	/// <summary>
	/// Summary description for RiskControlData.
	/// </summary>
	public abstract class RiskControlData
	{
		/// <summary>
		/// Upper bound applied by the Id setter; longer input is cut rather than rejected.
		/// </summary>
		protected const int MaxValueLength = 255;

		/// <summary>
		/// Subclass constructors assign the protected type field; TRisk sets Risk.
		/// </summary>
		public enum Type
		{
			Risk,
			Control
		}

		private int riskControlId;
		private string id;
		private DateTime? lockedOn = null;
		private string lockedBy;
		protected Type type;

		protected RiskControlData()
		{
		}

		/// <summary>
		/// Backing list owned by the subclass; GetValueDataByAttributeName reads it directly rather
		/// than through Values.
		/// </summary>
		protected abstract System.Collections.IList LazyValueList { get; set; }

		public abstract void AddValue(RiskControlValueData value);

		#region properties

		public virtual RiskControlData.Type RiskControlType
		{
			get { return type; }
		}

		public virtual string Id
		{
			get { return id; }
			set
			{
				// A 300-character value is stored as its first 255 characters; null and short
				// values are stored unchanged.
				id = value != null && value.Length > MaxValueLength ?
					value.Substring( 0, MaxValueLength ) : value;
			}
		}

		public virtual int RiskControlId
		{
			get { return riskControlId; }
			set { riskControlId = value; }
		}

		public virtual DateTime? LockedOn
		{
			get { return lockedOn; }
			set
			{
				// Assigning DateTime.MaxValue leaves the previous lock time in place; null is
				// stored and clears it.
				if (value != DateTime.MaxValue)
				{
					lockedOn = value;
				}
			}
		}

		public virtual string LockedBy
		{
			get { return lockedBy; }
			set { lockedBy = value; }
		}

		#region lazy load relations
		public IList Values
		{
			get { DBAccess.Instance.Initialize(this, LazyValueList); return LazyValueList; }
		}
		#endregion lazy load relations
		#endregion properties

		#region public methods
		public virtual RiskControlValueData GetValueDataByAttributeName(string attributeName, bool ignorCase)
		{
			// Records whether this call opened the global operation, so the finally block closes
			// only an operation it started itself.
			bool globalTransactionStarted = false;
			if (!DBAccess.Instance.GlobalOperationIsRunning)
			{
				globalTransactionStarted = true;
				DBAccess.Instance.BeginGlobalOperation();
			}
			// A match returns from inside the loop; the finally block closes a global operation
			// started here on every path.
			try
			{
			foreach (RiskControlValueData value in LazyValueList)
			{
				// Returns the first match in list order; with ignorCase both sides are lowered,
				// and a null attributeName then throws NullReferenceException.
				if (ignorCase)
				{
					if (value.RiskControlAttributeData.Name.ToLower() == attributeName.ToLower())
					{
						return value;
					}
				}
				else
				{
					if (value.RiskControlAttributeData.Name == attributeName)
					{
						return value;
					}
				}

			}
			// Reached when nothing matches, including when the list is empty.
			return null;
			}
			finally
			{
				if (globalTransactionStarted)
				{
					DBAccess.Instance.CloseGlobalOperation();
				}
			}
		}
		#endregion public methods

		#region object methods

		public override bool Equals( object obj )
		{
			// Objects of different runtime types are never equal even with the same Id; two
			// objects of the same type whose Id is null are equal.
			return obj is RiskControlData && obj.GetType().Equals( GetType() )
				&& ((RiskControlData) obj).Id == Id;
		}
	
		public override int GetHashCode()
		{
			// Concatenates the type's name with Id (a null Id adds nothing), so objects that
			// Equals treats as equal get the same hash.
			return string.Concat( GetType(), Id ).GetHashCode();
		}
		#endregion object methods
	}
}
