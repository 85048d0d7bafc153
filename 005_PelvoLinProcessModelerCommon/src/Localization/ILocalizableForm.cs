/*
 * Exposes a resource base name and a component container, the inputs FormResourceManager's
 * constructor takes.
 */
using System.ComponentModel;

namespace PelvoLin.ProcessModeler.Common.Localization
{
	public interface ILocalizableForm
	{
		#region Properties
		string ResourceManagerBaseName
		{
			get;
		}

		IContainer Components
		{
			get;
		}
		#endregion
	}
}
