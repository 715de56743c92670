/*
 * Keeps the designer's persisted grid and its in-IDE editor copies in step when columns, rows,
 * cells, margins, styles, groups and detail grids are created, updated, painted or deleted. The
 * cell methods walk a grid's row lists in a fixed order: fixed headers and headers, each group
 * template's headers and footers, the data row template, then footers. Each CellRow found goes to
 * UpdateCellComponent, with a flag that says whether cell components are created. The delete
 * handlers wrap each persisted collection edit in OnComponentChanging and OnComponentChanged,
 * remove the matching built and template editors, and then call Build(true). The master grid is
 * handled apart from detail grids throughout: its persisted owner is PersistedGridControl, and its
 * editor is reached through IDEGridControl.
 */
namespace Xceed.Grid.Design
{
  internal partial class GridControlEditor : Xceed.UI.ThemedControl
  {
    #region PATCHED_virtualmode create
    /// <summary>
    /// Creates the persisted cells of one column in a detail grid template. The master grid goes to
    /// the single-argument overload. Otherwise the order is header rows, each group template's
    /// header and footer rows, the data row template, and last the footer rows. Every call passes
    /// true, so cell components are created rather than only refreshed.
    /// </summary>
    private void CreateColumnCells( DetailGrid persistedDetailGridTemplate, DetailGrid ideDetailGridTemplate, Column persistedColumn )
    {
      // The master grid also has fixed header and fixed footer rows, so it takes the other
      // overload and returns before the detail-grid walk runs.
      if( this.IsMasterGrid( persistedDetailGridTemplate ) )
      {
        // Top-level grid
        this.CreateColumnCells( persistedColumn );
        return;
      }

      // The template is cast to GroupBase so that HeaderRows and FooterRows are read as that base
      // type declares them.
      this.CreateRowListColumnCells( persistedDetailGridTemplate, ideDetailGridTemplate, persistedColumn, ( ( Xceed.Grid.GroupBase )persistedDetailGridTemplate ).HeaderRows );

      // Enumerate all the possible groupings for this grid
      foreach( Group group in persistedDetailGridTemplate.GroupTemplates )
      {
        this.CreateRowListColumnCells( persistedDetailGridTemplate, ideDetailGridTemplate, persistedColumn, ( ( Xceed.Grid.GroupBase )group ).HeaderRows );
        this.CreateRowListColumnCells( persistedDetailGridTemplate, ideDetailGridTemplate, persistedColumn, ( ( Xceed.Grid.GroupBase )group ).FooterRows );
      }
      // The data row template is not part of any row list, so it is handled on its own between the
      // group rows and the footers.
      this.UpdateCellComponent( persistedColumn, persistedDetailGridTemplate.DataRowTemplate, true );
      this.CreateRowListColumnCells( persistedDetailGridTemplate, ideDetailGridTemplate, persistedColumn, ( ( Xceed.Grid.GroupBase )persistedDetailGridTemplate ).FooterRows );
    }
    
    /// <summary>
    /// Creates the column's cells across the master grid in this order: fixed headers, headers,
    /// each group template's headers and footers, the data row template, fixed footers, then
    /// footers. Each step passes true for creation.
    /// </summary>
    private void CreateColumnCells( Column persistedColumn )
    {
      this.CreateRowListColumnCells( persistedColumn, this.PersistedGridControl.FixedHeaderRows );
      this.CreateRowListColumnCells( persistedColumn, this.PersistedGridControl.HeaderRows );
      // Enumerate all the possible groupings for this grid
      foreach( Group group in this.PersistedGridControl.GroupTemplates )
      {
        this.CreateRowListColumnCells( persistedColumn, group.HeaderRows );
        this.CreateRowListColumnCells( persistedColumn, group.FooterRows );
      }
      this.UpdateCellComponent( persistedColumn, this.PersistedGridControl.DataRowTemplate, true );
      this.CreateRowListColumnCells( persistedColumn, this.PersistedGridControl.FixedFooterRows );
      this.CreateRowListColumnCells( persistedColumn, this.PersistedGridControl.FooterRows );
    }
    
    //''' <summary>
    //''' Populates the cells into the PersistedRows for a column in a rowlist
    //''' </summary>
    private void CreateRowListColumnCells( DetailGrid persistedDetailGrid, DetailGrid ideDetailGrid, Column persistedColumn, Xceed.Grid.Collections.RowList persistedRowList )
    {
      // Walks the list from the last index down to 0, so an empty list does nothing. Rows that are
      // not CellRow give null from the as cast and are skipped.
      for( int i = persistedRowList.Count - 1; i >= 0; i-- )
      {
        var cellRow = persistedRowList[ i ] as Xceed.Grid.CellRow;
        if( cellRow != null )
        {
          this.UpdateCellComponent( persistedColumn, cellRow, true );
        }
      }
    }
    
    //''' <summary>
    //''' Populates the cells into the PersistedRows for a column in a rowlist
    //''' </summary>
    private void CreateRowListColumnCells( Column persistedColumn, Xceed.Grid.Collections.RowList persistedRowList )
    {
      // Same backward walk as the overload above: non-CellRow rows are skipped and each CellRow
      // gets its cell for the column created.
      for( int i = persistedRowList.Count - 1; i >= 0; i-- )
      {
        var cellRow = persistedRowList[ i ] as Xceed.Grid.CellRow;
        if( cellRow != null )
        {
          this.UpdateCellComponent( persistedColumn, cellRow, true );
        }
      }
    }
    #endregion

    #region PATCHED_virtualmode update
    /// <summary>
    /// Refreshes the column's cells in a detail grid template, in the same order used for creation.
    /// Every call passes false, including the one for the data row template, so existing cells are
    /// updated without forcing new components. The group rows go through the two-argument overload,
    /// which does the same work per row.
    /// </summary>
    private void UpdateColumnCells( DetailGrid persistedDetailGridTemplate
      , DetailGrid ideDetailGridTemplate, Column persistedColumn )
    {
      this.UpdateColumnCellsOfRowList( persistedDetailGridTemplate, ideDetailGridTemplate, persistedColumn, ( ( Xceed.Grid.GroupBase )persistedDetailGridTemplate ).HeaderRows );

      // Enumerate all the possible groupings for this grid
      foreach( Group group in persistedDetailGridTemplate.GroupTemplates )
      {
        this.UpdateColumnCellsOfRowList( persistedColumn, group.HeaderRows );
        this.UpdateColumnCellsOfRowList( persistedColumn, group.FooterRows );
      }
      this.UpdateCellComponent( persistedColumn, persistedDetailGridTemplate.DataRowTemplate, false );
      this.UpdateColumnCellsOfRowList( persistedDetailGridTemplate, ideDetailGridTemplate, persistedColumn, ( ( Xceed.Grid.GroupBase )persistedDetailGridTemplate ).FooterRows );
    }
    
    /// <summary>
    /// Refreshes the column's cells across the master grid. createPersistedCells affects only the
    /// data row template; every row list passes false no matter what the caller asked for.
    /// </summary>
    private void UpdateColumnCells( Column persistedColumn, bool createPersistedCells )
    {
      UpdateColumnCellsOfRowList( persistedColumn, this.PersistedGridControl.FixedHeaderRows );
      UpdateColumnCellsOfRowList( persistedColumn, this.PersistedGridControl.HeaderRows );
      // Enumerate all the possible groupings for this grid
      foreach( Group group in this.PersistedGridControl.GroupTemplates )
      {
        this.UpdateColumnCellsOfRowList( persistedColumn, group.HeaderRows );
        this.UpdateColumnCellsOfRowList( persistedColumn, group.FooterRows );
      }

      this.UpdateCellComponent( persistedColumn, this.PersistedGridControl.DataRowTemplate, createPersistedCells );
      this.UpdateColumnCellsOfRowList( persistedColumn, this.PersistedGridControl.FixedFooterRows );
      this.UpdateColumnCellsOfRowList( persistedColumn, this.PersistedGridControl.FooterRows );
    }
    
    /// <summary>
    /// Backward walk over the row list that updates each CellRow's cell for the column with
    /// creation off; any other row type is ignored.
    /// </summary>
    private void UpdateColumnCellsOfRowList( DetailGrid persistedDetailGrid, DetailGrid ideDetailGrid, Column persistedColumn, Xceed.Grid.Collections.RowList rowList )
    {
      for( int i = rowList.Count - 1; i >= 0; i-- )
      {
        var cellRow = rowList[ i ] as Xceed.Grid.CellRow;
        if( cellRow != null )
        {
          this.UpdateCellComponent( persistedColumn, cellRow, false );
        }
      }
    }
    
    private void UpdateColumnCellsOfRowList( Column persistedColumn, Xceed.Grid.Collections.RowList rowList )
    {
      for( int i = rowList.Count - 1; i >= 0; i-- )
      {
        var cellRow = rowList[ i ] as Xceed.Grid.CellRow;
        if( cellRow != null )
        {
          this.UpdateCellComponent( persistedColumn, cellRow, false );
        }
      }
    }

    /// <summary>
    /// Refreshes every cell of each CellRow in the list against all columns of
    /// PersistedGridControl, not the columns of the row's own grid. For example, 3 rows of which 2
    /// are CellRows, with 4 columns, make 8 UpdateCellComponent calls.
    /// </summary>
    private void UpdateCellsOfRowList( Xceed.Grid.Collections.RowList rowList )
    {
      // The check runs before the loop, so a null PersistedGridControl throws even when the list
      // is empty.
      if( this.PersistedGridControl == null )
        throw new System.Exception( "Internal error in the grid designer. (52)" );

      for( int i = rowList.Count - 1; i >= 0; i-- )
      {
        var cellRow = rowList[ i ] as Xceed.Grid.CellRow;
        if( cellRow != null )
        {
          foreach( Column persistedColumn in this.PersistedGridControl.Columns )
          {
            this.UpdateCellComponent( persistedColumn, cellRow, false );
          }
        }
      }
    }
    
    /// <summary>
    /// Only CellRow rows are handled; other rows are ignored.
    /// </summary>
    private void UpdateRowCells( Row persistedRow, bool createCellComponents )
    {
      if( persistedRow is CellRow )
      {
        // A grid with no columns has no persisted cells to refresh. Instead, the first cell of the
        // row's template editor is subscribed to events, if that editor exists and has at least
        // one cell, and the method returns.
        if( persistedRow.ParentGrid.Columns.Count == 0 )
        {
          CellRow cellRowEditor = this.GetTemplateEditorOf( persistedRow ) as CellRow;
          if( cellRowEditor != null )
          {
            if( cellRowEditor.Cells.Count > 0 )
            {
              this.SubscribeToCellEvents( cellRowEditor.Cells[ 0 ], true );
              return;
            }
          }
        }
        else
        {
          // This overload takes its columns from PersistedGridControl, while the four-argument
          // overload below uses persistedRow.ParentGrid.Columns.
          foreach( Column persistedColumn in this.PersistedGridControl.Columns )
          {
            this.UpdateCellComponent( persistedColumn, persistedRow as CellRow, createCellComponents );
          }
        }
      }
    }
    
    /// <summary>
    /// Same logic as the two-argument overload, except that the columns are taken from the row's
    /// own parent grid.
    /// </summary>
    private void UpdateRowCells( DetailGrid persistedDetailGrid, DetailGrid ideDetailGrid, Row persistedRow, bool createCellComponents )
    {
      if( persistedRow is CellRow )
      {
        if( persistedRow.ParentGrid.Columns.Count == 0 )
        {
          CellRow cellRowEditor = this.GetTemplateEditorOf( persistedRow ) as CellRow;
          if( cellRowEditor != null )
          {
            if( cellRowEditor.Cells.Count > 0 )
            {
              this.SubscribeToCellEvents( cellRowEditor.Cells[ 0 ], true );
              return;
            }
          }
        }
        else
        {
          foreach( Column column in persistedRow.ParentGrid.Columns )
          {
            this.UpdateCellComponent( column, persistedRow as CellRow, createCellComponents );
          }
        }
      }
    }
    
    /// <summary>
    /// Copies one property value from a persisted margin row onto the matching margin of both the
    /// built editor grid and the template editor grid. Both arguments must be non-null. Nothing
    /// happens if the row has no parent grid or if either editor is not found.
    /// </summary>
    private void UpdateEditorRow( Row row, System.ComponentModel.PropertyDescriptor property )
    {
      if( row == null )
        throw new System.ArgumentNullException( "row" );

      if( property == null )
        throw new System.ArgumentNullException( "property" );

      var parentGrid = row.ParentGrid;
      if( parentGrid != null )
      {
        var parentGridEditor = this.GetBuiltEditorOf( parentGrid ) as DetailGrid;
        var templateParentGrid = this.GetTemplateEditorOf( parentGrid ) as DetailGrid;
        if( ( parentGridEditor != null ) && ( templateParentGrid != null ) )
        {
          // Only rows located at BottomOfMargin or TopOfMargin are mirrored; any other location
          // leaves both editors unchanged.
          switch( row.Location )
          {
          case RowLocation.BottomOfMargin:
            // The value is read from the persisted row once for each editor, and the built editor
            // is written before the template editor.
            property.SetValue( parentGridEditor.BottomMargin, property.GetValue( row ) );
            property.SetValue( templateParentGrid.BottomMargin, property.GetValue( row ) );
            break;
          case RowLocation.TopOfMargin:
            property.SetValue( parentGridEditor.TopMargin, property.GetValue( row ) );
            property.SetValue( templateParentGrid.TopMargin, property.GetValue( row ) );
            break;
          }
        }
      }
    }
    
    /// <summary>
    /// Mirrors one property of a persisted group margin onto the editors' SideMargin. Null
    /// arguments throw, and a margin with no parent group is ignored.
    /// </summary>
    private void UpdateEditorGroupMargin( GroupMargin margin, System.ComponentModel.PropertyDescriptor property )
    {
      if( margin == null )
        throw new System.ArgumentNullException( "margin" );

      if( property == null )
        throw new System.ArgumentNullException( "property" );

      var parentGroup = margin.ParentGroup;
      if( parentGroup != null )
      {
        // For the master grid, only IDEGridControl.SideMargin is set; there is no separate
        // template copy to update.
        if( this.IsMasterGrid( parentGroup ) )
        {
          //Master grid is IDEGridControl, not its SelectorMargin
          property.SetValue( this.IDEGridControl.SideMargin, property.GetValue( margin ) );
        }
        else
        {
          var parentGroupEditor = this.GetBuiltEditorOf( parentGroup ) as GroupBase;
          var templateParentGroup = this.GetTemplateEditorOf( parentGroup ) as GroupBase;
          // For other groups, both the built group editor and the template group editor must be
          // found, and each one's SideMargin gets the value.
          if( ( parentGroupEditor != null ) && ( templateParentGroup != null ) )
          {
            property.SetValue( parentGroupEditor.SideMargin, property.GetValue( margin ) );
            property.SetValue( templateParentGroup.SideMargin, property.GetValue( margin ) );
          }
        }
      }
    }
    
    /// <summary>
    /// Fills builtParentGrid and builtColumn through ref parameters. Each keeps its incoming value
    /// when the column has no parent grid, and builtColumn also keeps it when no built grid is
    /// found.
    /// </summary>
    private void GetBuiltElementsOfPersistedColumn( ref DetailGrid builtParentGrid, ref Column builtColumn, Column persistedColumn )
    {
      //' Retrieve the DetailGridEditor that is currently in use....
      if( persistedColumn.ParentGrid != null )
      {
        DetailGrid persistedParentGrid = persistedColumn.ParentGrid;
        if( this.IsMasterGrid( persistedParentGrid ) )
        {
          // For the master grid, the built grid is reached through the RowSelectorPane of
          // IDEGridControl rather than through the editor dictionary.
          builtParentGrid = this.IDEGridControl.RowSelectorPane.ParentGrid;
        }
        else
        {
          builtParentGrid = this.GetBuiltEditorOf( persistedColumn.ParentGrid ) as DetailGrid;
        }
        if( ( persistedParentGrid != null ) && ( builtParentGrid != null ) )
        {
          // The built column is matched to the persisted one by FieldName, not by reference.
          builtColumn = builtParentGrid.Columns[ persistedColumn.FieldName ];
        }
      }
    }
    #endregion
    
    #region PATCHED_virtualmode Paint
    /// <summary>
    /// Paints the selection, or only the highlight when highLightOnly is set, on every cell of the
    /// given column in the built IDE grid. The order is header and footer rows, then the group
    /// chain, then the data rows. A null column paints nothing.
    /// </summary>
    private void PaintSelectedColumn( System.Drawing.Graphics graphics, DetailGrid ideBuiltGrid, Column ideBuiltColumn, bool highLightOnly )
    {
      if( ideBuiltColumn != null )
      {
        // Only consider the top columns for PaintSelectedColumnRowList()
        if( this.IsMasterGrid( ideBuiltColumn.ParentGrid ) )
        {
          // Only the master grid has fixed header and fixed footer rows, so those lists are
          // painted only on this branch.
          this.PaintSelectedColumnRowList( graphics, ideBuiltColumn, this.IDEGridControl.FixedHeaderRows, highLightOnly );
          this.PaintSelectedColumnRowList( graphics, ideBuiltColumn, this.IDEGridControl.FixedFooterRows, highLightOnly );
          this.PaintSelectedColumnRowList( graphics, ideBuiltColumn, this.IDEGridControl.HeaderRows, highLightOnly );
          this.PaintSelectedColumnRowList( graphics, ideBuiltColumn, this.IDEGridControl.FooterRows, highLightOnly );
        }
        else
        {
          this.PaintSelectedColumnRowList( graphics, ideBuiltColumn, ideBuiltGrid.HeaderRows, highLightOnly );
          this.PaintSelectedColumnRowList( graphics, ideBuiltColumn, ideBuiltGrid.FooterRows, highLightOnly );
        }

        // Enumerate all the grouping templates for paint the cells
        Group group = null;
        // The group walk follows only the first group at each depth. For example, with groups A
        // and B, where A holds A1, it paints A and then A1, and never B.
        if( ideBuiltGrid.Groups.Count > 0 )
        {
          group = ideBuiltGrid.Groups[ 0 ];
        }

        while( group != null )
        {
          this.PaintSelectedColumnRowList( graphics, ideBuiltColumn, group.HeaderRows, highLightOnly );
          this.PaintSelectedColumnRowList( graphics, ideBuiltColumn, group.FooterRows, highLightOnly );

          if( group.Groups.Count > 0 )
          {
            group = group.Groups[ 0 ];
          }
          else
          {
            group = null;
          }
        }

        // Each data row of the built grid is painted directly, since data rows are not kept in a
        // RowList.
        foreach( DataRow dr in ideBuiltGrid.DataRows )
        {
          this.PaintSelectedColumnCell( graphics, ideBuiltColumn, dr, highLightOnly );
        }
      }
    }
    
    //''' <summary>
    //''' Paints the selected editors in the given cell in the given RowList
    //''' </summary>
    //''' <param name="graphics">System.Drawing.Graphics object used to paint the editors</param>
    //''' <param name="rowList">Xceed.Grid.RowList which contains the cell where to paint the selection</param>
    private void PaintSelectedColumnRowList( System.Drawing.Graphics graphics, Column column, Xceed.Grid.Collections.RowList rowList, bool highlightOnly )
    {
      // Backward walk that paints the column's cell in each CellRow of the list and skips other
      // row types.
      for( int i = rowList.Count - 1; i >= 0; i-- )
      {
        var cellRow = rowList[ i ] as Xceed.Grid.CellRow;
        if( cellRow != null )
        {
          this.PaintSelectedColumnCell( graphics, column, cellRow, highlightOnly );
        }
      }
    }

    /// <summary>
    /// The cell is found by the column's FieldName. A row with no cell under that name is left
    /// unpainted, and highlightOnly chooses between the highlight and the full selection painter.
    /// </summary>
    private void PaintSelectedColumnCell( System.Drawing.Graphics graphics, Column column, Xceed.Grid.CellRow row, bool highlightOnly )
    {
      if( row.Cells[ column.FieldName ] == null )
        return;

      if( highlightOnly )
      {
        this.PaintHighlightedElement( graphics, row.Cells[ column.FieldName ] );
      }
      else
      {
        this.PaintSelectedElement( graphics, row.Cells[ column.FieldName ] );
      }
    }
    #endregion
    
    #region PATCHED_virtualmode delete
    //''' <summary>
    //''' Validate that the style can be deleted, then delete it
    //''' </summary>
    private void PostDestroyDataRowStyle( Xceed.Grid.VisualGridElementStyle dataRowStyle )
    {
      // Removes a style from the master's persisted DataRowTemplateStyles and the style at the
      // same index from IDEGridControl, then rebuilds. This relies on the two style lists staying
      // in the same order.
      var propertyDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(
        typeof( Xceed.Grid.GridControl ) )[ "DataRowTemplateStyles" ];

      // The index is taken before removal so it can be reused for the IDE list. For example, a
      // style at index 2 in the persisted list removes item 2 of the IDE list. A style that is not
      // found throws before any change notification.
      var index = this.PersistedGridControl.DataRowTemplateStyles.IndexOf( dataRowStyle );
      if( index < 0 )
        throw new System.Exception( "Internal error in the grid designer. (62)" );

      // The changing and changed calls around the Remove let the designer's change service record
      // the collection edit, for undo and serialization.
      this.ComponentChangeService.OnComponentChanging( this.PersistedGridControl, propertyDescriptor );

      this.PersistedGridControl.DataRowTemplateStyles.Remove( dataRowStyle );

      this.ComponentChangeService.OnComponentChanged( this.PersistedGridControl, propertyDescriptor, null, null );

      // The IDE copy is removed only after the persisted change has been reported.
      this.IDEGridControl.DataRowTemplateStyles.RemoveAt( index );

      this.Build( true );
    }
    
    //''' <summary>
    //''' Remove the visualgridelement from its containing collection
    //''' </summary>
    //''' <param name="persistedCell">VisualGridElement that must be destroyed</param>
    private void PreDestroyCell( Xceed.Grid.Cell persistedCell )
    {
      // The parent row and both editor cells are looked up while the persisted cell is still
      // attached to its row.
      CellRow parentRow = persistedCell.ParentRow;
      Cell cellEditor = this.GetBuiltEditorOf( persistedCell ) as Cell;
      Cell templateCellEditor = this.GetTemplateEditorOf( persistedCell ) as Cell;
      CellRow parentRowEditor = null;
      CellRow templateParentRow = null;

      var propertyDescriptor = System.ComponentModel.TypeDescriptor.GetProperties( parentRow )[ "Cells" ];
      this.ComponentChangeService.OnComponentChanging( parentRow, propertyDescriptor );

      // Each removal runs between BeginInit and EndInit on its row, with EndInit in a finally
      // block so the row leaves init mode even if Remove throws.
      if( parentRow != null )
      {
        ( ( System.ComponentModel.ISupportInitialize )parentRow ).BeginInit();
        try
        {
          parentRow.Cells.Remove( persistedCell );
        }
        finally
        {
          ( ( System.ComponentModel.ISupportInitialize )parentRow ).EndInit();
        }

        // The built editor cell is removed from its own parent row, which is kept in
        // parentRowEditor for the follow-up below.
        if( cellEditor != null )
        {
          // Also remove it from the editor
          parentRowEditor = cellEditor.ParentRow;
          if( parentRowEditor != null )
          {
            ( ( System.ComponentModel.ISupportInitialize )parentRowEditor ).BeginInit();
            try
            {
              parentRowEditor.Cells.Remove( cellEditor );
            }
            finally
            {
              ( ( System.ComponentModel.ISupportInitialize )parentRowEditor ).EndInit();
            }
          }
        }

        // The template editor cell is removed the same way, and its row is kept in
        // templateParentRow.
        if( templateCellEditor != null )
        {
          // Also remove it from the template editor
          templateParentRow = templateCellEditor.ParentRow;
          if( templateParentRow != null )
          {
            ( ( System.ComponentModel.ISupportInitialize )templateParentRow ).BeginInit();
            try
            {
              templateParentRow.Cells.Remove( templateCellEditor );
            }
            finally
            {
              ( ( System.ComponentModel.ISupportInitialize )templateParentRow ).EndInit();
            }
          }
        }
      }

      // The changed notification comes after the persisted cell and both editor cells are gone.
      this.ComponentChangeService.OnComponentChanged( parentRow, propertyDescriptor, null, null );

      if( cellEditor != null )
      {
        this.m_builtEditorDictionary.Remove( cellEditor );
      }

      // This runs only when both editor rows were found. Any cell still present under the deleted
      // field name is then shown as a deleted placeholder.
      if( ( parentRowEditor != null ) && ( templateParentRow != null ) )
      {
        var deletedCellEditor = parentRowEditor.Cells[ persistedCell.FieldName ];
        var dataTemplateCellEditor = deletedCellEditor as Xceed.Grid.DataCell;
        DataCell deletedDataCellTemplateEditor = templateParentRow.Cells[ persistedCell.FieldName ] as DataCell;
        if( ( dataTemplateCellEditor != null ) && ( dataTemplateCellEditor.ParentRow != null ) && ( dataTemplateCellEditor.ParentGrid != null ) )
        {
          // The placeholder text is the column's data type name; for example, a column of type
          // System.Int32 shows "System.Int32".
          var nullText = dataTemplateCellEditor.ParentColumn.DataType.ToString();

          if( deletedDataCellTemplateEditor != null )
          {
            deletedDataCellTemplateEditor.NullText = nullText;
            this.SubscribeToCellEvents( deletedDataCellTemplateEditor, true );
          }

          // When the grid has data row template styles, the matching cell in every data row gets
          // the deleted look, text and event subscription. Otherwise only the template cell does.
          if( dataTemplateCellEditor.ParentGrid.DataRowTemplateStyles.Count > 0 )
          {
            foreach( CellRow cellRow in dataTemplateCellEditor.ParentGrid.DataRows )
            {
              var cell = cellRow.Cells[ persistedCell.FieldName ];
              this.SetDeletedCellAppearance( cell, true );
              cell.NullText = nullText;
              this.SubscribeToCellEvents( cell, true );
            }
          }
          else
          {
            this.SetDeletedCellAppearance( dataTemplateCellEditor, true );
            dataTemplateCellEditor.NullText = nullText;
            this.SubscribeToCellEvents( dataTemplateCellEditor, true );
          }
        }
        else if( ( deletedCellEditor != null ) && ( deletedCellEditor.ParentGrid != null ) )
        {
          this.SetDeletedCellAppearance( deletedCellEditor, true );
          this.SubscribeToCellEvents( deletedCellEditor, true );
        }
      }
    }
    
    //''' <summary>
    //''' Destroy a column that still exists in the table
    //''' </summary>
    //''' <param name="persistedColumn">Column to destroy</param>
    //''' <param name="editorColumn">Corresponding IDE column</param>
    private void PreDestroyColumn( Column persistedColumn, Column editorColumn )
    {
      // Removing a column runs in this order: destroy its dependent cells, clear groupings that
      // use its field, remove it from the persisted Columns with notifications, drop its editor,
      // add an empty detail column, and rebuild.
      bool isTopGrid = false;
      if( this.PersistedGridControl == null )
        throw new System.Exception( "Internal error in the grid designer. (63)" );

      // Destroy all the VGE that depend on the column
      this.DestroyColumnCells( persistedColumn );

      System.ComponentModel.PropertyDescriptor propDesc = null;
      DetailGrid persistedParentGrid = persistedColumn.ParentGrid;
      DetailGrid templateParentGrid = null; // This variable is used to reflect changes to parent's template

      // For the master grid, the template parent is the grid behind IDEGridControl's
      // RowSelectorPane. Any other grid uses its registered template editor.
      if( this.IsMasterGrid( persistedParentGrid ) )
      {
        isTopGrid = true;
        //Master grid is IDEGridControl, not its RowSelectorPane
        templateParentGrid = this.IDEGridControl.RowSelectorPane.ParentGrid;
      }
      else
      {
        templateParentGrid = ( DetailGrid )this.GetTemplateEditorOf( persistedParentGrid );
      }

      // Remove any grouping that uses this Column
      foreach( Xceed.Grid.Group group in persistedParentGrid.GroupTemplates )
      {
        // Groups are matched on FieldName. The changed notification passes the field name as the
        // old value and the reset GroupBy as the new value.
        if( group.GroupBy == persistedColumn.FieldName )
        {
          propDesc = System.ComponentModel.TypeDescriptor.GetProperties( group )[ "GroupBy" ];
          this.ComponentChangeService.OnComponentChanging( group, propDesc );
          group.ResetGroupBy();
          this.ComponentChangeService.OnComponentChanged( group, propDesc, persistedColumn.FieldName, group.GroupBy );
        }
      }

      // Remove the PersistedColumn from the PersistedCollection
      if( isTopGrid )
      {
        propDesc = System.ComponentModel.TypeDescriptor.GetProperties( this.PersistedGridControl )[ "Columns" ];
        this.ComponentChangeService.OnComponentChanging( this.PersistedGridControl, propDesc );
      }
      else
      {
        propDesc = System.ComponentModel.TypeDescriptor.GetProperties( persistedParentGrid )[ "Columns" ];
        this.ComponentChangeService.OnComponentChanging( persistedParentGrid, propDesc );
      }

      persistedParentGrid.Columns.Remove( persistedColumn );

      if( isTopGrid )
      {
        this.ComponentChangeService.OnComponentChanged( this.PersistedGridControl, propDesc, null, null );
      }
      else
      {
        this.ComponentChangeService.OnComponentChanged( persistedParentGrid, propDesc, null, null );
      }


      // Remove the Editor from the EditorCollection, this won't update the GridControl
      if( editorColumn != null )
      {
        // The editor column is taken out of the template grid and out of both editor dictionaries,
        // and its events are unsubscribed. When editorColumn is null, only the persisted side
        // changes.
        templateParentGrid.Columns.Remove( editorColumn );
        this.m_templateEditorDictionary.Remove( editorColumn );
        this.m_builtEditorDictionary.Remove( editorColumn );
        this.SubscribeToColumnEvents( editorColumn, false );
      }

      // An empty detail column is added to the template parent grid whether or not an editor
      // column was removed.
      this.CreateEmptyDetailColumn( templateParentGrid, false );

      this.Build( true );
    }
    
    //''' <summary>
    //''' Remove the parent grid and its child grids from memory.
    //''' </summary>
    private void PostDestroyGrid()
    {
      // m_preventBuild is raised for the whole teardown and lowered in the finally block. IDE grid
      // events are unsubscribed first.
      this.m_preventBuild += 1;
      try
      {
        if( this.IDEGridControl != null )
        {
          this.SubscribeToGridEvents( this.IDEGridControl, false );
        }

        // Every collection is walked from its last index down. This keeps each remaining index
        // valid if DestroyComponent removes the item from its collection.
        for( int i = this.PersistedGridControl.DetailGridTemplates.Count - 1; i >= 0; i-- )
        {
          this.DestroyComponent( this.PersistedGridControl.DetailGridTemplates[ i ] );
        }

        this.DestroyRowComponents( this.PersistedGridControl.FixedHeaderRows );
        this.DestroyRowComponents( this.PersistedGridControl.HeaderRows );
        for( int i = this.PersistedGridControl.GroupTemplates.Count - 1; i >= 0; i-- )
        {
          this.DestroyComponent( this.PersistedGridControl.GroupTemplates[ i ] );
        }

        this.DestroyRowComponents( this.PersistedGridControl.FooterRows );
        this.DestroyRowComponents( this.PersistedGridControl.FixedFooterRows );

        for( int i = this.PersistedGridControl.DataRowTemplateStyles.Count - 1; i >= 0; i-- )
        {
          this.DestroyComponent( this.PersistedGridControl.DataRowTemplateStyles[ i ] );
        }

        // The data row template is destroyed after the styles and before the columns.
        this.DestroyComponent( this.PersistedGridControl.DataRowTemplate );


        for( int i = this.PersistedGridControl.Columns.Count - 1; i >= 0; i-- )
        {
          this.DestroyComponent( this.PersistedGridControl.Columns[ i ] );
        }

        //the value for the selector margin will be the editor for the IDEGridControl itself...
        if( this.IDEGridControl != null )
          this.m_templateEditorDictionary.Remove( this.IDEGridControl.RowSelectorPane );
      }
      finally
      {
        this.m_preventBuild -= 1;
      }
      // Both dictionaries are cleared only after the try block ends normally; an exception skips
      // this step.
      this.m_builtEditorDictionary.Clear();
      this.m_templateEditorDictionary.Clear();
    }
    
    //''' <summary>
    //''' Removes the editor for the data row template style
    //''' </summary>
    private void PreDestroyDataRowStyle( Xceed.Grid.VisualGridElementStyle persistedStyle, VisualGridElementStyle editor )
    {
      // Finds the grid that owns the style. If no grid is found, nothing is removed or rebuilt.
      var detailGrid = this.GetContainingDetailGridOf( persistedStyle );
      bool isMasterGrid = this.IsMasterGrid( detailGrid );
      if( detailGrid != null )
      {
        System.ComponentModel.PropertyDescriptor propertyDescriptor = null;
        // The master's style list is edited and reported on PersistedGridControl, and a detail
        // grid's list on that grid.
        if( isMasterGrid == true )
        {
          propertyDescriptor = System.ComponentModel.TypeDescriptor
            .GetProperties( this.PersistedGridControl )[ "DataRowTemplateStyles" ];

          this.ComponentChangeService.OnComponentChanging( this.PersistedGridControl, propertyDescriptor );
          this.PersistedGridControl.DataRowTemplateStyles.Remove( persistedStyle );
          this.ComponentChangeService.OnComponentChanged( this.PersistedGridControl, propertyDescriptor, null, null );
        }
        else
        {
          propertyDescriptor = System.ComponentModel.TypeDescriptor
            .GetProperties( detailGrid )[ "DataRowTemplateStyles" ];
          this.ComponentChangeService.OnComponentChanging( detailGrid, propertyDescriptor );
          detailGrid.DataRowTemplateStyles.Remove( persistedStyle );
          this.ComponentChangeService.OnComponentChanged( detailGrid, propertyDescriptor, null, null );
        }

        // The editor style is removed from IDEGridControl for the master, or from the detail
        // grid's template editor otherwise. Build runs only when an editor was given.
        if( editor != null )
        {
          if( !isMasterGrid )
          {
            DetailGrid parentEditorGrid = this.GetTemplateEditorOf( detailGrid ) as DetailGrid;
            parentEditorGrid.DataRowTemplateStyles.Remove( editor );
          }
          else
          {
            this.IDEGridControl.DataRowTemplateStyles.Remove( editor );
          }

          this.Build( true );
        }
      }
    }
    
    //''' <summary>
    //''' Removes the editor for the detailGrid as well for all child editors
    //''' </summary>
    //''' <param name="persistedDetailGrid">DetailGrid that was removed</param>
    private void PreDestroyDetailGrid( DetailGrid persistedDetailGrid, DetailGrid ideDetailGridEditor )
    {
      // The build counter stays raised through the recursive teardown and UpdateDetailGrids. The
      // finally block lowers it and calls Build(true) once, even if an exception occurs.
      this.m_preventBuild += 1;
      try
      {
        this.PreDestroyDetailGridRecursive( persistedDetailGrid, ideDetailGridEditor );
        this.IDEGridControl.UpdateDetailGrids();
      }
      finally
      {
        this.m_preventBuild -= 1;
        this.Build( true );
      }
    }
    
    /// <summary>
    /// Tears down one detail grid template. Its columns, child detail templates, group templates,
    /// data rows, data row template, header rows and footer rows are passed to DestroyComponent,
    /// from the last index down, while the IDE editor is in BeginInit.
    /// </summary>
    private void PreDestroyDetailGridRecursive( DetailGrid persistedDetailGrid, DetailGrid ideDetailGridEditor )
    {
      if( ideDetailGridEditor != null )
        ideDetailGridEditor.BeginInit();
      for( int i = persistedDetailGrid.Columns.Count - 1; i >= 0; i-- )
      {
        this.DestroyComponent( persistedDetailGrid.Columns[ i ] );
      }

      for( int i = persistedDetailGrid.DetailGridTemplates.Count - 1; i >= 0; i-- )
      {
        this.DestroyComponent( persistedDetailGrid.DetailGridTemplates[ i ] );
      }

      for( int i = persistedDetailGrid.GroupTemplates.Count - 1; i >= 0; i-- )
      {
        this.DestroyComponent( persistedDetailGrid.GroupTemplates[ i ] );
      }

      for( int i = persistedDetailGrid.DataRows.Count - 1; i >= 0; i-- )
      {
        this.DestroyComponent( persistedDetailGrid.DataRows[ i ] );
      }
      this.DestroyComponent( persistedDetailGrid.DataRowTemplate );

      for( int i = persistedDetailGrid.HeaderRows.Count - 1; i >= 0; i-- )
      {
        this.DestroyComponent( persistedDetailGrid.HeaderRows[ i ] );
      }

      for( int i = persistedDetailGrid.FooterRows.Count - 1; i >= 0; i-- )
      {
        this.DestroyComponent( persistedDetailGrid.FooterRows[ i ] );
      }
      // EndInit runs before the grid is removed from its parent.
      if( ideDetailGridEditor != null )
        ideDetailGridEditor.EndInit();

      DetailGrid persistedParentGrid = persistedDetailGrid.ParentGrid;
      // The editor's parent grid is read here, while the editor is still attached to it.
      DetailGrid ideParentGridEditor = ( ideDetailGridEditor != null ) ? ideDetailGridEditor.ParentGrid : null;

      bool isTopGrid = this.IsMasterGrid( persistedParentGrid );

      System.ComponentModel.PropertyDescriptor propDesc = null;
      // A detail grid directly under the master is reported on PersistedGridControl, and a nested
      // one on its persisted parent grid.
      if( isTopGrid )
      {
        propDesc = System.ComponentModel.TypeDescriptor.GetProperties( this.PersistedGridControl )[ "DetailGridTemplates" ];
        this.ComponentChangeService.OnComponentChanging( this.PersistedGridControl, propDesc );
      }
      else
      {
        propDesc = System.ComponentModel.TypeDescriptor.GetProperties( persistedParentGrid )[ "DetailGridTemplates" ];
        this.ComponentChangeService.OnComponentChanging( persistedParentGrid, propDesc );
      }

      persistedParentGrid.DetailGridTemplates.Remove( persistedDetailGrid );

      if( isTopGrid )
      {
        this.ComponentChangeService.OnComponentChanged( this.PersistedGridControl, propDesc, null, null );
      }
      else
      {
        this.ComponentChangeService.OnComponentChanged( persistedParentGrid, propDesc, null, null );
      }


      // The editor is removed from the parent captured earlier.
      if( ideDetailGridEditor != null )
      {
        ideParentGridEditor.DetailGridTemplates.Remove( ideDetailGridEditor );
      }
    }
    
    //''' <summary>
    //''' Remove a Group from the editor, if it exists
    //''' </summary>
    private void PreDestroyGroup( Xceed.Grid.Group persistedGroup, Group groupEditor )
    {
      // The group's header and footer rows are destroyed before the group itself is removed from
      // its grid.
      for( int i = persistedGroup.HeaderRows.Count - 1; i >= 0; i-- )
      {
        this.DestroyComponent( persistedGroup.HeaderRows[ i ] );
      }

      for( int i = persistedGroup.FooterRows.Count - 1; i >= 0; i-- )
      {
        this.DestroyComponent( persistedGroup.FooterRows[ i ] );
      }

      System.ComponentModel.PropertyDescriptor propDesc = null;
      bool isTopGrid = this.IsMasterGrid( persistedGroup.ParentGrid );
      // The master's GroupTemplates change is reported on PersistedGridControl, and a detail
      // grid's on that grid.
      if( isTopGrid )
      {
        propDesc = System.ComponentModel.TypeDescriptor.GetProperties( this.PersistedGridControl )[ "GroupTemplates" ];
        this.ComponentChangeService.OnComponentChanging( this.PersistedGridControl, propDesc );
      }
      else
      {
        propDesc = System.ComponentModel.TypeDescriptor.GetProperties( persistedGroup.ParentGrid )[ "GroupTemplates" ];
        this.ComponentChangeService.OnComponentChanging( persistedGroup.ParentGrid, propDesc );
      }

      var templateEditorParentGrid = persistedGroup.ParentGrid;
      templateEditorParentGrid.GroupTemplates.Remove( persistedGroup );

      if( isTopGrid )
      {
        this.ComponentChangeService.OnComponentChanged( this.PersistedGridControl, propDesc, null, null );
      }
      else
      {
        this.ComponentChangeService.OnComponentChanged( templateEditorParentGrid, propDesc, null, null );
      }


      // The editor group is removed from its own parent grid's GroupTemplates, then the grid is
      // rebuilt.
      if( groupEditor != null )
      {
        groupEditor.ParentGrid.GroupTemplates.Remove( groupEditor );
      }

      this.Build( true );
    }

    //''' <summary>
    //''' Enables the editing of the data row template's cell
    //''' </summary>
    private void PostDestroyDataRow( Xceed.Grid.DataRow persistedRow )
    {
      // m_inRowDeletion is true for the whole method, including the Build in the finally block,
      // and is reset only after Build returns.
      this.m_inRowDeletion = true;
      try
      {
        DetailGrid ideParentGrid = persistedRow.ParentGrid;
        // The explicit cast requires the template editor to be a DetailGridEditor or null; any
        // other type throws InvalidCastException.
        DetailGrid ideEditorRow = ( DetailGridEditor )this.GetTemplateEditorOf( persistedRow.ParentGrid );

        // A row on the master grid, or with no parent grid, is mapped to the grids behind the
        // RowSelectorPane of the IDE and persisted controls.
        if( this.IsMasterGrid( persistedRow.ParentGrid ) || ( persistedRow.ParentGrid == null ) )
        {
          ideEditorRow = this.IDEGridControl.RowSelectorPane.ParentGrid;
          ideParentGrid = this.PersistedGridControl.RowSelectorPane.ParentGrid;
        }


        if( this.IsMasterGrid( ideParentGrid ) )
        {
          var propDesc = System.ComponentModel.TypeDescriptor.GetProperties( this.PersistedGridControl )[ "DataRowTemplate" ];
          this.ComponentChangeService.OnComponentChanging( this.PersistedGridControl, propDesc );
          // The persisted DataRowTemplate is replaced with a new instance of the same runtime
          // type, created through Activator, so that type needs a public parameterless
          // constructor. Properties are then copied between it and the editor's template,
          // including the RowSelector.
          this.PersistedGridControl.DataRowTemplate = ( Xceed.Grid.DataRow )System.Activator.CreateInstance( this.PersistedGridControl.DataRowTemplate.GetType() );
          CopyComponentProperties( this.PersistedGridControl.DataRowTemplate, ideEditorRow.DataRowTemplate );
          CopyComponentProperties( this.PersistedGridControl.DataRowTemplate.RowSelector, ideEditorRow.DataRowTemplate.RowSelector );
          this.ComponentChangeService.OnComponentChanged( this.PersistedGridControl, propDesc, null, null );
        }
        else
        {
          var propDesc = System.ComponentModel.TypeDescriptor.GetProperties( ideParentGrid )[ "DataRowTemplate" ];
          this.ComponentChangeService.OnComponentChanging( ideParentGrid, propDesc );
          // Same replacement for a detail grid, with the change reported on that grid instead of
          // PersistedGridControl.
          ideParentGrid.DataRowTemplate = ( Xceed.Grid.DataRow )System.Activator.CreateInstance( ideParentGrid.DataRowTemplate.GetType() );
          CopyComponentProperties( ideParentGrid.DataRowTemplate, ideEditorRow.DataRowTemplate );
          CopyComponentProperties( ideParentGrid.DataRowTemplate.RowSelector, ideEditorRow.DataRowTemplate.RowSelector );
          this.ComponentChangeService.OnComponentChanged( ideParentGrid, propDesc, null, null );
        }

        // The editor grid's data row template then gets the deleted appearance.
        this.SetDeletedDataRowTemplateAppearance( ideEditorRow, true );
      }
      finally
      {
        this.Build( true );
        this.m_inRowDeletion = false;
      }
    }
    #endregion
  }
}
