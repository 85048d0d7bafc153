/*
 * Vertical-scroll event contract carrying raw wParam and lParam values, plus an item-detail
 * callback signature.
 */
namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
	public interface IScrollEventHandler
	{
		event VScrollEventHandler VScroll;

		void OnVScroll(int wParam, int lParam);
	}

	public delegate void ShowItemDetailEventHandler(object item);

	public delegate void VScrollEventHandler(int wParam, int lParam);
}
