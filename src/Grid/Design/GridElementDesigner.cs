using System.ComponentModel.Design;
namespace Xceed.Grid.Design
{
  internal class GridElementDesigner : ComponentDesigner
  {
  }
}
