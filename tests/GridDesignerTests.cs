using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using Example;
using Xceed.Grid;
using Xceed.Grid.Design;
using Xunit;

namespace Tests
{
  public class GridDesignerTests
  {
    private static GridControlEditor EditorOf( GridControl grid )
    {
      return ( GridControlEditor )AllEditors.Editors[ grid ];
    }

    [Fact]
    public void AddedGridGetsItsDesignerDefaultRowsAndEditor()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = ( GridControl )host.Add( typeof( GridControl ) );
        HostTests.Settle();

        Assert.IsType<GridControlDesigner>( host.Host.GetDesigner( grid ) );
        Assert.Equal( new[] { typeof( GroupByRow ), typeof( ColumnManagerRow ) }, grid.FixedHeaderRows.Cast<Row>().Select( r => r.GetType() ) );
        Assert.NotNull( grid.DataRowTemplate.Site );
        ICollection associated = ( ( ComponentDesigner )host.Host.GetDesigner( grid ) ).AssociatedComponents;
        Assert.Contains( grid.DataRowTemplate, associated.Cast<object>() );
        Assert.Contains( grid.FixedHeaderRows[ 0 ], associated.Cast<object>() );
        GridControlEditor editor = EditorOf( grid );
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
        GridControl grid = ( GridControl )host.Add( typeof( GridControl ) );
        HostTests.Settle();
        HostTests.Invoke( host, grid, "Add column (unbound)" );
        HostTests.Invoke( host, grid, "Add column (unbound)" );

        Assert.Equal( new[] { "column1", "column2" }, grid.Columns.Cast<Column>().Select( c => c.Site.Name ) );
        foreach( CellRow row in grid.FixedHeaderRows.OfType<CellRow>().Concat( new CellRow[] { grid.DataRowTemplate } ) )
          Assert.All( grid.Columns.Cast<Column>(), c => Assert.NotNull( row.Cells[ c ] ) );
        Assert.Equal( 2, EditorOf( grid ).IDEGridControl.Columns.Count );
      }
    }

    [Fact]
    public void AddGroupStyleAndDetailGridVerbsAddTheirComponents()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = ( GridControl )host.Add( typeof( GridControl ) );
        HostTests.Settle();
        HostTests.Invoke( host, grid, "Add column (unbound)" );
        HostTests.Invoke( host, grid, "Add group" );
        HostTests.Invoke( host, grid, "Add data row style" );
        HostTests.Invoke( host, grid, "Add detail grid" );

        Assert.NotNull( grid.GroupTemplates.Single().Site );
        Assert.All( grid.DataRowTemplateStyles, style => Assert.NotNull( style.Site ) );
        Assert.NotEmpty( grid.DataRowTemplateStyles );
        DetailGrid detailGrid = grid.DetailGridTemplates.Single();
        Assert.NotNull( detailGrid.Site );
        Assert.NotNull( detailGrid.DataRowTemplate.Site );
        Assert.NotEmpty( detailGrid.HeaderRows );
      }
    }
  }
}
