/*
 * Callback contract for refreshing a mapping node's image index, plus a decimal value-changed
 * signature.
 */
namespace PelvoLin.ProcessModeler.Addin.DiagramConversion
{
	public interface IMappingImageIndexUpdater
	{
		void UpdateMappingNodeImageIndex(MappingNode mappingNode);
	}

	public delegate void ValueChangedEventHandler(decimal value);
}
