/*
 * Keeps the designer's preview grid (IDEGridControl) and the persisted, serialized grid components
 * in step with each other. After a build, the Associate methods walk the built grid and the
 * persisted templates side by side and record each built element against its persisted counterpart
 * in m_builtEditorDictionary. GetBuiltEditorOf reads that map from persisted to built, and the
 * collapsed-changed handlers read it from built to persisted. The column handlers copy width,
 * sort, fixed and visible-index edits made on the preview back to the persisted columns unless
 * m_suppressComponentModification is set. Other helpers insert real or placeholder columns,
 * destroy orphaned cell components, generate unique component names and scroll the preview while
 * dragging.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Xceed.Grid.Collections;
using Xceed.UI;

namespace Xceed.Grid.Design
{
internal partial class GridControlEditor : ThemedControl
{
  #region Private internal functions

  /// <summary>
  /// Maps one built detail grid, and every nested detail grid reached through its last data row,
  /// onto the persisted detail grid template it was built from. Columns and header and footer rows
  /// are matched by position, and groups by nesting depth.
  /// </summary>
  private void AssociateDetailBuiltElements( DetailGrid ideBuiltDetailGrid )
  {
    // The built grid is first resolved to its IDE template, and that template to the persisted
    // component. This gives the persisted side against which every positional match below is made.
    DetailGrid ideDetailGridTemplate = GetGlobalIDEDetailGridTemplate( ideBuiltDetailGrid );
    DetailGrid persistedDetailGridTemplate = ( DetailGrid )GetComponentOfEditor( ideDetailGridTemplate );

    this.AddToBuiltEditorDictionary( ideBuiltDetailGrid, persistedDetailGridTemplate );

    //association of the columns
    for( int i = 0; i < persistedDetailGridTemplate.Columns.Count; i++ )
    {
      // The loop is bounded by the persisted column count. The built grid is therefore expected to
      // have at least that many columns, in the same order.
      this.AddToBuiltEditorDictionary( ideBuiltDetailGrid.Columns[ i ], persistedDetailGridTemplate.Columns[ i ] );
    }

    this.AssociateRowList( ideBuiltDetailGrid.HeaderRows, persistedDetailGridTemplate.HeaderRows );

    //first group
    if( ideBuiltDetailGrid.Groups.Count > 0 )
    {
      // Only the first group is passed in. AssociateGroup then follows the first subgroup at each
      // depth, because all groups at one depth share a single group template.
      this.AssociateGroup( 0, ideBuiltDetailGrid.Groups[ 0 ] );
    }

    this.AssociateRowList( ideBuiltDetailGrid.FooterRows, persistedDetailGridTemplate.FooterRows );

    if( ideBuiltDetailGrid.DataRows.Count > 0 )
    {
      // With no template styles, only the first built data row has a counterpart, the single
      // DataRowTemplate. With styles, built data row i is paired with style i, so the built grid
      // needs at least as many data rows as there are styles.
      if( ideBuiltDetailGrid.DataRowTemplateStyles.Count == 0 )
      {
        this.AddToBuiltEditorDictionary( ideBuiltDetailGrid.DataRows[ 0 ], persistedDetailGridTemplate.DataRowTemplate );

        if( persistedDetailGridTemplate.Columns.Count > 0 )
        {
          this.AssociateCellList( ideBuiltDetailGrid.DataRows[ 0 ], persistedDetailGridTemplate.DataRowTemplate );
        }
      }
      else
      {
        for( int i = 0; i < persistedDetailGridTemplate.DataRowTemplateStyles.Count; i++ )
        {
          this.AddToBuiltEditorDictionary( ideBuiltDetailGrid.DataRows[ i ], persistedDetailGridTemplate.DataRowTemplateStyles[ i ] );

          if( persistedDetailGridTemplate.Columns.Count > 0 )
          {
            this.AssociateCellList( ideBuiltDetailGrid.DataRows[ i ], persistedDetailGridTemplate.DataRowTemplate );
          }
        }
      }
    }

    // Make sure to associate ALL the components. The last row may have 
    // more child grids than the other rows.
    if( ideBuiltDetailGrid.DataRows.Count > 0 )
    {
      // Only the last data row is recursed into, which the comment above explains. Detail grids
      // under earlier rows stay unmapped here.
      int lastRowIndex = ideBuiltDetailGrid.DataRows.Count - 1;

      for( int j = 0; j < ideBuiltDetailGrid.DataRows[ lastRowIndex ].DetailGrids.Count; j++ )
      {
        this.AssociateDetailBuiltElements( ideBuiltDetailGrid.DataRows[ lastRowIndex ].DetailGrids[ j ] );
      }
    }
  }


  /// <summary>
  /// Associates the master level of the preview. Columns are matched by position against the
  /// persisted control. Static header and footer rows are matched through
  /// m_templateEditorDictionary rather than by position.
  /// </summary>
  private void AssociateMasterBuiltElements()
  {
    for( int i = 0; i < this.PersistedGridControl.Columns.Count; i++ )
    {
      this.AddToBuiltEditorDictionary( this.IDEGridControl.Columns[ i ], this.PersistedGridControl.Columns[ i ] );
    }

    // The row selector pane is mapped directly, so a selection on the persisted pane can find its
    // built counterpart.
    this.AddToBuiltEditorDictionary( this.IDEGridControl.RowSelectorPane, this.PersistedGridControl.RowSelectorPane );
    this.AssociateStaticRowList( this.IDEGridControl.FixedHeaderRows );
    this.AssociateStaticRowList( this.IDEGridControl.HeaderRows );

    if( this.IDEGridControl.Groups.Count > 0 )
    {
      this.AssociateGroup( 0, this.IDEGridControl.Groups[ 0 ] );
    }

    this.AssociateStaticRowList( this.IDEGridControl.FooterRows );
    this.AssociateStaticRowList( this.IDEGridControl.FixedFooterRows );
  }

  /// <summary>
  /// Rebuilds the whole built-to-persisted map from scratch. The Clear comes first so that elements
  /// from a previous build, which no longer exist on screen, leave no entries behind.
  /// </summary>
  public void AssociateBuiltElements()
  {
    this.m_builtEditorDictionary.Clear();

    this.AssociateMasterBuiltElements();
    // The master level is associated before the detail grids.
    this.AssociateDetailBuiltElements();
  }

  /// <summary>
  /// Pairs a built group at nesting depth groupIndex with GroupTemplates[groupIndex] of the
  /// persisted parent grid, then descends one level. For example, a group nested two deep is paired
  /// with GroupTemplates[2].
  /// </summary>
  private void AssociateGroup( int groupIndex, Group builtGroup )
  {
    DetailGrid persistedParentGrid = null;

    // For the master grid, the persisted parent is the grid that owns the persisted row selector
    // pane. A detail grid's persisted parent is found through GetComponentOfEditor instead.
    if( this.IsMasterGrid( builtGroup.ParentGrid ) )
    {
      persistedParentGrid = this.PersistedGridControl.RowSelectorPane.ParentGrid;
    }
    else
    {
      persistedParentGrid = GetComponentOfEditor( builtGroup.ParentGrid ) as DetailGrid;
    }

    // The template index must exist. A built group at a depth beyond the persisted template count
    // would make this indexer fail.
    this.AddToBuiltEditorDictionary( builtGroup, persistedParentGrid.GroupTemplates[ groupIndex ] );

    this.AssociateRowList( builtGroup.HeaderRows, persistedParentGrid.GroupTemplates[ groupIndex ].HeaderRows );
    this.AssociateRowList( builtGroup.FooterRows, persistedParentGrid.GroupTemplates[ groupIndex ].FooterRows );

    // go one level deep
    if( builtGroup.Groups.Count > 0 )
    {
      this.AssociateGroup( groupIndex + 1, builtGroup.Groups[ 0 ] );
    }
  }

  /// <summary>
  /// Pairs built rows with persisted rows by position, then pairs their cells. Processing stops
  /// entirely at the first EmptySectionRow, so rows after it in the built list are not mapped.
  /// </summary>
  private void AssociateRowList( RowList builtRowList, RowList persistedRowList )
  {
    for( int j = 0; j < builtRowList.Count; j++ )
    {
      if( builtRowList[ j ] is EmptySectionRow )
        return;

      this.AddToBuiltEditorDictionary( builtRowList[ j ], persistedRowList[ j ] );

      // Cells are only paired when the persisted row's grid has columns. With no columns, the
      // built rows hold only the placeholder column's cells.
      if( persistedRowList[ j ].ParentGrid.Columns.Count > 0 )
      {
        this.AssociateCellList( builtRowList[ j ], persistedRowList[ j ] );
      }
    }
  }

  /// <summary>
  /// Unlike AssociateRowList, this skips EmptySectionRow entries and goes on with the rest. Each
  /// remaining row must already have an entry in m_templateEditorDictionary, because its persisted
  /// template is read from there.
  /// </summary>
  private void AssociateStaticRowList( RowList ideRowList )
  {
    foreach( Row ideRow in ideRowList )
    {
      if( ideRow is EmptySectionRow )
        continue;

      this.AddToBuiltEditorDictionary( ideRow, this.m_templateEditorDictionary[ ideRow ] );

      // The template entry is cast to Row so that its grid's column count and cells can be
      // inspected. This assumes static rows are always mapped to Row templates.
      Row template = this.m_templateEditorDictionary[ ideRow ] as Row;

      if( template.ParentGrid.Columns.Count > 0 )
      {
        this.AssociateCellList( ideRow, template );
      }
    }
  }

  /// <summary>
  /// Cells are matched by FieldName, not by position, so a column's cell in the built row finds the
  /// same column's cell in the persisted row. Rows that are not CellRow on both sides are ignored.
  /// </summary>
  private void AssociateCellList( Row builtRow, Row persistedRow )
  {
    if( ( builtRow is CellRow ) && ( persistedRow is CellRow ) )
    {
      foreach( Cell ideCell in( ( CellRow )builtRow ).Cells )
      {
        //dont process if there is no column for the cell
        if( ideCell.FieldName == "NoColumns" )
          return;

        // A cell whose persisted counterpart has no designer component is drawn with the deleted
        // appearance below. Otherwise the normal appearance is restored, so the flag is recomputed
        // on every association.
        this.AddToBuiltEditorDictionary( ideCell, ( ( CellRow )persistedRow ).Cells[ ideCell.FieldName ] );

        if( GridElementComponentExist( ( ( CellRow )persistedRow ).Cells[ ideCell.FieldName ] ) )
        {
          this.SetDeletedCellAppearance( ideCell, false );
        }
        else
          this.SetDeletedCellAppearance( ideCell, true );
      }
    }
  }

  /// <summary>
  /// Copies designer-relevant property values from one component to another. Only source properties
  /// marked ApplyToDesignerAttribute.Yes are considered, and each is looked up by name on the
  /// destination. Despite its name, sourceProp is the destination's descriptor.
  /// </summary>
  private void CopyComponentProperties( IComponent sourceElement, IComponent destinationElement )
  {
    if( ( sourceElement == null ) || ( destinationElement == null ) )
      return;

    foreach( PropertyDescriptor prop in TypeDescriptor.GetProperties( sourceElement, new Attribute[] { ApplyToDesignerAttribute.Yes } ) )
    {
      PropertyDescriptor sourceProp = TypeDescriptor.GetProperties( destinationElement )[ prop.Name ];

      if( sourceProp != null )
      {
        bool copyProperty = true;

        // A source value that would not be serialized, meaning it is at its default, is not
        // copied. Instead the destination property is reset, so an old explicit value there does
        // not survive.
        if( !prop.ShouldSerializeValue( sourceElement ) )
        {
          sourceProp.ResetValue( destinationElement );
          copyProperty = false;
        }

        // An optional companion boolean property named Is<Name>Defined also forces a reset when it
        // is false. For example, IsBackColorDefined = false resets BackColor on the destination
        // even if ShouldSerializeValue reported true.
        PropertyDescriptor isDefinedProp = TypeDescriptor.GetProperties( sourceElement )[ "Is" + prop.Name + "Defined" ];

        if( isDefinedProp != null )
        {
          if( ( bool )isDefinedProp.GetValue( sourceElement ) == false )
          {
            sourceProp.ResetValue( destinationElement );
            copyProperty = false;
          }
        }

        if( copyProperty )
        {
          sourceProp.SetValue( destinationElement, prop.GetValue( sourceElement ) );
        }
      }
    }
  }

  #endregion

  #region AddGridComponents private method

  /// <summary>
  /// Lays out the editor surface: the preview grid filling the space, a splitter, and the grid
  /// assistant docked at the bottom. Windows Forms docks controls from the back of the z-order
  /// forward, so the order of BringToFront and SendToBack calls decides the layout.
  /// </summary>
  private void AddGridComponents()
  {
    this.IDEGridControl.Dock = DockStyle.Fill;
    this.IDEGridControl.AllowDrop = true;
    // The preview is read-only so that cell values cannot be edited through it. Drop is allowed
    // because the editor supports dragging onto the grid.
    this.IDEGridControl.ReadOnly = true;
    this.SubscribeToGridEvents( this.IDEGridControl, true );
    this.Controls.Add( this.IDEGridControl );
    this.IDEGridControl.BringToFront();

    Splitter splitter = new Splitter();
    splitter.MinSize = 36;
    splitter.Height = ( int )4;
    splitter.Dock = DockStyle.Bottom;
    this.Controls.Add( splitter );
    // Sent behind the grid, the splitter docks before it and takes its strip at the bottom. The
    // fill-docked grid, brought to the front, then takes the remaining space.
    splitter.SendToBack();              // Paint after the IDEGrid

    m_gridAssistant.Splitter = splitter;
    m_gridAssistant.Dock = DockStyle.Bottom;
    this.Controls.Add( m_gridAssistant );
    // Sent to the very back, the assistant docks first and claims the bottom edge. The splitter
    // sits just above it and can resize it, with a minimum of 36 pixels.
    m_gridAssistant.SendToBack();       // Paint after the splitter
  }

#endregion

#region CheckForAutoScroll method

  /// <summary>
  /// Scrolls the preview one step during a drag when the pointer stays within AutomaticScrollZone
  /// pixels inside the top or bottom edge of the scrollable area. Scrolling is paced by
  /// m_dragScrollStart, where DateTime.MaxValue means the pointer is not dwelling in a zone.
  /// </summary>
  private void CheckForAutoScroll( Point dragPoint )
  {
    // Top of visible part of the grid Will be either 
    // bottom of the lowest fixed header or top of grid (0)
    int verticalMidPoint = 0;

    // With fixed header rows, the scrollable area starts below the last of them, so its screen
    // bottom becomes the top edge of the zone.
    if( this.IDEGridControl.FixedHeaderRows.Count > 0 )
    {
      Row lastRow = this.IDEGridControl.FixedHeaderRows[ this.IDEGridControl.FixedHeaderRows.Count - 1 ];
      Rectangle absoluteRectangle;
      absoluteRectangle = lastRow.RectangleToScreen( lastRow.ClientRectangle );
      verticalMidPoint = absoluteRectangle.Bottom;
    }

    if( dragPoint.Y > verticalMidPoint && dragPoint.Y < verticalMidPoint + GridControlEditor.AutomaticScrollZone )
    {
      // The first call inside a zone only starts the timer. A scroll therefore needs the pointer
      // to stay in the zone across later drag events.
      if( m_dragScrollStart == DateTime.MaxValue )        // First time here
      {
        m_dragScrollStart = DateTime.Now;
        return;
      }

      TimeSpan elapsedTime = DateTime.Now - m_dragScrollStart;

      // For example, entering the zone at t = 0 ms means a call at 250 ms does nothing and a call
      // at 450 ms scrolls. The timer restarts at 450, so the next scroll can come after 850 ms.
      if( elapsedTime.TotalMilliseconds > 400 )
      {
        m_dragScrollStart = DateTime.Now;
        this.IDEGridControl.Scroll( ScrollDirection.Up );
      }
    }
    else
    {
      // Bottom of visible part of the grid Will be either 
      // the top of the leftmost fixed footer or the bottom 
      // of the client area
      Rectangle absoluteRectangle;
      // The bottom edge defaults to the bottom of the grid's client area in screen coordinates,
      // which are the same coordinates as the screen-based top edge computed above.
      absoluteRectangle = this.IDEGridControl.RectangleToScreen( this.IDEGridControl.ClientRectangle );
      verticalMidPoint = absoluteRectangle.Bottom;

      if( this.IDEGridControl.FixedFooterRows.Count > 0 )
      {
        Row firstRow = this.IDEGridControl.FixedFooterRows[ 0 ];
        verticalMidPoint = firstRow.RectangleToScreen( firstRow.ClientRectangle ).Top;
      }

      if( dragPoint.Y < verticalMidPoint && dragPoint.Y > verticalMidPoint - GridControlEditor.AutomaticScrollZone )
      {
        if( m_dragScrollStart == DateTime.MaxValue )        // First time here
        {
          m_dragScrollStart = DateTime.Now;
          return;
        }

        TimeSpan elapsedTime = DateTime.Now - m_dragScrollStart;

        if( elapsedTime.TotalMilliseconds > 400 )
        {
          m_dragScrollStart = DateTime.Now;
          this.IDEGridControl.Scroll( ScrollDirection.Down );
        }
      }
      else
      {
        // Outside both zones the timer is cleared. Re-entering a zone then waits again before the
        // first scroll.
        m_dragScrollStart = DateTime.MaxValue;
      }
    }
  }

#endregion

#region CheckInvalidGroupBy methods

  /// <summary>
  /// Clears GroupBy on every group template whose field has no column in the grid, or whose column
  /// cannot be grouped. The edit goes to both the editor template and its persisted group, then
  /// recurses through nested detail grid templates.
  /// </summary>
  private void CheckInvalidGroupBy( DetailGrid ideDetailGridTemplate )
  {
    foreach( GroupEditor groupTemplate in ideDetailGridTemplate.GroupTemplates )
    {
      // An empty GroupBy means no grouping and is left alone.
      if( groupTemplate.GroupBy != String.Empty )
      {
        Column ideColumn = ideDetailGridTemplate.Columns[ groupTemplate.GroupBy ];

        if( ( ideColumn == null ) || ( ideColumn.CanBeGrouped == false ) )
        {
          groupTemplate.GroupBy = "";
          groupTemplate.PersistedGroup.GroupBy = "";
        }
      }
    }

    for( int i = 0; i < ideDetailGridTemplate.DetailGridTemplates.Count; i++ )
    {
      this.CheckInvalidGroupBy( ideDetailGridTemplate.DetailGridTemplates[ i ] );
    }
  }

  /// <summary>
  /// Starts the recursive check at the preview's main grid, the one that owns its row selector
  /// pane.
  /// </summary>
  private void CheckInvalidGroupBy()
  {
    this.CheckInvalidGroupBy( this.IDEGridControl.RowSelectorPane.ParentGrid );
  }

#endregion

#region CleanupDataRows method

  /// <summary>
  /// Empties the preview's data rows.
  /// </summary>
  private void CleanupDataRows()
  {
    this.IDEGridControl.DataRows.Clear();
  }

#endregion

#region CleanupUnusedCellComponents methods

  /// <summary>
  /// Destroys cell components left behind in persisted rows whose column no longer exists. It
  /// covers the fixed and regular header and footer rows, the data row template, and the header and
  /// footer rows of each group template of the persisted control.
  /// </summary>
  private void CleanupUnusedCellComponents()
  {
    // Cleanup the global template components' list (eg. Remove unused column components)
    GridControl persistedControl = this.PersistedGridControl;

    this.CleanupUnusedCellComponents( persistedControl.FixedHeaderRows );
    this.CleanupUnusedCellComponents( persistedControl.HeaderRows );
    this.CleanupUnusedCellComponents( persistedControl.FooterRows );
    this.CleanupUnusedCellComponents( persistedControl.FixedFooterRows );
    // The data row template is cast directly, so it must be a CellRow here.
    this.CleanupUnusedCellComponents( ( CellRow )persistedControl.DataRowTemplate );

    foreach( Group group in persistedControl.GroupTemplates )
    {
      this.CleanupUnusedCellComponents( group.HeaderRows );
      this.CleanupUnusedCellComponents( group.FooterRows );
    }
  }

  private void CleanupUnusedCellComponents( RowList rowList )
  {
    foreach( Row row in rowList )
    {
      if( row is CellRow )
      {
        this.CleanupUnusedCellComponents( ( CellRow )row );
      }
    }
  }

  /// <summary>
  /// Iterates backwards so that, if destroying a cell removes it from Cells, the cells not yet
  /// visited keep their indexes.
  /// </summary>
  private void CleanupUnusedCellComponents( CellRow row )
  {
    // Remove cell unused components of this row
    for( int i = row.Cells.Count - 1; i >= 0; i-- )
    {
      // Only cells that still have a designer component and no ParentColumn are destroyed. Cells
      // with a live column, and cells without a component, are kept.
      if( GridElementComponentExist( row.Cells[ i ] ) && ( row.Cells[ i ].ParentColumn == null ) )
      {
        this.DestroyComponent( row.Cells[ i ] );
      }
    }
  }

#endregion

#region CreateComponentName method

  /// <summary>
  /// Produces a component name not yet used in the designer container. It cleans baseName with
  /// MakeValidName, lowercases its first letter, then appends numbers until the name is free. Null
  /// input, a missing designer host, or a name that cleans down to nothing all throw.
  /// </summary>
  private string CreateComponentName( string baseName, bool trailingNumber )
  {
    if( baseName == null )
    {
      throw new ArgumentNullException( "baseName" );
    }

    if( this.DesignerHost == null )
    {
      throw new Exception( "Internal error in the grid designer. (33)" );
    }

    string validName = this.MakeValidName( baseName );

    if( validName.Length == 0 )
    {
      throw new Exception( "Internal error in the grid designer. (34)" );
    }

    // Example: "Header Row" cleans to "HeaderRow" and becomes "headerRow".
    if( Char.IsLetter( validName, 0 ) && Char.IsUpper( validName, 0 ) )
    {
      validName = validName.Substring( 0, 1 ).ToLower( CultureInfo.InvariantCulture ) +
                  validName.Substring( 1 );
    }

    string componentName = validName;
    int i = 0;

    // With trailingNumber, the first candidate is "headerRow1", then "headerRow2" and so on.
    // Without it, "headerRow" is tried first, then "headerRow1", because i starts at 0 and is
    // incremented before use.
    if( trailingNumber )
    {
      componentName += "1";
      i = 1;
    }

    while( this.DesignerHost.Container.Components[ componentName ] != null )
    {
      i++;
      componentName = validName + i.ToString( CultureInfo.InvariantCulture );
    }

    return componentName;
  }

#endregion

#region InsertColumnCore method

  // Called when using the 'Add column' verb
  private void InsertColumnCore( DetailGrid persistedDetailGrid, DetailGrid ideDetailGrid, Column newPersistedCol, Column nextPersistedCol )
  {
    int visibleIndex = -1;

    if( nextPersistedCol != null )
    {
      visibleIndex = nextPersistedCol.VisibleIndex;
    }

    if( visibleIndex >= 0 )
    {
      newPersistedCol.VisibleIndex = visibleIndex;
    }

    // An unlinked DataBoundColumn is given no preview column, cells or subscriptions. In that case
    // the method changes nothing beyond the VisibleIndex set above.
    bool masterGrid = this.IsMasterGrid( persistedDetailGrid );

    //we dont create components for unlinked column, uncheck if is set
    if( !( newPersistedCol is DataBoundColumn ) || ( ( DataBoundColumn )newPersistedCol ).Linked )
    {
      //create an instance in the built editor
      Column dummyColumn = new Column( newPersistedCol.FieldName, newPersistedCol.DataType );

      //avoid an exception in the build
      dummyColumn.CellViewer = null;

      if( visibleIndex >= 0 )
      {
        dummyColumn.VisibleIndex = visibleIndex;
      }

      // A persisted column with the same FieldName is replaced. Its preview column is removed and
      // its component destroyed before the new one is added, so names stay unique per grid.
      if( masterGrid )
      {
        Column localColumn = this.PersistedGridControl.Columns[ newPersistedCol.FieldName ];
        if( localColumn != null )
        {
          this.IDEGridControl.Columns.Remove( this.IDEGridControl.Columns[ newPersistedCol.FieldName ] );
          this.DestroyComponent( localColumn );
        }
      }
      else
      {
        Column localColumn = persistedDetailGrid.Columns[ newPersistedCol.FieldName ];
        if( localColumn != null )
        {
          ideDetailGrid.Columns.Remove( ideDetailGrid.Columns[ newPersistedCol.FieldName ] );
          this.DestroyComponent( localColumn );
        }
      }

      //delete the local cells if the added column is the only one in the grid
      if( persistedDetailGrid.Columns.Count == 0 )
      {
        if( masterGrid )
        {
          //clear the columns
          this.IDEGridControl.Columns.Clear();
          //refresh the detail grids next the RS
          this.IDEGridControl.UpdateDetailGrids();
          //update the IDEDetailGrid reference
          ideDetailGrid = this.IDEGridControl.RowSelectorPane.ParentGrid;
        }
        else
        {
          //clear the columns
          ideDetailGrid.Columns.Clear();
          //refresh the detail grids next the RS
          ideDetailGrid.UpdateDetailGrids();
        }
      }

      if( masterGrid )
      {
        this.IDEGridControl.Columns.Add( dummyColumn );
      }
      else
      {
        ideDetailGrid.Columns.Add( dummyColumn );
      }

      //associate the column in the dictionary
      this.AddToTemplateEditorDictionary( dummyColumn, newPersistedCol );

      //subscribe to column updates
      this.SubscribeToColumnEvents( dummyColumn, true );

      PropertyDescriptor persistedColumnsProperty;

      if( masterGrid )
      {
        //indicate that the column collection will be modified
        persistedColumnsProperty = TypeDescriptor.GetProperties( this.PersistedGridControl )[ "Columns" ];
        // OnComponentChanging and OnComponentChanged bracket the collection edit. The designer is
        // notified that the Columns property of this component changed, and that notification is
        // what leads to the change being persisted.
        this.ComponentChangeService.OnComponentChanging( this.PersistedGridControl, persistedColumnsProperty );
        //add the column in the peristed column collection
        this.PersistedGridControl.Columns.Add( newPersistedCol );
        //indicate that the column collection has been modified
        this.ComponentChangeService.OnComponentChanged( this.PersistedGridControl, persistedColumnsProperty, null, null );
      }
      else
      {
        //indicate that the column collection will be modified
        persistedColumnsProperty = TypeDescriptor.GetProperties( persistedDetailGrid )[ "Columns" ];
        this.ComponentChangeService.OnComponentChanging( persistedDetailGrid, persistedColumnsProperty );

        //add the column in the peristed column collection
        persistedDetailGrid.Columns.Add( newPersistedCol );
        //indicate that the column collection has been modified
        this.ComponentChangeService.OnComponentChanged( persistedDetailGrid, persistedColumnsProperty, null, null );
      }

      if( masterGrid )
      {
        // For the master grid, the current main grid of the preview is passed rather than
        // ideDetailGrid. That reference may have been replaced when the preview columns were
        // cleared above.
        this.CreateColumnCells( persistedDetailGrid, this.IDEGridControl.RowSelectorPane.ParentGrid, 
                                newPersistedCol );
      }
      else
      {
        this.CreateColumnCells( persistedDetailGrid, ideDetailGrid, newPersistedCol );
      }

      //subscribe cells for updates. note that we cant do it in CreateColumnCells
      // because the column is not at his final position 
      Group currentGroup = null;

      if( ideDetailGrid.Groups.Count > 0 )
      {
        currentGroup = ideDetailGrid.Groups[ 0 ];
      }

      // Walks down the chain of first groups, one per nesting depth, subscribing the new column's
      // cells in each group's header and footer cell rows.
      while( currentGroup != null )
      {
        foreach( Row row in currentGroup.HeaderRows )
        {
          if( row is CellRow )
          {
            this.SubscribeToCellEvents( ( ( CellRow )row ).Cells[ dummyColumn.FieldName ], true );
          }
        }

        foreach( Row row in currentGroup.FooterRows )
        {
          if( row is CellRow )
          {
            this.SubscribeToCellEvents( ( ( CellRow )row ).Cells[ dummyColumn.FieldName ], true );
          }
        }

        if( currentGroup.Groups.Count > 0 )
        {
          currentGroup = currentGroup.Groups[ 0 ];
        }
        else
        {
          currentGroup = null;
        }
      }

      // Each preview data row shows the column's data type name as its value, such as
      // "System.String", unless DataType is null.
      foreach( DataRow row in ideDetailGrid.DataRows )
      {
        this.SubscribeToCellEvents( row.Cells[ dummyColumn.FieldName ], true );

        if( newPersistedCol.DataType != null )
        {
          ( ( Cell )row.Cells[ newPersistedCol.FieldName ] ).Value = newPersistedCol.DataType.ToString();
        }
      }
    }
  }

#endregion

#region Complete***Row methods

  /// <summary>
  /// Runs UpdateRowCells with m_addingFromVerb raised, so the code it reaches can tell that the row
  /// is being added from a verb. The finally block keeps the counter balanced if the update throws.
  /// </summary>
  private void CompleteAddRow( Row persistedRow )
  {
    try
    {
      m_addingFromVerb++;
      this.UpdateRowCells( persistedRow, true );
    }
    finally
    {
      m_addingFromVerb--;
    }

    // The preview is rebuilt only when a previous build has already associated elements. The
    // assistant is resized either way.
    if( m_builtEditorDictionary.Count > 0 )
    {
      this.Build( true );
    }

    this.m_gridAssistant.UpdateSize();
  }

  /// <summary>
  /// Same sequence as the single-argument overload, for a row added to a specific detail grid.
  /// </summary>
  private void CompleteAddRow( DetailGrid persistedDetailGrid, DetailGrid ideDetailGrid, Row persistedRow )
  {
    try
    {
      m_addingFromVerb++;
      this.UpdateRowCells( persistedDetailGrid, ideDetailGrid, persistedRow, true );
    }
    finally
    {
      m_addingFromVerb--;
    }

    if( m_builtEditorDictionary.Count > 0 )
    {
      this.Build( true );
    }

    this.m_gridAssistant.UpdateSize();
  }

#endregion

#region Create***ComponentName methods

  /// <summary>
  /// Names a cell component "cell" + the row's component name + the column's FieldName. It is made
  /// unique by CreateComponentName without a forced trailing number, so a clash yields a suffix of
  /// 1, then 2, and so on.
  /// </summary>
  private string CreateCellComponentName( Row rowComponent, Column column )
  {
    if( rowComponent == null )
    {
      throw new ArgumentNullException( "rowComponent" );
    }

    if( column == null )
    {
      throw new ArgumentNullException( "column" );
    }

    string rowName = TypeDescriptor.GetComponentName( rowComponent );

    return this.CreateComponentName( "cell" + rowName + column.FieldName, false );
  }

  /// <summary>
  /// Finds a column name unused in the persisted master grid. Trailing digits of the input are
  /// taken as a counter and the rest as a base, and the counter is increased until the name is
  /// free.
  /// </summary>
  private string CreateColumnName( string columnComponentName )
  {
    if( columnComponentName == null )
    {
      throw new ArgumentNullException( "columnComponentName" );
    }

    int counter = 1;
    string baseName = "";
    
    // Scans from the end for the last non-digit. For "column12" this yields base "column" with
    // counter 12, so if "column12" is taken, "column13" is tried next.
    for( int j = columnComponentName.Length - 1; j >= 0; j-- )
    {
      if( "0123456789".IndexOf( columnComponentName.Substring( j, 1 ) ) == -1 )
      {
        if( j + 1 < columnComponentName.Length )
        {
          // A run of trailing digits too large for an int makes Convert.ToInt32 throw.
          counter = Convert.ToInt32( columnComponentName.Substring( j + 1 ), CultureInfo.InvariantCulture );
        }

        baseName = columnComponentName.Substring( 0, j + 1 );
        break;
      }
    }

    // With no trailing digits the counter stays 1, so "name" falls back to "name2". An all-digit
    // input keeps an empty base, so "123" falls back to "2", then "3".
    string generatedName = columnComponentName;

    while( this.PersistedGridControl.Columns[ generatedName ] != null )
    {
      counter++;
      generatedName = baseName + counter.ToString( CultureInfo.InvariantCulture );
    }

    return generatedName;
  }

#endregion

#region CreateEmpty***Column method

  /// <summary>
  /// Adds a placeholder column named "NoColumns" to a detail grid that has no columns, so its
  /// column manager and header and footer rows still display. AssociateCellList stops at cells of
  /// this field name.
  /// </summary>
  private void CreateEmptyDetailColumn( DetailGrid ideDetailGrid, bool buildIDEGrid )
  {
    if( ideDetailGrid.Columns.Count == 0 )
    {
      EmptyColumn dummyColumn = new EmptyColumn( "NoColumns", typeof( string ) );
      dummyColumn.Title = "Column manager row (no columns)";
      // Equal minimum and maximum widths pin the placeholder at 190 pixels.
      dummyColumn.MinWidth = 190;
      dummyColumn.MaxWidth = 190;
      dummyColumn.CanBeGrouped = false;
      dummyColumn.CanBeSorted = false;
      ideDetailGrid.Columns.Add( dummyColumn );

      // to be able to expand/collapse detail grids inside detail grids
      if( this.IsMasterGrid( ideDetailGrid ) )
      {
        foreach( Row row in this.IDEGridControl.FixedHeaderRows )
        {
          if( row is CellRow )
          {
            // Each cell row holds only the placeholder cell at index 0, which is the cell
            // subscribed here.
            this.SubscribeToCellEvents( ( ( CellRow )row ).Cells[ 0 ], true );
          }
        }

        foreach( Row row in this.IDEGridControl.FixedFooterRows )
        {
          if( row is CellRow )
          {
            this.SubscribeToCellEvents( ( ( CellRow )row ).Cells[ 0 ], true );
          }
        }
      }

      foreach( Row row in ideDetailGrid.HeaderRows )
      {
        if( row is CellRow )
        {
          this.SubscribeToCellEvents( ( ( CellRow )row ).Cells[ 0 ], true );
        }
      }

      foreach( Row row in ideDetailGrid.FooterRows )
      {
        if( row is CellRow )
        {
          this.SubscribeToCellEvents( ( ( CellRow )row ).Cells[ 0 ], true );
        }
      }

      // The preview is rebuilt only on request, and only if a placeholder was actually added.
      if( buildIDEGrid )
      {
        this.Build( true );
      }
    }
  }

  /// <summary>
  /// Master-grid counterpart of CreateEmptyDetailColumn. It also subscribes the data row template's
  /// placeholder cell, and it leaves the width unconstrained.
  /// </summary>
  private void CreateEmptyColumn( bool buildIDEGrid )
  {
    if( this.IDEGridControl.Columns.Count == 0 )
    {
      Column dummyColumn = new EmptyColumn( "NoColumns", typeof( string ) );
      dummyColumn.Title = "Column manager row (no columns)";
      dummyColumn.CanBeGrouped = false;
      dummyColumn.CanBeSorted = false;
      this.IDEGridControl.Columns.Add( dummyColumn );

      this.SubscribeToCellEvents( ( ( CellRow )this.IDEGridControl.DataRowTemplate ).Cells[ 0 ], true );

      foreach( Row row in this.IDEGridControl.FixedHeaderRows )
      {
        if( row is CellRow )
        {
          this.SubscribeToCellEvents( ( ( CellRow )row ).Cells[ 0 ], true );
        }
      }

      foreach( Row row in this.IDEGridControl.HeaderRows )
      {
        if( row is CellRow )
        {
          this.SubscribeToCellEvents( ( ( CellRow )row ).Cells[ 0 ], true );
        }
      }

      foreach( Row row in this.IDEGridControl.FooterRows )
      {
        if( row is CellRow )
        {
          this.SubscribeToCellEvents( ( ( CellRow )row ).Cells[ 0 ], true );
        }
      }

      foreach( Row row in this.IDEGridControl.FixedFooterRows )
      {
        if( row is CellRow )
        {
          this.SubscribeToCellEvents( ( ( CellRow )row ).Cells[ 0 ], true );
        }
      }

      if( buildIDEGrid )
      {
        this.Build( true );
      }
    }
  }

#endregion

#region MakeValidName method

  /// <summary>
  /// Keeps ASCII letters and underscores anywhere and digits only after the first kept character,
  /// dropping everything else. For example, "1st Row#2" becomes "stRow2". Non-ASCII letters are
  /// dropped too, so a name made only of them yields an empty string.
  /// </summary>
  private string MakeValidName( string nameToValidate )
  {
    StringBuilder builder = new StringBuilder();

    foreach( char c in nameToValidate.ToCharArray() )
    {
      if( ( ( ( c >= 'A' ) && ( c <= 'Z' ) ) || ( ( c >= 'a' ) && ( c <= 'z' ) ) ) || ( c == '_' ) )
      {
        builder.Append( c );
      }
      else if( ( ( c >= '0' ) && ( c <= '9' ) ) && ( builder.Length > 0 ) )
      {
        builder.Append( c );
      }
    }

    return builder.ToString();
  }

#endregion

#region built Column event handlers

  /// <summary>
  /// Pushes a width change made in the preview onto the persisted column with the same FieldName.
  /// Setting it through the PropertyDescriptor rather than directly goes through the component
  /// model, which for sited components also raises change notifications.
  /// </summary>
  private void IDECol_WidthChanged( object sender, EventArgs e )
  {
    // The flag is set while the editor itself is changing the preview. Preview events raised then
    // are not written back.
    if( m_suppressComponentModification )
    {
      return;
    }

    Column ideColumn = sender as Column;

    if( ideColumn == null )
    {
      throw new Exception( "Internal error in the grid designer. (35)" );
    }

    Column persistedColumn = null;

    if( this.IsMasterGrid( ideColumn.ParentGrid ) )
    {
      persistedColumn = this.PersistedGridControl.Columns[ ideColumn.FieldName ];
    }
    else
    {
      // A column outside the master grid is expected to belong to a DetailGridEditor. Its
      // persisted template supplies the target column.
      DetailGridEditor ideDetailGrid = ideColumn.ParentGrid as DetailGridEditor;
      persistedColumn = ideDetailGrid.PersistedDetailGridTemplate.Columns[ ideColumn.FieldName ];
    }

    // Update the property on the serialized column
    if( persistedColumn != null )
    {
      PropertyDescriptor widthProperty = TypeDescriptor.GetProperties( persistedColumn )[ "Width" ];

      if( ( widthProperty != null ) && ( widthProperty.PropertyType == typeof( int ) ) )
      {
        widthProperty.SetValue( persistedColumn, ideColumn.Width );
      }
    }
  }

  /// <summary>
  /// Copies a detail grid's collapsed state from the preview to the persisted detail grid mapped to
  /// it in m_builtEditorDictionary. That entry exists only after AssociateBuiltElements has run.
  /// </summary>
  private void builtDetailGrid_CollapsedChanged( object sender, System.EventArgs e )
  {
    if( m_suppressComponentModification )
    {
      return;
    }

    DetailGrid builtDetailGrid = sender as DetailGrid;

    if( builtDetailGrid == null )
    {
      throw new Exception( "Internal error in the grid designer. (36)" );
    }

    DetailGrid designerDetailGrid = ( DetailGrid )this.m_builtEditorDictionary[ builtDetailGrid ];

    // Update the property on the serialized detail grid
    if( designerDetailGrid != null )
    {
      PropertyDescriptor collapsedProperty = TypeDescriptor.GetProperties( designerDetailGrid )[ "Collapsed" ];

      if( ( collapsedProperty != null ) && ( collapsedProperty.PropertyType == typeof( Boolean ) ) )
      {
        collapsedProperty.SetValue( designerDetailGrid, builtDetailGrid.Collapsed );
      }
    }
  }

  /// <summary>
  /// Same write-back as for detail grids, for a group's collapsed state.
  /// </summary>
  private void builtGroup_CollapsedChanged( object sender, System.EventArgs e )
  {
    if( m_suppressComponentModification )
    {
      return;
    }

    Group builtGroup = sender as Group;

    if( builtGroup == null )
    {
      throw new Exception( "Internal error in the grid designer. (36)" );
    }

    Group designerGroup = ( Group )this.m_builtEditorDictionary[ builtGroup ];

    // Update the property on the serialized group
    if( designerGroup != null )
    {
      PropertyDescriptor collapsedProperty = TypeDescriptor.GetProperties( designerGroup )[ "Collapsed" ];

      if( ( collapsedProperty != null ) && ( collapsedProperty.PropertyType == typeof( Boolean ) ) )
      {
        collapsedProperty.SetValue( designerGroup, builtGroup.Collapsed );
      }
    }
  }

  /// <summary>
  /// Unlike the width handler, this matches the persisted column by position (ideColumn.Index), not
  /// by FieldName. It relies on the preview and persisted columns being in the same order.
  /// </summary>
  private void IDECol_SortDirectionChanged( object sender, EventArgs e )
  {
    if( m_suppressComponentModification )
    {
      return;
    }

    Column ideColumn = sender as Column;

    if( ideColumn == null )
    {
      throw new Exception( "Internal error in the grid designer. (37)" );
    }

    DetailGrid persistedDetailGrid = null;

    if( this.IsMasterGrid( ideColumn.ParentGrid ) )
    {
      persistedDetailGrid = this.PersistedGridControl.RowSelectorPane.ParentGrid;
    }
    else
    {
      DetailGridEditor ideDetailGrid = ( DetailGridEditor )ideColumn.ParentGrid;
      persistedDetailGrid = ideDetailGrid.PersistedDetailGridTemplate;
    }

    if( persistedDetailGrid != null )
    {
      Column persistedColumn = persistedDetailGrid.Columns[ ideColumn.Index ];

      // Update the property on the serialized column
      if( persistedColumn != null )
      {
        PropertyDescriptor sortProperty = TypeDescriptor.GetProperties( persistedColumn )[ "SortDirection" ];

        if( ( sortProperty != null ) && ( sortProperty.PropertyType == typeof( SortDirection ) ) )
        {
          sortProperty.SetValue( persistedColumn, ideColumn.SortDirection );
        }
      }
    }
  }

  /// <summary>
  /// Writes the Fixed flag back, matching the persisted column by position just as the sort handler
  /// does.
  /// </summary>
  private void IDECol_FixedChanged( object sender, EventArgs e )
  {
    if( m_suppressComponentModification )
    {
      return;
    }

    Column ideColumn = sender as Column;

    if( ideColumn == null )
    {
      throw new Exception( "Internal error in the grid designer. (37)" );
    }

    DetailGrid persistedDetailGrid = null;

    if( this.IsMasterGrid( ideColumn.ParentGrid ) )
    {
      persistedDetailGrid = this.PersistedGridControl.RowSelectorPane.ParentGrid;
    }
    else
    {
      DetailGridEditor ideDetailGrid = ( DetailGridEditor )ideColumn.ParentGrid;
      persistedDetailGrid = ideDetailGrid.PersistedDetailGridTemplate;
    }

    if( persistedDetailGrid != null )
    {
      Column persistedColumn;

      persistedColumn = persistedDetailGrid.Columns[ ideColumn.Index ];

      // Update the property on the serialized column
      if( persistedColumn != null )
      {
        PropertyDescriptor fixedProperty = TypeDescriptor.GetProperties( persistedColumn )[ "Fixed" ];

        if( ( fixedProperty != null ) && ( fixedProperty.PropertyType == typeof( bool ) ) )
        {
          fixedProperty.SetValue( persistedColumn, ideColumn.Fixed );
        }
      }
    }
  }

  /// <summary>
  /// Writes the visible position back, matching the persisted column by FieldName.
  /// </summary>
  private void IDECol_VisibleIndexChanged( object sender, EventArgs e )
  {
    if( m_suppressComponentModification )
    {
      return;
    }

    Column ideColumn = sender as Column;

    if( ideColumn == null )
    {
      throw new Exception( "Internal error in the grid designer. (38)" );
    }

    Column persistedColumn;

    if( this.IsMasterGrid( ideColumn.ParentGrid ) )
    {
      persistedColumn = this.PersistedGridControl.Columns[ ideColumn.FieldName ];
    }
    else
    {
      DetailGridEditor ideDetailGrid = ( DetailGridEditor )ideColumn.ParentGrid;
      DetailGrid persistedDetailGrid = ideDetailGrid.PersistedDetailGridTemplate;

      persistedColumn = persistedDetailGrid.Columns[ ideColumn.FieldName ];
    }

    // Update the property on the serialized column
    if( persistedColumn != null )
    {
      PropertyDescriptor visibleIndexProperty = TypeDescriptor.GetProperties( persistedColumn )[ "VisibleIndex" ];

      if( ( visibleIndexProperty != null ) && ( visibleIndexProperty.PropertyType == typeof( int ) ) )
      {
        visibleIndexProperty.SetValue( persistedColumn, ideColumn.VisibleIndex );
      }
    }
  }

#endregion

#region GetBuiltEditorOf method

  /// <summary>
  /// Reverse lookup in m_builtEditorDictionary: it scans the keys for the built element mapped to a
  /// persisted component, in time proportional to the map's size. It returns null when nothing
  /// matches or when the matching key is not a GridElement.
  /// </summary>
  private IComponent GetBuiltEditorOf( IComponent persistedElement )
  {
    if( persistedElement == null )
    {
      return null;
    }

    GridElement element = null;

    // A row selector is never mapped itself. Its persisted row is looked up instead, and the built
    // row's own RowSelector is returned.
    if( persistedElement is RowSelector )
    {
      Row persistedRow = ( ( RowSelector )persistedElement ).Row;

      // The ContainsValue check skips the key scan when the element was never mapped.
      if( this.m_builtEditorDictionary.ContainsValue( persistedRow ) )
      {
        foreach( object key in this.m_builtEditorDictionary.Keys )
        {
          if( persistedRow == this.m_builtEditorDictionary[ key ] )
          {
            element = ( ( Row )key ).RowSelector;
            break;
          }
        }
      }
    }
    else
    {
      if( this.m_builtEditorDictionary.ContainsValue( persistedElement ) )
      {

        foreach( object key in this.m_builtEditorDictionary.Keys )
        {
          if( persistedElement == this.m_builtEditorDictionary[ key ] )
          {
            element = key as GridElement;
            break;
          }
        }
      }
    }

    return element;
  }
  #endregion
}
} // Xceed.Grid.Design
