using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.Reporting.Operation;
using PelvoLin.ProcessModeler.Core.Reporting.Target;

namespace PelvoLin.ProcessModeler.Core.Reporting.Filter
{
	/// <summary>
	/// Makes the filter that fits a target and an operation: a list for booleans and attributes
	/// with allowed values compared for equality, a date/time picker for dates, otherwise a text
	/// entry.
	/// </summary>
	public class RPFilterFactory
	{
		private static RPFilterFactory instance;

		private RPFilterFactory()
		{
		}

		public static RPFilterFactory Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new RPFilterFactory();
				}
				return instance;
			}
		}

		public RPFilter MakeFilter(RPTarget target, RPOperation operation)
		{
			if (target == null || operation == null)
			{
				return null;
			}
			bool equality = operation.OperationKind == RPOperation.Kind.Equal || operation.OperationKind == RPOperation.Kind.NotEqual;
			if (target.ValueTypeName == RPTarget.TypeDateTime)
			{
				return new RPDateTimeFilter();
			}
			if (equality && (target.ValueTypeName == RPTarget.TypeBoolean || target.AllowedValues != null))
			{
				return new RPListFilter(ListItems(target));
			}
			return new RPEditFilter(target.ValueTypeName);
		}

		/// <summary>
		/// The items of a list filter for the target: true and false for booleans, else the
		/// target's allowed values.
		/// </summary>
		internal static ICollection ListItems(RPTarget target)
		{
			if (target != null && target.ValueTypeName == RPTarget.TypeBoolean)
			{
				return new object[] { true, false };
			}
			if (target != null && target.AllowedValues != null)
			{
				return target.AllowedValues;
			}
			return new ArrayList();
		}
	}
}
