// Stand-in of the grid runtime library's groups and detail grids. A detail grid holds columns,
// header and footer rows, a data row template, data row styles, group templates and detail grid
// templates; data rows are made from the template, groups from the group templates by the
// GroupBy values, detail grids from the detail grid templates, each through CreateInstance.
// Groups and detail grids are grid elements, not visual ones: their margins and rows are shown.
// Sorting of data rows, summaries and virtualization are left out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
  public abstract class GroupBase : GridElement
  {
    private RowList m_headerRows;
    private RowList m_footerRows;
    private GroupMargin m_sideMargin;
    private bool m_collapsed;

    protected GroupBase()
    {
      this.InitializeLists();
    }

    protected GroupBase( GroupBase template )
      : base( template )
    {
      this.InitializeLists();
      m_collapsed = template.m_collapsed;
      m_sideMargin.Width = template.m_sideMargin.Width;
      m_sideMargin.Visible = template.m_sideMargin.Visible;
    }

    /// <summary>
    /// Copies the template's header and footer rows; called once the copy's columns exist.
    /// </summary>
    internal void CopyRowsFrom( GroupBase template )
    {
      foreach( Row row in template.m_headerRows )
        m_headerRows.Add( row.Clone() );
      foreach( Row row in template.m_footerRows )
        m_footerRows.Add( row.Clone() );
    }

    private void InitializeLists()
    {
      m_headerRows = new RowList( row => this.AttachRow( row, RowLocation.Header ), this.DetachRow );
      m_footerRows = new RowList( row => this.AttachRow( row, RowLocation.Footer ), this.DetachRow );
      m_sideMargin = new GroupMargin( this );
    }

    public event EventHandler CollapsedChanged;

    /// <summary>
    /// The grid whose columns this group's rows follow.
    /// </summary>
    internal abstract DetailGrid OwnerGrid { get; }

    internal void AttachRow( Row row, RowLocation location )
    {
      row.m_parentGroup = this;
      row.m_parentGrid = this.OwnerGrid;
      row.m_location = location;
      if( row is CellRow )
        ( ( CellRow )row ).SyncCells( this.OwnerGrid );
      this.Invalidate();
    }

    /// <summary>
    /// Attaches the header and footer rows again, once the group knows its grid.
    /// </summary>
    internal void AttachRows()
    {
      foreach( Row row in m_headerRows )
        this.AttachRow( row, RowLocation.Header );
      foreach( Row row in m_footerRows )
        this.AttachRow( row, RowLocation.Footer );
    }

    /// <summary>
    /// A removed row keeps its parent group and grid.
    /// </summary>
    internal void DetachRow( Row row )
    {
      this.Invalidate();
    }

    internal virtual RowList ListOf( Row row )
    {
      if( m_headerRows.Contains( row ) )
        return m_headerRows;

      return m_footerRows.Contains( row ) ? m_footerRows : null;
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public RowList HeaderRows
    {
      get { return m_headerRows; }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public RowList FooterRows
    {
      get { return m_footerRows; }
    }

    public GroupMargin SideMargin
    {
      get { return m_sideMargin; }
    }

    [ApplyToDesigner( true )]
    public bool Collapsed
    {
      get { return m_collapsed; }
      set
      {
        if( m_collapsed == value )
          return;

        m_collapsed = value;
        if( this.CollapsedChanged != null )
          this.CollapsedChanged( this, EventArgs.Empty );
        this.Invalidate();
      }
    }
  }

  [Designer( "Xceed.Grid.Design.GridElementDesigner, Xceed.Grid.Design" )]
  public class Group : GroupBase
  {
    private string m_groupBy = string.Empty;
    private string m_title = string.Empty;
    private ElementList<Group> m_groups = new ElementList<Group>();
    internal int m_level = -1;
    internal List<DataRow> m_dataRows = new List<DataRow>();

    public Group()
    {
    }

    protected Group( Group template )
      : base( template )
    {
      m_groupBy = template.m_groupBy;
      m_title = template.m_title;
      this.CopyRowsFrom( template );
    }

    protected virtual Group CreateInstance()
    {
      return new Group( this );
    }

    internal Group Clone()
    {
      return this.CreateInstance();
    }

    internal override DetailGrid OwnerGrid
    {
      get { return m_parentGrid; }
    }

    [Browsable( false )]
    public GroupBase ParentGroup
    {
      get { return m_parentGroup; }
    }

    [TypeConverter( "Xceed.Grid.Design.GroupByConverter, Xceed.Grid.Design" )]
    [ApplyToDesigner( true )]
    public string GroupBy
    {
      get { return m_groupBy; }
      set { m_groupBy = ( value == null ) ? string.Empty : value; }
    }

    public void ResetGroupBy()
    {
      this.GroupBy = string.Empty;
    }

    [ApplyToDesigner( true )]
    public string Title
    {
      get { return m_title; }
      set { m_title = ( value == null ) ? string.Empty : value; }
    }

    /// <summary>
    /// Depth of the group: its index in its grid's group templates.
    /// </summary>
    [Browsable( false )]
    public int Level
    {
      get
      {
        if( m_level >= 0 )
          return m_level;

        return ( m_parentGrid != null ) ? m_parentGrid.GroupTemplates.IndexOf( this ) : -1;
      }
    }

    [Browsable( false )]
    public ElementList<Group> Groups
    {
      get { return m_groups; }
    }
  }

  [Designer( "Xceed.Grid.Design.DetailGridDesigner, Xceed.Grid.Design" )]
  public class DetailGrid : GroupBase
  {
    private ColumnList m_columns;
    private DataRow m_dataRowTemplate;
    private ElementList<VisualGridElementStyle> m_dataRowTemplateStyles = new ElementList<VisualGridElementStyle>();
    private ElementList<DetailGrid> m_detailGridTemplates;
    private ElementList<Group> m_groupTemplates;
    private ElementList<Group> m_groups = new ElementList<Group>();
    private DataRowList m_dataRows;
    private SortedColumnList m_sortedColumns;
    private SpacerRow m_topMargin = new SpacerRow();
    private SpacerRow m_bottomMargin = new SpacerRow();
    private string m_dataMember = string.Empty;
    private object m_dataSource;
    private string m_title = string.Empty;
    internal DataRow m_parentDataRow;
    private int m_initLevel;

    public DetailGrid()
    {
      this.InitializeLists();
      this.DataRowTemplate = new DataRow();
    }

    protected DetailGrid( DetailGrid template, DetailGrid synchronizationRoot )
      : base( template )
    {
      this.InitializeLists();
      m_dataMember = template.m_dataMember;
      m_title = template.m_title;
      m_topMargin.Height = template.m_topMargin.Height;
      m_bottomMargin.Height = template.m_bottomMargin.Height;

      foreach( Column column in template.Columns )
        m_columns.Add( column.Clone() );

      m_dataRowTemplateStyles.AddRange( template.m_dataRowTemplateStyles );
      this.DataRowTemplate = ( DataRow )template.DataRowTemplate.Clone();

      foreach( Group group in template.GroupTemplates )
        m_groupTemplates.Add( group.Clone() );

      foreach( DetailGrid detailGrid in template.DetailGridTemplates )
        m_detailGridTemplates.Add( detailGrid.CreateInstance( synchronizationRoot ) );

      this.CopyRowsFrom( template );
    }

    private void InitializeLists()
    {
      m_columns = new ColumnList( this.ColumnAdded, this.ColumnRemoved );
      m_detailGridTemplates = new ElementList<DetailGrid>( grid => grid.m_parentGrid = this, null );
      m_groupTemplates = new ElementList<Group>( this.GroupTemplateAdded, null );
      m_dataRows = new DataRowList( this, this.DataRowAdded, this.DataRowRemoved );
      m_sortedColumns = new SortedColumnList( this, this.SortedColumnAdded, this.SortedColumnRemoved );
      this.AttachRow( m_topMargin, RowLocation.TopOfMargin );
      this.AttachRow( m_bottomMargin, RowLocation.BottomOfMargin );
    }

    protected virtual DetailGrid CreateInstance( DetailGrid synchronizationRoot )
    {
      return new DetailGrid( this, synchronizationRoot );
    }

    public event EventHandler GroupingUpdated;
    public event EventHandler SortedColumnsChanged;

    internal override DetailGrid OwnerGrid
    {
      get { return this; }
    }

    /// <summary>
    /// The master grid's parent rows are those of the grid control; a detail grid's fixed rows
    /// do not exist.
    /// </summary>
    internal override RowList ListOf( Row row )
    {
      RowList list = base.ListOf( row );
      if( list == null && m_gridControl != null )
      {
        if( m_gridControl.FixedHeaderRows.Contains( row ) )
          return m_gridControl.FixedHeaderRows;
        if( m_gridControl.FixedFooterRows.Contains( row ) )
          return m_gridControl.FixedFooterRows;
      }

      return list;
    }

    #region Columns and cells

    private void ColumnAdded( Column column )
    {
      column.m_parentGrid = this;
      if( column.m_visibleIndex < 0 || column.m_visibleIndex >= m_columns.Count )
        column.m_visibleIndex = m_columns.Count - 1;
      else
        this.MoveColumn( column, column.m_visibleIndex );

      foreach( CellRow row in this.GetCellRows() )
        row.AddCell( column );

      this.Invalidate();
    }

    private void ColumnRemoved( Column column )
    {
      foreach( CellRow row in this.GetCellRows() )
        row.RemoveCell( column );

      m_sortedColumns.Remove( column );
      if( column.m_parentGrid == this )
        column.m_parentGrid = null;

      this.Renumber( null, -1 );
      // The current column moves off a removed column, to the one now at its place or to none.
      if( m_gridControl != null && m_gridControl.CurrentColumn == column )
        m_gridControl.CurrentColumn = m_columns.GetColumnAtVisibleIndex( Math.Min( column.m_visibleIndex, m_columns.Count - 1 ) );

      this.Invalidate();
    }

    /// <summary>
    /// Gives the column the visible index and renumbers the others, keeping their order.
    /// </summary>
    internal void MoveColumn( Column column, int visibleIndex )
    {
      this.Renumber( column, visibleIndex );
      this.Invalidate();
    }

    private void Renumber( Column moved, int visibleIndex )
    {
      List<Column> ordered = new List<Column>( m_columns );
      ordered.Remove( moved );
      ordered.Sort( ( a, b ) => a.m_visibleIndex.CompareTo( b.m_visibleIndex ) );
      if( moved != null )
        ordered.Insert( Math.Max( 0, Math.Min( visibleIndex, ordered.Count ) ), moved );

      for( int i = 0; i < ordered.Count; i++ )
      {
        if( ordered[ i ].m_visibleIndex != i )
        {
          ordered[ i ].m_visibleIndex = i;
          if( ordered[ i ] != moved )
            ordered[ i ].RaiseVisibleIndexChanged();
        }
      }
    }

    /// <summary>
    /// Every cell row that follows this grid's columns.
    /// </summary>
    internal IEnumerable<CellRow> GetCellRows()
    {
      List<Row> rows = new List<Row>();
      rows.AddRange( this.HeaderRows );
      rows.AddRange( this.FooterRows );
      if( m_gridControl != null )
      {
        rows.AddRange( m_gridControl.FixedHeaderRows );
        rows.AddRange( m_gridControl.FixedFooterRows );
      }

      this.CollectGroupRows( m_groupTemplates, rows );
      this.CollectGroupRows( m_groups, rows );

      if( m_dataRowTemplate != null )
        rows.Add( m_dataRowTemplate );
      foreach( DataRow row in m_dataRows )
        rows.Add( row );

      foreach( Row row in rows )
      {
        if( row is CellRow )
          yield return ( CellRow )row;
      }
    }

    private void CollectGroupRows( IEnumerable<Group> groups, List<Row> rows )
    {
      foreach( Group group in groups )
      {
        rows.AddRange( group.HeaderRows );
        rows.AddRange( group.FooterRows );
        this.CollectGroupRows( group.Groups, rows );
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public ColumnList Columns
    {
      get { return m_columns; }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public SortedColumnList SortedColumns
    {
      get { return m_sortedColumns; }
    }

    /// <summary>
    /// Unlike the library, which puts the data rows in order by the sorted columns, this stub only
    /// sets the column's sort direction and raises SortedColumnsChanged, so DataRows stay in the
    /// order they were added.
    /// </summary>
    private void SortedColumnAdded( Column column )
    {
      if( column.m_sortDirection == SortDirection.None )
        column.m_sortDirection = SortDirection.Ascending;
      this.RaiseSortedColumnsChanged();
    }

    private void SortedColumnRemoved( Column column )
    {
      column.m_sortDirection = SortDirection.None;
      this.RaiseSortedColumnsChanged();
    }

    private void RaiseSortedColumnsChanged()
    {
      if( this.SortedColumnsChanged != null )
        this.SortedColumnsChanged( this, EventArgs.Empty );
    }

    #endregion

    #region Templates

    public DataRow DataRowTemplate
    {
      get { return m_dataRowTemplate; }
      set
      {
        m_dataRowTemplate = value;
        if( value != null )
        {
          value.m_parentGrid = this;
          value.m_parentGroup = this;
          value.SyncCells( this );
        }
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public ElementList<VisualGridElementStyle> DataRowTemplateStyles
    {
      get { return m_dataRowTemplateStyles; }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public ElementList<DetailGrid> DetailGridTemplates
    {
      get { return m_detailGridTemplates; }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public ElementList<Group> GroupTemplates
    {
      get { return m_groupTemplates; }
    }

    private void GroupTemplateAdded( Group group )
    {
      group.m_parentGrid = this;
      group.AttachRows();
    }

    public SpacerRow TopMargin
    {
      get { return m_topMargin; }
    }

    public SpacerRow BottomMargin
    {
      get { return m_bottomMargin; }
    }

    /// <summary>
    /// A detail grid's own source of rows; the stand-in binds detail grids through DataMember.
    /// </summary>
    [AttributeProvider( typeof( IListSource ) )]
    public object DataSource
    {
      get { return m_dataSource; }
      set { m_dataSource = value; }
    }

    [Editor( "System.Windows.Forms.Design.DataMemberListEditor, System.Design", typeof( System.Drawing.Design.UITypeEditor ) )]
    public string DataMember
    {
      get { return m_dataMember; }
      set { m_dataMember = ( value == null ) ? string.Empty : value; }
    }

    [ApplyToDesigner( true )]
    public string Title
    {
      get { return m_title; }
      set { m_title = ( value == null ) ? string.Empty : value; }
    }

    [Browsable( false )]
    public DataRow ParentDataRow
    {
      get { return m_parentDataRow; }
    }

    #endregion

    #region Data rows, groups and detail grids

    [Browsable( false )]
    public DataRowList DataRows
    {
      get { return m_dataRows; }
    }

    [Browsable( false )]
    public ElementList<Group> Groups
    {
      get { return m_groups; }
    }

    internal DataRow CreateDataRow()
    {
      return ( DataRow )( m_dataRowTemplate ?? new DataRow() ).Clone();
    }

    private void DataRowAdded( DataRow dataRow )
    {
      dataRow.m_parentGrid = this;
      dataRow.m_parentGroup = this;
      dataRow.SyncCells( this );
      if( m_initLevel == 0 )
        this.CreateDetailGrids( dataRow );
      this.Invalidate();
    }

    // A removed data row is no longer selected nor current.
    private void DataRowRemoved( DataRow dataRow )
    {
      GridControl gridControl = this.GridControl;
      if( gridControl != null )
        gridControl.SelectedRows.Remove( dataRow );
      if( gridControl != null && gridControl.CurrentRow == dataRow )
        gridControl.CurrentRow = null;
      this.Invalidate();
    }

    /// <summary>
    /// Fills the grid's data rows from a list: one row per item, a cell value per column whose
    /// field name is a property of the item, and detail grids from the child lists.
    /// </summary>
    internal void Bind( IList items )
    {
      m_dataRows.Clear();
      if( items == null )
        return;

      PropertyDescriptorCollection properties = ListBindingHelper.GetListItemProperties( items );
      foreach( PropertyDescriptor property in properties )
      {
        if( m_columns[ property.Name ] == null && !typeof( IList ).IsAssignableFrom( property.PropertyType ) )
          m_columns.Add( new DataBoundColumn( property.Name, property.PropertyType ) );
      }

      foreach( object item in items )
      {
        DataRow dataRow = this.CreateDataRow();
        dataRow.m_dataItem = item;
        dataRow.m_parentGrid = this;
        dataRow.SyncCells( this );
        foreach( Cell cell in dataRow.Cells )
        {
          PropertyDescriptor property = properties.Find( cell.FieldName, false );
          if( property != null )
            cell.Value = property.GetValue( item );
        }

        m_dataRows.Add( dataRow );
      }

      this.UpdateGrouping();
    }

    /// <summary>
    /// Rebuilds the detail grids of every data row from the detail grid templates.
    /// </summary>
    public void UpdateDetailGrids()
    {
      foreach( DataRow dataRow in m_dataRows )
        this.CreateDetailGrids( dataRow );
    }

    private void CreateDetailGrids( DataRow dataRow )
    {
      dataRow.DetailGrids.Clear();
      foreach( DetailGrid template in m_detailGridTemplates )
      {
        DetailGrid detailGrid = template.CreateInstance( this );
        detailGrid.m_parentGrid = this;
        dataRow.DetailGrids.Add( detailGrid );

        if( dataRow.m_dataItem != null && detailGrid.DataMember.Length > 0 )
        {
          PropertyInfo property = dataRow.m_dataItem.GetType().GetProperty( detailGrid.DataMember );
          if( property != null )
            detailGrid.Bind( property.GetValue( dataRow.m_dataItem, null ) as IList );
        }
      }
    }

    /// <summary>
    /// Rebuilds the groups from the group templates: one group per distinct GroupBy value at each
    /// level, holding the data rows that have it.
    /// </summary>
    public void UpdateGrouping()
    {
      m_groups.Clear();
      foreach( DataRow dataRow in m_dataRows )
        dataRow.m_parentGroup = this;

      if( m_groupTemplates.Count > 0 )
        this.BuildGroups( m_groups, this, new List<DataRow>( m_dataRows ), 0 );

      if( this.GroupingUpdated != null )
        this.GroupingUpdated( this, EventArgs.Empty );
      this.Invalidate();
    }

    private void BuildGroups( ElementList<Group> groups, GroupBase parent, List<DataRow> rows, int level )
    {
      Group template = m_groupTemplates[ level ];
      Dictionary<string, Group> byKey = new Dictionary<string, Group>();
      foreach( DataRow dataRow in rows )
      {
        Cell cell = ( template.GroupBy.Length > 0 ) ? dataRow.Cells[ template.GroupBy ] : null;
        object key = ( cell != null ) ? cell.Value : null;
        string keyText = ( key == null ) ? string.Empty : key.ToString();

        Group group;
        if( !byKey.TryGetValue( keyText, out group ) )
        {
          group = template.Clone();
          group.m_parentGrid = this;
          group.m_parentGroup = parent;
          group.m_level = level;
          if( group.Title.Length == 0 )
            group.Title = keyText;
          group.AttachRows();
          byKey.Add( keyText, group );
          groups.Add( group );
        }

        group.m_dataRows.Add( dataRow );
        dataRow.m_parentGroup = group;
      }

      if( level + 1 < m_groupTemplates.Count )
      {
        foreach( Group group in groups )
          this.BuildGroups( group.Groups, group, group.m_dataRows, level + 1 );
      }
    }

    #endregion

    public override void BeginInit()
    {
      m_initLevel++;
    }

    public override void EndInit()
    {
      if( m_initLevel > 0 )
        m_initLevel--;
    }

    /// <summary>
    /// Sets the sheet's colours and fonts on the grid's elements and rebuilds the data row
    /// styles from the sheet; detail grids are left to the caller, who walks them.
    /// </summary>
    public void ApplyStyleSheet( StyleSheet styleSheet )
    {
      if( styleSheet == null )
        throw new ArgumentNullException( "styleSheet" );

      styleSheet.ApplyTo( this );
    }
  }
}
