using System.Windows.Forms;
namespace Xceed.Editors.Design
{
  internal class ColumnPropertyGrid : PropertyGrid
  {
  }
}
