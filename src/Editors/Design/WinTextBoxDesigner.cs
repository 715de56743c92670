using System.Windows.Forms.Design;
namespace Xceed.Editors.Design
{
  internal class WinTextBoxDesigner : ControlDesigner
  {
  }
}
