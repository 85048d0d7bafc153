using System.Collections;
using PelvoLin.ProcessModeler.Core.Reporting.Target;

namespace PelvoLin.ProcessModeler.Core.Reporting.Operation
{
	/// <summary>
	/// The operations a filter condition on a target may use: all types compare for equality;
	/// texts also by containment and start; numbers and dates also by order.
	/// </summary>
	public class RPOperationRegistry
	{
		private static RPOperationRegistry instance;

		private RPOperationRegistry()
		{
		}

		public static RPOperationRegistry Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new RPOperationRegistry();
				}
				return instance;
			}
		}

		public ICollection GetAvailableOperations(RPTarget target)
		{
			ArrayList operations = new ArrayList();
			if (target == null)
			{
				return operations;
			}
			operations.Add(new RPOperation(RPOperation.Kind.Equal));
			operations.Add(new RPOperation(RPOperation.Kind.NotEqual));
			switch (target.ValueTypeName)
			{
				case RPTarget.TypeBoolean:
					break;
				case RPTarget.TypeInteger:
				case RPTarget.TypeFloat:
				case RPTarget.TypeDateTime:
					operations.Add(new RPOperation(RPOperation.Kind.Less));
					operations.Add(new RPOperation(RPOperation.Kind.LessOrEqual));
					operations.Add(new RPOperation(RPOperation.Kind.Greater));
					operations.Add(new RPOperation(RPOperation.Kind.GreaterOrEqual));
					break;
				default:
					if (target.AllowedValues == null)
					{
						operations.Add(new RPOperation(RPOperation.Kind.Contains));
						operations.Add(new RPOperation(RPOperation.Kind.NotContains));
						operations.Add(new RPOperation(RPOperation.Kind.StartsWith));
					}
					break;
			}
			return operations;
		}

		/// <summary>
		/// The operation of the given invariant name; null if there is none.
		/// </summary>
		public RPOperation GetOperation(string name)
		{
			foreach (RPOperation.Kind kind in System.Enum.GetValues(typeof(RPOperation.Kind)))
			{
				if (kind.ToString() == name)
				{
					return new RPOperation(kind);
				}
			}
			return null;
		}
	}
}
