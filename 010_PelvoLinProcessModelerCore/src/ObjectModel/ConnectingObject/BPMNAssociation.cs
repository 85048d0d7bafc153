using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject
{
	/// <summary>An association between an artifact and an element, with a direction (None, One, Both).</summary>
	public class BPMNAssociation : BPMNConnectingObject
	{
		public const string DIRECTION_NONE = "None";
		public const string DIRECTION_ONE = "One";
		public const string DIRECTION_BOTH = "Both";

		public BPMNAssociation() : base("Association")
		{
		}

		public string GetDirection()
		{
			string direction = GetAttributeText("Direction");
			return direction.Length == 0 ? DIRECTION_NONE : direction;
		}
	}
}
