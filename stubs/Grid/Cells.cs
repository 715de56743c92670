// Stand-in of the grid runtime library's cells: one per column in each cell row, keeping its
// value and its column's field name. Validation, editing and formatting of the runtime library
// are left out.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid
{
  /// <summary>
  /// Cells that each keep a value, a null text, a read-only flag and a field name, taken from the
  /// parent column when there is one. Setting Value to an equal value does nothing; otherwise the
  /// cell raises ValueChanged and repaints. Clone calls the virtual CreateInstance, so each
  /// subclass copies itself through its own template constructor. PaintForeground draws the value's
  /// text, or NullText when the value is null. ColumnManagerCell shows its column's title. A left
  /// press that then moves more than 3 pixels becomes a drag. When the button is released, a click
  /// sorts the grid by that column alone. A drag instead moves the column onto another header, or
  /// groups the grid by it on the group-by row.
  /// </summary>
  [Designer( "Xceed.Grid.Design.CellDesigner, Xceed.Grid.Design" )]
  public class Cell : VisualGridElement
  {
    internal Column m_parentColumn;
    internal CellRow m_parentRow;
    private string m_fieldName = string.Empty;
    private object m_value;
    private string m_nullText = string.Empty;
    private bool m_readOnly;

    public Cell()
    {
    }

    public Cell( Column parentColumn )
    {
      m_parentColumn = parentColumn;
      if( parentColumn != null )
        m_fieldName = parentColumn.FieldName;
    }

    protected Cell( Cell template )
      : base( template )
    {
      m_parentColumn = template.m_parentColumn;
      m_fieldName = template.m_fieldName;
      m_value = template.m_value;
      m_nullText = template.m_nullText;
      m_readOnly = template.m_readOnly;
      this.ValueChanged = template.ValueChanged;
    }

    protected virtual Cell CreateInstance()
    {
      return new Cell( this );
    }

    internal Cell Clone()
    {
      return this.CreateInstance();
    }

    public event EventHandler ValueChanged;
    public event CellValidationErrorEventHandler ValidationError;

    internal override GridElement AmbientParent
    {
      get { return m_parentRow; }
    }

    public override GridControl GridControl
    {
      get { return ( m_parentRow != null ) ? m_parentRow.GridControl : null; }
    }

    public override DetailGrid ParentGrid
    {
      get { return ( m_parentRow != null ) ? m_parentRow.ParentGrid : null; }
    }

    [Browsable( false )]
    public Column ParentColumn
    {
      get { return m_parentColumn; }
    }

    [Browsable( false )]
    public CellRow ParentRow
    {
      get { return m_parentRow; }
    }

    [Browsable( false )]
    public string FieldName
    {
      get { return ( m_parentColumn != null ) ? m_parentColumn.FieldName : m_fieldName; }
    }

    public virtual object Value
    {
      get { return m_value; }
      set
      {
        if( object.Equals( m_value, value ) )
          return;

        m_value = value;
        if( this.ValueChanged != null )
          this.ValueChanged( this, EventArgs.Empty );
        this.Invalidate();
      }
    }

    public string NullText
    {
      get { return m_nullText; }
      set { m_nullText = value; }
    }

    public bool ReadOnly
    {
      get { return m_readOnly; }
      set { m_readOnly = value; }
    }

    /// <summary>
    /// Raises ValidationError; the stand-in calls it when a value can't be taken.
    /// </summary>
    internal void RaiseValidationError( CellValidationErrorEventArgs e )
    {
      if( this.ValidationError != null )
        this.ValidationError( this, e );
    }

    protected override void PaintForeground( GridPaintEventArgs e )
    {
      object value = this.Value;
      string text = ( value == null ) ? m_nullText : value.ToString();
      TextRenderer.DrawText( e.Graphics, text, this.Font, e.DisplayRectangle, this.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine );
    }
  }

  public class DataCell : Cell
  {
    public DataCell( Column parentColumn )
      : base( parentColumn )
    {
    }

    protected DataCell( DataCell template )
      : base( template )
    {
    }

    protected override Cell CreateInstance()
    {
      return new DataCell( this );
    }
  }

  [Designer( "Xceed.Grid.Design.ValueCellDesigner, Xceed.Grid.Design" )]
  public class ValueCell : Cell
  {
    public ValueCell( Column parentColumn )
      : base( parentColumn )
    {
    }

    protected ValueCell( ValueCell template )
      : base( template )
    {
    }

    protected override Cell CreateInstance()
    {
      return new ValueCell( this );
    }
  }

  public class InsertionCell : Cell
  {
    public InsertionCell( Column parentColumn )
      : base( parentColumn )
    {
    }

    protected InsertionCell( InsertionCell template )
      : base( template )
    {
    }

    protected override Cell CreateInstance()
    {
      return new InsertionCell( this );
    }
  }

  /// <summary>
  /// Column header cell: shows its column's title. Clicked, it sorts its grid by its column alone,
  /// the other way when already ascending. Dragged onto another header of its grid, it moves its
  /// column there; dropped on its grid's group-by row, it groups by its column.
  /// </summary>
  public class ColumnManagerCell : Cell
  {
    private bool m_pressed;
    private bool m_dragging;
    private Point m_pressPoint;

    public ColumnManagerCell( Column parentColumn )
      : base( parentColumn )
    {
    }

    protected ColumnManagerCell( ColumnManagerCell template )
      : base( template )
    {
    }

    protected override Cell CreateInstance()
    {
      return new ColumnManagerCell( this );
    }

    public override object Value
    {
      get { return ( this.ParentColumn != null ) ? this.ParentColumn.Title : base.Value; }
      set { base.Value = value; }
    }

    internal override bool IsHeader
    {
      get { return true; }
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );
      m_pressed = ( e.Button == MouseButtons.Left );
      m_dragging = false;
      m_pressPoint = e.Location;
      if( m_pressed )
        this.Capture = true;
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );
      if( m_pressed && ( ( Math.Abs( e.X - m_pressPoint.X ) > 3 ) || ( Math.Abs( e.Y - m_pressPoint.Y ) > 3 ) ) )
        m_dragging = true;
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      base.OnMouseUp( e );
      bool dragging = m_dragging;
      bool clicked = m_pressed && !m_dragging;
      m_pressed = false;
      m_dragging = false;
      this.Capture = false;
      ColumnManagerRow row = this.ParentRow as ColumnManagerRow;
      if( clicked && row != null && row.AllowSort && this.ParentColumn != null && this.ParentColumn.CanBeSorted )
      {
        SortDirection direction = ( this.ParentColumn.SortDirection == SortDirection.Ascending ) ? SortDirection.Descending : SortDirection.Ascending;
        this.ParentGrid.SortedColumns.Clear();
        this.ParentColumn.SortDirection = direction;
      }

      if( !dragging || this.GridControl == null || this.ParentColumn == null )
        return;

      Point point = new Point( this.Bounds.X + e.X, this.Bounds.Y + e.Y );
      VisualGridElement target = this.GridControl.GetVisualGridElementAtPoint( point );
      ColumnManagerCell header = target as ColumnManagerCell;
      GroupByRow groupByRow = target as GroupByRow;

      if( header != null && header.ParentGrid == this.ParentGrid && header.ParentColumn != this.ParentColumn && row != null && row.AllowColumnReorder )
        this.ParentColumn.VisibleIndex = header.ParentColumn.VisibleIndex;
      else if( groupByRow != null && groupByRow.ParentGrid == this.ParentGrid && this.ParentColumn.CanBeGrouped )
        groupByRow.InsertGroup( this.ParentGrid, groupByRow.GetInsertionIndex( point.X - groupByRow.Bounds.X ), this.FieldName );
    }
  }

  public class SummaryCell : Cell
  {
    private Type m_resultDataType = typeof( object );

    public SummaryCell( Column parentColumn )
      : base( parentColumn )
    {
    }

    protected SummaryCell( SummaryCell template )
      : base( template )
    {
      m_resultDataType = template.m_resultDataType;
    }

    protected override Cell CreateInstance()
    {
      return new SummaryCell( this );
    }

    [TypeConverter( "Xceed.Grid.Design.DataTypeConverter, Xceed.Grid.Design" )]
    public Type ResultDataType
    {
      get { return m_resultDataType; }
      set { m_resultDataType = value; }
    }
  }

  public class CellValidationErrorEventArgs : EventArgs
  {
    private bool m_cancelEdit;
    private readonly Exception m_exception;

    public CellValidationErrorEventArgs( Exception exception )
    {
      m_exception = exception;
    }

    public Exception Exception
    {
      get { return m_exception; }
    }

    public bool CancelEdit
    {
      get { return m_cancelEdit; }
      set { m_cancelEdit = value; }
    }
  }

  public delegate void CellValidationErrorEventHandler( object sender, CellValidationErrorEventArgs e );
}
