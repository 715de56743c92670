// Stand-in of the grid runtime library's GridControl: the design code's host-side grid.
using Xceed.UI;

namespace Xceed.Grid
{
  public class GridControl : ThemedControl
  {
  }
}
