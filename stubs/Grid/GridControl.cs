// Stand-in of the grid runtime library's GridControl: the design code's host-side grid. It keeps
// what the design code writes and reads; it leaves out theming, scrolling and data editing.
using Xceed.UI;

namespace Xceed.Grid
{
  public class GridControl : ThemedControl
  {
  }
}
