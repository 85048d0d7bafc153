using System;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// The kind (AttributeNode.ANType) of a value that is edited as a number with its format,
	/// decimal places, KPI settings and formula.
	/// </summary>
	public sealed class Number
	{
		private Number()
		{
		}
	}
}
