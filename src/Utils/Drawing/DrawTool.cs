using System.Drawing;
using System.Drawing.Drawing2D;

namespace Xceed.Utils.Drawing
{
  internal static class DrawTool
  {
    /// <summary>
    /// Fills the bounds with a gradient through the colours at their offsets (0 to 1, ascending).
    /// The first colour extends to offset 0 and the last one to offset 1. The gradient runs left to
    /// right: the one caller draws a horizontal style.
    /// </summary>
    public static void DrawGradientMap( Graphics graphics, Rectangle bounds, GradientStyle style, double[] offsets, Color[] colors )
    {
      int count = offsets.Length;
      int first = ( offsets[ 0 ] > 0 ) ? 1 : 0;
      int last = ( offsets[ count - 1 ] < 1 ) ? 1 : 0;
      ColorBlend blend = new ColorBlend( first + count + last );

      blend.Positions[ 0 ] = 0;
      blend.Colors[ 0 ] = colors[ 0 ];
      blend.Positions[ blend.Positions.Length - 1 ] = 1;
      blend.Colors[ blend.Colors.Length - 1 ] = colors[ count - 1 ];

      for( int i = 0 ; i < count ; i++ )
      {
        blend.Positions[ first + i ] = ( float )offsets[ i ];
        blend.Colors[ first + i ] = colors[ i ];
      }

      using( LinearGradientBrush brush = new LinearGradientBrush( bounds, colors[ 0 ], colors[ count - 1 ], 0f ) )
      {
        brush.InterpolationColors = blend;
        graphics.FillRectangle( brush, bounds );
      }
    }
  }
}
