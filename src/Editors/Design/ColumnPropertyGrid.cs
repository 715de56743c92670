using System;
using System.Globalization;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Collections;

namespace Xceed.Editors.Design
{
  /// <summary>
  /// The items dialog's panel that shows the properties of the column chosen in its column
  /// selector, and applies each edit to the matching column of the dialog's grid.
  /// </summary>
  internal class ColumnPropertyGrid : PropertyGrid
  {
    #region Public Properties

    /// <summary>
    /// The column description shown; null shows nothing.
    /// </summary>
    public ColumnInfo EditedColumn
    {
      get
      {
        return m_editedColumn;
      }
      set
      {
        m_editedColumn = value;
        m_editedName = ( value == null ) ? null : value.Name;
        this.SelectedObject = value;
      }
    }

    /// <summary>
    /// The dialog whose columns are edited; a column that is renamed or retyped is added again
    /// through it.
    /// </summary>
    public ItemsSelector ItemsSelector
    {
      get
      {
        return m_itemsSelector;
      }
      set
      {
        m_itemsSelector = value;
      }
    }

    /// <summary>
    /// The combo box being designed, whose ValueMember and ColumnWidthAdjustment follow the edits.
    /// </summary>
    public WinComboBox WinComboBox
    {
      get
      {
        return m_winComboBox;
      }
      set
      {
        m_winComboBox = value;
      }
    }

    /// <summary>
    /// The dialog's grid, which holds the columns being edited.
    /// </summary>
    public GridControl GridControl
    {
      get
      {
        return m_gridControl;
      }
      set
      {
        m_gridControl = value;
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// True while an edit is being applied to the grid, so that the grid's column events do not
    /// refresh this panel in the middle of it.
    /// </summary>
    public bool LayoutSuspended()
    {
      return ( m_layoutSuspendCount > 0 );
    }

    #endregion

    #region Protected Methods

    protected override void OnPropertyValueChanged( PropertyValueChangedEventArgs e )
    {
      base.OnPropertyValueChanged( e );

      // The edited description is kept here, since the grid's events may replace EditedColumn
      // while the edit is applied.
      ColumnInfo info = m_editedColumn;

      string propertyName = e.ChangedItem.PropertyDescriptor.Name;
      // The grid column still has the name the description was shown with; Mono's property grid
      // gives the new value as the old one.
      string oldName = m_editedName;
      Column column = m_gridControl.Columns[ oldName ];

      if( column == null )
        return;

      // Names must stay unique in the grid, so a name already in use is refused and the old one
      // restored.
      if( ( propertyName == "Name" ) && ( info.Name != oldName ) && ( m_gridControl.Columns[ info.Name ] != null ) )
      {
        MessageBox.Show( "A column with the specified name already exists.", "Column Name",
          MessageBoxButtons.OK, MessageBoxIcon.Warning );
        info.Name = oldName;
        this.Refresh();
        return;
      }

      m_layoutSuspendCount++;
      this.SuspendLayout();

      try
      {
        if( ( propertyName == "Name" ) || ( propertyName == "DataType" ) )
        {
          // A grid column's field name and data type are fixed, so the column is made again.
          this.ReplaceColumn( column, info, oldName );
        }
        else
        {
          ColumnConverter.ColumnInfoToColumn( info, column );

          // A width set by hand is kept only when the combo box does not fit its columns itself.
          if( propertyName == "Width" )
          {
            m_winComboBox.ColumnWidthAdjustment = ColumnWidthAdjustment.FixedUseAll;
          }
        }
      }
      finally
      {
        m_layoutSuspendCount--;
        this.ResumeLayout();
      }

      this.Refresh();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Replaces the column by one made from the description, at the same place, keeping the cell
    /// values (converted to the new data type where they can be, cleared where they can't).
    /// </summary>
    private void ReplaceColumn( Column column, ColumnInfo info, string oldName )
    {
      ColumnList columns = m_gridControl.Columns;
      DataRowList rows = m_gridControl.DataRows;

      int index = columns.IndexOf( column );

      object[] values = new object[ rows.Count ];
      for( int i = 0; i < rows.Count; i++ )
      {
        values[ i ] = rows[ i ].Cells[ oldName ].Value;
      }

      int visibleIndex = column.VisibleIndex;
      columns.RemoveAt( index );
      m_itemsSelector.AddColumn( info, index );
      columns[ info.Name ].VisibleIndex = visibleIndex;

      for( int i = 0; i < rows.Count; i++ )
      {
        rows[ i ].Cells[ info.Name ].Value = ColumnPropertyGrid.ConvertValue( values[ i ], info.DataType );
      }

      // The selector lists the columns again in grid order, with the renamed one chosen.
      m_itemsSelector.AssignColumnNames();

      WinComboBox selector = m_itemsSelector.winComboBoxColumnInfoSelector;
      foreach( ComboBoxItem item in selector.Items )
      {
        if( item.Values[ 0 ] as string == info.Name )
        {
          selector.SelectedItem = item;
        }
      }

      if( m_winComboBox.ValueMember == oldName )
      {
        m_winComboBox.ValueMember = info.Name;
      }
    }

    private static object ConvertValue( object value, Type dataType )
    {
      if( ( value == null ) || ( dataType == null ) || dataType.IsInstanceOfType( value ) )
        return value;

      try
      {
        return Convert.ChangeType( value, dataType, CultureInfo.CurrentCulture );
      }
      catch( Exception )
      {
        return null;
      }
    }

    #endregion

    #region Attributes

    private ColumnInfo m_editedColumn;
    private string m_editedName;
    private ItemsSelector m_itemsSelector;
    private WinComboBox m_winComboBox;
    private GridControl m_gridControl;
    private int m_layoutSuspendCount;

    #endregion
  }
}
