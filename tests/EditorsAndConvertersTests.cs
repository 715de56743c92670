using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Example;
using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Design;
using Xunit;

namespace Tests
{
  public class EditorsAndConvertersTests
  {
    private const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;

    private static PropertyGrid PropertyGridOf( DesignHost host )
    {
      return ( ( Control )host.Surface.View ).FindForm().Controls.OfType<PropertyGrid>().Single();
    }

    /// <summary>
    /// Selects the components and returns the property grid's item at the path ("A.B").
    /// </summary>
    private static GridItem Item( DesignHost host, string path, params object[] components )
    {
      host.Selection.SetSelectedComponents( components );
      PropertyGrid grid = PropertyGridOf( host );
      GridItem item = grid.SelectedGridItem;
      while( item.Parent != null )
        item = item.Parent;
      foreach( string label in path.Split( '.' ) )
        item = item.GridItems.Cast<GridItem>().SelectMany( i => i.GridItemType == GridItemType.Category ? i.GridItems.Cast<GridItem>() : new[] { i } ).First( i => i.Label == label );
      grid.SelectedGridItem = item;
      return item;
    }

    /// <summary>
    /// Clicks the selected item's editor button: the property grid calls the editor with the item
    /// as context and itself as the editor service, and stores the value returned.
    /// </summary>
    /// <summary>
    /// Clicks the selected item's editor button: the property grid calls the editor with the item
    /// as context and itself as the editor service, and stores the value returned. A drop-down
    /// is handed to onDropDown once shown (Mono's drop-down loop runs no timers), then closed.
    /// </summary>
    private static void Edit( DesignHost host, Action onDropDown = null )
    {
      IWindowsFormsEditorService view = ( IWindowsFormsEditorService )typeof( PropertyGrid ).GetField( "property_grid_view", Hidden ).GetValue( PropertyGridOf( host ) );
      EventHandler idle = null;
      idle = delegate
      {
        Application.Idle -= idle;
        try
        {
          onDropDown();
        }
        finally
        {
          view.CloseDropDown();
        }
      };
      if( onDropDown != null )
        Application.Idle += idle;
      view.GetType().GetMethod( "DialogButtonClicked", Hidden ).Invoke( view, new object[] { view, EventArgs.Empty } );
      Application.Idle -= idle;
    }

    private static void Click( object control )
    {
      control.GetType().GetMethod( "OnClick", Hidden ).Invoke( control, new object[] { EventArgs.Empty } );
    }

    private static IEnumerable<Control> All( Control parent )
    {
      return parent.Controls.Cast<Control>().SelectMany( c => new[] { c }.Concat( All( c ) ) );
    }

    private static Control Find( Form form, string name )
    {
      return form.Controls.Find( name, true ).Single();
    }

    [Fact]
    public void GradientStopsEditorAddsRemovesAndEditsStopsAndWritesThemBackOnOK()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = ( GridControl )host.Add( typeof( GridControl ) );
        GradientStopList stops = grid.GradientMap.GradientStops;
        stops.Add( new GradientStop( 1, Color.Blue ) );
        stops.Add( new GradientStop( 0, Color.FromArgb( 128, Color.Red ) ) );
        List<string> changes = new List<string>();
        IComponentChangeService changeService = ( IComponentChangeService )host.Host.GetService( typeof( IComponentChangeService ) );
        ComponentChangingEventHandler changing = ( s, e ) => changes.Add( e.Member.Name + " " + string.Join( ",", stops.Cast<GradientStop>().Select( stop => stop.Offset ) ) );
        changeService.ComponentChanging += changing;
        changeService.ComponentChanged += ( s, e ) => changing( s, new ComponentChangingEventArgs( e.Component, e.Member ) );
        Item( host, "GradientMap.GradientStops", grid );
        string shown = null;
        Color right = Color.Empty, picked = Color.Empty;

        HostTests.WithDialog( () => Edit( host ), form =>
        {
          GridControl stopsGrid = ( GridControl )Find( form, "gridControl1" );
          shown = string.Join( ";", stopsGrid.GetSortedDataRows( true ).Select( r => r.Cells[ "Offset" ].Value + " " + r.Cells[ "Alpha" ].Value + " " + r.Cells[ "Color" ].BackColor.Name ) );
          Control preview = Find( form, "groupBoxPreview" );
          using( Bitmap bitmap = new Bitmap( preview.Width, preview.Height ) )
          {
            preview.DrawToBitmap( bitmap, new Rectangle( Point.Empty, bitmap.Size ) );
            right = bitmap.GetPixel( preview.Width - 7, preview.Height / 2 + 5 );
          }
          Click( Find( form, "buttonAdd" ) );
          DataRow added = stopsGrid.DataRows[ 2 ];
          added.Cells[ "Offset" ].Value = 0.5;
          added.Cells[ "Alpha" ].Value = 64;
          HostTests.WithDialog( () => Click( added.Cells[ "Color" ] ), colorDialog =>
          {
            Control swatch = All( colorDialog ).Last( c => c.GetType().Name == "SmallColorControl" );
            picked = ( Color )swatch.GetType().GetProperty( "InternalColor" ).GetValue( swatch );
            Click( swatch );
            All( colorDialog ).OfType<Button>().Single( b => b.Text == "OK" ).PerformClick();
          } );
          stopsGrid.CurrentRow = stopsGrid.DataRows[ 0 ];
          Click( Find( form, "buttonRemove" ) );
          Click( Find( form, "winButtonOK" ) );
        } );

        Assert.Equal( "0 128 ffff0000;1 255 ff0000ff", shown );
        Assert.True( right.B > 240 && right.R < 16, right.ToString() );
        Assert.Equal( new[] { "GradientStops 1,0", "GradientStops 0,0.5" }, changes );
        Assert.Equal( new[] { 0, 0.5 }, stops.Cast<GradientStop>().Select( s => s.Offset ) );
        Assert.Equal( new[] { Color.FromArgb( 128, Color.Red ).ToArgb(), Color.FromArgb( 64, picked ).ToArgb() }, stops.Cast<GradientStop>().Select( s => s.Color.ToArgb() ) );
      }
    }

    [Fact]
    public void ErrorBehaviorsDropDownShowsACheckBoxPerFlagAndReturnsTheCheckedFlags()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = ( GridControl )host.Add( typeof( GridControl ) );
        grid.ErrorBehaviors = ErrorBehaviors.ShowErrorIcon | ErrorBehaviors.CancelEdit;
        Item( host, "ErrorBehaviors", grid );
        string shown = null;

        Edit( host, () =>
        {
          CheckedListBox list = Application.OpenForms.Cast<Form>().SelectMany( All ).OfType<ErrorBehaviorsSelector>().Single().Controls.OfType<CheckedListBox>().Single();
          shown = string.Join( ",", list.Items.Cast<string>().Select( ( name, i ) => name + ( list.GetItemChecked( i ) ? "+" : "-" ) ) );
          list.SetItemChecked( 1, true );
          list.SetItemChecked( 2, false );
        } );

        Assert.Equal( "ShowErrorIcon+,ShowErrorText-,CancelEdit+", shown );
        Assert.Equal( ErrorBehaviors.ShowErrorIcon | ErrorBehaviors.ShowErrorText, grid.ErrorBehaviors );
      }
    }
  }
}
