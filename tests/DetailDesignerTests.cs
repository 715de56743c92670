/*
 * Tests of the designers for detail grids inside a GridControl. Verbs run on a detail grid act on
 * it and not on the master grid. Components pasted while a grid is selected go to that grid and
 * are mirrored in the grid copy held by its GridControlEditor. "Insert data row style" keeps the
 * order of the other styles, and a value cell's Value carries property metadata. AddRow posts its
 * menu handling before it invokes the verb, because the menu runs its own loop.
 */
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
  public class DetailDesignerTests
  {
    /// <summary>
    /// "Add row..." on the detail grid, choosing an item of the menu it shows. Mono's menu runs its
    /// own loop, where only posted calls run: the item is clicked there, after the menu is closed
    /// as a click on it closes it.
    /// </summary>
    private static void AddRow( DesignHost host, DetailGrid detailGrid, int item )
    {
      host.RootForm.BeginInvoke( ( MethodInvoker )delegate
      {
        object designer = host.Host.GetDesigner( detailGrid );
        // The menu is read from the designer's private field m_addRowMenu. Its items are chosen by
        // index, and index 1 adds a ValueRow to the footer rows, as the first test asserts.
        Menu menu = ( Menu )designer.GetType().GetField( "m_addRowMenu", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( designer );
        typeof( ContextMenu ).GetMethod( "Hide", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( menu, null );
        menu.MenuItems[ item ].PerformClick();
      } );
      HostTests.Invoke( host, detailGrid, "Add row..." );
    }

    [Fact]
    public void DetailGridVerbsActOnTheDetailGrid()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );
        HostTests.Invoke( host, grid, "Add detail grid" );
        DetailGrid detailGrid = grid.DetailGridTemplates.Single();
        Assert.IsType<DetailGridDesigner>( host.Host.GetDesigner( detailGrid ) );
        // The restore verb is offered only once the DataRowTemplate has been removed.
        Assert.DoesNotContain( "Restore DataRowTemplate component", HostTests.VerbTexts( host, detailGrid ) );

        HostTests.Invoke( host, detailGrid, "Add column (unbound)" );
        HostTests.Invoke( host, detailGrid, "Add data row style" );
        HostTests.Invoke( host, detailGrid, "Add group" );
        HostTests.Invoke( host, detailGrid, "Add detail grid" );
        AddRow( host, detailGrid, 1 );

        // The master grid's columns and groups stay empty, which shows that the verbs acted only
        // on the detail grid.
        Assert.Empty( grid.Columns );
        Assert.Empty( grid.GroupTemplates );
        Assert.NotNull( detailGrid.Columns.Single().Site );
        Assert.NotEmpty( detailGrid.DataRowTemplateStyles );
        Assert.NotNull( detailGrid.GroupTemplates.Single().Site );
        DetailGrid nested = detailGrid.DetailGridTemplates.Single();
        ValueRow valueRow = detailGrid.FooterRows.OfType<ValueRow>().Single();
        // The detail grid designer's associated components include its column, its data row
        // template, its nested detail grid and the value row added through the menu.
        object[] associated = ( ( ComponentDesigner )host.Host.GetDesigner( detailGrid ) ).AssociatedComponents.Cast<object>().ToArray();
        Assert.Contains( detailGrid.Columns[ 0 ], associated );
        Assert.Contains( detailGrid.DataRowTemplate, associated );
        Assert.Contains( nested, associated );
        Assert.Contains( valueRow, associated );
        // Every attribute declared on IListSource must also be on the DataSource property. The
        // check uses hash sets, which compare attributes by Attribute.Equals.
        Assert.Subset( TypeDescriptor.GetProperties( detailGrid )[ "DataSource" ].Attributes.Cast<object>().ToHashSet(),
          typeof( IListSource ).GetCustomAttributes( false ).ToHashSet() );

        // Removing the template makes the restore verb available. Invoking it sites a new template
        // and removes the verb again.
        host.Host.DestroyComponent( detailGrid.DataRowTemplate );
        HostTests.Settle();
        HostTests.Invoke( host, detailGrid, "Restore DataRowTemplate component" );
        Assert.NotNull( detailGrid.DataRowTemplate.Site );
        Assert.DoesNotContain( "Restore DataRowTemplate component", HostTests.VerbTexts( host, detailGrid ) );
      }
    }

    [Fact]
    public void ComponentsAddedOutsideAVerbGoToTheSelectedGrid()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );
        HostTests.Invoke( host, grid, "Add detail grid" );
        DetailGrid detailGrid = grid.DetailGridTemplates.Single();
        // AllEditors.Editors maps the grid to its GridControlEditor. The editor's IDEGridControl
        // is a separate grid, and its detail grid is checked as the mirror of detailGrid.
        GridControlEditor editor = ( GridControlEditor )AllEditors.Editors[ grid ];
        DetailGrid editorGrid = editor.IDEGridControl.DetailGridTemplates.Single();
        host.Selection.SetSelectedComponents( new object[] { detailGrid } );

        TextRow textRow = new TextRow();
        // The row is already in the footer before the paste. Afterwards the footer still holds it
        // exactly once, and the editor's copy gains one footer row.
        detailGrid.FooterRows.Add( textRow );
        HostTests.Paste( host, textRow );
        Assert.Equal( new Row[] { textRow }, detailGrid.FooterRows.Cast<Row>() );
        Assert.Single( editorGrid.FooterRows );

        // A style pasted while the detail grid is selected goes to that grid and its mirror, and
        // not to the master grid.
        HostTests.Paste( host, new VisualGridElementStyle() );
        Assert.Empty( grid.DataRowTemplateStyles );
        Assert.Single( detailGrid.DataRowTemplateStyles );
        Assert.Single( editorGrid.DataRowTemplateStyles );

        DataRow dataRow = new DataRow();
        // Height 33 marks the pasted template. The editor's copy is checked by Height and not by
        // identity, so the value must be carried over to it.
        dataRow.Height = 33;
        // The paste asks before it replaces the data row template.
        HostTests.WithDialog( () => HostTests.Paste( host, dataRow ), message => HostTests.All( message ).OfType<Button>().First( b => b.Text == "Yes" ).PerformClick() );
        Assert.Same( dataRow, detailGrid.DataRowTemplate );
        Assert.Equal( 33, editorGrid.DataRowTemplate.Height );

        // With the master grid selected, the next paste goes to the master grid and its copy.
        host.Selection.SetSelectedComponents( new object[] { grid } );
        TextRow masterRow = new TextRow();
        grid.FooterRows.Add( masterRow );
        HostTests.Paste( host, masterRow );
        Assert.Equal( new Row[] { masterRow }, grid.FooterRows.Cast<Row>() );
        Assert.Single( editor.IDEGridControl.FooterRows );
      }
    }

    [Fact]
    public void InsertDataRowStyleInsertsANewStyleBeforeTheChosenOne()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );
        HostTests.Invoke( host, grid, "Add data row style" );
        VisualGridElementStyle[] styles = grid.DataRowTemplateStyles.ToArray();
        // Inserting before the second style puts a new sited style in its place. For example,
        // s0,s1 becomes s0,new,s1, which shifts s1 to index 2.
        HostTests.Invoke( host, styles[ 1 ], "Insert data row style" );

        Assert.Equal( styles.Length + 1, grid.DataRowTemplateStyles.Count );
        Assert.Same( styles[ 0 ], grid.DataRowTemplateStyles[ 0 ] );
        Assert.Same( styles[ 1 ], grid.DataRowTemplateStyles[ 2 ] );
        Assert.NotNull( grid.DataRowTemplateStyles[ 1 ].Site );

        HostTests.Invoke( host, grid, "Add detail grid" );
        DetailGrid detailGrid = grid.DetailGridTemplates.Single();
        HostTests.Invoke( host, detailGrid, "Add data row style" );
        styles = detailGrid.DataRowTemplateStyles.ToArray();
        HostTests.Invoke( host, styles[ 1 ], "Insert data row style" );
        // The detail grid holds exactly two styles before the insert and three after it, with the
        // new one in the middle.
        Assert.Equal( new[] { styles[ 0 ], detailGrid.DataRowTemplateStyles[ 1 ], styles[ 1 ] }, detailGrid.DataRowTemplateStyles );
      }
    }

    [Fact]
    public void ValueCellValueIsALocalizableStringInAppearanceAndNeverNull()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );
        HostTests.Invoke( host, grid, "Add column (unbound)" );
        ( ( GridControlEditor )AllEditors.Editors[ grid ] ).AddRow( typeof( ValueRow ), false, false );
        ValueCell cell = ( ValueCell )( ( ValueRow )grid.FooterRows.Single() ).Cells[ 0 ];
        PropertyDescriptor value = TypeDescriptor.GetProperties( cell )[ "Value" ];

        Assert.IsType<ValueCellDesigner>( host.Host.GetDesigner( cell ) );
        // A new value cell's Value is an empty string, not null.
        Assert.Equal( "", cell.Value );
        Assert.True( value.IsBrowsable && value.IsLocalizable );
        Assert.Equal( "Appearance", value.Category );
        Assert.IsType<StringConverter>( value.Converter );
      }
    }
  }
}
