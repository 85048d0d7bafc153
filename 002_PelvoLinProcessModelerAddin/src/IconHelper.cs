using System.Drawing;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin
{
	/// <summary>
	/// The icon of the add-in's windows: every form of the add-in shows it in its title bar.
	/// </summary>
	public class IconHelper
	{
		/// <summary>Help topics of the forms that name them here.</summary>
		public enum ProcessModelerHelpTopic
		{
			Reportdefinition = 23100
		}

		private static IconHelper instance;

		private readonly Icon icon = SystemIcons.Application;

		private IconHelper()
		{
		}

		public static IconHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new IconHelper();
				}
				return instance;
			}
		}

		/// <summary>The icon of the add-in's windows.</summary>
		public Icon GetIcon()
		{
			return icon;
		}

		/// <summary>Gives a form of the add-in the add-in's icon.</summary>
		public void HandleEditionSensitivity(Form form)
		{
			form.Icon = GetIcon();
		}
	}
}
