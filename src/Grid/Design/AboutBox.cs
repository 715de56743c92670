using System.Windows.Forms;
namespace Xceed.Grid.Design
{
  internal class AboutBox : Form
  {
  }
}
