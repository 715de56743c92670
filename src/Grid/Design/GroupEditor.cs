
namespace Xceed.Grid.Design
{
  internal class GroupEditor : Group
  {
  }
}
