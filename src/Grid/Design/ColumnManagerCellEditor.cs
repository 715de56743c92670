
namespace Xceed.Grid.Design
{
  internal class ColumnManagerCellEditor : ColumnManagerCell
  {
  }
}
