using System.Windows.Forms;
namespace Xceed.Editors.Design
{
  internal class ColumnRemovalSelector : Form
  {
  }
}
