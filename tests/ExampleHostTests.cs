using System.Linq;
using System.Windows.Forms;
using Example;
using Xceed.Grid;
using Xunit;

namespace Tests
{
  public class ExampleHostTests
  {
    [Fact]
    public void VerbChosenFromTheMenuAddsAColumnThatThePropertyGridShows()
    {
      using( DesignHost host = HostTests.Open() )
      {
        Form window = ( ( Control )host.Surface.View ).FindForm();
        GridControl grid = HostTests.AddGrid( host );
        ToolStripMenuItem verbs = ( ToolStripMenuItem )window.Controls.OfType<MenuStrip>().Single().Items[ 0 ];

        verbs.ShowDropDown();
        verbs.DropDownItems.Cast<ToolStripItem>().Single( i => i.Text == "Add column (unbound)" ).PerformClick();
        HostTests.Settle();

        Column column = grid.Columns.Cast<Column>().Single();
        Assert.Equal( new object[] { column }, window.Controls.OfType<PropertyGrid>().Single().SelectedObjects );
      }
    }
  }
}
