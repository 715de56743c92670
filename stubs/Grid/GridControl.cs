// Stand-in of the grid runtime library's GridControl. It owns a master detail grid (the
// RowSelectorPane's ParentGrid) whose lists are those the control's own properties return, binds
// a list data source, and lays out and paints its rows plainly: rows stacked in section order,
// cells left to right by column width, row selectors and group margins at the left. Themes,
// scrolling, cell editors other than a plain text box, and keyboard navigation are left out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid.Collections;
using Xceed.UI;

namespace Xceed.Grid
{
  [Designer( "Xceed.Grid.Design.GridControlDesigner, Xceed.Grid.Design" )]
  public partial class GridControl : ThemedControl, ISupportInitialize
  {
    private readonly DetailGrid m_masterGrid;
    private readonly RowSelectorPane m_rowSelectorPane;
    private readonly FixedColumnSplitter m_fixedColumnSplitter;
    private readonly RowList m_fixedHeaderRows;
    private readonly RowList m_fixedFooterRows;
    private readonly ElementList<Row> m_selectedRows;
    private object m_dataSource;
    private string m_title = string.Empty;
    private bool m_readOnly;
    private bool m_singleClickEdit;
    private bool m_canSelect = true;
    private bool m_synchronizeDetailGrids;
    private BorderStyle m_borderStyle = BorderStyle.Fixed3D;
    private SelectionMode m_selectionMode = SelectionMode.MultiExtended;
    private UIVirtualizationMode m_virtualizationMode;
    private GridElementStyle m_selectionVisualStyle = new GridElementStyle();
    private GridElementStyle m_inactiveSelectionVisualStyle = new GridElementStyle();
    private Row m_currentRow;
    private Column m_currentColumn;
    private List<VisualGridElement> m_laidOut = new List<VisualGridElement>();
    private VisualGridElement m_hoveredElement;
    private GradientMap m_gradientMap = new GradientMap();
    private ErrorBehaviors m_errorBehaviors;
    internal VisualGridElement m_capturedElement;

    public GridControl()
      : this( typeof( GridControl ), new RowSelectorPane(), new FixedColumnSplitter() )
    {
    }

    /// <summary>
    /// The type names who makes the grid; the stand-in keeps no licence and ignores it.
    /// </summary>
    public GridControl( Type callerType, RowSelectorPane rowSelectorPane, FixedColumnSplitter fixedColumnSplitter )
    {
      m_masterGrid = new DetailGrid();
      m_masterGrid.m_gridControl = this;
      m_rowSelectorPane = rowSelectorPane;
      m_rowSelectorPane.m_parentGrid = m_masterGrid;
      m_rowSelectorPane.m_gridControl = this;
      m_fixedColumnSplitter = fixedColumnSplitter;
      m_fixedColumnSplitter.m_gridControl = this;
      m_fixedHeaderRows = new RowList( row => m_masterGrid.AttachRow( row, RowLocation.FixedHeader ), m_masterGrid.DetachRow );
      m_fixedFooterRows = new RowList( row => m_masterGrid.AttachRow( row, RowLocation.FixedFooter ), m_masterGrid.DetachRow );
      m_selectedRows = new ElementList<Row>( row => this.RaiseSelectedRowsChanged(), row => this.RaiseSelectedRowsChanged() );
      this.BackColor = SystemColors.Window;
      this.SetStyle( ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true );
    }

    protected override Size DefaultSize
    {
      get { return new Size( 400, 260 ); }
    }

    #region Master grid

    [Browsable( false )]
    public RowSelectorPane RowSelectorPane
    {
      get { return m_rowSelectorPane; }
    }

    [Browsable( false )]
    public FixedColumnSplitter FixedColumnSplitter
    {
      get { return m_fixedColumnSplitter; }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public ColumnList Columns { get { return m_masterGrid.Columns; } }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public RowList FixedHeaderRows { get { return m_fixedHeaderRows; } }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public RowList HeaderRows { get { return m_masterGrid.HeaderRows; } }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public RowList FooterRows { get { return m_masterGrid.FooterRows; } }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public RowList FixedFooterRows { get { return m_fixedFooterRows; } }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public ElementList<Group> GroupTemplates { get { return m_masterGrid.GroupTemplates; } }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public ElementList<DetailGrid> DetailGridTemplates { get { return m_masterGrid.DetailGridTemplates; } }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public ElementList<VisualGridElementStyle> DataRowTemplateStyles { get { return m_masterGrid.DataRowTemplateStyles; } }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public SortedColumnList SortedColumns { get { return m_masterGrid.SortedColumns; } }

    public DataRow DataRowTemplate
    {
      get { return m_masterGrid.DataRowTemplate; }
      set { m_masterGrid.DataRowTemplate = value; }
    }

    [Browsable( false )]
    public DataRowList DataRows { get { return m_masterGrid.DataRows; } }

    [Browsable( false )]
    public ElementList<Group> Groups { get { return m_masterGrid.Groups; } }

    public GroupMargin SideMargin { get { return m_masterGrid.SideMargin; } }

    public event EventHandler GroupingUpdated
    {
      add { m_masterGrid.GroupingUpdated += value; }
      remove { m_masterGrid.GroupingUpdated -= value; }
    }

    public event EventHandler SortedColumnsChanged
    {
      add { m_masterGrid.SortedColumnsChanged += value; }
      remove { m_masterGrid.SortedColumnsChanged -= value; }
    }

    public void UpdateGrouping()
    {
      m_masterGrid.UpdateGrouping();
    }

    public void UpdateDetailGrids()
    {
      m_masterGrid.UpdateDetailGrids();
    }

    public void ApplyStyleSheet( StyleSheet styleSheet )
    {
      if( styleSheet == null )
        throw new ArgumentNullException( "styleSheet" );

      styleSheet.ApplyTo( this );
      m_masterGrid.ApplyStyleSheet( styleSheet );
      this.Invalidate();
    }

    #endregion

    #region Data

    [AttributeProvider( typeof( IListSource ) )]
    public object DataSource
    {
      get { return m_dataSource; }
      set
      {
        m_dataSource = value;
        this.Bind();
      }
    }

    [Editor( "System.Windows.Forms.Design.DataMemberListEditor, System.Design", typeof( System.Drawing.Design.UITypeEditor ) )]
    public string DataMember
    {
      get { return m_masterGrid.DataMember; }
      set
      {
        m_masterGrid.DataMember = value;
        this.Bind();
      }
    }

    private void Bind()
    {
      if( m_dataSource == null )
        return;

      IList list = ListBindingHelper.GetList( m_dataSource, this.DataMember ) as IList;
      m_masterGrid.Bind( list );
    }

    public event AddingDataRowEventHandler AddingDataRow;

    internal void RaiseAddingDataRow( DataRow dataRow )
    {
      if( this.AddingDataRow != null )
        this.AddingDataRow( this, new AddingDataRowEventArgs( dataRow ) );
    }

    /// <summary>
    /// Removes the data rows, groups, columns, data row styles and rows of every section.
    /// </summary>
    public void Clear()
    {
      m_dataSource = null;
      m_masterGrid.DataRows.Clear();
      m_masterGrid.DataRowTemplateStyles.Clear();
      m_masterGrid.Groups.Clear();
      m_masterGrid.SortedColumns.Clear();
      m_masterGrid.GroupTemplates.Clear();
      m_masterGrid.DetailGridTemplates.Clear();
      m_masterGrid.Columns.Clear();
      m_fixedHeaderRows.Clear();
      m_masterGrid.HeaderRows.Clear();
      m_masterGrid.FooterRows.Clear();
      m_fixedFooterRows.Clear();
      this.Invalidate();
    }

    /// <summary>
    /// The data rows in display order: by the sorted columns, then as added.
    /// </summary>
    public ReadOnlyDataRowList GetSortedDataRows( bool recursive )
    {
      List<DataRow> rows = new List<DataRow>( m_masterGrid.DataRows );
      SortedColumnList sorted = m_masterGrid.SortedColumns;
      if( sorted.Count > 0 )
      {
        List<DataRow> original = new List<DataRow>( rows );
        rows.Sort( ( a, b ) =>
        {
          foreach( Column column in sorted )
          {
            int result = Comparer.Default.Compare( a.Cells[ column ].Value, b.Cells[ column ].Value );
            if( result != 0 )
              return ( column.SortDirection == SortDirection.Descending ) ? -result : result;
          }

          return original.IndexOf( a ).CompareTo( original.IndexOf( b ) );
        } );
      }

      return new ReadOnlyDataRowList( rows );
    }

    #endregion

    #region Properties

    public string Title { get { return m_title; } set { m_title = value; } }
    public bool ReadOnly { get { return m_readOnly; } set { m_readOnly = value; } }
    public bool SingleClickEdit { get { return m_singleClickEdit; } set { m_singleClickEdit = value; } }
    public bool SynchronizeDetailGrids { get { return m_synchronizeDetailGrids; } set { m_synchronizeDetailGrids = value; } }
    public BorderStyle BorderStyle { get { return m_borderStyle; } set { m_borderStyle = value; this.Invalidate(); } }
    public SelectionMode SelectionMode { get { return m_selectionMode; } set { m_selectionMode = value; } }
    public UIVirtualizationMode UIVirtualizationMode { get { return m_virtualizationMode; } set { m_virtualizationMode = value; } }

    // Kept only: the stand-in paints no gradient and shows no errors.
    public GradientMap GradientMap { get { return m_gradientMap; } }

    [Editor( "Xceed.Grid.Design.ErrorBehaviorsUIEditor, Xceed.Grid.Design", typeof( System.Drawing.Design.UITypeEditor ) )]
    public ErrorBehaviors ErrorBehaviors { get { return m_errorBehaviors; } set { m_errorBehaviors = value; } }

    [Browsable( false )]
    public new bool CanSelect
    {
      get { return m_canSelect; }
      set { m_canSelect = value; }
    }

    public GridElementStyle SelectionVisualStyle { get { return m_selectionVisualStyle; } }
    public GridElementStyle InactiveSelectionVisualStyle { get { return m_inactiveSelectionVisualStyle; } }

    [Browsable( false )]
    public ElementList<Row> SelectedRows { get { return m_selectedRows; } }

    public event EventHandler CurrentRowChanged;

    [Browsable( false )]
    public Row CurrentRow
    {
      get { return m_currentRow; }
      set
      {
        if( m_currentRow == value )
          return;

        m_currentRow = value;
        if( this.CurrentRowChanged != null )
          this.CurrentRowChanged( this, EventArgs.Empty );
      }
    }

    public event EventHandler CurrentColumnChanged;

    [Browsable( false )]
    public Column CurrentColumn
    {
      get { return m_currentColumn; }
      set
      {
        if( m_currentColumn == value )
          return;

        m_currentColumn = value;
        if( this.CurrentColumnChanged != null )
          this.CurrentColumnChanged( this, EventArgs.Empty );
      }
    }

    /// <summary>
    /// Moves the current row to the next or previous data row.
    /// </summary>
    public void MoveCurrentRow( VerticalDirection direction )
    {
      DataRowList rows = m_masterGrid.DataRows;
      int index = rows.IndexOf( m_currentRow as DataRow ) + ( ( direction == VerticalDirection.Down ) ? 1 : -1 );
      if( index >= 0 && index < rows.Count )
        this.CurrentRow = rows[ index ];
    }

    /// <summary>
    /// Moves the current column to the next or previous visible column.
    /// </summary>
    public void MoveCurrentColumn( HorizontalDirection direction )
    {
      int index = ( ( m_currentColumn == null ) ? -1 : m_currentColumn.VisibleIndex ) + ( ( direction == HorizontalDirection.Right ) ? 1 : -1 );
      Column column = this.Columns.GetColumnAtVisibleIndex( index );
      if( column != null )
        this.CurrentColumn = column;
    }

    /// <summary>
    /// Scrolling is left out: the stand-in shows everything from the top left.
    /// </summary>
    public void Scroll( ScrollDirection direction )
    {
    }

    public void BeginInit()
    {
      m_masterGrid.BeginInit();
    }

    public void EndInit()
    {
      m_masterGrid.EndInit();
      this.Invalidate();
    }

    #endregion
  }
}
