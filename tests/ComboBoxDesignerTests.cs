/*
 * Tests of a combo box's design-time support, run through a design host: adding a WinComboBox, its
 * "Set items..." dialog, the Items editor opened from the property grid, column property edits and
 * picking bound columns. The helpers imitate user input on live dialogs. They raise protected
 * Control methods (OnClick, mouse events, OnDoubleClick, ProcessCmdKey) through reflection and set
 * property grid values through the item's own SetValue. Each test opens its own host in a using
 * block, handles each dialog in a callback given to HostTests.WithDialog, and checks the result
 * with Choices, one string holding the columns and the item values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Example;
using Xceed.Editors;
using Xceed.Editors.Design;
using Xceed.Grid;
using Xceed.Grid.Editors;
using Xunit;

namespace Tests
{
  public class ComboBoxDesignerTests
  {
    // Clicks a dialog's button as a user does: only an enabled one that shows within its parent.
    private static void Click( Control root, string name )
    {
      Control button = HostTests.Find<Control>( root, name );
      Assert.True( button.Enabled && button.Parent.ClientRectangle.Contains( button.Bounds ), name );
      // OnClick is protected on Control, so it is reached through reflection; it raises Click on
      // the button.
      typeof( Control ).GetMethod( "OnClick", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( button, new object[] { EventArgs.Empty } );
    }

    /// <summary>
    /// Finds an item anywhere in the property grid by its label. It climbs from the selected item
    /// to the root, then walks the whole tree depth-first, each item before its children, and
    /// returns the first match. First throws InvalidOperationException when no label matches.
    /// </summary>
    private static GridItem Item( PropertyGrid grid, string label )
    {
      GridItem root = grid.SelectedGridItem;
      while( root.Parent != null )
        root = root.Parent;
      // The variable is declared first, as null, so that the lambda can call itself through it.
      Func<GridItem, IEnumerable<GridItem>> all = null;
      all = i => new[] { i }.Concat( i.GridItems.Cast<GridItem>().SelectMany( all ) );
      return all( root ).First( i => i.Label == label );
    }

    // Sets a property as the property grid does when the user enters a value.
    private static void Set( PropertyGrid grid, string label, object value )
    {
      GridItem item = Item( grid, label );
      // GridItem has no public SetValue, so the method is looked up on the item's runtime type.
      // Its bool result is asserted, so a value that the grid refuses fails the test.
      Assert.True( ( bool )item.GetType().GetMethod( "SetValue" ).Invoke( item, new object[] { value, null } ) );
    }

    /// <summary>
    /// Invokes the component's "Set items..." verb and hands the dialog it opens to onShown.
    /// </summary>
    private static void SetItems( DesignHost host, object component, Action<Form> onShown )
    {
      HostTests.WithDialog( () => HostTests.Invoke( host, component, "Set items..." ), onShown );
    }

    // Selects a row as a click on it does: selected, then current.
    private static void Select( GridControl grid, int index )
    {
      // The selection is cleared first so that the given row ends up as the only selected row.
      grid.SelectedRows.Clear();
      grid.SelectedRows.Add( grid.DataRows[ index ] );
      grid.CurrentRow = grid.DataRows[ index ];
    }

    // Types a value in a cell as a user does: a double-click on it (its first press makes the row
    // current), the text, Enter (or not).
    internal static void Type( GridControl grid, Cell cell, string text, bool enter = true )
    {
      grid.GetVisualGridElementAtPoint( System.Drawing.Point.Empty );
      BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;
      // Each mouse point is 2 pixels inside the cell's top-left corner, so it falls within the
      // cell and not on its edge.
      typeof( Control ).GetMethod( "OnMouseMove", hidden ).Invoke( grid, new object[] { new MouseEventArgs( MouseButtons.None, 0, cell.Bounds.X + 2, cell.Bounds.Y + 2, 0 ) } );
      typeof( Control ).GetMethod( "OnMouseDown", hidden ).Invoke( grid, new object[] { new MouseEventArgs( MouseButtons.Left, 1, cell.Bounds.X + 2, cell.Bounds.Y + 2, 0 ) } );
      typeof( Control ).GetMethod( "OnDoubleClick", hidden ).Invoke( grid, new object[] { EventArgs.Empty } );
      // Single throws unless the double-click left exactly one TextBox in the grid, the cell's
      // open editor.
      grid.Controls.OfType<TextBox>().Single().Text = text;
      if( enter )
        grid.GetType().GetMethod( "ProcessCmdKey", hidden ).Invoke( grid, new object[] { Message.Create( grid.Handle, 0x0100, ( IntPtr )Keys.Enter, IntPtr.Zero ), Keys.Enter } );
    }

    /// <summary>
    /// Columns come out as Name:Type and items as values joined by "|", with a space between the
    /// two parts. For example, columns Column1 and Column2 with items {b,3} and {a,4} give
    /// "Column1:String,Column2:String b|3,a|4". With no items the string ends in a space, as in
    /// "Column1:String ".
    /// </summary>
    private static string Choices( WinComboBox combo )
    {
      return string.Join( ",", combo.Columns.Cast<ColumnInfo>().Select( c => c.Name + ":" + c.DataType.Name ) ) + " "
        + string.Join( ",", combo.Items.Cast<ComboBoxItem>().Select( i => string.Join( "|", i.Values ) ) );
    }

    [Fact]
    public void AddedComboBoxGetsADropDownButtonAColumnAndVerbsAndFollowsItsDataSource()
    {
      using( DesignHost host = HostTests.Open() )
      {
        WinComboBox combo = ( WinComboBox )host.Add( typeof( WinComboBox ) );
        WinComboBox other = ( WinComboBox )host.Add( typeof( WinComboBox ) );
        // The second combo's button is named "dropDownButton2", so each combo gets its own sited
        // button with a numbered name.
        Assert.Equal( "dropDownButton2", other.DropDownButton.Site.Name );
        Assert.Same( combo.DropDownButton, combo.SideButtons.Single() );
        // A new combo starts with one String column and no items.
        Assert.Equal( "Column1:String ", Choices( combo ) );
        Assert.Equal( new[] { "Set items...", "About..." }, HostTests.VerbTexts( host, combo ) );

        DataSet data = new DataSet();
        data.Tables.Add( "Fruits" ).Columns.Add( "Name" );
        // The value is set through the property descriptor, as the property grid sets it, and not
        // through the property setter.
        TypeDescriptor.GetProperties( combo )[ "DataSource" ].SetValue( combo, data );
        Assert.Empty( combo.Columns );
        combo.Columns.Add( new ColumnInfo() );
        // A column added after the DataSource was set is also dropped once DataMember is set.
        TypeDescriptor.GetProperties( combo )[ "DataMember" ].SetValue( combo, "Fruits" );
        Assert.Empty( combo.Columns );
        Assert.Single( other.Columns );
        // Destroying the button through the host clears only this combo's reference; the other
        // combo keeps its own button.
        host.Host.DestroyComponent( combo.DropDownButton );
        Assert.Null( combo.DropDownButton );
        Assert.NotNull( other.DropDownButton );
      }
    }

    [Fact]
    public void SetItemsWritesAddedColumnsAndMovedItemsOnOkAsOneChange()
    {
      using( DesignHost host = HostTests.Open() )
      {
        WinComboBox combo = ( WinComboBox )host.Add( typeof( WinComboBox ) );
        List<string> changes = new List<string>();
        IComponentChangeService service = ( IComponentChangeService )host.Host.GetService( typeof( IComponentChangeService ) );
        service.ComponentChanging += ( s, e ) => changes.Add( "-" + e.Member.Name );
        service.ComponentChanged += ( s, e ) => changes.Add( "+" + e.Member.Name + combo.Items.Count );
        // Trace: btnPlus adds Column2, and items a, b and c fill the first cells. "2" is typed
        // into b's second cell. Moving b up gives b,a,c, and the confirmed delete of row 2 removes
        // c. Then "3" overwrites b's value and "4" goes to a, neither with Enter, which gives
        // "b|3,a|4".
        SetItems( host, combo, dialog =>
        {
          GridControl grid = HostTests.Find<ItemsSelectorGridControl>( dialog, "gridControl1" );
          Click( dialog, "btnPlus" );
          foreach( string value in new[] { "a", "b", "c" } )
          {
            Click( dialog, "btnAddItem" );
            grid.DataRows.Last().Cells[ 0 ].Value = value;
          }
          Type( grid, grid.DataRows[ 1 ].Cells[ 1 ], "2" );
          Select( grid, 1 );
          Click( dialog, "btnMoveUp" );
          Select( grid, 2 );
          // The delete asks for confirmation, and the nested dialog callback presses "Yes" on that
          // message.
          HostTests.WithDialog( () => Click( dialog, "btnDelete" ), message => HostTests.All( message ).OfType<Button>().First( b => b.Text == "Yes" ).PerformClick() );
          // Typed values are kept without Enter: when the focus moves to OK, and on OK itself.
          Type( grid, grid.DataRows[ 0 ].Cells[ 1 ], "3", false );
          HostTests.Find<Control>( dialog, "btnOK" ).Focus();
          Type( grid, grid.DataRows[ 1 ].Cells[ 1 ], "4", false );
          Click( dialog, "btnOK" );
        } );

        Assert.Equal( "Column1:String,Column2:String b|3,a|4", Choices( combo ) );
        // Both Changing events come before either Changed event, and each Changed event already
        // sees 2 items. So the dialog writes columns and items only on OK, as one change.
        Assert.Equal( new[] { "-Columns", "-Items", "+Columns2", "+Items2" }, changes );
      }
    }

    [Fact]
    public void ItemsEditorLeavesAComboBoxOnCancelAndWritesAComboBoxEditorsTemplateOnOk()
    {
      using( DesignHost host = HostTests.Open() )
      {
        WinComboBox combo = ( WinComboBox )host.Add( typeof( WinComboBox ) );
        ComboBoxEditor editor = ( ComboBoxEditor )host.Add( typeof( ComboBoxEditor ) );
        // The editor's template starts as "A:String,B:Int32 x|2".
        editor.TemplateControl.Columns.AddRange( new[] { new ColumnInfo( "A", typeof( string ) ), new ColumnInfo( "B", typeof( int ) ) } );
        editor.Items.Add( "x", 2 );
        foreach( object component in new object[] { combo, editor } )
        {
          // The property grid's "..." button opens the editor.
          host.Selection.SetSelectedComponents( new[] { component } );
          // The last PropertyGrid among the open forms is taken as the one that shows the host's
          // selection.
          PropertyGrid grid = Application.OpenForms.Cast<Form>().SelectMany( f => f.Controls.OfType<PropertyGrid>() ).Last();
          grid.SelectedGridItem = Item( grid, "Items" );
          Assert.NotNull( HostTests.WithDialog( HostTests.All( grid ).OfType<Button>().Single( b => b.Visible ).PerformClick, dialog =>
          {
            // btnMinus opens a column removal dialog; checking entry 0 and pressing OK there
            // removes column A.
            HostTests.WithDialog( () => Click( dialog, "btnMinus" ), removal =>
            {
              HostTests.Find<CheckedListBox>( removal, "checkedListBoxColumns" ).SetItemChecked( 0, true );
              Click( removal, "btnOK" );
            } );
            Click( dialog, ( component == combo ) ? "btnCancel" : "btnOK" );
          } ) );
        }

        // The combo's dialog was cancelled, so it keeps its default column. The editor's dialog
        // was confirmed, so column A and its value x are gone.
        Assert.Equal( "Column1:String ", Choices( combo ) );
        Assert.Equal( "B:Int32 2", Choices( editor.TemplateControl ) );
      }
    }

    [Fact]
    public void ColumnPropertyEditsRetypeAndRenameTheColumnButRefuseAUsedName()
    {
      using( DesignHost host = HostTests.Open() )
      {
        WinComboBox combo = ( WinComboBox )host.Add( typeof( WinComboBox ) );
        SetItems( host, combo, dialog =>
        {
          GridControl grid = HostTests.Find<ItemsSelectorGridControl>( dialog, "gridControl1" );
          PropertyGrid properties = HostTests.Find<ColumnPropertyGrid>( dialog, "columnPropertyGrid1" );
          Click( dialog, "btnAddItem" );
          Click( dialog, "btnAddItem" );
          grid.DataRows[ 0 ].Cells[ 0 ].Value = "7";
          grid.DataRows[ 1 ].Cells[ 0 ].Value = "x";
          // The edited column is made Int32 while its cells hold "7" and "x". The final result
          // keeps 7 and gives the "x" row an empty value.
          Set( properties, "DataType", "System.Int32" );
          Click( dialog, "btnPlus" );
          // Column1 is already used, so this rename must bring up a message; the empty callback
          // just lets the message close.
          Assert.NotNull( HostTests.WithDialog( () => Set( properties, "Name", "Column1" ), message => { } ) );
          grid.CurrentColumn = grid.Columns[ 0 ];
          Set( properties, "Name", "Code" );
          // The removed current column's properties give way to those of the column now at its place.
          Click( dialog, "btnPlus" );
          HostTests.WithDialog( () => Click( dialog, "btnMinus" ), removal =>
          {
            CheckedListBox list = HostTests.Find<CheckedListBox>( removal, "checkedListBoxColumns" );
            list.SetItemChecked( list.Items.Count - 1, true );
            Click( removal, "btnOK" );
          } );
          Assert.Equal( "Column2", ( ( ColumnPropertyGrid )properties ).EditedColumn.Name );
          // With no column edited, a column is still resized and sorted.
          grid.CurrentColumn = null;
          grid.Columns[ 1 ].Width = 50;
          grid.Columns[ 1 ].SortDirection = SortDirection.Ascending;
          Click( dialog, "btnOK" );
        } );

        // Column1 became Code with type Int32, and Column2 stays String. The third column added
        // later was removed, and the row holding "x" ends up empty, which gives "7|,|".
        Assert.Equal( "Code:Int32,Column2:String 7|,|", Choices( combo ) );
      }
    }

    [Fact]
    public void BoundColumnsAreChosenFromTheDropDownGridsDataSource()
    {
      using( DesignHost host = HostTests.Open() )
      {
        WinComboBox combo = ( WinComboBox )host.Add( typeof( WinComboBox ) );
        DataTable table = new DataTable();
        table.Columns.Add( "Name" );
        table.Columns.Add( "Price", typeof( decimal ) );
        // As in the first test, setting DataSource empties the combo's columns, so Price ends up
        // as the only column.
        TypeDescriptor.GetProperties( combo )[ "DataSource" ].SetValue( combo, table );
        SetItems( host, combo, dialog =>
        {
          HostTests.WithDialog( () => Click( dialog, "btnPlus" ), selector =>
          {
            ListBox fields = HostTests.Find<ListBox>( selector, "listBoxFields" );
            // The selector lists the table's column names in their order.
            Assert.Equal( "Name,Price", string.Join( ",", fields.Items.Cast<object>() ) );
            fields.SelectedIndex = 1;
            Click( selector, "btnOK" );
          } );
          Click( dialog, "btnOK" );
        } );

        Assert.Equal( "Price:Decimal ", Choices( combo ) );
      }
    }
  }
}
