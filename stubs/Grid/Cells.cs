// Stand-in of the grid runtime library's cells: one per column in each cell row, keeping its
// value and its column's field name. Validation, editing and formatting of the runtime library
// are left out.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Xceed.Grid
{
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
    protected virtual void OnValidationError( CellValidationErrorEventArgs e )
    {
      if( this.ValidationError != null )
        this.ValidationError( this, e );
    }

    protected override void PaintForeground( GridPaintEventArgs e )
    {
      string text = ( this.Value == null ) ? m_nullText : this.Value.ToString();
      TextRenderer.DrawText( e.Graphics, text, this.Font, e.DisplayRectangle, this.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter );
    }
  }

  public class DataCell : Cell
  {
    public DataCell()
    {
    }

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
    public ValueCell()
    {
    }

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
    public InsertionCell()
    {
    }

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
  /// Column header cell: shows its column's title.
  /// </summary>
  public class ColumnManagerCell : Cell
  {
    public ColumnManagerCell()
    {
    }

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
  }

  public class SummaryCell : Cell
  {
    private Type m_resultDataType = typeof( object );

    public SummaryCell()
    {
    }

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
