/*
 * Checks the grid designer through the example host: the rows, editor and associated components a
 * new grid gets, what each designer verb and add-row menu item adds, and how verbs toggle or
 * restore state. Most tests add a grid, invoke verbs by their text, let idle work settle, then
 * compare the persisted grid with the editor's grid so each change is seen reaching both. Private
 * designer fields are read by reflection where no public route exists.
 */
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Example;
using Xceed.Grid;
using Xceed.Grid.Design;
using Xunit;

namespace Tests
{
  public class GridDesignerTests
  {
    /// <summary>
    /// Looks up the editor registered for the persisted grid; the cast fails if that entry is not a
    /// GridControlEditor.
    /// </summary>
    private static GridControlEditor EditorOf( GridControl grid )
    {
      return ( GridControlEditor )AllEditors.Editors[ grid ];
    }

    [Fact]
    public void AddedGridGetsItsDesignerDefaultRowsAndEditor()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );

        Assert.IsType<GridControlDesigner>( host.Host.GetDesigner( grid ) );
        // A new grid starts with exactly two fixed header rows, the group-by row above the column
        // manager row, in that order.
        Assert.Equal( new[] { typeof( GroupByRow ), typeof( ColumnManagerRow ) }, grid.FixedHeaderRows.Cast<Row>().Select( r => r.GetType() ) );
        Assert.NotNull( grid.DataRowTemplate.Site );
        // Being sited is not enough: the data row template and the group-by row must also be
        // associated with the grid's designer.
        ICollection associated = ( ( ComponentDesigner )host.Host.GetDesigner( grid ) ).AssociatedComponents;
        Assert.Contains( grid.DataRowTemplate, associated.Cast<object>() );
        Assert.Contains( grid.FixedHeaderRows[ 0 ], associated.Cast<object>() );
        GridControlEditor editor = EditorOf( grid );
        // The editor works on a separate grid of its own, filled with sample data rows.
        Assert.NotSame( grid, editor.IDEGridControl );
        Assert.True( editor.IDEGridControl.DataRows.Count > 0 );
        Assert.NotNull( editor.GridAssistant );
      }
    }

    [Fact]
    public void AddColumnVerbAddsANamedColumnWithACellInEveryCellRow()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );
        // Two invocations check the naming sequence: the first column is sited as column1, the
        // second as column2.
        HostTests.Invoke( host, grid, "Add column (unbound)" );
        HostTests.Invoke( host, grid, "Add column (unbound)" );

        Assert.Equal( new[] { "column1", "column2" }, grid.Columns.Cast<Column>().Select( c => c.Site.Name ) );
        // Each cell row among the fixed headers, plus the data row template, must hold a cell for
        // every column.
        foreach( CellRow row in grid.FixedHeaderRows.OfType<CellRow>().Concat( new CellRow[] { grid.DataRowTemplate } ) )
          Assert.All( grid.Columns.Cast<Column>(), c => Assert.NotNull( row.Cells[ c ] ) );
        // Both columns also reach the editor's grid.
        Assert.Equal( 2, EditorOf( grid ).IDEGridControl.Columns.Count );
      }
    }

    [Fact]
    public void AddGroupStyleAndDetailGridVerbsAddTheirComponents()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );
        HostTests.Invoke( host, grid, "Add column (unbound)" );
        HostTests.Invoke( host, grid, "Add group" );
        HostTests.Invoke( host, grid, "Add data row style" );
        HostTests.Invoke( host, grid, "Add detail grid" );

        // Single also checks that exactly one group template was added.
        Assert.NotNull( grid.GroupTemplates.Single().Site );
        Assert.All( grid.DataRowTemplateStyles, style => Assert.NotNull( style.Site ) );
        Assert.NotEmpty( grid.DataRowTemplateStyles );
        DetailGrid detailGrid = grid.DetailGridTemplates.Single();
        Assert.NotNull( detailGrid.Site );
        Assert.NotNull( detailGrid.DataRowTemplate.Site );
        Assert.NotEmpty( detailGrid.HeaderRows );
        // Verbs work on a detail grid too, because Invoke selects the detail grid before looking
        // up its verbs.
        HostTests.Invoke( host, detailGrid, "Add column (unbound)" );
        // The editor's grid keeps the same number of data row styles as the persisted grid.
        Assert.Equal( grid.DataRowTemplateStyles.Count, EditorOf( grid ).IDEGridControl.DataRowTemplateStyles.Count );

        // A sited style moved in with the grid selected, not by a verb, joins its data row styles.
        host.Selection.SetSelectedComponents( new[] { grid } );
        // Paste sites the style in a throwaway container before the host adds it, so it arrives
        // already sited rather than created by a verb.
        VisualGridElementStyle added = new VisualGridElementStyle();
        HostTests.Paste( host, added );
        // The style is expected last in the list, after the one the verb added.
        Assert.Same( added, grid.DataRowTemplateStyles[ grid.DataRowTemplateStyles.Count - 1 ] );
        Assert.Equal( grid.DataRowTemplateStyles.Count, EditorOf( grid ).IDEGridControl.DataRowTemplateStyles.Count );
      }
    }
  
    [Fact]
    public void AddRowMenuItemsAddTheirSevenKindsOfRow()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );
        // The add-row menu has no public accessor, so its private field is read by reflection; if
        // the field is renamed, GetField returns null and the test fails.
        AddRowContextMenu menu = ( AddRowContextMenu )typeof( GridControlDesigner ).GetField( "m_addRowMenu", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( host.Host.GetDesigner( grid ) );
        // Seven items, each clicked once, with the grid reselected before every click.
        Assert.Equal( 7, menu.MenuItems.Count );
        foreach( MenuItem item in menu.MenuItems )
        {
          host.Selection.SetSelectedComponents( new object[] { grid } );
          item.PerformClick();
          HostTests.Settle();
        }

        Row[] rows = grid.FixedHeaderRows.Cast<Row>().Concat( grid.HeaderRows.Cast<Row>() ).Concat( grid.FooterRows.Cast<Row>() ).Concat( grid.FixedFooterRows.Cast<Row>() ).ToArray();
        // Each of these five row kinds must appear, sited, in at least one of the four sections.
        foreach( System.Type kind in new[] { typeof( TextRow ), typeof( ValueRow ), typeof( InsertionRow ), typeof( GroupManagerRow ), typeof( SummaryRow ) } )
          Assert.Contains( rows, r => r.GetType() == kind && r.Site != null );
        // Two group-by rows and two column manager rows: the new grid's defaults plus one of each
        // added from the menu.
        Assert.Equal( 2, rows.Count( r => r is GroupByRow ) );
        Assert.Equal( 2, rows.Count( r => r is ColumnManagerRow ) );

        // The master grid's fixed sections, reached as a detail grid: the editor's grid shows the row.
        GridControlEditor editor = EditorOf( grid );
        // Passing RowSelectorPane.ParentGrid treats the master grid as a detail grid; the first
        // flag picks header or footer, and the second picks the fixed section.
        Row header = editor.AddDetailRow( grid.RowSelectorPane.ParentGrid, typeof( TextRow ), true, true );
        Row footer = editor.AddDetailRow( grid.RowSelectorPane.ParentGrid, typeof( TextRow ), false, true );
        Assert.Contains( header, editor.IDEGridControl.FixedHeaderRows.Cast<Row>() );
        Assert.Contains( footer, editor.IDEGridControl.FixedFooterRows.Cast<Row>() );
        // Every row in both fixed sections must be sited after these calls.
        Assert.All( grid.FixedHeaderRows.Cast<Row>().Concat( grid.FixedFooterRows.Cast<Row>() ), r => Assert.NotNull( r.Site ) );
      }
    }

    [Fact]
    public void AssistantAndEmptySectionVerbsToggleAndAreKeptForTheNextGrid()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );
        // The starting states are read rather than assumed, so the test works whichever way the
        // kept setting begins.
        bool assistantShown = EditorOf( grid ).GridAssistant.Visible;
        bool sectionsShown = EditorOf( grid ).EmptySectionsVisible;
        HostTests.Invoke( host, grid, ( assistantShown ? "Hide" : "Show" ) + " Grid Assistant" );
        HostTests.Invoke( host, grid, ( sectionsShown ? "Hide" : "Show" ) + " empty sections" );
        Assert.Contains( ( assistantShown ? "Show" : "Hide" ) + " Grid Assistant", HostTests.VerbTexts( host, grid ) );
        Assert.Contains( ( sectionsShown ? "Show" : "Hide" ) + " empty sections", HostTests.VerbTexts( host, grid ) );

        // A grid added afterwards starts with the toggled states, which shows they outlive the
        // grid that set them.
        GridControl next = HostTests.AddGrid( host );
        Assert.Equal( !assistantShown, EditorOf( next ).GridAssistant.Visible );
        Assert.Equal( !sectionsShown, EditorOf( next ).EmptySectionsVisible );

        // Toggling back returns the kept states to how they were found.
        HostTests.Invoke( host, next, ( assistantShown ? "Show" : "Hide" ) + " Grid Assistant" );
        HostTests.Invoke( host, next, ( sectionsShown ? "Show" : "Hide" ) + " empty sections" );
      }
    }

    [Fact]
    public void DeletedDataRowTemplateIsRestoredByItsVerb()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );
        // The restore verb is offered only while the template is missing, so it is absent both
        // before the delete and after the restore.
        Assert.DoesNotContain( "Restore DataRowTemplate component", HostTests.VerbTexts( host, grid ) );
        // Destroying the template through the host removes it as a user delete would.
        host.Host.DestroyComponent( grid.DataRowTemplate );
        HostTests.Settle();

        HostTests.Invoke( host, grid, "Restore DataRowTemplate component" );

        Assert.NotNull( grid.DataRowTemplate.Site );
        Assert.DoesNotContain( "Restore DataRowTemplate component", HostTests.VerbTexts( host, grid ) );
      }
    }

    [Fact]
    public void AboutVerbOpensTheAboutBox()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );
        // The empty callback does nothing with the about box; WithDialog closes it as soon as it
        // opens.
        Form shown = HostTests.WithDialog( () => HostTests.Invoke( host, grid, "About..." ), form => { } );
        Assert.IsType<AboutBox>( shown );
      }
    }

    [Fact]
    public void RemovedColumnAndChangedGroupByReachTheEditor()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );
        HostTests.Invoke( host, grid, "Add column (unbound)" );
        HostTests.Invoke( host, grid, "Add column (unbound)" );
        HostTests.Invoke( host, grid, "Add group" );
        Column first = grid.Columns[ 0 ];

        // With the first column destroyed, column2 becomes the only column, at index 0.
        host.Host.DestroyComponent( first );
        HostTests.Settle();
        // Setting values through the property descriptors raises the component change
        // notifications the designer listens to, as edits in a property grid would.
        TypeDescriptor.GetProperties( grid.GroupTemplates[ 0 ] )[ "GroupBy" ].SetValue( grid.GroupTemplates[ 0 ], "column2" );
        TypeDescriptor.GetProperties( grid.Columns[ 0 ] )[ "Title" ].SetValue( grid.Columns[ 0 ], "Renamed" );
        HostTests.Invoke( host, grid, "Add data row style" );
        TypeDescriptor.GetProperties( grid.DataRowTemplateStyles[ 0 ] )[ "BackColor" ].SetValue( grid.DataRowTemplateStyles[ 0 ], System.Drawing.Color.Gold );
        TypeDescriptor.GetProperties( grid.DataRowTemplateStyles[ 0 ] )[ "ForeColor" ].SetValue( grid.DataRowTemplateStyles[ 0 ], System.Drawing.Color.DarkRed );
        TypeDescriptor.GetProperties( grid.DataRowTemplateStyles[ 0 ] )[ "Font" ].SetValue( grid.DataRowTemplateStyles[ 0 ], new System.Drawing.Font( "Arial", 11, System.Drawing.FontStyle.Bold ) );
        HostTests.Settle();

        GridControl ideGrid = EditorOf( grid ).IDEGridControl;
        // The deleted column's cell is gone from both data row templates.
        Assert.Null( grid.DataRowTemplate.Cells[ "column1" ] );
        Assert.Null( ideGrid.DataRowTemplate.Cells[ "column1" ] );
        Assert.Equal( new[] { "column2" }, ideGrid.Columns.Cast<Column>().Select( c => c.FieldName ) );
        Assert.Equal( "column2", ideGrid.GroupTemplates[ 0 ].GroupBy );
        Assert.Equal( "Renamed", ideGrid.Columns[ 0 ].Title );
        // The style's colours and font are expected on the editor's first sample data row.
        Assert.Equal( System.Drawing.Color.Gold, ideGrid.DataRows[ 0 ].BackColor );
        Assert.Equal( System.Drawing.Color.DarkRed, ideGrid.DataRows[ 0 ].ForeColor );
        Assert.True( ideGrid.DataRows[ 0 ].Font.Bold );

        // A new field name or data type reloads the designers through the host's loader service.
        TypeDescriptor.GetProperties( grid.Columns[ 0 ] )[ "FieldName" ].SetValue( grid.Columns[ 0 ], "Amount" );
        TypeDescriptor.GetProperties( grid.Columns[ 0 ] )[ "DataType" ].SetValue( grid.Columns[ 0 ], typeof( double ) );
        HostTests.Settle();
        // The editor's grid is read again, because the reload can replace it.
        ideGrid = EditorOf( grid ).IDEGridControl;
        Assert.Equal( typeof( double ), ideGrid.Columns[ "Amount" ].DataType );
        // The group follows the renamed field, and the earlier style colour survives the reload.
        Assert.Equal( "Amount", ideGrid.GroupTemplates[ 0 ].GroupBy );
        Assert.Equal( System.Drawing.Color.DarkRed, ideGrid.DataRows[ 0 ].ForeColor );
      }
    }
  }
}
