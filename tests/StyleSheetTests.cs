/*
 * Tests the style sheet dialog opened by the grid's Apply style sheet verb: the built-in sheets, a
 * sample grid that previews them, loading a sheet from an XML file, OK applying and Cancel not,
 * and dialog bounds kept per user. Each test drives the modal dialog inside WithDialog's callback,
 * which a timer runs while the verb blocks. The grid is checked after the dialog closes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Example;
using Microsoft.Win32;
using Xceed.Grid;
using Xceed.Grid.Design;
using Xceed.UI;
using Xunit;

namespace Tests
{
  public class StyleSheetTests
  {
    private static void ShowStyles( DesignHost host, GridControl grid, System.Action<Form> onShown )
    {
      // The verb blocks on the modal dialog, so onShown receives it from the timer, and whatever
      // onShown leaves open is then closed.
      HostTests.WithDialog( () => HostTests.Invoke( host, grid, "Apply style sheet..." ), onShown );
    }

    // Browses through Mono's file dialog (a form); returns the text of a message box shown after.
    private static string Browse( Form dialog, string file )
    {
      string message = null;
      // A second timer watches for a message box raised by the Open click, keeps its text and
      // closes it; it starts only after the file name is entered.
      Timer timer = new Timer();
      timer.Tick += delegate
      {
        Form box = Application.OpenForms.Cast<Form>().LastOrDefault( f => f.GetType().Name == "MessageBoxForm" );
        if( box == null )
          return;
        timer.Stop();
        message = ( string )box.GetType().GetField( "msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( box );
        box.Close();
      };
      HostTests.WithDialog( () => HostTests.Find<Button>( dialog, "BrowseBtn" ).PerformClick(), files =>
      {
        // The file name goes into the file dialog's editable combo box.
        files.Controls.OfType<ComboBox>().Single( c => c.DropDownStyle == ComboBoxStyle.DropDown ).Text = file;
        timer.Start();
        files.Controls.OfType<Button>().Single( b => b.Text == "Open" ).PerformClick();
      } );
      // If no message box appeared, the result stays null.
      timer.Dispose();
      return message;
    }

    [Fact]
    public void ApplyStyleSheetVerbAppliesTheChosenSheetInOneTransaction()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );
        HostTests.Invoke( host, grid, "Add detail grid" );
        DetailGrid detailGrid = grid.DetailGridTemplates.Single();
        List<string> transactions = new List<string>();
        // The description of each closing transaction is recorded, to show the apply happens in
        // exactly one.
        host.Host.TransactionClosing += delegate { transactions.Add( host.Host.TransactionDescription ); };

        ShowStyles( host, grid, dialog =>
        {
          ListBox list = HostTests.Find<ListBox>( dialog, "StyleListBox" );
          // Four built-in sheets are listed, with Default selected when the dialog opens.
          Assert.Equal( new[] { "Default", "Ocean", "Forest", "Autumn" }, list.Items.Cast<object>().Select( i => i.ToString() ) );
          Assert.Equal( "Default", list.SelectedItem.ToString() );
          // The preview grid has a hidden Country column, Population sorted descending, and five
          // city rows in the first row's detail grid.
          GridControl sample = HostTests.Find<Panel>( dialog, "MainPanel" ).Controls.OfType<GridControl>().Single();
          Assert.False( sample.Columns[ "Country" ].Visible );
          Assert.Equal( SortDirection.Descending, sample.Columns[ "Population" ].SortDirection );
          DetailGrid cities = sample.DataRows[ 0 ].DetailGrids.Single();
          Assert.Equal( 5, cities.DataRows.Count );

          // Index 1 of the UI style combo is expected to be Windows XP.
          HostTests.Find<ComboBox>( dialog, "UIStyleComboBox" ).SelectedIndex = 1;
          Assert.Equal( UIStyle.WindowsXP, sample.UIStyle );
          // Selecting the second sheet updates the preview at once, including two data row styles
          // in its detail grid.
          list.SelectedIndex = 1;
          Assert.Equal( Color.AliceBlue.ToArgb(), sample.BackColor.ToArgb() );
          Assert.Equal( 2, cities.DataRowTemplateStyles.Count );
          HostTests.Find<Button>( dialog, "OkBtn" ).PerformClick();
        } );

        Assert.Equal( new[] { "Apply style sheet" }, transactions );
        Assert.Equal( Color.AliceBlue.ToArgb(), grid.BackColor.ToArgb() );
        // The sheet also reaches the second data row style of the detail grid template.
        Assert.Equal( Color.LightCyan.ToArgb(), detailGrid.DataRowTemplateStyles[ 1 ].BackColor.ToArgb() );
        // Styles created by the sheet are sited, so they belong to the design.
        Assert.All( grid.DataRowTemplateStyles.Concat( detailGrid.DataRowTemplateStyles ), s => Assert.NotNull( s.Site ) );
      }
    }

    [Fact]
    public void BrowseLoadsASheetFileOnceByNameAndRefusesAnotherFile()
    {
      // Forest serialised to a temp file, alongside a file that is not a style sheet.
      string sheetFile = Path.Combine( Path.GetTempPath(), "forest.xml" ), otherFile = Path.Combine( Path.GetTempPath(), "other.xml" );
      using( Stream stream = File.Create( sheetFile ) )
        new System.Xml.Serialization.XmlSerializer( typeof( StyleSheet ) ).Serialize( stream, StyleSheet.Forest );
      File.WriteAllText( otherFile, "<other/>" );

      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );
        ShowStyles( host, grid, dialog =>
        {
          ListBox list = HostTests.Find<ListBox>( dialog, "StyleListBox" );
          // Loading the same file twice adds a single list entry, taking the count from four to
          // five.
          Assert.Null( Browse( dialog, sheetFile ) );
          Assert.Null( Browse( dialog, sheetFile ) );
          Assert.Equal( 5, list.Items.Count );
          Assert.Equal( "FILE: forest.xml", list.SelectedItem.ToString() );
          // A file that does not deserialise shows a message and adds nothing to the list.
          Assert.StartsWith( "Could not load selected XML Style Sheet", Browse( dialog, otherFile ) );
          Assert.Equal( 5, list.Items.Count );
          HostTests.Find<Button>( dialog, "OkBtn" ).PerformClick();
        } );

        // The sheet from the selected file is applied on OK.
        Assert.Equal( Color.Honeydew.ToArgb(), grid.BackColor.ToArgb() );
      }
    }

    [Fact]
    public void CancelChangesNothingAndTheBoundsAreKeptPerUser()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );
        Color backColor = grid.BackColor;
        ShowStyles( host, grid, dialog =>
        {
          HostTests.Find<ListBox>( dialog, "StyleListBox" ).SelectedIndex = 1;
          // Bounds set while the dialog is open are saved, even on Cancel, under the designer's
          // registry path as x,y,width,height.
          dialog.Bounds = new Rectangle( 20, 30, 500, 340 );
          HostTests.Find<Button>( dialog, "CancelBtn" ).PerformClick();
        } );
        using( RegistryKey key = Registry.CurrentUser.OpenSubKey( GridControlDesigner.RegistryDesignerPath ) )
          Assert.Equal( "20,30,500,340", key.GetValue( "StyleEditorBounds" ) );
        Rectangle restored = Rectangle.Empty;
        // Reopening the dialog restores the saved bounds.
        ShowStyles( host, grid, dialog => restored = dialog.Bounds );

        // Cancel leaves the grid's back colour unchanged, although a sheet was selected.
        Assert.Equal( backColor, grid.BackColor );
        Assert.Equal( new Rectangle( 20, 30, 500, 340 ), restored );
      }
    }
  }
}
