/*
 * Drives the example host's window as a user would. A click is a pointer move followed by
 * button-down and button-up messages sent straight to a control's window target, and a verb is
 * chosen from the host's menu strip. Each test opens a host, adds a grid, lets the message loop
 * settle, then checks what the host's selection service or property grid reports.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Example;
using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Design;
using Xunit;

namespace Tests
{
  public class ExampleHostTests
  {
    // A click as the window system delivers it: the pointer over the point, then the left
    // button's messages to the control's window target.
    private static void Click( Control control, Point point )
    {
      Cursor.Position = control.PointToScreen( point );
      // Settling between the pointer move and the button messages lets any work queued by the move
      // finish before the press.
      HostTests.Settle();
      // Packs the client point with Y in the high 16 bits and X in the low 16 bits; (5, 5) becomes
      // 0x00050005.
      IntPtr at = ( IntPtr )( ( point.Y << 16 ) | point.X );
      Message down = Message.Create( control.Handle, 0x201, ( IntPtr )1, at ), up = Message.Create( control.Handle, 0x202, IntPtr.Zero, at );
      // Going through WindowTarget handles each message synchronously, so the selection has
      // changed before the next assertion runs.
      control.WindowTarget.OnMessage( ref down );
      control.WindowTarget.OnMessage( ref up );
    }

    [Fact]
    public void AClickSelectsTheComboBoxByItsTextAreaItsDropDownButtonAndLeavesTheGridItsGroupByRow()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );
        WinComboBox combo = ( WinComboBox )host.Add( typeof( WinComboBox ) );
        // The editor's own grid is the one shown and clicked; selection is expected to resolve to
        // the persisted grid's matching row.
        GridControl ide = ( ( GridControlEditor )AllEditors.Editors[ grid ] ).IDEGridControl;
        HostTests.Settle();

        Rectangle groupByRow = ( ( VisualGridElement )ide.FixedHeaderRows[ 0 ] ).Bounds;
        // Clicks the centre of the group-by row: bounds at (x, y) sized 200 by 20 give (x + 100, y
        // + 10).
        Click( ide, groupByRow.Location + new Size( groupByRow.Width / 2, groupByRow.Height / 2 ) );
        Assert.Same( grid.FixedHeaderRows[ 0 ], host.Selection.PrimarySelection );
        Click( combo.TextBoxArea, new Point( 5, 5 ) );
        Assert.Same( combo, host.Selection.PrimarySelection );
        Click( combo.DropDownButton, new Point( 5, 5 ) );
        Assert.Same( combo.DropDownButton, host.Selection.PrimarySelection );
      }
    }

    [Fact]
    public void VerbChosenFromTheMenuAddsAColumnThatThePropertyGridShows()
    {
      using( DesignHost host = HostTests.Open() )
      {
        Form window = ( ( Control )host.Surface.View ).FindForm();
        GridControl grid = HostTests.AddGrid( host );
        // The first item of the window's single menu strip is taken to hold the selected
        // component's verbs.
        ToolStripMenuItem verbs = ( ToolStripMenuItem )window.Controls.OfType<MenuStrip>().Single().Items[ 0 ];

        verbs.ShowDropDown();
        // The verb is found by its exact text in the opened drop-down; Single throws if it is
        // missing or listed twice.
        verbs.DropDownItems.Cast<ToolStripItem>().Single( i => i.Text == "Add column (unbound)" ).PerformClick();
        HostTests.Settle();

        Column column = grid.Columns.Cast<Column>().Single();
        // After the verb, the new column must be the property grid's only selected object.
        Assert.Equal( new object[] { column }, window.Controls.OfType<PropertyGrid>().Single().SelectedObjects );
      }
    }
  }
}
