namespace PelvoLin.ProcessModeler.BPMNSpecification
{
	/// <summary>
	/// The text of an attribute of the BPMN description.
	/// </summary>
	public class SchemaString
	{
		private string value;

		public SchemaString(string newValue)
		{
			value = newValue;
		}

		public string Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override string ToString()
		{
			return value;
		}
	}
}
