
namespace Xceed.Grid.Design
{
  internal class ColumnManagerRowEditor : ColumnManagerRow
  {
  }
}
