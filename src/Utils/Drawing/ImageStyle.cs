/*
 * The ways an image fills its area: stretched, tiled, or aligned.
 */
namespace Xceed.Utils.Drawing
{
  internal enum ImageStyle
  {
    Stretch,
    Tile,
    Align
  }
}
