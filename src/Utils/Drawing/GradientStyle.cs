/*
 * Four gradient directions: horizontal, vertical, and the two diagonals.
 */
namespace Xceed.Utils.Drawing
{
  internal enum GradientStyle
  {
    Horizontal,
    Vertical,
    DiagonalUp,
    DiagonalDown
  }
}
