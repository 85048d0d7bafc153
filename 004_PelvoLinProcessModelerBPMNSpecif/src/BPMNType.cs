namespace PelvoLin.ProcessModeler.BPMNSpecification
{
    
	/// <summary>
	/// Byte-backed kinds of notation type; zero is not a named member.
	/// </summary>
	public enum BPMNType : byte
	{
		BasicType = 1,
		SupportingType = 2,
		ElementType = 3,

		/// <summary>
		/// Other names of the kinds, as the attribute explorer and the shape updater use them: a
		/// plain value (String, Integer, Boolean, Date, ...) and an element of the diagram.
		/// </summary>
		Basic = BasicType,
		BaseType = BasicType,
		STRING = BasicType,
		BPMNClass = ElementType,
		BPMNObject = ElementType,
  }
}
