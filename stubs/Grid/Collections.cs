// Stand-in of the grid runtime library's collections: real lists whose owners are told when an
// element comes or goes, so parents, cells and layout stay in step. Events and the read-only
// wrappers' extra members of the runtime library are left out where the design code does not
// use them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xceed.Grid.Collections
{
  public class ElementList<T> : Collection<T>
  {
    private readonly Action<T> m_added;
    private readonly Action<T> m_removed;

    public ElementList()
    {
    }

    internal ElementList( Action<T> added, Action<T> removed )
    {
      m_added = added;
      m_removed = removed;
    }

    public new int Add( T item )
    {
      base.Add( item );
      return this.Count - 1;
    }

    public void AddRange( IEnumerable<T> items )
    {
      foreach( T item in new List<T>( items ) )
        this.Add( item );
    }

    protected override void InsertItem( int index, T item )
    {
      base.InsertItem( index, item );
      if( m_added != null )
        m_added( item );
    }

    protected override void RemoveItem( int index )
    {
      T item = this[ index ];
      base.RemoveItem( index );
      if( m_removed != null )
        m_removed( item );
    }

    protected override void SetItem( int index, T item )
    {
      T old = this[ index ];
      base.SetItem( index, item );
      if( m_removed != null )
        m_removed( old );
      if( m_added != null )
        m_added( item );
    }

    protected override void ClearItems()
    {
      List<T> items = new List<T>( this );
      base.ClearItems();
      if( m_removed != null )
      {
        foreach( T item in items )
          m_removed( item );
      }
    }
  }

  public class RowList : ElementList<Row>
  {
    internal RowList( Action<Row> added, Action<Row> removed )
      : base( added, removed )
    {
    }
  }

  public class ColumnList : ElementList<Column>
  {
    internal ColumnList( Action<Column> added, Action<Column> removed )
      : base( added, removed )
    {
    }

    public Column this[ string fieldName ]
    {
      get { return this.FirstOrDefault( column => column.FieldName == fieldName ); }
    }

    public int IndexOf( string fieldName )
    {
      return this.IndexOf( this[ fieldName ] );
    }

    public Column GetColumnAtVisibleIndex( int visibleIndex )
    {
      return this.FirstOrDefault( column => column.VisibleIndex == visibleIndex );
    }
  }

  public class CellList : ElementList<Cell>
  {
    internal CellList( Action<Cell> added, Action<Cell> removed )
      : base( added, removed )
    {
    }

    public Cell this[ string fieldName ]
    {
      get { return this.FirstOrDefault( cell => cell.FieldName == fieldName ); }
    }

    public Cell this[ Column column ]
    {
      get { return this.FirstOrDefault( cell => cell.ParentColumn == column ); }
    }
  }

  public class ReadOnlyDataRowList : ElementList<DataRow>
  {
    public ReadOnlyDataRowList( IEnumerable<DataRow> rows )
    {
      foreach( DataRow row in rows )
        this.Items.Add( row );
    }

    internal ReadOnlyDataRowList( Action<DataRow> added, Action<DataRow> removed )
      : base( added, removed )
    {
    }
  }

  public class DataRowList : ReadOnlyDataRowList
  {
    private readonly DetailGrid m_grid;

    internal DataRowList( DetailGrid grid, Action<DataRow> added, Action<DataRow> removed )
      : base( added, removed )
    {
      m_grid = grid;
    }

    /// <summary>
    /// Adds a new data row made from the grid's data row template and returns it.
    /// </summary>
    public DataRow AddNew()
    {
      DataRow dataRow = m_grid.CreateDataRow();
      this.Add( dataRow );
      if( m_grid.GridControl != null )
        m_grid.GridControl.RaiseAddingDataRow( dataRow );
      return dataRow;
    }
  }

  public class SortedColumnList : ElementList<Column>
  {
    private readonly DetailGrid m_grid;

    internal SortedColumnList( DetailGrid grid, Action<Column> added, Action<Column> removed )
      : base( added, removed )
    {
      m_grid = grid;
    }

    public void Add( Column column, bool ascending )
    {
      column.m_sortDirection = ascending ? SortDirection.Ascending : SortDirection.Descending;
      this.Add( column );
    }

    public void Add( string fieldName, bool ascending )
    {
      this.Add( m_grid.Columns[ fieldName ], ascending );
    }
  }
}
