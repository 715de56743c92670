// Stand-in of the theming base library: a plain control that keeps its UI style. Themes
// themselves (painted borders, visual styles) are left out.
using System.Windows.Forms;

namespace Xceed.UI
{
  public class ThemedControl : Control
  {
  }
}
