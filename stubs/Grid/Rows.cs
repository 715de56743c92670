// Stand-in of the grid runtime library's rows, row selectors and margins. Each row knows its
// grid, group and section (Location); cell rows hold one cell per column of their grid. A cell
// row is being edited while its grid's text box edits one of its cells; auto-height measures
// nothing.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
  /// <summary>
  /// Rows copy themselves through a template pattern: Clone calls the virtual CreateInstance, each
  /// row class overrides it to call its own protected copy constructor, and the base copy also
  /// clones the row selector and binds that copy to the new row. Cell rows fill their cell list
  /// through the virtual CreateCell, which each cell-row subclass overrides to make its own kind of
  /// cell, and the list's add and remove callbacks set or clear each cell's parent row. SyncCells
  /// first rebinds by field name any cell whose column is not in the grid, then adds a cell for
  /// each column that has none. The group-by row builds a new set of cells from the grid's group
  /// templates on every call, at fixed 84-pixel steps. A left-button press on one of those cells,
  /// followed by a release, removes that group template, moves it or leaves it where it is.
  /// </summary>
  public class Row : VisualGridElement
  {
    private int m_height = -1;
    private bool m_canBeSelected = true;
    private bool m_canBeCurrent = true;
    private AutoHeightMode m_autoHeightMode = AutoHeightMode.None;
    internal RowLocation m_location = RowLocation.None;
    internal RowSelector m_rowSelector;

    public Row()
      : this( new RowSelector() )
    {
    }

    public Row( RowSelector rowSelector )
    {
      m_rowSelector = rowSelector;
      if( rowSelector != null )
        rowSelector.m_row = this;
    }

    protected Row( Row template )
      : base( template )
    {
      m_height = template.m_height;
      m_canBeSelected = template.m_canBeSelected;
      m_canBeCurrent = template.m_canBeCurrent;
      m_autoHeightMode = template.m_autoHeightMode;
      if( template.m_rowSelector != null )
        m_rowSelector = template.m_rowSelector.CreateInstance( this );
    }

    protected virtual Row CreateInstance()
    {
      return new Row( this );
    }

    internal Row Clone()
    {
      return this.CreateInstance();
    }

    public event EventHandler HeightChanged;

    [Browsable( false )]
    public GroupBase ParentGroup
    {
      get { return m_parentGroup; }
    }

    [Browsable( false )]
    public RowLocation Location
    {
      get { return m_location; }
    }

    [Browsable( false )]
    public RowSelector RowSelector
    {
      get { return m_rowSelector; }
    }

    protected virtual int DefaultHeight
    {
      get { return 18; }
    }

    [ApplyToDesigner( true )]
    public int Height
    {
      get { return ( m_height < 0 ) ? this.DefaultHeight : m_height; }
      set
      {
        if( m_height == value )
          return;

        m_height = value;
        if( this.HeightChanged != null )
          this.HeightChanged( this, EventArgs.Empty );
        this.Invalidate();
      }
    }

    public bool CanBeSelected
    {
      get { return m_canBeSelected; }
      set { m_canBeSelected = value; }
    }

    public bool CanBeCurrent
    {
      get { return m_canBeCurrent; }
      set { m_canBeCurrent = value; }
    }

    public AutoHeightMode AutoHeightMode
    {
      get { return m_autoHeightMode; }
      set { m_autoHeightMode = value; }
    }

    /// <summary>
    /// Removes the row from the list that holds it.
    /// </summary>
    public virtual void Remove()
    {
      RowList list = ( m_parentGroup != null ) ? m_parentGroup.ListOf( this ) : null;
      if( list != null )
        list.Remove( this );
    }
  }

  public class CellRow : Row
  {
    private CellList m_cells;
    private bool m_fitHeightToEditors;
    private int m_initLevel;

    public CellRow()
      : this( new RowSelector() )
    {
    }

    public CellRow( RowSelector rowSelector )
      : base( rowSelector )
    {
      m_cells = new CellList( this.CellAdded, this.CellRemoved );
    }

    protected CellRow( CellRow template )
      : base( template )
    {
      m_cells = new CellList( this.CellAdded, this.CellRemoved );
      m_fitHeightToEditors = template.m_fitHeightToEditors;
      foreach( Cell cell in template.Cells )
        m_cells.Add( cell.Clone() );
    }

    private void CellAdded( Cell cell )
    {
      cell.m_parentRow = this;
    }

    private void CellRemoved( Cell cell )
    {
      if( cell.m_parentRow == this )
        cell.m_parentRow = null;
    }

    protected override Row CreateInstance()
    {
      return new CellRow( this );
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public CellList Cells
    {
      get { return m_cells; }
    }

    /// <summary>
    /// Makes the cell of this row's kind for a column.
    /// </summary>
    protected virtual Cell CreateCell( Column parentColumn )
    {
      return new DataCell( parentColumn );
    }

    internal void AddCell( Column column )
    {
      if( m_cells[ column ] == null )
        m_cells.Add( this.CreateCell( column ) );
    }

    internal void RemoveCell( Column column )
    {
      Cell cell = m_cells[ column ];
      if( cell != null )
        m_cells.Remove( cell );
    }

    /// <summary>
    /// Gives the row one cell per column of the grid, in column order.
    /// </summary>
    internal void SyncCells( DetailGrid grid )
    {
      if( grid == null )
        return;

      foreach( Cell cell in m_cells )
      {
        if( ( cell.ParentColumn == null ) ? cell.FieldName.Length > 0 : !grid.Columns.Contains( cell.ParentColumn ) )
          cell.m_parentColumn = grid.Columns[ cell.FieldName ];
      }

      foreach( Column column in grid.Columns )
        this.AddCell( column );
    }

    [Browsable( false )]
    public bool IsBeingEdited
    {
      get { return ( this.GridControl != null ) && ( this.GridControl.m_editedCell != null ) && ( this.GridControl.m_editedCell.ParentRow == this ); }
    }

    public bool FitHeightToEditors
    {
      get { return m_fitHeightToEditors; }
      set { m_fitHeightToEditors = value; }
    }

    public override void BeginInit()
    {
      m_initLevel++;
    }

    /// <summary>
    /// The outermost EndInit gives the row a cell again for each column of its grid that has none.
    /// </summary>
    public override void EndInit()
    {
      if( m_initLevel > 0 && --m_initLevel == 0 )
        this.SyncCells( m_parentGrid );
    }

    public void EndEdit()
    {
      if( this.IsBeingEdited )
        this.GridControl.EndCellEdit( false );
    }

    public void CancelEdit()
    {
      if( this.IsBeingEdited )
        this.GridControl.EndCellEdit( true );
    }
  }

  [Designer( "Xceed.Grid.Design.GridElementDesigner, Xceed.Grid.Design" )]
  public class DataRow : CellRow
  {
    private ElementList<DetailGrid> m_detailGrids;
    internal object m_dataItem;

    public DataRow()
      : this( new RowSelector() )
    {
    }

    public DataRow( RowSelector rowSelector )
      : base( rowSelector )
    {
      m_detailGrids = new ElementList<DetailGrid>( this.DetailGridAdded, null );
    }

    protected DataRow( DataRow template )
      : base( template )
    {
      m_detailGrids = new ElementList<DetailGrid>( this.DetailGridAdded, null );
    }

    private void DetailGridAdded( DetailGrid detailGrid )
    {
      detailGrid.m_parentDataRow = this;
    }

    protected override Row CreateInstance()
    {
      return new DataRow( this );
    }

    [Browsable( false )]
    public ElementList<DetailGrid> DetailGrids
    {
      get { return m_detailGrids; }
    }

    /// <summary>
    /// The grid's data row styles take turns over its data rows.
    /// </summary>
    internal override GridElementStyle AmbientStyle
    {
      get
      {
        int index = ( m_parentGrid == null || m_parentGrid.DataRowTemplateStyles.Count == 0 ) ? -1 : m_parentGrid.DataRows.IndexOf( this );
        return ( index < 0 ) ? null : m_parentGrid.DataRowTemplateStyles[ index % m_parentGrid.DataRowTemplateStyles.Count ];
      }
    }

    /// <summary>
    /// Drops the colours set on this row, so it takes those of its grid and styles again.
    /// </summary>
    public void ResetStyle()
    {
      this.ResetBackColor();
      this.ForeColor = Color.Empty;
    }

    public override void Remove()
    {
      if( m_parentGrid != null )
        m_parentGrid.DataRows.Remove( this );
    }
  }

  public class ValueRow : CellRow
  {
    public ValueRow()
    {
    }

    public ValueRow( RowSelector rowSelector )
      : base( rowSelector )
    {
    }

    protected ValueRow( ValueRow template )
      : base( template )
    {
    }

    protected override Row CreateInstance()
    {
      return new ValueRow( this );
    }

    protected override Cell CreateCell( Column parentColumn )
    {
      return new ValueCell( parentColumn );
    }
  }

  public class InsertionRow : CellRow
  {
    public InsertionRow()
    {
    }

    public InsertionRow( RowSelector rowSelector )
      : base( rowSelector )
    {
    }

    protected InsertionRow( InsertionRow template )
      : base( template )
    {
    }

    protected override Row CreateInstance()
    {
      return new InsertionRow( this );
    }

    protected override Cell CreateCell( Column parentColumn )
    {
      return new InsertionCell( parentColumn );
    }
  }

  public class ColumnManagerRow : CellRow
  {
    private bool m_allowSort = true;
    private bool m_allowColumnReorder = true;
    private bool m_allowColumnResize = true;

    public ColumnManagerRow()
    {
    }

    public ColumnManagerRow( RowSelector rowSelector )
      : base( rowSelector )
    {
    }

    protected ColumnManagerRow( ColumnManagerRow template )
      : base( template )
    {
      m_allowSort = template.m_allowSort;
      m_allowColumnReorder = template.m_allowColumnReorder;
      m_allowColumnResize = template.m_allowColumnResize;
    }

    protected override Row CreateInstance()
    {
      return new ColumnManagerRow( this );
    }

    protected override Cell CreateCell( Column parentColumn )
    {
      return new ColumnManagerCell( parentColumn );
    }

    public bool AllowSort { get { return m_allowSort; } set { m_allowSort = value; } }
    public bool AllowColumnReorder { get { return m_allowColumnReorder; } set { m_allowColumnReorder = value; } }
    public bool AllowColumnResize { get { return m_allowColumnResize; } set { m_allowColumnResize = value; } }
  }

  public class SummaryRow : CellRow
  {
    public SummaryRow()
    {
    }

    public SummaryRow( RowSelector rowSelector )
      : base( rowSelector )
    {
    }

    protected SummaryRow( SummaryRow template )
      : base( template )
    {
    }

    protected override Row CreateInstance()
    {
      return new SummaryRow( this );
    }

    protected override Cell CreateCell( Column parentColumn )
    {
      return new SummaryCell( parentColumn );
    }
  }

  public class TextRow : Row
  {
    private string m_text = string.Empty;
    private int m_minHeight;
    private int m_maxHeight = int.MaxValue;

    public TextRow()
    {
    }

    public TextRow( RowSelector rowSelector )
      : base( rowSelector )
    {
    }

    public TextRow( string text )
    {
      m_text = text;
    }

    protected TextRow( TextRow template )
      : base( template )
    {
      m_text = template.m_text;
      m_minHeight = template.m_minHeight;
      m_maxHeight = template.m_maxHeight;
    }

    protected override Row CreateInstance()
    {
      return new TextRow( this );
    }

    [ApplyToDesigner( true )]
    public string Text
    {
      get { return m_text; }
      set { m_text = ( value == null ) ? string.Empty : value; this.Invalidate(); }
    }

    public int MinHeight { get { return m_minHeight; } set { m_minHeight = value; } }
    public int MaxHeight { get { return m_maxHeight; } set { m_maxHeight = value; } }

    protected override void PaintForeground( GridPaintEventArgs e )
    {
      TextRenderer.DrawText( e.Graphics, m_text, this.Font, e.DisplayRectangle, this.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter );
    }
  }

  /// <summary>
  /// Row of group-by cells, one per group template of its grid. Dropping a field inserts a group;
  /// a group cell dragged along the row moves its group, dragged off the row removes it.
  /// </summary>
  public class GroupByRow : Row
  {
    private int m_draggedGroup = -1;

    public GroupByRow()
    {
    }

    public GroupByRow( RowSelector rowSelector )
      : base( rowSelector )
    {
    }

    protected GroupByRow( GroupByRow template )
      : base( template )
    {
    }

    protected override Row CreateInstance()
    {
      return new GroupByRow( this );
    }

    internal override bool IsHeader
    {
      get { return true; }
    }

    public GroupByCell[] GetCells()
    {
      DetailGrid grid = m_parentGrid;
      if( grid == null )
        return new GroupByCell[ 0 ];

      GroupByCell[] cells = new GroupByCell[ grid.GroupTemplates.Count ];
      for( int i = 0; i < cells.Length; i++ )
      {
        cells[ i ] = new GroupByCell( grid.GroupTemplates[ i ], new Rectangle( 4 + 84 * i, 2, 80, Math.Max( 0, this.Height - 4 ) ) );
        cells[ i ].m_bounds = this.ClientRectangleToGrid( cells[ i ].DisplayRectangle );
      }

      return cells;
    }

    /// <summary>
    /// Where a point of the row falls among the group cells: the number of cells whose middle is
    /// left of it.
    /// </summary>
    internal int GetInsertionIndex( int x )
    {
      int index = 0;
      foreach( GroupByCell cell in this.GetCells() )
      {
        if( cell.DisplayRectangle.Left + cell.DisplayRectangle.Width / 2 < x )
          index++;
      }

      return index;
    }

    public void InsertGroup( DetailGrid detailGrid, int index, string fieldName )
    {
      this.InsertGroupCore( detailGrid, index, fieldName );
    }

    protected virtual void InsertGroupCore( DetailGrid detailGrid, int index, string fieldName )
    {
      Group group = new Group();
      group.GroupBy = fieldName;
      detailGrid.GroupTemplates.Insert( index, group );
    }

    /// <summary>
    /// Moves the group at index before the one at insertAt (the end when insertAt is the count).
    /// </summary>
    protected virtual void MoveGroupCore( DetailGrid detailGrid, int index, int insertAt )
    {
      Group group = detailGrid.GroupTemplates[ index ];
      Group before = ( insertAt < detailGrid.GroupTemplates.Count ) ? detailGrid.GroupTemplates[ insertAt ] : null;
      detailGrid.GroupTemplates.RemoveAt( index );
      detailGrid.GroupTemplates.Insert( ( before == null ) ? detailGrid.GroupTemplates.Count : detailGrid.GroupTemplates.IndexOf( before ), group );
    }

    protected virtual void RemoveGroupCore( DetailGrid detailGrid, int index )
    {
      detailGrid.GroupTemplates.RemoveAt( index );
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );
      m_draggedGroup = -1;
      if( e.Button != MouseButtons.Left )
        return;

      GroupByCell[] cells = this.GetCells();
      for( int i = 0; i < cells.Length; i++ )
      {
        if( cells[ i ].DisplayRectangle.Contains( e.X, e.Y ) )
          m_draggedGroup = i;
      }

      if( m_draggedGroup >= 0 )
        this.Capture = true;
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      base.OnMouseUp( e );
      int index = m_draggedGroup;
      m_draggedGroup = -1;
      if( index < 0 )
        return;

      this.Capture = false;
      if( !this.ClientRectangle.Contains( e.X, e.Y ) )
      {
        this.RemoveGroupCore( m_parentGrid, index );
        return;
      }

      int insertAt = this.GetInsertionIndex( e.X );
      if( insertAt != index && insertAt != index + 1 )
        this.MoveGroupCore( m_parentGrid, index, insertAt );
    }

    protected override void PaintForeground( GridPaintEventArgs e )
    {
      foreach( GroupByCell cell in this.GetCells() )
      {
        Column column = m_parentGrid.Columns[ cell.Group.GroupBy ];
        e.Graphics.FillRectangle( SystemBrushes.Window, cell.Bounds );
        e.Graphics.DrawRectangle( SystemPens.ControlDark, cell.Bounds.X, cell.Bounds.Y, cell.Bounds.Width - 1, cell.Bounds.Height - 1 );
        TextRenderer.DrawText( e.Graphics, ( column != null ) ? column.Title : cell.Group.GroupBy, this.Font, cell.Bounds, this.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter );
      }
    }
  }

  public class GroupByCell : VisualGridElement
  {
    private readonly Group m_group;
    private readonly Rectangle m_displayRectangle;

    internal GroupByCell( Group group, Rectangle displayRectangle )
    {
      m_group = group;
      m_displayRectangle = displayRectangle;
    }

    public Group Group
    {
      get { return m_group; }
    }

    /// <summary>
    /// The cell's place in its group-by row, in the row's client coordinates (those of the row's
    /// mouse events).
    /// </summary>
    public new Rectangle DisplayRectangle
    {
      get { return m_displayRectangle; }
    }
  }

  public class GroupManagerRow : Row
  {
    public GroupManagerRow()
    {
    }

    public GroupManagerRow( RowSelector rowSelector )
      : base( rowSelector )
    {
    }

    protected GroupManagerRow( GroupManagerRow template )
      : base( template )
    {
    }

    protected override Row CreateInstance()
    {
      return new GroupManagerRow( this );
    }

    protected override void PaintForeground( GridPaintEventArgs e )
    {
      Group group = m_parentGroup as Group;
      string text = ( group == null ) ? string.Empty : group.Title;
      TextRenderer.DrawText( e.Graphics, text, this.Font, e.DisplayRectangle, this.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter );
    }
  }

  /// <summary>
  /// Empty row used as a detail grid's top and bottom margins.
  /// </summary>
  public class SpacerRow : Row
  {
    public SpacerRow()
    {
    }

    protected SpacerRow( SpacerRow template )
      : base( template )
    {
    }

    protected override Row CreateInstance()
    {
      return new SpacerRow( this );
    }

    protected override int DefaultHeight
    {
      get { return 4; }
    }
  }

  public class RowSelector : VisualGridElement
  {
    public enum RowSelectorMouseState
    {
      Default,
      ReSizing
    }

    internal Row m_row;

    public RowSelector()
    {
    }

    protected RowSelector( RowSelector template, Row parentRow )
      : base( template )
    {
      m_row = parentRow;
    }

    protected internal virtual RowSelector CreateInstance( Row parentRow )
    {
      return new RowSelector( this, parentRow );
    }

    [Browsable( false )]
    public Row Row
    {
      get { return m_row; }
    }

    public override GridControl GridControl
    {
      get { return ( m_row != null ) ? m_row.GridControl : null; }
    }

    internal override GridElement AmbientParent
    {
      get { return m_row; }
    }

    [Browsable( false )]
    public RowSelectorMouseState MouseState
    {
      get { return RowSelectorMouseState.Default; }
    }

    internal override bool IsHeader
    {
      get { return true; }
    }
  }

  /// <summary>
  /// The pane at the left of the grid that holds the row selectors; ParentGrid is the master grid.
  /// </summary>
  public class RowSelectorPane : VisualGridElement
  {
    private int m_width = 17;
    private bool m_allowRowResize = true;

    public event EventHandler WidthChanged;

    public int Width
    {
      get { return m_width; }
      set
      {
        if( m_width == value )
          return;

        m_width = value;
        if( this.WidthChanged != null )
          this.WidthChanged( this, EventArgs.Empty );
      }
    }

    public bool AllowRowResize
    {
      get { return m_allowRowResize; }
      set { m_allowRowResize = value; }
    }

    public void ResetVisible()
    {
      this.Visible = true;
    }
  }

  /// <summary>
  /// The margin at the left of a grid or group.
  /// </summary>
  public class GroupMargin : VisualGridElement
  {
    private int m_width = 12;

    internal GroupMargin( GroupBase parentGroup )
    {
      m_parentGroup = parentGroup;
    }

    public event EventHandler WidthChanged;

    [Browsable( false )]
    public GroupBase ParentGroup
    {
      get { return m_parentGroup; }
    }

    public override DetailGrid ParentGrid
    {
      get { return ( m_parentGroup is DetailGrid ) ? ( DetailGrid )m_parentGroup : ( m_parentGroup != null ? m_parentGroup.ParentGrid : null ); }
    }

    public int Width
    {
      get { return m_width; }
      set
      {
        if( m_width == value )
          return;

        m_width = value;
        if( this.WidthChanged != null )
          this.WidthChanged( this, EventArgs.Empty );
      }
    }
  }

  public class FixedColumnSplitter : VisualGridElement
  {
  }
}
