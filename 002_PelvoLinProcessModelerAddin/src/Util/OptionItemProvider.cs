/*
 * Holds the root OptionItemNodes and answers id-based queries by searching the roots in order.
 * Unknown ids are tolerated: IsOptionChecked reports false for them, and CheckOption does nothing.
 * GetOptionCheckStates builds a new id-to-bool table, and SetOptionCheckStates applies such a
 * table back, so the two form a round trip.
 */
using System.Collections;

namespace PelvoLin.ProcessModeler.Addin.Util
{
	/// <summary>
	/// OptionItemProvider.
	/// </summary>
	public class OptionItemProvider : ArrayList
	{
		public OptionItemProvider(): base()
		{
		}

		public bool IsOptionChecked(int optionId)
		{
			OptionItemNode option = GetOption(optionId);
			return (option != null && option.Checked);
		}

		public void CheckOption(int optionId, bool check)
		{
			OptionItemNode option = GetOption(optionId);
			if (option != null)
			{
				option.Checked = check;
			}
		}

		protected OptionItemNode GetOption(int optionId)
		{
			foreach (OptionItemNode rootNode in this)
			{
				OptionItemNode option = rootNode.GetOption(optionId);
				if (option != null)
				{
					return option;
				}
			}
			return null;
		}

		public Hashtable GetOptionCheckStates()
		{
			Hashtable optionCheckStates = new Hashtable();
			foreach(OptionItemNode node in this)
			{
				node.GetOptionCheckStates(ref optionCheckStates);
			}
			return optionCheckStates;
		}

		public void SetOptionCheckStates(Hashtable optionCheckStates)
		{
			foreach(OptionItemNode node in this)
			{
				node.SetOptionCheckStates(optionCheckStates);
			}
		}
	}
}
