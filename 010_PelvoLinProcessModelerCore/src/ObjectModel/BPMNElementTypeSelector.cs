using System;
using System.Collections;
using System.Globalization;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// A choice of element types (for numbering and documentation). Each type has a number from
	/// 1 to 15; a choice is kept as a bit mask with bit n-1 for type n.
	/// </summary>
	public class BPMNElementTypeSelector
	{
		public enum ElementTypeNumber
		{
			StartEvent = 1,
			IntermediateEvent = 2,
			EndEvent = 3,
			Task = 4,
			Subprocess = 5,
			SubprocessExpanded = 6,
			ExclusiveGateway = 7,
			Sequence = 8,
			Message = 9,
			TextAnnotation = 10,
			Association = 11,
			DataObject = 12,
			Group = 13,
			Pool = 14,
			Lane = 15
		}

		private const int TYPE_COUNT = 15;

		/// <summary>Other names of the types (as documentation filters write them), by number.</summary>
		private static readonly string[] alternativeNames =
		{
			null, "StartEvent", "IntermediateEvent", "EndEvent", "Task", "SubProcessCollapsed", "SubProcessExpanded",
			"Gateway", "SequenceFlow", "MessageFlow", "TextAnnotation", "Association", "DataObject", "Group", "Pool", "Lane"
		};

		private int selection;

		/// <summary>A choice of no type.</summary>
		public BPMNElementTypeSelector()
		{
		}

		/// <summary>The choice a bit mask (of WriteToInt) stands for.</summary>
		public BPMNElementTypeSelector(int selection)
		{
			this.selection = selection & ((1 << TYPE_COUNT) - 1);
		}

		/// <summary>The choice as a bit mask: bit n-1 for type number n.</summary>
		public int WriteToInt()
		{
			return selection;
		}

		private bool IsSelected(ElementTypeNumber type)
		{
			return (selection & (1 << ((int)type - 1))) != 0;
		}

		private void Select(ElementTypeNumber type, bool selected)
		{
			if (selected)
				selection |= 1 << ((int)type - 1);
			else
				selection &= ~(1 << ((int)type - 1));
		}

		/// <summary>Chooses the type of the number (1 to 15); refused (ArgumentOutOfRangeException) for another number.</summary>
		public void SelectByElementTypeNumber(int number)
		{
			if (number < 1 || number > TYPE_COUNT)
				throw new ArgumentOutOfRangeException("number", number, "Element type numbers go from 1 to " + TYPE_COUNT + ".");
			Select((ElementTypeNumber)number, true);
		}

		/// <summary>
		/// Chooses the type named (as ElementTypeNumber or as documentation filters name it, case
		/// ignored) or numbered by the text; refused (ArgumentException) for a text that is neither.
		/// </summary>
		public void SelectByElementTypeNameOrNumber(string nameOrNumber)
		{
			string text = nameOrNumber == null ? string.Empty : nameOrNumber.Trim();
			int number;
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
			{
				SelectByElementTypeNumber(number);
				return;
			}
			for (int i = 1; i <= TYPE_COUNT; i++)
			{
				if (string.Equals(((ElementTypeNumber)i).ToString(), text, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(alternativeNames[i], text, StringComparison.OrdinalIgnoreCase))
				{
					SelectByElementTypeNumber(i);
					return;
				}
			}
			throw new ArgumentException("'" + nameOrNumber + "' is no element type.");
		}

		/// <summary>The numbers of the chosen types, in ascending order.</summary>
		public ArrayList SelectedNumbers
		{
			get
			{
				ArrayList numbers = new ArrayList();
				for (int i = 1; i <= TYPE_COUNT; i++)
					if (IsSelected((ElementTypeNumber)i))
						numbers.Add(i);
				return numbers;
			}
		}

		/// <summary>Whether every type is chosen.</summary>
		public bool AllSelected
		{
			get { return selection == (1 << TYPE_COUNT) - 1; }
		}

		/// <summary>The number of the element's type; 0 for an element of none of the types.</summary>
		private static int GetElementTypeNumber(BPMNElement element)
		{
			if (element is BPMNStartEvent) return (int)ElementTypeNumber.StartEvent;
			if (element is BPMNIntermediateEvent) return (int)ElementTypeNumber.IntermediateEvent;
			if (element is BPMNEndEvent) return (int)ElementTypeNumber.EndEvent;
			if (element is BPMNTask) return (int)ElementTypeNumber.Task;
			if (element is BPMNSubProcess)
				return (int)(((BPMNSubProcess)element).IsCollapsed ? ElementTypeNumber.Subprocess : ElementTypeNumber.SubprocessExpanded);
			if (element is BPMNGateway) return (int)ElementTypeNumber.ExclusiveGateway;
			if (element is BPMNSequenceFlow) return (int)ElementTypeNumber.Sequence;
			if (element is BPMNMessageFlow) return (int)ElementTypeNumber.Message;
			if (element is BPMNTextAnnotation) return (int)ElementTypeNumber.TextAnnotation;
			if (element is BPMNAssociation) return (int)ElementTypeNumber.Association;
			if (element is BPMNDataObject) return (int)ElementTypeNumber.DataObject;
			if (element is BPMNGroup) return (int)ElementTypeNumber.Group;
			if (element is BPMNPool) return (int)ElementTypeNumber.Pool;
			if (element is BPMNLane) return (int)ElementTypeNumber.Lane;
			return 0;
		}

		/// <summary>Whether the element's type is chosen.</summary>
		public bool IsElementSelected(BPMNElement element)
		{
			int number = GetElementTypeNumber(element);
			return number > 0 && IsSelected((ElementTypeNumber)number);
		}

		public bool StartEvent
		{
			get { return IsSelected(ElementTypeNumber.StartEvent); }
			set { Select(ElementTypeNumber.StartEvent, value); }
		}

		public bool IntermediateEvent
		{
			get { return IsSelected(ElementTypeNumber.IntermediateEvent); }
			set { Select(ElementTypeNumber.IntermediateEvent, value); }
		}

		public bool EndEvent
		{
			get { return IsSelected(ElementTypeNumber.EndEvent); }
			set { Select(ElementTypeNumber.EndEvent, value); }
		}

		public bool Task
		{
			get { return IsSelected(ElementTypeNumber.Task); }
			set { Select(ElementTypeNumber.Task, value); }
		}

		public bool SubProcessCollapsed
		{
			get { return IsSelected(ElementTypeNumber.Subprocess); }
			set { Select(ElementTypeNumber.Subprocess, value); }
		}

		public bool SubProcessExpanded
		{
			get { return IsSelected(ElementTypeNumber.SubprocessExpanded); }
			set { Select(ElementTypeNumber.SubprocessExpanded, value); }
		}

		public bool Gateway
		{
			get { return IsSelected(ElementTypeNumber.ExclusiveGateway); }
			set { Select(ElementTypeNumber.ExclusiveGateway, value); }
		}

		public bool SequenceFlow
		{
			get { return IsSelected(ElementTypeNumber.Sequence); }
			set { Select(ElementTypeNumber.Sequence, value); }
		}

		public bool MessageFlow
		{
			get { return IsSelected(ElementTypeNumber.Message); }
			set { Select(ElementTypeNumber.Message, value); }
		}

		public bool TextAnnotation
		{
			get { return IsSelected(ElementTypeNumber.TextAnnotation); }
			set { Select(ElementTypeNumber.TextAnnotation, value); }
		}

		public bool Association
		{
			get { return IsSelected(ElementTypeNumber.Association); }
			set { Select(ElementTypeNumber.Association, value); }
		}

		public bool DataObject
		{
			get { return IsSelected(ElementTypeNumber.DataObject); }
			set { Select(ElementTypeNumber.DataObject, value); }
		}

		public bool Group
		{
			get { return IsSelected(ElementTypeNumber.Group); }
			set { Select(ElementTypeNumber.Group, value); }
		}

		public bool Pool
		{
			get { return IsSelected(ElementTypeNumber.Pool); }
			set { Select(ElementTypeNumber.Pool, value); }
		}

		public bool Lane
		{
			get { return IsSelected(ElementTypeNumber.Lane); }
			set { Select(ElementTypeNumber.Lane, value); }
		}
	}
}
