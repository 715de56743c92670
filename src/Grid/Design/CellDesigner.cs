
namespace Xceed.Grid.Design
{
  internal class CellDesigner : GridElementDesigner
  {
  }
}
