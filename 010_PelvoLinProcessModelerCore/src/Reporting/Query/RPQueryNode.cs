using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Reporting.Filter;
using PelvoLin.ProcessModeler.Core.Reporting.Operation;
using PelvoLin.ProcessModeler.Core.Reporting.Target;

namespace PelvoLin.ProcessModeler.Core.Reporting.Query
{
	/// <summary>
	/// A node of the filter of a report: a condition on a target, or two nodes joined by AND or OR.
	/// </summary>
	public abstract class RPQueryNode
	{
		/// <summary>
		/// Whether the element passes the filter.
		/// </summary>
		public abstract bool Eval(BPMNObject element);

		public abstract XmlElement ToXml(XmlDocument document);

		public virtual RPQueryNode Clone()
		{
			return FromXml(ToXml(new XmlDocument()));
		}

		/// <summary>
		/// Reads a node written by ToXml; null for a missing element or a condition whose target
		/// or operation is unknown.
		/// </summary>
		public static RPQueryNode FromXml(XmlElement element)
		{
			if (element == null)
			{
				return null;
			}
			switch (element.Name)
			{
				case "and":
				case "or":
					RPQueryNode left = null;
					RPQueryNode right = null;
					foreach (XmlNode child in element.ChildNodes)
					{
						if (child is XmlElement)
						{
							if (left == null && child.Name != "right" && ((XmlElement) child).GetAttribute("side") != "right")
							{
								left = FromXml((XmlElement) child);
							}
							else
							{
								right = FromXml((XmlElement) child);
							}
						}
					}
					if (element.Name == "and")
					{
						return new RPQueryOpAND(left, right);
					}
					return new RPQueryOpOR(left, right);
				case "condition":
					RPRootTarget target = RPRootTarget.MakeTarget(element.GetAttribute("target"));
					RPOperation operation = RPOperationRegistry.Instance.GetOperation(element.GetAttribute("operation"));
					if (target == null || operation == null)
					{
						return null;
					}
					RPFilter filter = RPFilter.FromXml(element["filter"], target.LeafTarget);
					return new RPQuery(target, operation, filter);
			}
			return null;
		}
	}

	/// <summary>
	/// A condition: the values of the target compared by the operation with the filter's value.
	/// An element the target does not apply to fails the condition.
	/// </summary>
	public class RPQuery : RPQueryNode
	{
		private RPRootTarget target;
		private RPOperation operation;
		private RPFilter filter;

		public RPQuery(RPRootTarget target, RPOperation operation, RPFilter filter)
		{
			this.target = target;
			this.operation = operation;
			this.filter = filter;
		}

		public RPRootTarget Target
		{
			get { return target; }
		}

		public RPOperation Operation
		{
			get { return operation; }
		}

		public RPFilter Filter
		{
			get { return filter; }
		}

		public override bool Eval(BPMNObject element)
		{
			if (element == null || filter == null || !filter.HasValue() || !target.AppliesTo(element))
			{
				return false;
			}
			return operation.Eval(target.GetValues(element), filter);
		}

		public override string ToString()
		{
			return target.GetFullQualifiedExportName() + " " + operation.ToString() + " " + filter.ToString();
		}

		public override XmlElement ToXml(XmlDocument document)
		{
			XmlElement element = document.CreateElement("condition");
			element.SetAttribute("target", target.GetFullQualifiedExportName());
			element.SetAttribute("operation", operation.Name);
			if (filter != null)
			{
				element.AppendChild(filter.ToXml(document));
			}
			return element;
		}
	}

	/// <summary>
	/// Two nodes joined by a logical operator. While a filter is being edited the left node may
	/// still be missing; a missing node is left out of the evaluation.
	/// </summary>
	public abstract class RPQueryOp : RPQueryNode
	{
		private RPQueryNode left;
		private RPQueryNode right;

		protected RPQueryOp(RPQueryNode left, RPQueryNode right)
		{
			this.left = left;
			this.right = right;
		}

		public RPQueryNode Left
		{
			get { return left; }
			set { left = value; }
		}

		public RPQueryNode Right
		{
			get { return right; }
			set { right = value; }
		}

		protected abstract string OperatorName { get; }

		public override XmlElement ToXml(XmlDocument document)
		{
			XmlElement element = document.CreateElement(OperatorName);
			if (left != null)
			{
				element.AppendChild(left.ToXml(document));
			}
			if (right != null)
			{
				XmlElement rightElement = right.ToXml(document);
				rightElement.SetAttribute("side", "right");
				element.AppendChild(rightElement);
			}
			return element;
		}
	}

	public class RPQueryOpAND : RPQueryOp
	{
		public RPQueryOpAND(RPQueryNode left, RPQueryNode right) : base(left, right)
		{
		}

		public override bool Eval(BPMNObject element)
		{
			return (Left == null || Left.Eval(element)) && (Right == null || Right.Eval(element));
		}

		protected override string OperatorName
		{
			get { return "and"; }
		}

		/// <summary>
		/// Shown in the list of conditions: the operator and the right condition.
		/// </summary>
		public override string ToString()
		{
			return "AND " + (Right == null ? string.Empty : Right.ToString());
		}
	}

	public class RPQueryOpOR : RPQueryOp
	{
		public RPQueryOpOR(RPQueryNode left, RPQueryNode right) : base(left, right)
		{
		}

		public override bool Eval(BPMNObject element)
		{
			if (Left == null || Right == null)
			{
				return (Left == null || Left.Eval(element)) && (Right == null || Right.Eval(element));
			}
			return Left.Eval(element) || Right.Eval(element);
		}

		protected override string OperatorName
		{
			get { return "or"; }
		}

		public override string ToString()
		{
			return "OR " + (Right == null ? string.Empty : Right.ToString());
		}
	}
}
