// Stand-in of the grid runtime library's columns. A column (a grid element, not a visual one)
// keeps its field name, data type, title, width, visibility, visible index, sort state and fixed
// state, and raises the change events that the design code subscribes to. Cell formatting and
// data conversion are left out.
using System;
using System.ComponentModel;
using Xceed.Grid.Editors;

namespace Xceed.Grid
{
  public class Column : GridElement
  {
    private string m_fieldName = string.Empty;
    private Type m_dataType = typeof( object );
    private string m_title;
    private int m_width = 75;
    private int m_minWidth = 5;
    private int m_maxWidth = int.MaxValue;
    internal int m_visibleIndex = -1;
    internal SortDirection m_sortDirection = SortDirection.None;
    private bool m_fixed;
    private bool m_canBeSorted = true;
    private bool m_canBeGrouped = true;
    private string m_formatSpecifier = string.Empty;
    private object m_tag;
    private CellEditorManager m_cellEditorManager;
    private CellViewerManager m_cellViewerManager;

    public Column()
    {
    }

    public Column( string fieldName )
    {
      m_fieldName = fieldName;
    }

    public Column( string fieldName, Type dataType )
      : this( fieldName )
    {
      m_dataType = dataType;
    }

    protected Column( Column template )
      : base( template )
    {
      m_fieldName = template.m_fieldName;
      m_dataType = template.m_dataType;
      m_title = template.m_title;
      m_width = template.m_width;
      m_minWidth = template.m_minWidth;
      m_maxWidth = template.m_maxWidth;
      m_visibleIndex = template.m_visibleIndex;
      m_fixed = template.m_fixed;
      m_canBeSorted = template.m_canBeSorted;
      m_canBeGrouped = template.m_canBeGrouped;
      m_formatSpecifier = template.m_formatSpecifier;
      m_tag = template.m_tag;
      m_cellEditorManager = template.m_cellEditorManager;
      m_cellViewerManager = template.m_cellViewerManager;
    }

    protected virtual Column CreateInstance()
    {
      return new Column( this );
    }

    internal Column Clone()
    {
      return this.CreateInstance();
    }

    public event EventHandler WidthChanged;
    public event EventHandler VisibleIndexChanged;
    public event EventHandler SortDirectionChanged;
    public event EventHandler FixedChanged;

    public string FieldName
    {
      get { return m_fieldName; }
      set { m_fieldName = ( value == null ) ? string.Empty : value; }
    }

    [TypeConverter( "Xceed.Grid.Design.DataTypeConverter, Xceed.Grid.Design" )]
    public Type DataType
    {
      get { return m_dataType; }
      set { m_dataType = value; }
    }

    [TypeConverter( "Xceed.Grid.Design.FormatSpecifierConverter, Xceed.Grid.Design" )]
    [ApplyToDesigner( true )]
    public string FormatSpecifier
    {
      get { return m_formatSpecifier; }
      set { m_formatSpecifier = value; }
    }

    [ApplyToDesigner( true )]
    public string Title
    {
      get { return ( m_title == null ) ? m_fieldName : m_title; }
      set { m_title = value; this.Invalidate(); }
    }

    [ApplyToDesigner( true )]
    public int Width
    {
      get { return m_width; }
      set
      {
        value = Math.Max( m_minWidth, Math.Min( m_maxWidth, value ) );
        if( m_width == value )
          return;

        m_width = value;
        if( this.WidthChanged != null )
          this.WidthChanged( this, EventArgs.Empty );
        this.Invalidate();
      }
    }

    public int MinWidth
    {
      get { return m_minWidth; }
      set { m_minWidth = value; }
    }

    public int MaxWidth
    {
      get { return m_maxWidth; }
      set { m_maxWidth = value; }
    }

    /// <summary>
    /// Position among the grid's visible columns; setting it moves the other columns along.
    /// </summary>
    public int VisibleIndex
    {
      get { return m_visibleIndex; }
      set
      {
        if( m_visibleIndex == value )
          return;

        if( m_parentGrid != null )
          m_parentGrid.MoveColumn( this, value );
        else
          m_visibleIndex = value;

        this.RaiseVisibleIndexChanged();
      }
    }

    internal void RaiseVisibleIndexChanged()
    {
      if( this.VisibleIndexChanged != null )
        this.VisibleIndexChanged( this, EventArgs.Empty );
    }

    [Browsable( false )]
    public int Index
    {
      get { return ( m_parentGrid == null ) ? -1 : m_parentGrid.Columns.IndexOf( this ); }
    }

    public SortDirection SortDirection
    {
      get { return m_sortDirection; }
      set
      {
        if( m_sortDirection == value )
          return;

        m_sortDirection = value;

        if( m_parentGrid != null )
        {
          if( value == SortDirection.None )
            m_parentGrid.SortedColumns.Remove( this );
          else if( !m_parentGrid.SortedColumns.Contains( this ) )
            m_parentGrid.SortedColumns.Add( this );
        }

        if( this.SortDirectionChanged != null )
          this.SortDirectionChanged( this, EventArgs.Empty );
      }
    }

    [Browsable( false )]
    public int SortIndex
    {
      get { return ( m_parentGrid == null ) ? -1 : m_parentGrid.SortedColumns.IndexOf( this ); }
    }

    public bool Fixed
    {
      get { return m_fixed; }
      set
      {
        if( m_fixed == value )
          return;

        m_fixed = value;
        if( this.FixedChanged != null )
          this.FixedChanged( this, EventArgs.Empty );
      }
    }

    public bool CanBeSorted
    {
      get { return m_canBeSorted; }
      set { m_canBeSorted = value; }
    }

    public bool CanBeGrouped
    {
      get { return m_canBeGrouped; }
      set { m_canBeGrouped = value; }
    }

    public object Tag
    {
      get { return m_tag; }
      set { m_tag = value; }
    }

    public CellEditorManager CellEditorManager
    {
      get { return m_cellEditorManager; }
      set { m_cellEditorManager = value; }
    }

    public void ResetCellEditorManager()
    {
      m_cellEditorManager = null;
    }

    public CellViewerManager CellViewerManager
    {
      get { return m_cellViewerManager; }
      set { m_cellViewerManager = value; }
    }

    public void ResetCellViewerManager()
    {
      m_cellViewerManager = null;
    }

    [Browsable( false )]
    public CellViewerManager CellViewer
    {
      get { return m_cellViewerManager; }
      set { m_cellViewerManager = value; }
    }
  }

  /// <summary>
  /// Column bound to a field of the grid's data source.
  /// </summary>
  public class DataBoundColumn : Column
  {
    private bool m_linked = true;

    public DataBoundColumn( string fieldName, Type dataType )
      : base( fieldName, dataType )
    {
    }

    protected DataBoundColumn( DataBoundColumn template )
      : base( template )
    {
      m_linked = template.m_linked;
    }

    protected override Column CreateInstance()
    {
      return new DataBoundColumn( this );
    }

    [Browsable( false )]
    public bool Linked
    {
      get { return m_linked; }
    }
  }
}

namespace Xceed.Grid.Editors
{
  /// <summary>
  /// Base of the components that edit a column's cells. The stand-in edits nothing.
  /// </summary>
  public class CellEditorManager : Component
  {
  }

  /// <summary>
  /// Base of the components that display a column's cells. The stand-in draws nothing.
  /// </summary>
  public class CellViewerManager : Component
  {
  }
}
