/*
 * Platform invoke declarations for gdi32.dll. They cover memory device contexts and bitmaps,
 * object selection, pattern brushes and block transfers. The file also holds the raster-operation
 * constants these transfer calls take and a managed layout of the Win32 LOGFONT structure. Handles
 * returned by the Create functions are raw IntPtr values that must be released with DeleteObject
 * or DeleteDC.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.Utils.Win32
{
    #region Gdi32

    internal class Gdi32
    {
        private Gdi32()
        {
        }

        #region Native Methods

        /// <summary>
        /// Copies a rectangle from the source device context to the destination, combining pixels
        /// according to dwRop, one of the ternary codes below such as SRCCOPY.
        /// </summary>
        [DllImport( "gdi32.dll" )]
        public static extern bool BitBlt( IntPtr hObject, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hObjectSource, int nXSrc, int nYSrc, uint dwRop );

        /// <summary>
        /// Binary raster-operation codes, the mix modes GDI applies between a pen and the
        /// destination. R2_LAST equals the highest code, R2_WHITE.
        /// </summary>
        public const uint R2_BLACK = 1;
        public const uint R2_NOTMERGEPEN = 2;
        public const uint R2_MASKNOTPEN = 3;
        public const uint R2_NOTCOPYPEN = 4;
        public const uint R2_MASKPENNOT = 5;
        public const uint R2_NOT = 6;
        public const uint R2_XORPEN = 7;
        public const uint R2_NOTMASKPEN = 8;
        public const uint R2_MASKPEN = 9;
        public const uint R2_NOTXORPEN = 10;
        public const uint R2_NOP = 11;
        public const uint R2_MERGENOTPEN = 12;
        public const uint R2_COPYPEN = 13;
        public const uint R2_MERGEPENNOT = 14;
        public const uint R2_MERGEPEN = 15;
        public const uint R2_WHITE = 16;
        public const uint R2_LAST = 16;
        /// <summary>
        /// Ternary raster-operation codes passed as dwRop to BitBlt and PatBlt. PatBlt has no
        /// source, so only codes that involve just the pattern and the destination apply to it.
        /// </summary>
        public const uint SRCCOPY = ( 0x00CC0020 /* dest = source */ );
        public const uint SRCPAINT = ( 0x00EE0086 /* dest = source OR dest */ );
        public const uint SRCAND = ( 0x008800C6 /* dest = source AND dest */ );
        public const uint SRCINVERT = ( 0x00660046 /* dest = source XOR dest   */ );
        public const uint SRCERASE = ( 0x00440328 /* dest = source AND (NOT dest ) */ );
        public const uint NOTSRCCOPY = ( 0x00330008 /* dest = (NOT source)  */ );
        public const uint NOTSRCERASE = ( 0x001100A6 /* dest = (NOT src) AND (NOT dest)  */ );
        public const uint MERGECOPY = ( 0x00C000CA /* dest = (source AND pattern ) */ );
        public const uint MERGEPAINT = ( 0x00BB0226 /* dest = (NOT source) OR dest  */ );
        public const uint PATCOPY = ( 0x00F00021 /* dest = pattern   */ );
        public const uint PATPAINT = ( 0x00FB0A09 /* dest = DPSnoo    */ );
        public const uint PATINVERT = ( 0x005A0049 /* dest = pattern XOR dest */ );
        public const uint DSTINVERT = ( 0x00550009 /* dest = (NOT dest)  */ );
        public const uint BLACKNESS = ( 0x00000042 /* dest = BLACK   */ );
        public const uint WHITENESS = ( 0xFF0062 /* dest = WHITE   */ );
        /// <summary>
        /// These two are flags combined with a raster code by bitwise OR, not raster codes of their
        /// own.
        /// </summary>
        public const uint NOMIRRORBITMAP = ( 0x80000000 /* Do not Mirror the bitmap in this call  */ );
        public const uint CAPTUREBLT = ( 0x40000000 /* Include layered windows   */ );

        [DllImport( "gdi32.dll", EntryPoint = "CreateCompatibleDC" )]
        public static extern IntPtr CreateCompatibleDC( IntPtr hDC );

        [DllImport( "gdi32.dll", EntryPoint = "CreateCompatibleBitmap" )]
        public static extern IntPtr CreateCompatibleBitmap( IntPtr hDC, int nWidth, int nHeight );

        [DllImport( "gdi32.dll", EntryPoint = "DeleteDC" )]
        public static extern bool DeleteDC( IntPtr hDC );

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report the cause after a failed call; the
        /// imports above this one do not set it.
        /// </summary>
        [DllImport( "gdi32.dll", EntryPoint = "CreateBitmap", SetLastError = true )]
        public static extern IntPtr CreateBitmap( int nWidth, int nHeight, uint cPlanes, uint cBitsPerPel, IntPtr lpvBits );

        /// <summary>
        /// Same native function. The short array is marshalled as a pointer to its data, which
        /// suits monochrome bitmaps whose rows are padded to 16-bit words.
        /// </summary>
        [DllImport( "gdi32.dll", EntryPoint = "CreateBitmap", SetLastError = true )]
        public static extern IntPtr CreateBitmap( int nWidth, int nHeight, uint cPlanes, uint cBitsPerPel, short[] lpvBits );

        [DllImport( "gdi32.dll", EntryPoint = "CreatePatternBrush", SetLastError = true )]
        public static extern IntPtr CreatePatternBrush( IntPtr hbmp );

        [DllImport( "gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true )]
        public static extern bool DeleteObject( IntPtr hObject );

        /// <summary>
        /// Returns the object that was selected before. Reselecting it restores the device context
        /// before the new object is deleted.
        /// </summary>
        [DllImport( "gdi32.dll", EntryPoint = "SelectObject", SetLastError = true )]
        public static extern IntPtr SelectObject( IntPtr hdc, IntPtr hgdiobj );

        [DllImport( "gdi32.dll", EntryPoint = "PatBlt", SetLastError = true )]
        public static extern bool PatBlt( IntPtr hdc, int nXLeft, int nYLeft, int nWidth, int nHeight, uint dwRop );

        /// <summary>
        /// Mirrors the native LOGFONT layout field by field, so field order and types must stay as
        /// they are. CharSet.Auto picks the ANSI or Unicode form of the face name when marshalling.
        /// SizeConst 32 matches the fixed face-name buffer, terminator included.
        /// </summary>
        [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Auto )]
        public struct LOGFONT
        {
            private int lfHeight;
            private int lfWidth;
            private int lfEscapement;
            private int lfOrientation;
            private int lfWeight;
            private byte lfItalic;
            private byte lfUnderline;
            private byte lfStrikeOut;
            private byte lfCharSet;
            private byte lfOutPrecision;
            private byte lfClipPrecision;
            private byte lfQuality;
            private byte lfPitchAndFamily;
            [MarshalAs( System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32 )]
            private string lfFaceName;
        }

        #endregion
    }

    #endregion
}
