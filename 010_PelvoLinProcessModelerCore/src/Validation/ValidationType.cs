using System;

namespace PelvoLin.ProcessModeler.Core.Validation
{
	/// <summary>
	/// The kinds of checks, as bit flags. Intra checks look at one element's own attributes, inter
	/// checks at an element and its neighbours, deep checks at a whole process or diagram. The
	/// validator registries key one validator per kind under Error, Warning and Syntax, which are
	/// the same three kinds.
	/// </summary>
	[Flags]
	public enum ValidationType
	{
		Attribute = 1,
		Element = 2,
		Diagram = 4,
		All = Attribute | Element | Diagram,

		Intra = Attribute,
		Inter = Element,
		Deep = Diagram,
		IntraValidation = Intra,
		InterValidation = Inter,

		Error = Intra,
		Warning = Inter,
		Syntax = Deep
	}
}
