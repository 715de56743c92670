/*
 * Keeps a persisted grid and its editor copy, IDEGridControl, in step while components are added
 * in the designer. Each Attach method takes a newly added persisted component and places it in the
 * persisted grid, at a spot worked out from SelectedComponent. It then creates the matching editor
 * object through an Add...Editor method, which records the pair with AddToTemplateEditorDictionary
 * and returns any editor already recorded. Rebuilds go through Build, which can be held off with
 * the m_preventBuild counter and can be put off until Application.Idle. The idle rebuild ends by
 * refreshing the placeholder rows that stand in for empty sections.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.UI;

namespace Xceed.Grid.Design
{
  internal partial class GridControlEditor : ThemedControl
  {
    #region Concrete Methods

    #region void UpdateEmptyDetailSections(...)

    /// <summary>
    /// Refreshes the empty-section placeholders for one grid level and then for the levels below
    /// it. Only the first group at each nesting level is visited, through Groups[0]. For example,
    /// if a grid has groups G1 and G3 and G1's first child is G2, the sections of G1 and G2 are
    /// refreshed and those of G3 are not. The recursion ends at a grid with no data rows.
    /// </summary>
    private void UpdateEmptyDetailSections( DetailGrid ideDetailGrid )
    {
      // Fixed header and footer rows exist only on the control itself, so they are refreshed only
      // for the master grid.
      if( this.IsMasterGrid( ideDetailGrid ) )
      {
        this.UpdateEmptySections( this.IDEGridControl.FixedHeaderRows );
        this.UpdateEmptySections( this.IDEGridControl.FixedFooterRows );
      }

      Group group = null;

      if( ideDetailGrid.Groups.Count > 0 )
        group = ideDetailGrid.Groups[ 0 ];

      while( group != null )
      {
        this.UpdateEmptySections( group.HeaderRows );
        this.UpdateEmptySections( group.FooterRows );

        if( group.Groups.Count > 0 )
          group = group.Groups[ 0 ];
        else
          group = null;
      }

      this.UpdateEmptySections( ideDetailGrid.HeaderRows );
      this.UpdateEmptySections( ideDetailGrid.FooterRows );

      // Only the detail grids under the last data row are walked. Each recursive call repeats the
      // whole pass for that detail grid, including its groups and its own last data row.
      if( ideDetailGrid.DataRows.Count > 0 )
      {
        int lastDataRowIndex = ( ideDetailGrid.DataRows.Count - 1 );
        for( int k = ideDetailGrid.DataRows[ lastDataRowIndex ].DetailGrids.Count - 1; k >= 0; k-- )
        {
          this.UpdateEmptyDetailSections( ideDetailGrid.DataRows[ lastDataRowIndex ].DetailGrids[ k ] );
        }
      }

    }

    /// <summary>
    /// Adds or removes the EmptySectionRow placeholder of one row list. With placeholders on, an
    /// empty list gets exactly one. With placeholders off, or when the list holds more than one
    /// row, every placeholder is removed. A list holding a single row, placeholder or real, is left
    /// as it is while placeholders are on.
    /// </summary>
    private void UpdateEmptySections( RowList rowList )
    {
      if( rowList == null )
        throw new ArgumentNullException( "rowList" );

      if( ( this.EmptySectionsVisible == true ) && ( rowList.Count == 0 ) )
      {
        // The mouse handlers are attached here and detached with the same delegates when the row
        // is removed, so each placeholder's subscriptions are paired.
        EmptySectionRow newEmptySectionRow = new EmptySectionRow();
        newEmptySectionRow.MouseEnter += new EventHandler( this.GridElement_MouseEnter );
        newEmptySectionRow.MouseLeave += new EventHandler( this.GridElement_MouseLeave );

        rowList.Add( newEmptySectionRow );
        // The description is read only after the row has been added to rowList. It is upper-cased
        // with the invariant culture so the text doesn't depend on the current culture.
        newEmptySectionRow.Text = this.GetRowDescription( newEmptySectionRow ).ToUpper( CultureInfo.InvariantCulture );
      }
      else if( ( this.EmptySectionsVisible == false ) || ( rowList.Count > 1 ) )
      {
        // Note:  Iterating a list in reverse order to allow
        // for removing the item while iterating.
        for( int i = ( rowList.Count - 1 ); i >= 0; i-- )
        {
          EmptySectionRow emptySectionRow = rowList[ i ] as EmptySectionRow;
          if( emptySectionRow != null )
          {
            // A new EventHandler with the same target and method compares equal to the one
            // attached earlier, so -= detaches the original subscription.
            emptySectionRow.MouseEnter -= new EventHandler( this.GridElement_MouseEnter );
            emptySectionRow.MouseLeave -= new EventHandler( this.GridElement_MouseLeave );

            // Use this method, since the item is inside a readonly collection
            emptySectionRow.Remove();
          }
        }
      }
    }

    #endregion

    #region void UpdateGrouping( bool delayed )

    /// <summary>
    /// With delayed set, the refresh waits for the next Application.Idle. Keeping the handler in
    /// m_delayedUpdateGroupingHandler means repeated calls made before idle still produce one
    /// subscription and one run. Without delay, the refresh runs now, and it also drops any idle
    /// run still pending.
    /// </summary>
    private void UpdateGrouping( bool delayed )
    {
      if( delayed == true )
      {
        if( m_delayedUpdateGroupingHandler == null )
        {
          m_delayedUpdateGroupingHandler = new EventHandler( this.m_delayedUpdateGrouping_Idle );
          Application.Idle += m_delayedUpdateGroupingHandler;
        }
      }
      else
      {
        this.m_delayedUpdateGrouping_Idle( null, EventArgs.Empty );
      }
    }

    /// <summary>
    /// The handler detaches itself first, so each delayed request runs once. A direct call from
    /// UpdateGrouping(false) clears a pending subscription the same way. Nothing is refreshed while
    /// there is no persisted grid.
    /// </summary>
    private void m_delayedUpdateGrouping_Idle( object sender, EventArgs e )
    {
      if( m_delayedUpdateGroupingHandler != null )
      {
        Application.Idle -= m_delayedUpdateGroupingHandler;
        m_delayedUpdateGroupingHandler = null;
      }

      if( this.PersistedGridControl == null )
        return;

      // Invalid group-by settings are checked before the editor grid regroups.
      this.CheckInvalidGroupBy();
      this.IDEGridControl.UpdateGrouping();
    }

    #endregion

    #region void AddDetailGridEditor(...)
    /// <summary>
    /// Returns the editor already recorded for the persisted detail grid, or else builds one. The
    /// new editor goes under the editor of the persisted parent, or under the master editor grid
    /// (IDEGridControl.RowSelectorPane.ParentGrid) when no parent editor is recorded. The order is:
    /// create, add the empty detail column, attach to the parent, record the pair, then update the
    /// data-row component.
    /// </summary>
    private DetailGridEditor AddDetailGridEditor( DetailGrid newPersistedDetailGrid )
    {
      DetailGridEditor newEditorDetailGrid = ( DetailGridEditor )this.GetTemplateEditorOf( newPersistedDetailGrid );

      if( newEditorDetailGrid != null )
        return newEditorDetailGrid;

      // Get the ParentGrid TemplateEditor of detailGrid from Build
      // If parent is actually the GridControl, it will be the
      // RowSelectorPane that is returned and then we set it at GridControl
      DetailGrid parentEditorGrid = ( DetailGridEditor )this.GetTemplateEditorOf( newPersistedDetailGrid.ParentGrid );

      // When the parent has no recorded editor, the master editor grid is used as the parent.
      if( parentEditorGrid == null )
        parentEditorGrid = this.IDEGridControl.RowSelectorPane.ParentGrid;

      newEditorDetailGrid = new DetailGridEditor( newPersistedDetailGrid );

      //Add an empty detail column if needed
      this.CreateEmptyDetailColumn( newEditorDetailGrid, false );

      // The editor is attached to its parent and recorded in the dictionary before
      // UpdateDataRowComponent runs on the pair.
      parentEditorGrid.DetailGridTemplates.Add( newEditorDetailGrid );
      this.AddToTemplateEditorDictionary( newEditorDetailGrid, newPersistedDetailGrid );

      this.UpdateDataRowComponent( newPersistedDetailGrid, newEditorDetailGrid, false, false );

      return newEditorDetailGrid;
    }
    #endregion

    #region void AddGroupEditor(...)

    /// <summary>
    /// Returns the recorded editor for the persisted group, or else creates a GroupEditor. The new
    /// editor gets handlers for side-margin width and collapse changes, and copies of the group's
    /// and side margin's properties. Its position mirrors the persisted order. It goes right after
    /// the parent group editor when one is given, or first in the owning grid's GroupTemplates
    /// otherwise.
    /// </summary>
    private GroupEditor AddGroupEditor( GroupEditor parentGroupTemplateEditor, Group persistedGroupTemplate )
    {
      GroupEditor newGroupEditor = ( GroupEditor )this.GetTemplateEditorOf( persistedGroupTemplate );
      if( newGroupEditor != null )
        return newGroupEditor;

      newGroupEditor = new GroupEditor( persistedGroupTemplate );

      // The -1 value is replaced only when a parent group editor is given.
      int insertionIndex = -1;
      newGroupEditor.SideMargin.WidthChanged += new EventHandler( this.GroupMargin_WidthChanged );

      newGroupEditor.CollapsedChanged += new EventHandler( this.builtGroup_CollapsedChanged );

      this.CopyComponentProperties( persistedGroupTemplate, newGroupEditor );
      this.CopyComponentProperties( persistedGroupTemplate.SideMargin, newGroupEditor.SideMargin );

      if( parentGroupTemplateEditor != null )
      {
        // The parent's Level is used as its index in GroupTemplates. For example, a parent at
        // Level 0 puts the new editor at index 1, right after it.
        insertionIndex = parentGroupTemplateEditor.Level;
        parentGroupTemplateEditor.ParentGrid.GroupTemplates.Insert( insertionIndex + 1, newGroupEditor );
      }
      else if( this.IsMasterGrid( persistedGroupTemplate.ParentGrid ) )
      {
        this.IDEGridControl.GroupTemplates.Insert( 0, newGroupEditor );
      }
      else
      {
        // For a detail grid, that grid's editor has to be recorded already. A null result from the
        // lookup would fail on the next line.
        DetailGrid targetGridTemplate = this.GetTemplateEditorOf( persistedGroupTemplate.ParentGrid ) as DetailGrid;

        targetGridTemplate.GroupTemplates.Insert( 0, newGroupEditor );
      }

      this.AddToTemplateEditorDictionary( newGroupEditor, persistedGroupTemplate );
      return newGroupEditor;
    }
    #endregion

    #region void AddRowEditor(...)

    /// <summary>
    /// Returns the recorded editor row for persistedRow, or else creates one and puts it into
    /// destinationRowList. An index of -1 means append. Any other index must be between 0 and
    /// Count. For example, with 3 rows, index 3 inserts at the end and index 4 throws.
    /// </summary>
    private Row AddRowEditor( int index, RowList destinationRowList, Row persistedRow )
    {
      if( destinationRowList == null )
        throw new ArgumentNullException( "destinationRowList" );

      if( ( index < -1 ) || ( index > destinationRowList.Count ) )
        throw new ArgumentOutOfRangeException( "index", index, "index must be between -1 and destinationRowList.Count." );

      Row newRowEditor = ( Row )this.GetTemplateEditorOf( persistedRow );

      if( newRowEditor != null )
        return newRowEditor;

      // Column-manager and group-by rows get dedicated design classes. Any other row type is built
      // by reflection.
      if( persistedRow is ColumnManagerRow )
      {
        newRowEditor = new ColumnManagerRowEditor();
      }
      else if( persistedRow is GroupByRow )
      {
        newRowEditor = new DesignGroupByRow();
      }
      else
      {
        // The persisted row's own type is created through a public constructor that takes one
        // argument, a DesignRowSelector. A type without such a constructor makes
        // Activator.CreateInstance throw.
        Type t = persistedRow.GetType();
        object[] args = new object[ 1 ];
        args[ 0 ] = new DesignRowSelector();

        newRowEditor = Activator.CreateInstance( t, args ) as Row;
      }

      // The row's properties are copied, and so are its row selector's, since the selector is a
      // separate object.
      this.CopyComponentProperties( persistedRow, newRowEditor );
      this.CopyComponentProperties( persistedRow.RowSelector, newRowEditor.RowSelector );

      // Editor rows can never become the current row or be selected in the editor grid.
      newRowEditor.CanBeCurrent = false;
      newRowEditor.CanBeSelected = false;

      this.SubscribeToRowEvents( newRowEditor, true );

      this.AddToTemplateEditorDictionary( newRowEditor, persistedRow );

      // if the empty section was the only row of the collection
      // we need to clear it, because the row is being added
      // at the next line
      if( ( destinationRowList.Count == 1 )
        && ( destinationRowList[ 0 ] is EmptySectionRow ) )
      {
        destinationRowList.Clear();
      }

      if( index > -1 )
        destinationRowList.Insert( index, newRowEditor );
      else
        destinationRowList.Add( newRowEditor );

      return newRowEditor;
    }
    #endregion

    #region void AddDataRowStyleEditor(...)
    /// <summary>
    /// Mirrors a persisted data-row style into a detail grid's editor. Rules: persistedStyle must
    /// not be null. insertionIndex is -1 (append) or between 0 and DataRowTemplateStyles.Count. A
    /// style that already has an editor returns that editor unchanged.
    /// </summary>
    private VisualGridElementStyle AddDataRowStyleEditor( DetailGrid ideTargetDetailGrid, int insertionIndex, VisualGridElementStyle persistedStyle )
    {
      if( persistedStyle == null )
        throw new ArgumentNullException( "persistedStyle" );

      if( ( insertionIndex < -1 ) || ( insertionIndex > ideTargetDetailGrid.DataRowTemplateStyles.Count ) )
        throw new ArgumentOutOfRangeException( "insertionIndex", insertionIndex, "insertionIndex must be between -1 and DataRowTemplateStyles.Count" );

      VisualGridElementStyle newStyle = ( VisualGridElementStyle )this.GetTemplateEditorOf( persistedStyle );

      if( newStyle != null )
        return newStyle;

      // The editor grid receives the object returned by persistedStyle.Clone(), not the persisted
      // instance, and the pair is recorded so later lookups find it.
      newStyle = ( VisualGridElementStyle )persistedStyle.Clone();

      if( insertionIndex == -1 )
        ideTargetDetailGrid.DataRowTemplateStyles.Add( newStyle );
      else
        ideTargetDetailGrid.DataRowTemplateStyles.Insert( insertionIndex, newStyle );

      this.AddToTemplateEditorDictionary( newStyle, persistedStyle );

      return newStyle;
    }
    #endregion

    #region void AddDataRowStyleEditor(...)
    /// <summary>
    /// Same as the detail-grid overload, but targets the master editor grid's
    /// DataRowTemplateStyles. The argument and index rules match.
    /// </summary>
    private VisualGridElementStyle AddDataRowStyleEditor( int insertionIndex, VisualGridElementStyle persistedStyle )
    {
      if( persistedStyle == null )
        throw new ArgumentNullException( "persistedStyle" );

      if( ( insertionIndex < -1 ) || ( insertionIndex > this.IDEGridControl.DataRowTemplateStyles.Count ) )
        throw new ArgumentOutOfRangeException( "insertionIndex", insertionIndex, "insertionIndex must be between -1 and DataRowTemplateStyles.Count" );

      VisualGridElementStyle newStyle = ( VisualGridElementStyle )this.GetTemplateEditorOf( persistedStyle );

      if( newStyle != null )
        return newStyle;

      newStyle = ( VisualGridElementStyle )persistedStyle.Clone();

      if( insertionIndex == -1 )
        this.IDEGridControl.DataRowTemplateStyles.Add( newStyle );
      else
        this.IDEGridControl.DataRowTemplateStyles.Insert( insertionIndex, newStyle );

      this.AddToTemplateEditorDictionary( newStyle, persistedStyle );

      return newStyle;
    }
    #endregion

    #region void AttachAddedCell( Cell )
    /// <summary>
    /// Adds a cell to the row that is selected, or to the row owning the selected cell, and drops
    /// any other cell with the same FieldName. It throws if the selection gives no cell row, or if
    /// that row's grid has no column matching the cell's FieldName. Any failure after that is
    /// wrapped in a single internal-error exception.
    /// </summary>
    private void AttachAddedCell( Cell persistedCell )
    {
      GridElement selectedGridElement = this.SelectedComponent as GridElement;
      CellRow persistedCellRow = null;

      if( selectedGridElement is Cell )
      {
        persistedCellRow = ( ( Cell )selectedGridElement ).ParentRow;
      }
      else
      {
        persistedCellRow = selectedGridElement as CellRow;
      }

      if( persistedCellRow == null )
        throw new Exception( "Internal error in the grid designer. (25)" );

      Column persistedTargetColumn = persistedCellRow.ParentGrid.Columns[ persistedCell.FieldName ];

      if( persistedTargetColumn == null )
        throw new Exception( "Could not add cell " + persistedCell.FieldName + ", no matching column name exists in target grid." );

      // The cell now occupying this FieldName is captured before the add, so it can still be found
      // and destroyed afterwards.
      Cell toDelete = persistedCellRow.Cells[ persistedCell.FieldName ];

      try
      {
        // The add is skipped when the row already holds this cell. It is wrapped in BeginInit and
        // EndInit, with EndInit in finally so the row leaves init mode even if Add throws.
        if( !persistedCellRow.Cells.Contains( persistedCell ) )
        {
          ( ( ISupportInitialize )persistedCellRow ).BeginInit();
          try
          {
            persistedCellRow.Cells.Add( persistedCell );
          }
          finally
          {
            ( ( ISupportInitialize )persistedCellRow ).EndInit();
          }
        }

        // The old cell is destroyed only if it still exists as a component and isn't the cell just
        // attached.
        if( this.GridElementComponentExist( toDelete ) && ( toDelete != persistedCell ) )
        {
          this.DestroyComponent( toDelete );
        }
      }
      catch( Exception ex )
      {
        throw new Exception( "Internal error in the grid designer. (26)", ex );
      }
    }
    #endregion

    #region void AttachAddedColumn( Column persistedColumn )

    /// <summary>
    /// Resolves the grid that will receive persistedColumn and an anchor column in it, then inserts
    /// into both the persisted and the editor grid. Selecting an element of the master grid
    /// resolves to the GridControl, and selecting an element of a detail grid resolves to that
    /// detail grid. The anchor is the column sharing the new column's FieldName. If none exists, it
    /// is the selected column or the selected cell's column, or null.
    /// </summary>
    private void AttachAddedColumn( Column persistedColumn )
    {
      object selectedGridComponent = this.SelectedComponent;
      Column persistedTargetColumn = null;
      DetailGrid persistedTargetGrid = null;
      DetailGrid ideTargetGrid = null;

      if( selectedGridComponent is DetailGrid )
      {
        persistedTargetGrid = selectedGridComponent as DetailGrid;
        persistedTargetColumn = persistedTargetGrid.Columns[ persistedColumn.FieldName ];
      }
      else if( selectedGridComponent is GridElement )
      {
        GridElement ge = selectedGridComponent as GridElement;
        if( this.IsMasterGrid( ge.ParentGrid ) )
        {
          selectedGridComponent = ge.GridControl;
          persistedTargetGrid = ge.ParentGrid;
          persistedTargetColumn = ge.GridControl.Columns[ persistedColumn.FieldName ];
        }
        else
        {
          selectedGridComponent = ge.ParentGrid;
          persistedTargetGrid = ge.ParentGrid;
          persistedTargetColumn = persistedTargetGrid.Columns[ persistedColumn.FieldName ];
        }
      }
      else if( selectedGridComponent is GridControl )
      {
        GridControl gc = selectedGridComponent as GridControl;
        persistedTargetGrid = gc.RowSelectorPane.ParentGrid;
        persistedTargetColumn = gc.Columns[ persistedColumn.FieldName ];
      }

      // After resolution, only a GridControl or a DetailGrid is a valid target. Any other
      // selection ends in this internal error.
      if( ( !( selectedGridComponent is GridControl ) ) && ( !( selectedGridComponent is DetailGrid ) ) )
        throw new Exception( "Internal error in the grid designer. (27)" );

      if( persistedTargetColumn == null )
      {
        selectedGridComponent = this.SelectedComponent;

        if( selectedGridComponent is Cell )
          selectedGridComponent = ( ( Cell )selectedGridComponent ).ParentColumn;

        if( selectedGridComponent is Column )
          persistedTargetColumn = selectedGridComponent as Column;
      }

      ( ( ISupportInitialize )this.PersistedGridControl ).BeginInit();
      ( ( ISupportInitialize )this.IDEGridControl ).BeginInit();

      // Raising m_preventBuild makes any Build call made during the insertion return without
      // rebuilding.
      m_preventBuild++;

      try
      {
        // The master persisted grid corresponds to the editor's RowSelectorPane.ParentGrid. A
        // detail grid is mapped through its recorded editor.
        if( this.IsMasterGrid( persistedTargetGrid ) )
        {
          ideTargetGrid = this.IDEGridControl.RowSelectorPane.ParentGrid;
        }
        else
        {
          ideTargetGrid = ( DetailGrid )this.GetTemplateEditorOf( persistedTargetGrid );
        }

        //Add column in persisted and edit grids
        this.InsertColumnCore( persistedTargetGrid, ideTargetGrid, persistedColumn, persistedTargetColumn );
      }
      finally
      {
        // The finally block always refreshes detail grids, ends init on both controls and lowers
        // the counter, even when the insertion throws. Build(true) comes after the decrement so it
        // isn't skipped, unless an outer caller still holds the counter.
        this.PersistedGridControl.UpdateDetailGrids();
        this.IDEGridControl.UpdateDetailGrids();

        ( ( ISupportInitialize )this.PersistedGridControl ).EndInit();
        ( ( ISupportInitialize )this.IDEGridControl ).EndInit();

        m_preventBuild--;

        this.Build( true );
      }
    }

    #endregion

    #region void AttachAddedDataRow( DataRow persistedDataRow )
    /// <summary>
    /// Makes persistedDataRow the data-row template of the selected grid. A null
    /// persistedTargetGrid stands for the master GridControl. That is the case when the control
    /// itself or an element of the master grid is selected. A different template row that still
    /// exists is destroyed and replaced. The editor grid keeps its own template and only receives
    /// copies of the new row's properties.
    /// </summary>
    private void AttachAddedDataRow( DataRow persistedDataRow )
    {
      object selectedGridComponent = this.SelectedComponent;
      DetailGrid persistedTargetGrid = null;

      if( selectedGridComponent is DetailGrid )
      {
        persistedTargetGrid = selectedGridComponent as DetailGrid;
      }
      else if( selectedGridComponent is GridElement )
      {
        GridElement ge = selectedGridComponent as GridElement;
        if( this.IsMasterGrid( ge.ParentGrid ) )
        {
          selectedGridComponent = ge.GridControl;
        }
        else
        {
          selectedGridComponent = ge.ParentGrid;
          persistedTargetGrid = ge.ParentGrid;
        }
      }

      // Any selection other than a grid control, a detail grid, or an element inside one throws
      // here.
      if( ( !( selectedGridComponent is GridControl ) ) && ( !( selectedGridComponent is DetailGrid ) ) )
        throw new Exception( "Internal error in the grid designer. (28)" );

      DataRow persistedTargetDataRow = null;
      if( persistedTargetGrid == null )
        persistedTargetDataRow = this.PersistedGridControl.DataRowTemplate;
      else
        persistedTargetDataRow = persistedTargetGrid.DataRowTemplate;

      if( this.GridElementComponentExist( persistedTargetDataRow ) && ( persistedTargetDataRow != persistedDataRow ) )
      {
        this.DestroyComponent( persistedTargetDataRow );
        if( persistedTargetGrid == null )
        {
          this.PersistedGridControl.DataRowTemplate = persistedDataRow;
          this.CopyComponentProperties( persistedDataRow, this.IDEGridControl.DataRowTemplate );
          this.CopyComponentProperties( persistedDataRow.RowSelector, this.IDEGridControl.DataRowTemplate.RowSelector );
        }
        else
        {
          persistedTargetGrid.DataRowTemplate = persistedDataRow;
          DetailGrid ideTargetGrid = ( DetailGrid )this.GetTemplateEditorOf( persistedTargetGrid );
          this.CopyComponentProperties( persistedDataRow, ideTargetGrid.DataRowTemplate );
          this.CopyComponentProperties( persistedDataRow.RowSelector, ideTargetGrid.DataRowTemplate.RowSelector );
        }
      }

      // The data-row component is refreshed and a delayed build is scheduled only when
      // persistedDataRow still exists as a component.
      if( this.GridElementComponentExist( persistedDataRow ) )
      {
        if( persistedTargetGrid == null )
          this.UpdateDataRowComponent( true );
        else
          this.UpdateDataRowComponent( persistedTargetGrid, this.GetTemplateEditorOf( persistedTargetGrid ) as DetailGrid, true );

        this.Build( true );
      }

    }
    #endregion

    #region void AttachAddedDataRowStyle( VisualGridElementStyle persistedDataRowStyle )
    /// <summary>
    /// Adds a data-row style to the grid that contains the selection. A selected element other than
    /// a detail grid is replaced by its ParentGrid. A selected style is rejected. A master
    /// DetailGrid is mapped to PersistedGridControl, so master styles always go into the control's
    /// own collection.
    /// </summary>
    private void AttachAddedDataRowStyle( VisualGridElementStyle persistedDataRowStyle )
    {
      object selectedGridComponent = this.SelectedComponent;
      if( ( selectedGridComponent is GridElement ) && !( selectedGridComponent is DetailGrid ) )
        selectedGridComponent = ( ( GridElement )selectedGridComponent ).ParentGrid;

      if( selectedGridComponent is VisualGridElementStyle )
        throw new Exception( "Cannot add a style when another style is selected, please select containing grid first." );

      if( ( !( selectedGridComponent is GridControl ) ) && ( !( selectedGridComponent is DetailGrid ) ) )
        throw new Exception( "Internal error in the grid designer. (29)" );

      if( ( selectedGridComponent is DetailGrid )
        && this.IsMasterGrid( selectedGridComponent as DetailGrid ) )
        selectedGridComponent = this.PersistedGridControl;

      // If the style is already in the target collection, nothing is added, mirrored or rebuilt.
      // Otherwise it is appended to the persisted list and its editor clone is appended (-1) to
      // the matching editor list, so both lists keep the same order.
      if( ( selectedGridComponent is GridControl )
        && ( ( ( GridControl )selectedGridComponent ).DataRowTemplateStyles.Contains( persistedDataRowStyle ) == false ) )
      {
        ( ( GridControl )selectedGridComponent ).DataRowTemplateStyles.Add( persistedDataRowStyle );
        this.AddDataRowStyleEditor( -1, persistedDataRowStyle );
        this.Build( true );
      }
      else if( ( selectedGridComponent is DetailGrid )
        && ( ( ( DetailGrid )selectedGridComponent ).DataRowTemplateStyles.Contains( persistedDataRowStyle ) == false ) )
      {
        ( ( DetailGrid )selectedGridComponent ).DataRowTemplateStyles.Add( persistedDataRowStyle );
        this.AddDataRowStyleEditor( this.GetTemplateEditorOf( ( DetailGrid )selectedGridComponent ) as DetailGrid, -1, persistedDataRowStyle );
        this.Build( true );
      }

    }
    #endregion

    #region void AttachAddedGroup( Group persistedGroup )
    /// <summary>
    /// Places a new group template relative to the selection. A selected cell counts as its row. A
    /// row in no group, or in the master grid, counts as the GridControl; a row in another group
    /// counts as that group. A column counts as the GridControl or as its detail grid. Then
    /// persisted and editor group lists get the same position: first for the control, right after
    /// the selected group, or last in a detail grid.
    /// </summary>
    private void AttachAddedGroup( Group persistedGroup )
    {
      object selectedItem = this.SelectedComponent;
      if( selectedItem is Cell )
        selectedItem = ( ( Cell )selectedItem ).ParentRow;

      if( selectedItem is Row )
      {
        Row row = selectedItem as Row;
        GroupBase gp = ( ( Row )selectedItem ).ParentGroup;
        if( ( gp == null ) || ( this.IsMasterGrid( gp ) == true ) )
        {
          selectedItem = row.GridControl;
        }
        else
        {
          selectedItem = row.ParentGroup;
        }
      }
      else if( selectedItem is Column )
      {
        Column col = selectedItem as Column;
        if( this.IsMasterGrid( col.ParentGrid ) == true )
        {
          selectedItem = col.GridControl;
        }
        else
        {
          selectedItem = col.ParentGrid;
        }
      }

      if( selectedItem is GridControl )
      {
        // The group is inserted at index 0 only when it doesn't already belong to this control.
        // AddGroupEditor(null, ...) also puts the editor at index 0 of the master editor grid,
        // which keeps both lists aligned.
        if( persistedGroup.GridControl != selectedItem )
          ( ( GridControl )selectedItem ).GroupTemplates.Insert( 0, persistedGroup );

        this.AddGroupEditor( null, persistedGroup );
        this.Build( true );
      }
      else if( selectedItem is Group )
      {
        Group parentPersistedGroup = ( Group )selectedItem;

        if( persistedGroup.ParentGrid != parentPersistedGroup.ParentGrid )
        {
          // The new group goes right after its parent in the parent's grid. For example, with a
          // parent at index 1, the new group lands at 2, and its editor is inserted after the
          // parent's editor.
          int i = parentPersistedGroup.ParentGrid.GroupTemplates.IndexOf( parentPersistedGroup );
          parentPersistedGroup.ParentGrid.GroupTemplates.Insert( i + 1, persistedGroup );
        }

        this.AddGroupEditor( ( GroupEditor )this.GetTemplateEditorOf( parentPersistedGroup ), persistedGroup );
        this.Build( true );
      }
      else if( selectedItem is DetailGrid )
      {
        DetailGrid parentPersistedDetailGrid = selectedItem as DetailGrid;

        // The group is appended to the detail grid only if it isn't there yet. Its index then
        // picks the editor's place. For example, if A and B exist and the new group lands at index
        // 2, its editor goes after B's editor.
        int i = parentPersistedDetailGrid.GroupTemplates.IndexOf( persistedGroup );

        if( i == -1 )
        {
          i = parentPersistedDetailGrid.GroupTemplates.Add( persistedGroup );
        }

        if( i == 0 )
        {
          this.AddGroupEditor( null, persistedGroup );
        }
        else
        {
          GroupEditor prevIdeGroup = ( GroupEditor )this.GetTemplateEditorOf( parentPersistedDetailGrid.GroupTemplates[ i - 1 ] );
          this.AddGroupEditor( prevIdeGroup, persistedGroup );
        }

        this.Build( true );
      }
      else
        throw new Exception( "Internal error in the grid designer. (30)" );
    }
    #endregion

    #region void AttachAddedRow( Row persistedRow )
    /// <summary>
    /// Works out which section receives persistedRow (fixed or not, header or footer), at what
    /// index, and in which container. It then inserts into the persisted container and the matching
    /// editor list. The defaults send the row to the end (-1) of the non-fixed footer. The section
    /// and index come first from the selected row, then from the row's own current position when it
    /// already has one.
    /// </summary>
    private void AttachAddedRow( Row persistedRow )
    {
      bool footerRow = true;
      bool fixedRow = false;
      int index = -1;

      object selectedGridComponent = this.SelectedComponent;
      if( selectedGridComponent is Cell )
        selectedGridComponent = ( ( Cell )selectedGridComponent ).ParentRow;

      // A selected style counts as its grid only when that grid's DataRowTemplateStyles holds it.
      // Otherwise the selection becomes null and ends in the final internal error.
      if( selectedGridComponent is VisualGridElementStyle )
      {
        VisualGridElementStyle contextStyle = selectedGridComponent as VisualGridElementStyle;

        DetailGrid parentGrid = GetContainingDetailGridOf( contextStyle );

        if( this.IsMasterGrid( parentGrid ) )
          selectedGridComponent = this.PersistedGridControl.DataRowTemplateStyles.Contains( ( VisualGridElementStyle )selectedGridComponent ) ? this.PersistedGridControl : null;
        else
          selectedGridComponent = parentGrid.DataRowTemplateStyles.Contains( ( VisualGridElementStyle )selectedGridComponent ) ? parentGrid : null;
      }

      if( selectedGridComponent is Row )
      {
        footerRow = false;
        Row row = ( Row )selectedGridComponent;

        // A row outside any group takes its section from Location. Fixed sections always belong to
        // the GridControl, and other sections belong to the row's own grid.
        if( row.ParentGroup == null )
        {
          switch( row.Location )
          {
            case RowLocation.FixedFooter:
              fixedRow = true;
              footerRow = true;

              index = row.GridControl.FixedFooterRows.IndexOf( row );
              break;
            case RowLocation.FixedHeader:
              fixedRow = true;
              footerRow = false;

              index = row.GridControl.FixedHeaderRows.IndexOf( row );
              break;
            case RowLocation.Footer:
              index = row.ParentGrid.FooterRows.IndexOf( row );
              fixedRow = false;
              footerRow = true;
              break;
            case RowLocation.Header:
              fixedRow = false;
              footerRow = false;

              index = row.ParentGrid.HeaderRows.IndexOf( row );
              break;
          }

          if( this.IsMasterGrid( row.ParentGrid ) == true )
            selectedGridComponent = row.GridControl;
          else
            selectedGridComponent = row.ParentGrid;
        }
        else
        {
          fixedRow = false;

          // A group row is never fixed. A location other than header or footer falls back to the
          // footer, with the index left at -1.
          switch( row.Location )
          {
            case RowLocation.Footer:
              footerRow = true;
              index = row.ParentGroup.FooterRows.IndexOf( row );
              break;
            case RowLocation.Header:
              footerRow = false;
              index = row.ParentGroup.HeaderRows.IndexOf( row );
              break;
            default:
              footerRow = true;
              break;
          }

          if( this.IsMasterGrid( row.ParentGroup ) == true )
            selectedGridComponent = row.GridControl;
          else
            selectedGridComponent = row.ParentGroup;
        }

        // The index is moved one past the selected row, so the new row is inserted right after it.
        // For example, a selected header row at index 2 gives index 3.
        if( index > -1 )
          index++;
      }
      else if( selectedGridComponent is Column )
      {
        Column col = ( Column )selectedGridComponent;

        if( this.IsMasterGrid( col.ParentGrid ) == true )
          selectedGridComponent = col.GridControl;
        else
          selectedGridComponent = col.ParentGrid;
      }

      // When persistedRow already sits in a group outside the master grid, its own position in
      // that group replaces the index. The footer list is searched first, then the header list.
      if( ( persistedRow.ParentGroup != null ) && ( this.IsMasterGrid( persistedRow.ParentGroup ) == false )
        && ( this.IsMasterGrid( persistedRow.ParentGroup.ParentGrid ) == false ) )
      {
        index = persistedRow.ParentGroup.FooterRows.IndexOf( persistedRow );
        if( index == -1 )
        {
          footerRow = false;
          index = persistedRow.ParentGroup.HeaderRows.IndexOf( persistedRow );
        }
      }
      else if( persistedRow.ParentGrid != null )
      {
        // A row already in a grid uses its own Location and current index. Non-fixed rows are
        // looked up in their group when they have one, otherwise in their grid.
        switch( persistedRow.Location )
        {
          case RowLocation.FixedFooter:
            fixedRow = true;
            footerRow = true;

            index = persistedRow.GridControl.FixedFooterRows.IndexOf( persistedRow );
            break;
          case RowLocation.FixedHeader:
            fixedRow = true;
            footerRow = false;

            index = persistedRow.GridControl.FixedHeaderRows.IndexOf( persistedRow );
            break;
          case RowLocation.Footer:
            index = ( ( persistedRow.ParentGroup != null ) ? persistedRow.ParentGroup : persistedRow.ParentGrid ).FooterRows.IndexOf( persistedRow );
            fixedRow = false;
            footerRow = true;
            break;
          case RowLocation.Header:
            fixedRow = false;
            footerRow = false;

            index = ( ( persistedRow.ParentGroup != null ) ? persistedRow.ParentGroup : persistedRow.ParentGrid ).HeaderRows.IndexOf( persistedRow );
            break;
        }
      }

      if( selectedGridComponent is GridControl )
      {
        if( footerRow == true )
        {
          if( fixedRow == true )
          {
            // The persisted row is inserted only when it doesn't already belong to this control.
            // The editor row is always requested, at the same index, in the matching
            // IDEGridControl list.
            if( persistedRow.GridControl != ( GridControl )selectedGridComponent )
            {
              if( index > -1 )
                ( ( GridControl )selectedGridComponent ).FixedFooterRows.Insert( index, persistedRow );
              else
                ( ( GridControl )selectedGridComponent ).FixedFooterRows.Add( persistedRow );
            }

            this.AddRowEditor( index, this.IDEGridControl.FixedFooterRows, persistedRow );
          }
          else
          {
            if( persistedRow.GridControl != ( GridControl )selectedGridComponent )
            {
              if( index > -1 )
                ( ( GridControl )selectedGridComponent ).FooterRows.Insert( index, persistedRow );
              else
                ( ( GridControl )selectedGridComponent ).FooterRows.Add( persistedRow );
            }

            this.AddRowEditor( index, this.IDEGridControl.FooterRows, persistedRow );
          }
        }
        else
        {
          if( fixedRow == true )
          {
            if( persistedRow.GridControl != ( GridControl )selectedGridComponent )
            {
              if( index > -1 )
                ( ( GridControl )selectedGridComponent ).FixedHeaderRows.Insert( index, persistedRow );
              else
                ( ( GridControl )selectedGridComponent ).FixedHeaderRows.Add( persistedRow );
            }

            this.AddRowEditor( index, this.IDEGridControl.FixedHeaderRows, persistedRow );
          }
          else
          {
            if( persistedRow.GridControl != ( GridControl )selectedGridComponent )
            {
              if( index > -1 )
                ( ( GridControl )selectedGridComponent ).HeaderRows.Insert( index, persistedRow );
              else
                ( ( GridControl )selectedGridComponent ).HeaderRows.Add( persistedRow );
            }

            this.AddRowEditor( index, this.IDEGridControl.HeaderRows, persistedRow );
          }
        }

        this.CompleteAddRow( persistedRow );
      }
      else if( selectedGridComponent is DetailGrid )
      {
        // For a detail grid, the editor lists come from the grid's recorded editor. The persisted
        // insert is skipped when the row's ParentGrid is already this grid.
        DetailGrid selectedDetailGrid = selectedGridComponent as DetailGrid;
        DetailGrid selectedDetailGridEditor = this.GetTemplateEditorOf( selectedDetailGrid ) as DetailGrid;

        if( footerRow == true )
        {
          if( persistedRow.ParentGrid != selectedDetailGrid )
          {
            if( index > -1 )
              ( ( GroupBase )selectedDetailGrid ).FooterRows.Insert( index, persistedRow );
            else
              ( ( GroupBase )selectedDetailGrid ).FooterRows.Add( persistedRow );
          }

          this.AddRowEditor( index, selectedDetailGridEditor.FooterRows, persistedRow );
        }
        else
        {
          if( persistedRow.ParentGrid != selectedDetailGrid )
          {
            if( index > -1 )
              ( ( GroupBase )selectedDetailGrid ).HeaderRows.Insert( index, persistedRow );
            else
              ( ( GroupBase )selectedDetailGrid ).HeaderRows.Add( persistedRow );
          }

          this.AddRowEditor( index, selectedDetailGridEditor.HeaderRows, persistedRow );
        }

        this.CompleteAddRow( selectedDetailGrid, selectedDetailGridEditor, persistedRow );
      }
      else if( selectedGridComponent is Group )
      {
        Group persistedGroup = ( Group )selectedGridComponent;
        Group ideGroup = this.GetTemplateEditorOf( persistedGroup ) as Group;

        if( footerRow == true )
        {
          // For a group, the persisted insert is skipped when the row already has the group's
          // ParentGrid. The editor row goes into the group editor's matching list.
          if( persistedRow.ParentGrid != persistedGroup.ParentGrid )
          {
            if( index > -1 )
              ( ( GroupBase )persistedGroup ).FooterRows.Insert( index, persistedRow );
            else
              ( ( GroupBase )persistedGroup ).FooterRows.Add( persistedRow );
          }

          this.AddRowEditor( index, ideGroup.FooterRows, persistedRow );
        }
        else
        {
          if( persistedRow.ParentGrid != persistedGroup.ParentGrid )
          {
            if( index > -1 )
              persistedGroup.HeaderRows.Insert( index, persistedRow );
            else
              persistedGroup.HeaderRows.Add( persistedRow );
          }

          this.AddRowEditor( index, ideGroup.HeaderRows, persistedRow );
        }

        // The CompleteAddRow overload is chosen by whether the row belongs to the master grid or
        // to a detail grid.
        if( this.IsMasterGrid( persistedRow.ParentGrid ) == true )
        {
          this.CompleteAddRow( persistedRow );
        }
        else
        {
          DetailGrid persitedDetailGrid = persistedGroup.ParentGrid;
          DetailGrid ideDetailGrid = this.GetTemplateEditorOf( persitedDetailGrid ) as DetailGrid;
          this.CompleteAddRow( persitedDetailGrid, ideDetailGrid, persistedRow );
        }
      }
      else
        throw new Exception( "Internal error in the grid designer. (31)" );

    }
    #endregion

    #region void Build( bool delayed )
    /// <summary>
    /// While m_preventBuild is above zero, the request is dropped, not queued. Callers that raise
    /// the counter call Build again after lowering it. A delayed build is coalesced into one
    /// Application.Idle subscription, however many times it is requested.
    /// </summary>
    private void Build( bool delayed )
    {
      if( m_preventBuild > 0 )
        return;

      if( delayed == true )
      {
        if( m_delayedBuildHandler == null )
        {
          m_delayedBuildHandler = new EventHandler( this.m_delayedBuild_Idle );
          Application.Idle += m_delayedBuildHandler;
        }
      }
      else
      {
        this.m_delayedBuild_Idle( null, EventArgs.Empty );
      }
    }

    /// <summary>
    /// Performs the rebuild. The highlighted element is cleared first because the rebuild may
    /// replace it. The handler detaches itself so it runs once per request. The counter is checked
    /// again because it may have been raised after the build was scheduled.
    /// </summary>
    private void m_delayedBuild_Idle( object sender, EventArgs e )
    {
      //reset previously highlighted element, it might have been destroyed
      m_highlightedElement = null;

      if( m_delayedBuildHandler != null )
      {
        Application.Idle -= m_delayedBuildHandler;
        m_delayedBuildHandler = null;
      }

      if( ( m_preventBuild > 0 ) || ( this.PersistedGridControl == null ) )
        return;

      // The order matters: stale data rows are cleaned and all data rows re-added before
      // regrouping. Then built elements are associated with their persisted sources, and the
      // empty-section placeholders are refreshed last over the final rows.
      this.CheckInvalidGroupBy();
      this.CleanupDataRows();

      this.AddAllDataRows();

      // Grouping runs at once here. Calling the grouping idle handler directly also removes any
      // pending delayed grouping, so that doesn't run again later.
      this.UpdateGrouping( /*delayed*/ false );

      this.AssociateBuiltElements();
      this.UpdateEmptySections();
    }

    #endregion

    #region void AssociateDetailBuiltElements()
    /// <summary>
    /// Maps the master grid's built editor data rows back to persisted objects. With no styles, the
    /// single built row, if there is exactly one, maps to DataRowTemplate. With N styles, built row
    /// j maps to style j, so the editor must hold at least N data rows. For example, 3 styles map
    /// rows 0, 1 and 2. Cells are always associated against DataRowTemplate, and only when columns
    /// exist.
    /// </summary>
    private void AssociateDetailBuiltElements()
    {
      if( this.PersistedGridControl.DataRowTemplateStyles.Count == 0 )
      {
        if( this.IDEGridControl.DataRows.Count == 1 )
        {
          this.AddToBuiltEditorDictionary( this.IDEGridControl.DataRows[ 0 ], this.PersistedGridControl.DataRowTemplate );

          if( this.PersistedGridControl.Columns.Count > 0 )
            this.AssociateCellList( this.IDEGridControl.DataRows[ 0 ], this.PersistedGridControl.DataRowTemplate );
        }
      }
      else
      {
        for( int j = 0; j < this.PersistedGridControl.DataRowTemplateStyles.Count; j++ )
        {
          this.AddToBuiltEditorDictionary( this.IDEGridControl.DataRows[ j ], this.PersistedGridControl.DataRowTemplateStyles[ j ] );

          if( this.PersistedGridControl.Columns.Count > 0 )
            this.AssociateCellList( this.IDEGridControl.DataRows[ j ], this.PersistedGridControl.DataRowTemplate );
        }
      }

      // Detail grids are taken from the last built data row only, and each is passed to the
      // overload that takes a DetailGrid.
      if( this.IDEGridControl.DataRows.Count > 0 )
      {
        int lastDataRowIndex = ( this.IDEGridControl.DataRows.Count - 1 );
        for( int n = 0; n < this.IDEGridControl.DataRows[ lastDataRowIndex ].DetailGrids.Count; n++ )
          this.AssociateDetailBuiltElements( this.IDEGridControl.DataRows[ lastDataRowIndex ].DetailGrids[ n ] );
      }
    }
    #endregion

    #endregion //Concrete Methods
  }
}
