namespace Xceed.Grid.Design
{
  /// <summary>
  /// Base designer of the grid's cells.
  /// </summary>
  internal class CellDesigner : GridElementDesigner
  {
  }
}
