// Stand-in of the theming base library: a plain control that keeps its UI style. Themes
// themselves (painted borders, visual styles) are left out.
using System.Windows.Forms;

namespace Xceed.UI
{
  public enum UIStyle
  {
    WindowsClassic,
    WindowsXP,
    System
  }

  public class ThemedControl : Control
  {
    private UIStyle m_uiStyle = UIStyle.System;

    public UIStyle UIStyle
    {
      get { return m_uiStyle; }
      set
      {
        m_uiStyle = value;
        this.Invalidate();
      }
    }
  }
}
