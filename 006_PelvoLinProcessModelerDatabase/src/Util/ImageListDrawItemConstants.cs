using System;

namespace PelvoLin.ProcessModeler.Database.Util
{
    /// <summary>
    /// Win32 constants for using the ImageList_DrawIndirect function
    /// Taken from Microsoft Platform SDK Commctrl.h
    /// 
    /// See lib file for methods to use these constants
    /// </summary> 
    [Flags]
    public enum ImageListDrawItemConstants
    {
        /// <summary>
        /// The values match the Win32 ILD_ flags and can be combined. ILD_OVERLAYMASK covers the
        /// bits 0x0F00 used for an overlay index.
        /// </summary>
        ILD_NORMAL = 0x00000000,
        ILD_TRANSPARENT = 0x00000001,
        ILD_BLEND25 = 0x00000002,
        ILD_SELECTED = 0x00000004,
        ILD_MASK = 0x00000010,
        ILD_IMAGE = 0x00000020,
        ILD_ROP = 0x00000040,
        ILD_OVERLAYMASK = 0x00000F00,
        ILD_PRESERVEALPHA = 0x00001000,
        ILD_SCALE = 0x00002000,
        ILD_DPISCALE = 0x00004000
    }
}
