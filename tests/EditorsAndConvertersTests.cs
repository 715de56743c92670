/*
 * Tests of the property grid's type editors and of type converters: the gradient stops dialog, the
 * error behaviors drop-down, the converters for DataType, FormatSpecifier and GroupBy, and
 * ColumnInfo's converter. Item selects components and walks the property grid by a dotted path.
 * Edit clicks the selected item's editor button through the grid's private view, which serves as
 * the IWindowsFormsEditorService. Drop-down work runs from Application.Idle. Each test records
 * what the editor showed and then asserts on both that and the values written back. Selection
 * supplies the several-object context that converters receive when many components are selected.
 */
using System;
using System.Collections;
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

    // Selects the component (or the array of components) and returns its property grid item at
    // the path ("A.B").
    private static GridItem Item( DesignHost host, object component, string path )
    {
      // An object[] is selected as several components; any other value is selected as a single
      // one.
      host.Selection.SetSelectedComponents( component as object[] ?? new[] { component } );
      GridItem item = Grid( host ).SelectedGridItem;
      while( item.Parent != null )
        item = item.Parent;
      foreach( string label in path.Split( '.' ) )
        item = item.GridItems.Cast<GridItem>().SelectMany( i => i.GridItemType == GridItemType.Category ? i.GridItems.Cast<GridItem>() : new[] { i } ).First( i => i.Label == label );
      return Grid( host ).SelectedGridItem = item;
    }

    private static PropertyGrid Grid( DesignHost host )
    {
      // The property grid is the single one on the form that holds the design surface's view.
      return ( ( Control )host.Surface.View ).FindForm().Controls.OfType<PropertyGrid>().Single();
    }

    // Clicks the selected item's editor button; a drop-down is handed to onDropDown when shown
    // (Mono's drop-down loop runs no timers), then closed.
    private static void Edit( DesignHost host, Action onDropDown = null )
    {
      // The grid's private property_grid_view field holds the view that serves as the editor
      // service.
      IWindowsFormsEditorService view = ( IWindowsFormsEditorService )typeof( PropertyGrid ).GetField( "property_grid_view", Hidden ).GetValue( Grid( host ) );
      EventHandler idle = null;
      // The handler removes itself so that it runs once. The finally block closes the drop-down
      // even when the callback's assertion throws, so the button click below can return.
      idle = delegate { Application.Idle -= idle; try { onDropDown(); } finally { view.CloseDropDown(); } };
      if( onDropDown != null )
        Application.Idle += idle;
      view.GetType().GetMethod( "DialogButtonClicked", Hidden ).Invoke( view, new object[] { view, EventArgs.Empty } );
      // The handler is removed again in case no drop-down was shown and Idle never fired, so it
      // cannot run later.
      Application.Idle -= idle;
    }

    // The item's drop-down texts; a text picked; the text .NET's grid shows (Mono's shows strings as they are).
    private static string[] Listed( GridItem item )
    {
      // AcceptedValues is not on GridItem, so it is read by reflection from the item's runtime
      // type.
      return ( ( IEnumerable )item.GetType().GetProperty( "AcceptedValues" ).GetValue( item ) ).Cast<string>().ToArray();
    }

    private static void Pick( GridItem item, string text )
    {
      item.GetType().GetMethod( "SetValue" ).Invoke( item, new object[] { text, null } );
    }

    private static string Shown( GridItem item )
    {
      // The item itself serves as the converter's context, so the converter sees the selected
      // instance.
      return item.PropertyDescriptor.Converter.ConvertToString( ( ITypeDescriptorContext )item, item.Value );
    }

    private static void Click( object control )
    {
      control.GetType().GetMethod( "OnClick", Hidden ).Invoke( control, new object[] { EventArgs.Empty } );
    }

    private static void Press( Form form, string text )
    {
      // Single throws unless exactly one control on the form has that text.
      Click( HostTests.All( form ).Single( c => c.Text == text ) );
    }

    // The context .NET's grid gives for several selected objects (Mono's gives the first one).
    private class Selection : ITypeDescriptorContext
    {
      private readonly object[] m_objects;
      public Selection( params object[] objects ) { m_objects = objects; }
      /// <summary>
      /// Instance is the whole array. The other members return nothing, so converters have only
      /// Instance to go on.
      /// </summary>
      public object Instance { get { return m_objects; } }
      public IContainer Container { get { return null; } }
      public PropertyDescriptor PropertyDescriptor { get { return null; } }
      public void OnComponentChanged() { }
      public bool OnComponentChanging() { return true; }
      public object GetService( Type serviceType ) { return null; }
    }

    [Fact]
    public void GradientStopsEditorAddsRemovesAndEditsStopsAndWritesThemBackOnOK()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = ( GridControl )host.Add( typeof( GridControl ) );
        GradientStopList stops = grid.GradientMap.GradientStops;
        stops.Add( new GradientStop( 1, Color.Blue ) );
        // The stops are added out of offset order, and one colour is half transparent (alpha 128).
        stops.Add( new GradientStop( 0, Color.FromArgb( 128, Color.Red ) ) );
        List<string> changes = new List<string>();
        IComponentChangeService service = ( IComponentChangeService )host.Host.GetService( typeof( IComponentChangeService ) );
        Action<MemberDescriptor> log = m => changes.Add( m.Name + " " + string.Join( ",", stops.Cast<GradientStop>().Select( s => s.Offset ) ) );
        service.ComponentChanging += ( s, e ) => log( e.Member );
        service.ComponentChanged += ( s, e ) => log( e.Member );
        Item( host, grid, "GradientMap.GradientStops" );
        string shown = null;
        Color right = Color.Empty, picked = Color.Empty;

        HostTests.WithDialog( () => Edit( host ), form =>
        {
          GridControl rows = HostTests.All( form ).OfType<GridControl>().Single();
          // Rows are read sorted. The Color cell shows the opaque colour and the Alpha column
          // shows the alpha, so red at 128 appears as "0 128 ffff0000".
          shown = string.Join( ";", rows.GetSortedDataRows( true ).Select( r => r.Cells[ "Offset" ].Value + " " + r.Cells[ "Alpha" ].Value + " " + r.Cells[ "Color" ].BackColor.Name ) );
          Control preview = HostTests.All( form ).OfType<GroupBox>().Single();
          Bitmap bitmap = new Bitmap( preview.Width, preview.Height );
          preview.DrawToBitmap( bitmap, preview.ClientRectangle );
          // A pixel near the right edge of the preview should be the blue of the offset 1 stop.
          right = bitmap.GetPixel( preview.Width - 7, 35 );
          Press( form, "Add" );
          DataRow added = rows.DataRows[ 2 ];
          added.Cells[ "Offset" ].Value = 0.5;
          // "1.5" is typed over the 0.5, yet the final offsets are 0 and 0.5, so the typed value
          // is not kept.
          ComboBoxDesignerTests.Type( rows, added.Cells[ "Offset" ], "1.5" );
          added.Cells[ "Alpha" ].Value = 64;
          HostTests.WithDialog( () => Click( added.Cells[ "Color" ] ), colors =>
          {
            Control swatch = HostTests.All( colors ).Last( c => c.GetType().Name == "SmallColorControl" );
            picked = ( Color )swatch.GetType().GetProperty( "InternalColor" ).GetValue( swatch );
            Click( swatch );
            Press( colors, "OK" );
          } );
          // DataRows[0] is the offset 1 stop, since removing it leaves offsets 0 and 0.5.
          rows.CurrentRow = rows.DataRows[ 0 ];
          Press( form, "Remove" );
          Press( form, "OK" );
        } );

        Assert.Equal( "0 128 ffff0000;1 255 ff0000ff", shown );
        Assert.True( right.B > 240 && right.R < 16, right.ToString() );
        // One Changing and Changed pair is raised on OK. Before it the list is 1,0; after it the
        // list is rewritten in offset order as 0,0.5.
        Assert.Equal( new[] { "GradientStops 1,0", "GradientStops 0,0.5" }, changes );
        Assert.Equal( new[] { 0, 0.5 }, stops.Cast<GradientStop>().Select( s => s.Offset ) );
        // The picked swatch colour is stored with the alpha 64 from the Alpha column.
        Assert.Equal( new[] { Color.FromArgb( 128, Color.Red ), Color.FromArgb( 64, picked ) }, stops.Cast<GradientStop>().Select( s => s.Color ) );
      }
    }

    [Fact]
    public void ErrorBehaviorsDropDownShowsACheckBoxPerFlagAndReturnsTheCheckedFlags()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = ( GridControl )host.Add( typeof( GridControl ) );
        grid.ErrorBehaviors = ErrorBehaviors.ShowErrorIcon | ErrorBehaviors.CancelEdit;
        Item( host, grid, "ErrorBehaviors" );
        string shown = null;

        Edit( host, () =>
        {
          CheckedListBox list = Application.OpenForms.Cast<Form>().SelectMany( HostTests.All ).OfType<ErrorBehaviorsSelector>().Single().Controls.OfType<CheckedListBox>().Single();
          shown = string.Join( ",", list.Items.Cast<string>().Select( ( name, i ) => name + ( list.GetItemChecked( i ) ? "+" : "-" ) ) );
          list.SetItemChecked( 1, true );
          list.SetItemChecked( 2, false );
        } );

        // There is one check box per flag, in declaration order, and the set flags start out
        // checked.
        Assert.Equal( "ShowErrorIcon+,ShowErrorText-,CancelEdit+", shown );
        // After checking ShowErrorText and unchecking CancelEdit, closing the drop-down writes
        // ShowErrorIcon|ShowErrorText.
        Assert.Equal( ErrorBehaviors.ShowErrorIcon | ErrorBehaviors.ShowErrorText, grid.ErrorBehaviors );
      }
    }

    [Fact]
    public void ConvertersListDataTypesFormatNamesAndGroupFieldsAndTurnNamesIntoValues()
    {
      using( DesignHost host = HostTests.Open() )
      {
        GridControl grid = HostTests.AddGrid( host );
        HostTests.Invoke( host, grid, "Add column (unbound)" );
        HostTests.Invoke( host, grid, "Add column (unbound)" );
        HostTests.Invoke( host, grid, "Add group" );
        Column column = grid.Columns[ 0 ];
        Group group = grid.GroupTemplates[ 0 ];
        // The group groups by the first column's field name, zeta.
        group.GroupBy = column.FieldName = "zeta";
        grid.Columns[ 1 ].FieldName = "Alpha";

        string[] types = Listed( Item( host, column, "DataType" ) );
        Pick( Item( host, column, "DataType" ), "System.DateTime" );
        string[] formats = Listed( Item( host, column, "FormatSpecifier" ) );
        Pick( Item( host, column, "FormatSpecifier" ), "Long date" );
        string[] fields = Listed( Item( host, group, "GroupBy" ) );
        Pick( Item( host, group, "GroupBy" ), "(none)" );

        // The list has 16 data types, with System.Boolean first and System.Drawing.Image last.
        Assert.Equal( new[] { 16, 0, 15 }, new[] { types.Length, Array.IndexOf( types, "System.Boolean" ), Array.IndexOf( types, "System.Drawing.Image" ) } );
        Assert.Equal( typeof( DateTime ), column.DataType );
        Assert.Equal( new[] { "Short date", "Long date", "General date", "Full date", "MonthDay", "YearMonth", "Short time", "Long time" }, formats );
        // A format picked by name is stored as its code ("Long date" as "D") and shown by name
        // again.
        Assert.Equal( new[] { "D", "Long date" }, new[] { column.FormatSpecifier, Shown( Item( host, column, "FormatSpecifier" ) ) } );
        // "(none)" comes first, followed by the field names of the grid's columns.
        Assert.Equal( new[] { "(none)", "Alpha", "zeta" }, fields );
        // Picking "(none)" stores an empty GroupBy, which is shown as "(none)".
        Assert.Equal( new[] { "", "(none)" }, new[] { group.GroupBy, Shown( Item( host, group, "GroupBy" ) ) } );

        // Several columns selected: a name becomes its code for all of them when they share one
        // data type; with mixed data types, the text is stored as typed.
        grid.Columns[ 1 ].DataType = typeof( DateTime );
        Pick( Item( host, new object[] { grid.Columns[ 1 ], column }, "FormatSpecifier" ), "Short date" );
        Assert.Equal( new[] { "d", "d" }, new[] { grid.Columns[ 1 ].FormatSpecifier, column.FormatSpecifier } );
        grid.Columns[ 1 ].DataType = typeof( double );
        Pick( Item( host, new object[] { grid.Columns[ 1 ], column }, "FormatSpecifier" ), "Scientific" );
        Assert.Equal( new[] { "Scientific", "Scientific" }, new[] { grid.Columns[ 1 ].FormatSpecifier, column.FormatSpecifier } );
      }
    }

    [Fact]
    public void FormatNamesNeedOneDataTypeAndGroupFieldsAParentGrid()
    {
      Column number = new Column( "a", typeof( int ) ), date = new Column( "b", typeof( DateTime ) );
      TypeConverter converter = TypeDescriptor.GetProperties( number )[ "FormatSpecifier" ].Converter;

      // For "d": two Int32 columns give "Decimal", a single DateTime column gives "Short date",
      // and mixed types leave "d" as it is.
      Assert.Equal( new[] { "Decimal", "Short date", "d" }, new[] { new Selection( number, number ), new Selection( date ), new Selection( number, date ) }.Select( c => converter.ConvertToString( c, "d" ) ) );
      // Text that is not a format name passes through unchanged.
      Assert.Equal( "0.00", converter.ConvertFrom( new Selection( number ), null, "0.00" ) );
      Assert.Equal( "Decimal", converter.ConvertFrom( new Selection( number, date ), null, "Decimal" ) );
      // With mixed data types, no standard values are offered at all, not even an empty list.
      Assert.False( converter.GetStandardValuesSupported( new Selection( number, date ) ) );
      Assert.Null( converter.GetStandardValues( new Selection( number, date ) ) );
      // A group with no parent grid offers only "(none)".
      Assert.Equal( new[] { "(none)" }, new GroupByConverter().GetStandardValues( new Selection( new Group() ) ).Cast<string>() );
    }

    [Fact]
    public void ColumnInfoExpandsAndIsWrittenAsItsConstructorCall()
    {
      // The arguments are name, type, width 80, sort index 0, sort direction and visible false, in
      // the order the last assertion prints them.
      ColumnInfo info = new ColumnInfo( "Price", typeof( decimal ), 80, 0, ColumnSortDirection.Descending, false );
      TypeConverter converter = TypeDescriptor.GetConverter( info );
      Hashtable values = new Hashtable();
      foreach( PropertyDescriptor property in converter.GetProperties( info ) )
        values[ property.Name ] = property.GetValue( info );
      // The InstanceDescriptor is what code serialization writes; its MemberInfo must be the
      // six-argument constructor.
      InstanceDescriptor code = ( InstanceDescriptor )converter.ConvertTo( info, typeof( InstanceDescriptor ) );
      // CreateInstance rebuilds a ColumnInfo from the table of expanded property values.
      ColumnInfo created = ( ColumnInfo )converter.CreateInstance( null, values );

      Assert.Equal( typeof( ColumnInfo ).GetConstructor( new[] { typeof( string ), typeof( Type ), typeof( int ), typeof( int ), typeof( ColumnSortDirection ), typeof( bool ) } ), code.MemberInfo );
      // Both the rebuilt object and the one made by the constructor call must match the original's
      // values.
      foreach( ColumnInfo made in new[] { created, ( ColumnInfo )code.Invoke() } )
        Assert.Equal( "Price System.Decimal 80 0 Descending False", string.Join( " ", made.Name, made.DataType, made.Width, made.SortIndex, made.SortDirection, made.Visible ) );
    }
  }
}
