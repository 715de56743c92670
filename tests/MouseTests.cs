/*
 * Drives the editor's grid with mouse events to test hover highlighting, click selection, header
 * sorting, selection tabs, drags and Grid Assistant links. Events are raised by calling Control's
 * protected OnMouse handlers through reflection; the real cursor is moved only to reach a
 * selection tab form. Each test builds a grid with a given number of unbound columns, acts on the
 * editor's grid, and checks the persisted grid or the host's selection.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Example;
using Xceed.Grid;
using Xceed.Grid.Design;
using Xceed.Grid.Design.AxHost;
using Xunit;

namespace Tests
{
  public class MouseTests
  {
    private const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;

    private static void Mouse( Control control, string what, Point point, MouseButtons button = MouseButtons.None )
    {
      // Resolves OnMouseDown, OnMouseMove or OnMouseUp by name from what; the event carries one
      // click and a zero wheel delta.
      typeof( Control ).GetMethod( "OnMouse" + what, Hidden, null, new[] { typeof( MouseEventArgs ) }, null ).Invoke( control, new[] { new MouseEventArgs( button, 1, point.X, point.Y, 0 ) } );
    }

    private static Point Mid( VisualGridElement element )
    {
      // Halves with integer division: bounds at (10, 40) sized 101 by 21 give (60, 50).
      return new Point( element.Bounds.X + element.Bounds.Width / 2, element.Bounds.Y + element.Bounds.Height / 2 );
    }

    private static void Drag( GridControl grid, Point from, Point to )
    {
      Mouse( grid, "Down", from, MouseButtons.Left );
      // A first move 5 pixels from the press, made before the move to the target, is expected to
      // start the drag.
      Mouse( grid, "Move", from + new Size( 5, 5 ), MouseButtons.Left );
      Mouse( grid, "Move", to, MouseButtons.Left );
      Mouse( grid, "Up", to, MouseButtons.Left );
      HostTests.Settle();
    }

    /// <summary>
    /// Columns are added through the verb, so they are sited and named column1, column2 and so on.
    /// </summary>
    private static GridControlEditor Open( DesignHost host, int columns )
    {
      GridControl grid = HostTests.AddGrid( host );
      for( int i = 0; i < columns; i++ )
        HostTests.Invoke( host, grid, "Add column (unbound)" );
      return ( GridControlEditor )AllEditors.Editors[ grid ];
    }

    /// <summary>
    /// Moves the pointer onto the owner's tab (the owner gets its MouseLeave) and presses the tab.
    /// </summary>
    private static void PressTab( GridControl ide, object owner )
    {
      // The tab is a form held in the owner's private field, shown while the owner is hovered.
      Form tab = ( Form )owner.GetType().GetField( "m_selectionTab", Hidden ).GetValue( owner );
      // Once the real cursor is on the tab, a move to the grid's corner makes the owner see the
      // pointer leave while the tab stays visible.
      Cursor.Position = tab.Location + new Size( 2, 2 );
      HostTests.Settle();
      Mouse( ide, "Move", Point.Empty );
      Assert.True( tab.Visible );
      Mouse( tab, "Down", new Point( 2, 2 ), MouseButtons.Left );
    }

    [Fact]
    public void HoverHighlightsClickSelectsTheCellOrTheRowOfADeletedCellAndHeaderClicksSort()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControlEditor editor = Open( host, 2 );
        GridControl grid = editor.PersistedGridControl, ide = editor.IDEGridControl;
        Cell cell = ide.DataRows[ 0 ].Cells[ 0 ];
        Mouse( ide, "Move", Mid( cell ) );
        Assert.Same( cell, editor.HighlightedElement );
        ToolTip tip = ( ToolTip )typeof( GridControlEditor ).GetField( "m_gridToolTip", Hidden ).GetValue( editor );
        // The tooltip starts with the bracketed site names of the template and column, followed by
        // the cell's kind.
        Assert.Matches( @"^\[celldataRowTemplate1column1\]\s+The DataCell", tip.GetToolTip( ide ) );

        Mouse( ide, "Down", Mid( cell ), MouseButtons.Left );
        Mouse( ide, "Up", Mid( cell ), MouseButtons.Left );
        Assert.Same( grid.DataRowTemplate.Cells[ 0 ], host.Selection.PrimarySelection );

        host.Host.DestroyComponent( grid.DataRowTemplate.Cells[ 1 ] );
        HostTests.Settle();
        // The press lands on the sample cell whose template cell was destroyed, and the release is
        // away from it; selection then falls back to the data row template alone.
        Mouse( ide, "Down", Mid( ide.DataRows[ 0 ].Cells[ 1 ] ), MouseButtons.Left );
        Mouse( ide, "Up", Point.Empty, MouseButtons.Left );
        Assert.Same( grid.DataRowTemplate, host.Selection.PrimarySelection );
        Assert.Equal( 1, host.Selection.SelectionCount );

        // Clicks on column headers sort by that column alone, a second click the other way.
        foreach( string field in new[] { "column1", "column2", "column2" } )
        {
          Mouse( ide, "Down", Mid( ( ( CellRow )ide.FixedHeaderRows[ 1 ] ).Cells[ field ] ), MouseButtons.Left );
          Mouse( ide, "Up", Mid( ( ( CellRow )ide.FixedHeaderRows[ 1 ] ).Cells[ field ] ), MouseButtons.Left );
        }
        // column1 is clicked once, then column2 twice, so column1 ends unsorted and column2
        // descending.
        Assert.Equal( "None Descending", string.Join( " ", grid.Columns.Cast<Column>().Select( c => c.SortDirection ) ) );
      }
    }

    [Fact]
    public void SelectionTabsSelectTheColumnAndTheDataRowTemplate()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControlEditor editor = Open( host, 1 );
        GridControl grid = editor.PersistedGridControl, ide = editor.IDEGridControl;
        Cell header = ( ( CellRow )ide.FixedHeaderRows[ 1 ] ).Cells[ 0 ];
        Mouse( ide, "Move", Mid( header ) );
        PressTab( ide, header );
        Assert.Same( grid.Columns[ 0 ], host.Selection.PrimarySelection );

        HostTests.Invoke( host, grid, "Add data row style" );
        Mouse( ide, "Move", Mid( ide.DataRows[ 0 ].RowSelector ) );
        PressTab( ide, ide.DataRows[ 0 ].RowSelector );
        Assert.Same( grid.DataRowTemplate, host.Selection.PrimarySelection );
      }
    }

    [Fact]
    public void DragsMoveColumnsGroupsAndRowsAndAColumnOnTheGroupByRowGroups()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControlEditor editor = Open( host, 2 );
        GridControl grid = editor.PersistedGridControl, ide = editor.IDEGridControl;
        CellRow headers = ( CellRow )ide.FixedHeaderRows[ 1 ];
        Drag( ide, Mid( headers.Cells[ 0 ] ), Mid( headers.Cells[ 1 ] ) );
        // Dragging the first header onto the second swaps their visible indexes to 1 and 0.
        Assert.Equal( new[] { 1, 0 }, grid.Columns.Cast<Column>().Select( c => c.VisibleIndex ) );

        GroupByRow groupByRow = ( GroupByRow )ide.FixedHeaderRows[ 0 ];
        Drag( ide, Mid( headers.Cells[ "column1" ] ), Mid( groupByRow ) );
        Drag( ide, Mid( headers.Cells[ "column2" ] ), Mid( groupByRow ) );
        GroupByCell[] cells = groupByRow.GetCells();
        // Dropping the first group cell just inside the second cell's right edge places it after
        // that cell, which flips the group order.
        Drag( ide, Mid( cells[ 0 ] ), new Point( cells[ 1 ].Bounds.Right - 2, 2 ) );
        Assert.Equal( new[] { "column2", "column1" }, grid.GroupTemplates.Select( g => g.GroupBy ) );
        // A group dropped onto its own place stays there.
        editor.MoveGroup( grid.RowSelectorPane.ParentGrid, 0, 0 );
        Assert.Equal( new[] { "column2", "column1" }, grid.GroupTemplates.Select( g => g.GroupBy ) );

        // Dragging the group-by row's selector to the bottom of the column manager row moves it
        // below; the moved row ends at index 1 and is selected.
        Drag( ide, Mid( ide.FixedHeaderRows[ 0 ].RowSelector ), new Point( 2, ide.FixedHeaderRows[ 1 ].Bounds.Bottom - 2 ) );
        Assert.Same( grid.FixedHeaderRows[ 1 ], host.Selection.PrimarySelection as GroupByRow );
      }
    }

    [Fact]
    public void AssistantLinkClosesItAndAnUnknownActionShowsAMessage()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControlEditor editor = Open( host, 0 );
        // The kept setting may hide the assistant, so it is shown first.
        if( !editor.GridAssistant.Visible )
          HostTests.Invoke( host, editor.PersistedGridControl, "Show Grid Assistant" );
        GridAssistant assistant = editor.GridAssistant;
        // This link differs from the working one in case and trailing slash; it is rejected with a
        // message box, and the box's private text field holds the message.
        Form message = HostTests.WithDialog( () => Navigate( assistant, "gridaction://closeassistant" ), form => { } );
        Assert.Contains( "Invalid action", ( string )message.GetType().GetField( "msgbox_text", Hidden ).GetValue( message ) );

        Navigate( assistant, "gridaction://CloseAssistant/" );
        Assert.False( assistant.Visible );
        // Closing also selects the assistant's grandparent control.
        Assert.Same( assistant.Parent.Parent, host.Selection.PrimarySelection );
      }
    }

    private static void Navigate( GridAssistant assistant, string url )
    {
      // Navigate takes its optional arguments by ref, so one null local serves all four.
      object none = null;
      ( ( AxWebBrowser )typeof( GridAssistant ).GetField( "webBrowser", Hidden ).GetValue( assistant ) ).Navigate( url, ref none, ref none, ref none, ref none );
    }
  }
}
