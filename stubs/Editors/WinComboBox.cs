// Stand-in of the runtime editors library's combo box: a text box with side buttons and a drop-down
// grid, whose columns (ColumnInfo) and items (ComboBoxItem, one value per column) are kept in plain
// lists. Left out: the drop-down popup itself (the drop-down grid is created and bound, never
// shown), filling the drop-down grid from Columns and Items, reading items from the data source,
// free-text checks, automatic column widths, and code serialization of the items.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Xceed.Grid;

namespace Xceed.Editors
{
  [Designer( "Xceed.Editors.Design.WinComboBoxDesigner, Xceed.Grid.Design" )]
  public class WinComboBox : WinTextBox, ISupportInitialize
  {
    public WinComboBox()
    {
      m_columns = new ColumnInfoList();
      m_items = new ComboBoxItemList();
      m_sideButtons = new WinButtonList( this );
      m_dropDownControl = new GridControl();
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public ColumnInfoList Columns
    {
      get
      {
        return m_columns;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [Editor( "Xceed.Editors.Design.ItemsUIEditor, Xceed.Grid.Design", typeof( UITypeEditor ) )]
    public ComboBoxItemList Items
    {
      get
      {
        return m_items;
      }
    }

    // The buttons beside the text area; adding one makes it a child control docked on the right.
    public WinButtonList SideButtons
    {
      get
      {
        return m_sideButtons;
      }
    }

    public WinButton DropDownButton
    {
      get
      {
        return m_dropDownButton;
      }
      set
      {
        m_dropDownButton = value;
      }
    }

    public void SetDropDownButtonDefaults( WinButton button )
    {
      // The same look and size as the items dialog gives its own drop-down button.
      button.ButtonType = new ButtonType( ( ButtonBackgroundImageType )2, ( ButtonImageType )41 );
      button.CanSelect = false;
      button.CausesValidation = false;
      button.Dock = DockStyle.Right;
      button.Width = 17;
    }

    // The grid shown in the drop-down; it is bound to the combo box's data source and member.
    public GridControl DropDownControl
    {
      get
      {
        return m_dropDownControl;
      }
    }

    public object DataSource
    {
      get
      {
        return m_dataSource;
      }
      set
      {
        m_dataSource = value;
        m_dropDownControl.DataSource = value;
      }
    }

    public string DataMember
    {
      get
      {
        return m_dataMember;
      }
      set
      {
        m_dataMember = value;
        m_dropDownControl.DataMember = value;
      }
    }

    // The name of the column whose value is the selected value.
    public string ValueMember
    {
      get
      {
        return m_valueMember;
      }
      set
      {
        m_valueMember = value;
      }
    }

    public bool AllowFreeText
    {
      get
      {
        return m_allowFreeText;
      }
      set
      {
        m_allowFreeText = value;
      }
    }

    public ColumnWidthAdjustment ColumnWidthAdjustment
    {
      get
      {
        return m_columnWidthAdjustment;
      }
      set
      {
        m_columnWidthAdjustment = value;
      }
    }

    public ComboBoxItem SelectedItem
    {
      get
      {
        return m_selectedItem;
      }
      set
      {
        if( m_selectedItem == value )
          return;

        m_selectedItem = value;

        object selectedValue = this.SelectedValue;
        this.Text = ( selectedValue == null ) ? string.Empty : selectedValue.ToString();

        if( this.SelectedItemChanged != null )
        {
          this.SelectedItemChanged( this, EventArgs.Empty );
        }
      }
    }

    // The selected item's value in the ValueMember column, or in the first column when no value
    // member is set.
    public object SelectedValue
    {
      get
      {
        if( m_selectedItem == null )
          return null;

        int index = 0;

        if( !string.IsNullOrEmpty( m_valueMember ) )
        {
          index = -1;

          for( int i = 0; i < m_columns.Count; i++ )
          {
            if( ( ( ColumnInfo )( ( IList )m_columns )[ i ] ).Name == m_valueMember )
            {
              index = i;
              break;
            }
          }
        }

        if( index < 0 || index >= m_selectedItem.ValueCount )
          return null;

        return m_selectedItem[ index ];
      }
    }

    public event EventHandler SelectedItemChanged;

    void ISupportInitialize.BeginInit()
    {
    }

    void ISupportInitialize.EndInit()
    {
    }

    // The drop-down grid has no parent, so it binds through the combo box's binding context.
    protected override void OnBindingContextChanged( EventArgs e )
    {
      m_dropDownControl.BindingContext = this.BindingContext;
      base.OnBindingContextChanged( e );
    }

    private ColumnInfoList m_columns;
    private ComboBoxItemList m_items;
    private WinButtonList m_sideButtons;
    private WinButton m_dropDownButton;
    private GridControl m_dropDownControl;
    private object m_dataSource;
    private string m_dataMember = string.Empty;
    private string m_valueMember = string.Empty;
    private bool m_allowFreeText = true;
    private ColumnWidthAdjustment m_columnWidthAdjustment;
    private ComboBoxItem m_selectedItem;
  }

  public class WinButtonList : Collection<WinButton>
  {
    internal WinButtonList( Control owner )
    {
      m_owner = owner;
    }

    protected override void InsertItem( int index, WinButton item )
    {
      base.InsertItem( index, item );
      item.Dock = DockStyle.Right;
      m_owner.Controls.Add( item );
    }

    protected override void RemoveItem( int index )
    {
      m_owner.Controls.Remove( this[ index ] );
      base.RemoveItem( index );
    }

    protected override void ClearItems()
    {
      foreach( WinButton button in this )
      {
        m_owner.Controls.Remove( button );
      }

      base.ClearItems();
    }

    private Control m_owner;
  }

  public class ColumnInfoList : CollectionBase
  {
    public int Add( ColumnInfo column )
    {
      return this.List.Add( column );
    }

    public void AddRange( ColumnInfo[] columns )
    {
      foreach( ColumnInfo column in columns )
      {
        this.List.Add( column );
      }
    }
  }

  public class ComboBoxItemList : CollectionBase
  {
    public ComboBoxItem this[ int index ]
    {
      get
      {
        return ( ComboBoxItem )this.List[ index ];
      }
    }

    // Adds an item holding these values, one per column.
    public int Add( params object[] values )
    {
      return this.List.Add( new ComboBoxItem( values ) );
    }
  }

  [TypeConverter( "Xceed.Editors.Design.ColumnInfoConverter, Xceed.Grid.Design" )]
  public class ColumnInfo
  {
    public ColumnInfo()
      : this( string.Empty, typeof( string ) )
    {
    }

    public ColumnInfo( string name, Type dataType )
      : this( name, dataType, 100, -1, ColumnSortDirection.None, true )
    {
    }

    public ColumnInfo( string name, Type dataType, int width, int sortIndex, ColumnSortDirection sortDirection, bool visible )
      : this( name, dataType, width, sortIndex, ( SortDirection )sortDirection, visible )
    {
    }

    public ColumnInfo( string name, Type dataType, int width, int sortIndex, SortDirection sortDirection, bool visible )
    {
      m_name = name;
      m_dataType = dataType;
      m_width = width;
      m_sortIndex = sortIndex;
      m_sortDirection = sortDirection;
      m_visible = visible;
    }

    public string Name
    {
      get
      {
        return m_name;
      }
      set
      {
        m_name = value;
      }
    }

    [TypeConverter( "Xceed.Grid.Design.DataTypeConverter, Xceed.Grid.Design" )]
    public Type DataType
    {
      get
      {
        return m_dataType;
      }
      set
      {
        m_dataType = value;
      }
    }

    public int Width
    {
      get
      {
        return m_width;
      }
      set
      {
        m_width = value;
      }
    }

    public int SortIndex
    {
      get
      {
        return m_sortIndex;
      }
      set
      {
        m_sortIndex = value;
      }
    }

    public SortDirection SortDirection
    {
      get
      {
        return m_sortDirection;
      }
      set
      {
        m_sortDirection = value;
      }
    }

    public bool Visible
    {
      get
      {
        return m_visible;
      }
      set
      {
        m_visible = value;
      }
    }

    // The visibility set at design time, which the design grid keeps in its column's Tag.
    public bool GetDesignTimeVisibility()
    {
      return m_visible;
    }

    // Links this column description to the grid column it was read from; the stand-in keeps no link.
    public void InternalSetColumn( Column column )
    {
    }

    private string m_name;
    private Type m_dataType;
    private int m_width;
    private int m_sortIndex;
    private SortDirection m_sortDirection;
    private bool m_visible;
  }

  // The same values as the grid's SortDirection, into which it is cast.
  public enum ColumnSortDirection
  {
    None = 0,
    Ascending = 1,
    Descending = 2
  }

  public class ComboBoxItem
  {
    public ComboBoxItem( object[] values )
    {
      m_values = values;
    }

    public object[] Values
    {
      get
      {
        return m_values;
      }
    }

    public int ValueCount
    {
      get
      {
        return m_values.Length;
      }
    }

    public object this[ int index ]
    {
      get
      {
        return m_values[ index ];
      }
    }

    private object[] m_values;
  }
}
