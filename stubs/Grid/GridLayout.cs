// Stand-in of the grid runtime library: the GridControl's plain layout, paint and mouse
// dispatch. Rows are stacked top to bottom in section order (fixed headers, headers, groups and
// data rows with their detail grids, footers, fixed footers), cells left to right by visible
// index and column width, row selectors and group margins at the left; a group-by row spans the
// client width. A click makes a data row current and selected; a double-click edits a data row's
// cell in a plain text box. No scrolling.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
  public partial class GridControl
  {
    private const int DetailIndent = 12;

    public event EventHandler SelectedRowsChanged;

    internal void RaiseSelectedRowsChanged()
    {
      if( this.SelectedRowsChanged != null )
        this.SelectedRowsChanged( this, EventArgs.Empty );
    }

    /// <summary>
    /// Places every shown element and returns them in paint order (rows before their cells).
    /// </summary>
    internal List<VisualGridElement> PerformGridLayout()
    {
      m_laidOut = new List<VisualGridElement>();
      int left = m_rowSelectorPane.Visible ? m_rowSelectorPane.Width : 0;
      int y = 0;

      this.LayoutRows( m_fixedHeaderRows, m_masterGrid, left, ref y );
      this.LayoutGridBody( m_masterGrid, left, ref y, false );
      this.LayoutRows( m_fixedFooterRows, m_masterGrid, left, ref y );

      m_rowSelectorPane.m_bounds = new Rectangle( 0, 0, left, y );
      return m_laidOut;
    }

    private void LayoutGridBody( DetailGrid grid, int left, ref int y, bool detail )
    {
      int top = y;
      if( detail )
        this.LayoutRow( grid.TopMargin, grid, left, ref y );

      this.LayoutRows( grid.HeaderRows, grid, left, ref y );
      if( grid.Groups.Count > 0 )
      {
        foreach( Group group in grid.Groups )
          this.LayoutGroup( group, grid, left, ref y );
      }
      else
      {
        this.LayoutDataRows( grid.DataRows, grid, left, ref y );
      }

      this.LayoutRows( grid.FooterRows, grid, left, ref y );
      if( detail )
      {
        this.LayoutRow( grid.BottomMargin, grid, left, ref y );
        grid.SideMargin.m_bounds = new Rectangle( left - DetailIndent, top, DetailIndent, y - top );
        m_laidOut.Add( grid.SideMargin );
      }
    }

    private void LayoutGroup( Group group, DetailGrid grid, int left, ref int y )
    {
      int top = y;
      int margin = group.SideMargin.Visible ? group.SideMargin.Width : 0;
      this.LayoutRows( group.HeaderRows, grid, left + margin, ref y );
      if( !group.Collapsed )
      {
        if( group.Groups.Count > 0 )
        {
          foreach( Group subGroup in group.Groups )
            this.LayoutGroup( subGroup, grid, left + margin, ref y );
        }
        else
        {
          this.LayoutDataRows( group.m_dataRows, grid, left + margin, ref y );
        }
      }

      this.LayoutRows( group.FooterRows, grid, left + margin, ref y );
      group.SideMargin.m_bounds = new Rectangle( left, top, margin, y - top );
      if( margin > 0 )
        m_laidOut.Add( group.SideMargin );
    }

    private void LayoutDataRows( IEnumerable<DataRow> rows, DetailGrid grid, int left, ref int y )
    {
      foreach( DataRow dataRow in rows )
      {
        this.LayoutRow( dataRow, grid, left, ref y );
        foreach( DetailGrid detailGrid in dataRow.DetailGrids )
        {
          if( detailGrid.Visible && !detailGrid.Collapsed )
            this.LayoutGridBody( detailGrid, left + DetailIndent, ref y, true );
        }
      }
    }

    private void LayoutRows( RowList rows, DetailGrid grid, int left, ref int y )
    {
      foreach( Row row in rows )
        this.LayoutRow( row, grid, left, ref y );
    }

    private void LayoutRow( Row row, DetailGrid grid, int left, ref int y )
    {
      if( !row.Visible )
        return;

      List<Column> columns = this.VisibleColumns( grid );
      int width = 0;
      foreach( Column column in columns )
        width += column.Width;
      width = Math.Max( width, 40 );
      if( row is GroupByRow )
        width = Math.Max( width, this.ClientSize.Width - left );
      row.m_bounds = new Rectangle( left, y, width, row.Height );
      m_laidOut.Add( row );

      if( row.RowSelector != null && m_rowSelectorPane.Visible )
      {
        row.RowSelector.m_bounds = new Rectangle( 0, y, m_rowSelectorPane.Width, row.Height );
        m_laidOut.Add( row.RowSelector );
      }

      CellRow cellRow = row as CellRow;
      if( cellRow != null )
      {
        int x = left;
        foreach( Column column in columns )
        {
          Cell cell = cellRow.Cells[ column ] ?? cellRow.Cells[ column.FieldName ];
          if( cell == null || !cell.Visible )
            continue;

          cell.m_bounds = new Rectangle( x, y, column.Width, row.Height );
          m_laidOut.Add( cell );
          x += column.Width;
        }
      }

      y += row.Height;
    }

    private List<Column> VisibleColumns( DetailGrid grid )
    {
      List<Column> columns = new List<Column>();
      foreach( Column column in grid.Columns )
      {
        if( column.Visible )
          columns.Add( column );
      }

      columns.Sort( ( a, b ) => a.VisibleIndex.CompareTo( b.VisibleIndex ) );
      return columns;
    }

    /// <summary>
    /// The innermost shown element at a point of the client area, or null.
    /// </summary>
    public VisualGridElement GetVisualGridElementAtPoint( Point point )
    {
      List<VisualGridElement> elements = this.PerformGridLayout();
      for( int i = elements.Count - 1; i >= 0; i-- )
      {
        if( elements[ i ].m_bounds.Contains( point ) )
          return elements[ i ];
      }

      return m_rowSelectorPane.m_bounds.Contains( point ) ? m_rowSelectorPane : null;
    }

    /// <summary>
    /// A picture of a row as painted, for dragging.
    /// </summary>
    protected Bitmap GetRowSnapshot( Row row )
    {
      this.PerformGridLayout();
      if( row.m_bounds.Width <= 0 || row.m_bounds.Height <= 0 )
        return null;

      Bitmap bitmap = new Bitmap( row.m_bounds.Width, row.m_bounds.Height );
      using( Graphics graphics = Graphics.FromImage( bitmap ) )
      {
        graphics.TranslateTransform( -row.m_bounds.X, -row.m_bounds.Y );
        foreach( VisualGridElement element in m_laidOut )
        {
          if( element == row || ( element is Cell && ( ( Cell )element ).ParentRow == row ) )
            element.Paint( graphics );
        }
      }

      return bitmap;
    }

    /// <summary>
    /// Paints the elements, then raises Paint, so its handlers draw over them.
    /// </summary>
    protected override void OnPaint( PaintEventArgs e )
    {
      foreach( VisualGridElement element in this.PerformGridLayout() )
        element.Paint( e.Graphics );
      base.OnPaint( e );
    }

    private VisualGridElement MouseTarget( Point point )
    {
      return ( m_capturedElement != null ) ? m_capturedElement : this.GetVisualGridElementAtPoint( point );
    }

    private static MouseEventArgs ToElement( VisualGridElement element, MouseEventArgs e )
    {
      return new MouseEventArgs( e.Button, e.Clicks, e.X - element.m_bounds.X, e.Y - element.m_bounds.Y, e.Delta );
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );
      VisualGridElement element = this.MouseTarget( e.Location );
      if( element != null )
        element.RaiseMouseDown( ToElement( element, e ) );

      // A click on a data row, its cell or its selector makes it the current and selected row.
      Row row = ( element is Cell ) ? ( ( Cell )element ).ParentRow : ( element is RowSelector ) ? ( ( RowSelector )element ).Row : element as Row;
      if( row is DataRow && m_canSelect && row.CanBeCurrent && row.CanBeSelected )
      {
        this.CurrentRow = row;
        m_selectedRows.Clear();
        m_selectedRows.Add( row );
      }
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      base.OnMouseUp( e );
      VisualGridElement element = this.MouseTarget( e.Location );
      if( element != null )
      {
        element.RaiseMouseUp( ToElement( element, e ) );
        element.RaiseClick();
      }
    }

    protected override void OnDoubleClick( EventArgs e )
    {
      base.OnDoubleClick( e );
      if( m_hoveredElement != null )
        m_hoveredElement.RaiseDoubleClick();

      Cell cell = m_hoveredElement as Cell;
      if( cell != null && cell.ParentRow is DataRow && !m_readOnly && !cell.ReadOnly )
        this.BeginCellEdit( cell );
    }

    private TextBox m_cellEditor;
    internal Cell m_editedCell;

    /// <summary>
    /// A text box over the cell edits its value; Enter or leaving the box takes the text.
    /// </summary>
    private void BeginCellEdit( Cell cell )
    {
      this.EndCellEdit( true );
      m_editedCell = cell;
      m_cellEditor = new TextBox();
      m_cellEditor.Bounds = cell.Bounds;
      m_cellEditor.Text = Convert.ToString( cell.Value );
      m_cellEditor.Leave += delegate { this.EndCellEdit( false ); };
      this.Controls.Add( m_cellEditor );
      m_cellEditor.Focus();
    }

    /// <summary>
    /// Takes the text as the cell's value, converted to its column's data type. Text that can't
    /// be converted, or is out of the range of the column's numeric editor, raises the cell's
    /// ValidationError; the edit goes on unless it is cancelled.
    /// </summary>
    internal void EndCellEdit( bool cancel )
    {
      if( m_cellEditor == null )
        return;

      Cell cell = m_editedCell;
      object value = cell.Value;
      if( !cancel )
      {
        Type dataType = ( cell.ParentColumn == null ) ? typeof( string ) : cell.ParentColumn.DataType;
        try
        {
          value = ( dataType == typeof( object ) ) ? m_cellEditor.Text : TypeDescriptor.GetConverter( dataType ).ConvertFromString( m_cellEditor.Text );
          Editors.NumericEditor numeric = ( cell.ParentColumn == null ) ? null : cell.ParentColumn.CellEditorManager as Editors.NumericEditor;
          if( numeric != null && ( Convert.ToDouble( value ) < Convert.ToDouble( numeric.TemplateControl.MinValue ?? double.MinValue ) || Convert.ToDouble( value ) > Convert.ToDouble( numeric.TemplateControl.MaxValue ?? double.MaxValue ) ) )
            throw new ArgumentOutOfRangeException( cell.FieldName );
        }
        catch( Exception exception )
        {
          value = cell.Value;
          CellValidationErrorEventArgs args = new CellValidationErrorEventArgs( exception );
          args.CancelEdit = true;
          cell.RaiseValidationError( args );
          if( !args.CancelEdit )
            return;
        }
      }

      TextBox editor = m_cellEditor;
      m_cellEditor = null;
      m_editedCell = null;
      this.Controls.Remove( editor );
      editor.Dispose();
      cell.Value = value;
    }

    protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
    {
      if( keyData == Keys.Enter && m_cellEditor != null )
      {
        this.EndCellEdit( false );
        return true;
      }

      return base.ProcessCmdKey( ref msg, keyData );
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );
      VisualGridElement element = this.MouseTarget( e.Location );
      if( element != m_hoveredElement && m_capturedElement == null )
      {
        if( m_hoveredElement != null )
          m_hoveredElement.RaiseMouseLeave();
        m_hoveredElement = element;
        if( element != null )
          element.RaiseMouseEnter();
      }

      if( element != null )
        element.RaiseMouseMove( ToElement( element, e ) );
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      base.OnMouseLeave( e );
      if( m_hoveredElement != null && m_capturedElement == null )
      {
        m_hoveredElement.RaiseMouseLeave();
        m_hoveredElement = null;
      }
    }
  }
}
