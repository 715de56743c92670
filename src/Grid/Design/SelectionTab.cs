using Xceed.Utils.Windows;
namespace Xceed.Grid.Design
{
  internal class SelectionTab : FloatingWindow
  {
  }
}
