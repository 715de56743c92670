using System.ComponentModel.Design;

namespace Xceed.Grid.Design
{
  /// <summary>
  /// Base designer of the grid's elements (columns, rows, groups, detail grids); the grid's own
  /// designer and its in-place editor do their design work.
  /// </summary>
  internal class GridElementDesigner : ComponentDesigner
  {
  }
}
