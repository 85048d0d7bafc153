/*
 * Three icon sizes, numbered 0, 1 and 2 in declaration order.
 */
namespace PelvoLin.ProcessModeler.Database.Util
{
    public enum SysImageListSize
    {
        largeIcons,
        smallIcons,
        extraLargeIcons,
    }
}
