// Stand-in for Microsoft.Office.Core.Shape, the drawing shape of the Office documents. The add-in
// only names the type (a parameter type and an "is" test); no Visio object is one.
namespace Microsoft.Office.Core
{
	public interface Shape
	{
	}
}
