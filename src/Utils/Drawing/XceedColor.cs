/*
 * Static color helpers that lighten or darken a color, blend two colors, and read indexed colors
 * from a packed byte table. Light and Dark convert to HLSColor, move the lightness toward 1 or
 * toward 0, and convert back, so their results are opaque. Merge blends the red, green and blue
 * channels arithmetically without going through HLS.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace Xceed.Utils.Drawing
{
    internal sealed class XceedColor
    {
        #region Private Constructors

        private XceedColor()
        {
        }

        #endregion

        #region Public Methods

        public static System.Drawing.Color Light( System.Drawing.Color color, double percent )
        {
            if( ( percent < 0 ) || ( percent > 1 ) )
            {
                throw new ArgumentOutOfRangeException( "percent", percent, "The percentage must be greater than or equal to zero and less than or equal to 1." );
            }

            HLSColor hlsColor = new HLSColor( color );
            // Moves the lightness the given fraction of the way to 1. For example, lightness 0.4
            // with percent 0.5 becomes 0.4 + 0.6 * 0.5 = 0.7, and percent 1 gives white.
            hlsColor.Lightness += ( 1 - hlsColor.Lightness ) * percent;
            return hlsColor.ToColor();
        }

        public static System.Drawing.Color Dark( System.Drawing.Color color, double percent )
        {
            if( ( percent < 0 ) || ( percent > 1 ) )
            {
                throw new ArgumentOutOfRangeException( "percent", percent, "The percentage must be greater than or equal to zero and less than or equal to 1." );
            }

            HLSColor hlsColor = new HLSColor( color );
            // Scales the lightness down by the fraction. For example, 0.4 with percent 0.5 becomes
            // 0.2, and percent 1 gives black.
            hlsColor.Lightness -= ( hlsColor.Lightness * percent );
            return hlsColor.ToColor();
        }

        /// <summary>
        /// Takes a weighted average of each RGB channel, with firstColorWeight for the first color
        /// and the remainder for the second; both alphas are dropped. Red 200 at weight 0.25
        /// blended with red 100 gives 50 + 75 = 125. Weights outside 0–1 can put a channel outside
        /// 0–255, which FromArgb rejects with ArgumentException.
        /// </summary>
        public static System.Drawing.Color Merge( System.Drawing.Color firstColor, double firstColorWeight, System.Drawing.Color secondColor )
        {
            return System.Drawing.Color.FromArgb(
                ( int )Math.Round( ( firstColor.R * firstColorWeight ) + ( secondColor.R * ( 1.0 - firstColorWeight ) ) ),
                ( int )Math.Round( ( firstColor.G * firstColorWeight ) + ( secondColor.G * ( 1.0 - firstColorWeight ) ) ),
                ( int )Math.Round( ( firstColor.B * firstColorWeight ) + ( secondColor.B * ( 1.0 - firstColorWeight ) ) ) );
        }

        /// <summary>
        /// Each entry takes four consecutive bytes, read as alpha, red, green and blue, so index i
        /// uses bytes 4i to 4i+3. Valid indexes run from 0 up to, but not including, the table
        /// length divided by four.
        /// </summary>
        internal static System.Drawing.Color GetColorPattern( int colorIndex )
        {
            if( ( colorIndex < 0 ) || ( colorIndex >= ( _styleColorPatterns.Length / 4 ) ) )
                throw new ArgumentOutOfRangeException( "colorIndex", colorIndex, "The color index must be between 0 and " + ( _styleColorPatterns.Length / 4 ).ToString( CultureInfo.InvariantCulture ) );

            return System.Drawing.Color.FromArgb(
                _styleColorPatterns[ ( colorIndex * 4 ) + 0 ],
                _styleColorPatterns[ ( colorIndex * 4 ) + 1 ],
                _styleColorPatterns[ ( colorIndex * 4 ) + 2 ],
                _styleColorPatterns[ ( colorIndex * 4 ) + 3 ] );
        }

        #endregion

        #region Private Static Fields

        /// <summary>
        /// Packed table read only by GetColorPattern, four bytes per entry.
        /// </summary>
        private static byte[] _styleColorPatterns = new byte[]{
             11,  55, 186, 143,  56,  44,  73,  91,  68,  12,  94, 107,  95,  10, 140, 203,  10, 93, 122,  88,  95,  61,  93,  91,  33,
             11, 134, 241,  52,  93, 123,  87,  86,  58,  44,  69,  28,  59, 186, 253,  50,  30, 125, 82,  45,  52,  89,  44,  47,  12,
            143, 251,  77,  44,  73,  47,  89,  55, 107,  44,  23,  10, 186, 200,   9,  93,  90, 80, 110,  61,  88, 123,   4,  79, 131,
            204,  50,  26, 122,  95, 110,  10, 107,  18,  95,  20, 137, 143,  54,  40,  15,  10, 92,  63,  71,  94,  36,  54, 133, 251,
             77, 101,  74,  20,  45, 125,  28,  28, 106,  79, 194, 143,   5,  24,  72, 104, 105, 79, 121,  93,  25,  59, 148, 204,  63,
             26,  15, 116,  83,  10,  18,  44
      };

        #endregion
    }
}
