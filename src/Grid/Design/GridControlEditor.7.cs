/*
 * Builds and maintains the design-time editing copy of a grid (the IDE grid) from the grid the
 * designer persists. An Idle-time loader copies the persisted grid's rows, groups, data row
 * template, columns, sort order and detail grids into the IDE grid, then reads a registry option
 * and rebuilds. Columns are added inside a designer transaction, and cells are destroyed through
 * the designer host. Ownership tests decide whether an arbitrary component belongs to the
 * persisted grid or to one of its detail grids. The remaining helpers keep the IDE grid's size in
 * step and attach or detach the editor's mouse and layout handlers on cells, columns, rows and
 * grids.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.UI;
using Microsoft.Win32;

namespace Xceed.Grid.Design
{
  internal partial class GridControlEditor : ThemedControl
  {
    /// <summary>
    /// Runs once, on the first Idle after it was queued. While it copies, m_preventBuild and
    /// m_suppressComponentModification are raised, and the IDE grid stays inside BeginInit/EndInit.
    /// The finally block undoes all three even if the copy throws, and it sets m_loadCompleted. The
    /// registry read, Build and assistant reload after the finally run only when the copy
    /// succeeded.
    /// </summary>
    private void m_delayedLoadIDEGrid_Idle( object sender, EventArgs e )
    {
      // Detaches itself from Application.Idle and clears the field, so later idle cycles don't
      // repeat the load.
      if( m_delayedLoadIDEGridHandler != null )
      {
        Application.Idle -= m_delayedLoadIDEGridHandler;
        m_delayedLoadIDEGridHandler = null;
      }

      // With no persisted grid there is nothing to copy; the Idle handler is already removed, so
      // the load is simply abandoned.
      if( this.PersistedGridControl == null )
        return;

      Cursor.Current = Cursors.WaitCursor;
      // A counter rather than a flag, so nested build suppressions stack and only the matching
      // decrement in the finally block releases this one.
      m_preventBuild++;
      m_suppressComponentModification = true;

      this.IDEGridControl.BeginInit();

      try
      {
        // Initialize the IDEGridControl to the PersistedGridControl.

        // Remove any sub-grids:
        this.IDEGridControl.Clear();
        // Clearing the detail templates and the template/editor map together keeps the map from
        // pointing at editors that no longer exist in the IDE grid.
        this.IDEGridControl.DetailGridTemplates.Clear();
        m_templateEditorDictionary.Clear();

        // Clear items and copy some values
        this.AddToTemplateEditorDictionary( this.IDEGridControl.RowSelectorPane, this.PersistedGridControl.RowSelectorPane );

        // The new template has the same runtime type as the persisted template and is built with a
        // DesignRowSelector passed to that type's constructor. The type must therefore expose a
        // constructor that accepts one.
        this.IDEGridControl.DataRowTemplate = ( DataRow )Activator.CreateInstance( this.PersistedGridControl.DataRowTemplate.GetType(), new DesignRowSelector() );
        // Resetting Visible on the pane here comes before the persisted pane's properties are
        // copied onto it a few lines below.
        this.IDEGridControl.RowSelectorPane.ResetVisible();

        // CopyComponentProperties takes the source first and the destination second, here and in
        // each later call.
        this.CopyComponentProperties( this.PersistedGridControl.SideMargin, this.IDEGridControl.SideMargin );

        this.CopyComponentProperties( this.PersistedGridControl.RowSelectorPane, this.IDEGridControl.RowSelectorPane );
        // Each handler is removed before it is added. Removing a handler that isn't attached does
        // nothing, so repeated loads leave exactly one subscription of each.
        this.IDEGridControl.DoubleClick -= new EventHandler( GridElement_DoubleClick );
        this.IDEGridControl.RowSelectorPane.WidthChanged -= new EventHandler( RowSelectorPane_WidthChanged );
        this.IDEGridControl.RowSelectorPane.MouseEnter -= new EventHandler( GridElement_MouseEnter );
        this.IDEGridControl.RowSelectorPane.MouseLeave -= new EventHandler( GridElement_MouseLeave );
        this.IDEGridControl.DoubleClick += new EventHandler( GridElement_DoubleClick );
        this.IDEGridControl.RowSelectorPane.WidthChanged += new EventHandler( RowSelectorPane_WidthChanged );
        this.IDEGridControl.RowSelectorPane.MouseEnter += new EventHandler( GridElement_MouseEnter );
        this.IDEGridControl.RowSelectorPane.MouseLeave += new EventHandler( GridElement_MouseLeave );

        // Title is assigned directly as well as through the general property copy on the next
        // line.
        this.IDEGridControl.Title = this.PersistedGridControl.Title;
        this.CopyComponentProperties( this.PersistedGridControl, this.IDEGridControl );

        // Copy Fixed header rows
        this.LoadRows( this.PersistedGridControl.FixedHeaderRows, this.IDEGridControl.FixedHeaderRows );

        // Copy Header Rows
        this.LoadRows( this.PersistedGridControl.HeaderRows, this.IDEGridControl.HeaderRows );

        // Copy Group Templates.
        GroupEditor groupEditor = null;
        // AddGroupEditor receives the editor it returned for the previous group, starting from
        // null, so groups are chained in the persisted order. A null return skips copying that
        // group's rows.
        foreach( Group group in this.PersistedGridControl.GroupTemplates )
        {
          groupEditor = this.AddGroupEditor( groupEditor, group );

          if( groupEditor != null )
          {
            // The cast to GroupBase reaches the HeaderRows and FooterRows of the returned editor.
            this.LoadRows( group.HeaderRows, ( (GroupBase)groupEditor ).HeaderRows );
            this.LoadRows( group.FooterRows, ( (GroupBase)groupEditor ).FooterRows );
          }
        }

        // Copy the data row template.
        this.CopyComponentProperties( this.PersistedGridControl.DataRowTemplate, this.IDEGridControl.DataRowTemplate );
        // The row selector's properties are copied separately, because copying the template's
        // properties doesn't reach them here.
        this.CopyComponentProperties( this.PersistedGridControl.DataRowTemplate.RowSelector, this.IDEGridControl.DataRowTemplate.RowSelector );
        // The design copy of the data row template can't become current or selected, so clicks on
        // it act only through the editor's own handlers.
        this.IDEGridControl.DataRowTemplate.CanBeCurrent = false;
        this.IDEGridControl.DataRowTemplate.CanBeSelected = false;
        this.SubscribeToRowEvents( this.IDEGridControl.DataRowTemplate, true );

        foreach( VisualGridElementStyle persistedDrTemplateStyle in this.PersistedGridControl.DataRowTemplateStyles )
        {
          // Every persisted data row style gets an editor, with -1 passed as the index, as
          // LoadRows does for rows.
          this.AddDataRowStyleEditor( -1, persistedDrTemplateStyle );
        }

        // Copy Footer Rows
        this.LoadRows( this.PersistedGridControl.FooterRows, this.IDEGridControl.FooterRows );

        // Copy Fixed footer rows
        this.LoadRows( this.PersistedGridControl.FixedFooterRows, this.IDEGridControl.FixedFooterRows );

        // Create columns
        this.UpdateColumnComponents( false );

        // Create data row template cells
        this.UpdateDataRowComponent( false );

        // Create sorted columns
        this.IDEGridControl.SortedColumns.Clear();
        // Sort order is matched by FieldName. A persisted sorted column with no IDE column of that
        // name is skipped, and the bool passed to Add is true only for SortDirection.Ascending.
        foreach( Column persistedSortedColumn in this.PersistedGridControl.SortedColumns )
        {
          if( this.IDEGridControl.Columns[ persistedSortedColumn.FieldName ] != null )
            this.IDEGridControl.SortedColumns.Add( this.IDEGridControl.Columns[ persistedSortedColumn.FieldName ], ( persistedSortedColumn.SortDirection == SortDirection.Ascending ) );
        }

        // The detail grids are loaded after the master's columns and sort order are in place, and
        // UpdateDetailGrids then refreshes them in the IDE grid.
        this.LoadIDEDetailGrids();
        this.IDEGridControl.UpdateDetailGrids();
      }
      catch( Exception )
      {
        throw;
      }
      finally
      {
        // The temporary loading painter is removed before EndInit, so the repaint that EndInit can
        // trigger uses the normal painting.
        this.IDEGridControl.Paint -= new PaintEventHandler( this.IDEGridControlLoading_Paint );
        this.IDEGridControl.EndInit();

        // Runs after EndInit, once every copied row and cell exists, so only cell components left
        // without a use are removed.
        this.CleanupUnusedCellComponents();
        m_preventBuild--;
        m_suppressComponentModification = false;
        m_loadCompleted = true;

        Cursor.Current = Cursors.Default;
      }

      // Load if the Empty sections are visible
      using( RegistryKey designerkey = Registry.CurrentUser.OpenSubKey( GridControlDesigner.RegistryDesignerPath ) )
      {
        // The value is stored as a string. A missing key or value leaves EmptySectionsVisible
        // unchanged. A non-string value makes the cast throw, and a string that bool.Parse rejects
        // (it accepts only "True" or "False", ignoring case) throws too; both are swallowed below.
        try
        {
          if( designerkey != null )
          {
            object visible = designerkey.GetValue( ShowEmptySectionsRegValueName );
            if( visible != null )
              this.EmptySectionsVisible = bool.Parse( ( string )visible );
          }
        }
        catch
        {
          // Just ignore any possible errors. The options will have their native default values.
        }
      }

      // Make sure that the code is all up to date.
      this.Build( false );

      // The assistant reloads last, after Build, when the IDE grid and generated code are both
      // current.
      m_gridAssistant.Reload();
    }

    /// <summary>
    /// Copies the rows in source order, passing -1 as the index to AddRowEditor for each; an empty
    /// source adds nothing.
    /// </summary>
    private void LoadRows( RowList source, RowList destination )
    {
      foreach( Row sourceRow in source )
      {
        this.AddRowEditor( -1, destination, sourceRow );
      }
    }

    /// <summary>
    /// Destroys, through the designer host, every cell that sits at persistedColumn.Index across
    /// the grid's row lists, group templates and data row template. It relies on that Index still
    /// being the cell position in each row.
    /// </summary>
    private void DestroyColumnCells( Column persistedColumn )
    {
      DetailGrid persistedGrid;

      // For the master grid, the grid is taken from the persisted RowSelectorPane.ParentGrid, the
      // same object used for the master in InsertColumn.
      if( this.IsMasterGrid( persistedColumn.ParentGrid ) )
        persistedGrid = this.PersistedGridControl.RowSelectorPane.ParentGrid;
      else
        persistedGrid = persistedColumn.ParentGrid;

      // Fixed header and footer rows belong to the whole GridControl, so they are visited only for
      // the master grid.
      if( this.IsMasterGrid( persistedGrid ) )
      {
        this.DestroyRowListColumnCells( persistedColumn, this.PersistedGridControl.FixedHeaderRows );
        this.DestroyRowListColumnCells( persistedColumn, this.PersistedGridControl.FixedFooterRows );
      }

      this.DestroyRowListColumnCells( persistedColumn, persistedGrid.HeaderRows );

      // Destroy the cells in the group templates.
      foreach( Group group in persistedGrid.GroupTemplates )
      {
        this.DestroyRowListColumnCells( persistedColumn, group.HeaderRows );
        this.DestroyRowListColumnCells( persistedColumn, group.FooterRows );
      }

      this.DestroyRowListColumnCells( persistedColumn, persistedGrid.FooterRows );

      // Destroy the cells in the data row template.
      this.DestroyComponent( ( (CellRow)persistedGrid.DataRowTemplate ).Cells[ persistedColumn.Index ] );
    }

    /// <summary>
    /// Rows that aren't CellRow carry no cells and are skipped; for the rest, the cell at the
    /// column's index is destroyed.
    /// </summary>
    private void DestroyRowListColumnCells( Column persistedColumn, RowList rowList )
    {
      for( int i = rowList.Count - 1; i >= 0; i-- )
      {
        CellRow row = rowList[ i ] as CellRow;

        if( row != null )
        {
          this.DestroyComponent( row.Cells[ persistedColumn.Index ] );
        }
      }
    }

    /// <summary>
    /// Walks from the end, so that if destroying a row removes it from rowList, the indexes still
    /// to visit stay valid.
    /// </summary>
    private void DestroyRowComponents( RowList rowList )
    {
      for( int i = rowList.Count - 1; i >= 0; i-- )
      {
        this.DestroyComponent( rowList[ i ] );
      }
    }

    /// <summary>
    /// Null is ignored. Anything else is destroyed through the designer host, which removes it from
    /// the design container.
    /// </summary>
    private void DestroyComponent( IComponent component )
    {
      if( component != null )
        this.DesignerHost.DestroyComponent( component );
    }

    /// <summary>
    /// Both this handler and the group margin handler below only call ResizeInGridControl, so a
    /// control resize and a margin change recompute the same layout.
    /// </summary>
    private void GridControl_Resize( object sender, EventArgs e )
    {
      this.ResizeInGridControl();
    }

    private void GroupMargin_WidthChanged( object sender, EventArgs e )
    {
      this.ResizeInGridControl();
    }


    /// <summary>
    /// Adds a new string column, named by the designer, to the given persisted grid, or to the
    /// master grid when none is given or it is the master. nextPersistedColumn is passed to
    /// InsertColumnCore. Layout and init are suspended for the whole operation and resumed in the
    /// finally block, which also rebuilds the code.
    /// </summary>
    public void InsertColumn( DetailGrid persistedParentDetailGrid, Column nextPersistedColumn )
    {
      // Errors 41 to 43 mean the editor isn't attached to a designer host and a persisted grid.
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (41)" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (42)" );

      this.IDEGridControl.SuspendLayout();
      this.IDEGridControl.BeginInit();

      Column addedColumn = null;

      try
      {
        // First create a new Column instance. We need it's name to
        // start the transaction.

        INameCreationService nameService = ( INameCreationService )this.DesignerHost.GetService( typeof( INameCreationService ) );

        if( nameService == null )
          throw new Exception( "Internal error in the grid designer. (43)" );

        // The name comes first because it labels the transaction and seeds the column's FieldName.
        string newColumnName = nameService.CreateName( this.DesignerHost.Container, typeof( Column ) );

        // If anything throws before Commit, disposing the uncommitted DesignerTransaction cancels
        // it, and the designer rolls back its changes.
        using( DesignerTransaction transaction = this.DesignerHost.CreateTransaction( "Add " + newColumnName ) )
        {
          //Create a unique FieldName
          string persistedColumnFieldName = this.CreateColumnName( newColumnName );
          //Create the new column
          addedColumn = new Column( persistedColumnFieldName, typeof( String ) );

          try
          {
            // Raised only while the container adds the column; the finally lowers it again even if
            // Add throws.
            m_addingFromVerb++;
            this.DesignerHost.Container.Add( addedColumn, newColumnName );
          }
          finally
          {
            m_addingFromVerb--;
          }

          // Create the Column and its cells.
          DetailGrid ideParentGrid = null;

          // A nested detail grid is mapped to its IDE counterpart through the template editor map.
          // Null or the master grid falls back to the master on both sides, so the persisted and
          // IDE parents always match.
          if( persistedParentDetailGrid != null && !this.IsMasterGrid( persistedParentDetailGrid ) )
          {
            ideParentGrid = ( DetailGrid )this.GetTemplateEditorOf( persistedParentDetailGrid );
          }
          else
          {
            persistedParentDetailGrid = this.PersistedGridControl.RowSelectorPane.ParentGrid;
            ideParentGrid = this.IDEGridControl.RowSelectorPane.ParentGrid;
          }

          this.InsertColumnCore( persistedParentDetailGrid, ideParentGrid, addedColumn, nextPersistedColumn );

          // Commit the transaction
          transaction.Commit();
        }
      }
      finally
      {
        // Runs even on failure, so the IDE grid never stays in a suspended or initializing state.
        this.IDEGridControl.UpdateDetailGrids();
        this.IDEGridControl.EndInit();
        this.IDEGridControl.ResumeLayout();

        this.Build( false );

        // Select the column only after the transaction is completed
        // because the transaction may bring a deactivation of the
        // component (and its selection from the designer).
        if( addedColumn != null )
          this.SelectComponent( addedColumn, true );
      }
    }

    /// <summary>
    /// Searches the top-level detail templates one by one and stops at the first that claims comp.
    /// The master grid itself is covered by IsChildComponent.
    /// </summary>
    public bool IsChildDetailComponent( object comp )
    {
      bool isChild = false;

      for( int i = 0; ( i < this.PersistedGridControl.DetailGridTemplates.Count ) && ( isChild == false ); i++ )
      {
        isChild = this.IsChildDetailComponent( comp, this.PersistedGridControl.DetailGridTemplates[ i ] );
      }
      return isChild;
    }

    /// <summary>
    /// Because comp is typed as object, every == test here is a reference comparison. Checks run
    /// from the grid's own parts through its rows, groups, template and styles, then recurse depth
    /// first into nested detail templates. A null grid throws error 46.
    /// </summary>
    private bool IsChildDetailComponent( object comp, DetailGrid persistedDetailGrid )
    {
      if( persistedDetailGrid == null )
        throw new Exception( "Internal error in the grid designer. (46)" );

      if( comp == null )
        return false;

      if( comp == persistedDetailGrid.SideMargin )
        return true;

      if( comp == persistedDetailGrid.TopMargin )
        return true;

      if( comp == persistedDetailGrid.BottomMargin )
        return true;

      if( comp == persistedDetailGrid )
        return true;

      if( comp == persistedDetailGrid.Columns )
        return true;

      if( comp == persistedDetailGrid.GroupTemplates )
        return true;

      if( comp == persistedDetailGrid.SortedColumns )
        return true;

      foreach( Column persistedColumn in persistedDetailGrid.Columns )
      {
        if( comp == persistedColumn )
          return true;
      }

      // For a master grid the GridControl's fixed header rows count too. When that test fails, the
      // header rows are tested again on the next branch.
      if( this.IsMasterGrid( persistedDetailGrid ) && ( IsChildOfRowList( comp, persistedDetailGrid.GridControl.FixedHeaderRows ) ||
                                                        IsChildOfRowList( comp, persistedDetailGrid.HeaderRows ) ) )
      {
        return true;
      }
      else
      {
        if( this.IsChildOfRowList( comp, persistedDetailGrid.HeaderRows ) )
          return true;
      }

      foreach( Group group in persistedDetailGrid.GroupTemplates )
      {
        if( comp == group )
          return true;

        if( comp == group.SideMargin )
          return true;

        if( IsChildOfRowList( comp, group.HeaderRows ) || IsChildOfRowList( comp, group.FooterRows ) )
          return true;
      }

      // A match on the template itself, its cell collection or its row selector is enough, before
      // the individual cells are scanned.
      if( comp == persistedDetailGrid.DataRowTemplate ||
          comp == persistedDetailGrid.DataRowTemplate.Cells ||
          comp == persistedDetailGrid.DataRowTemplate.RowSelector )
        return true;

      if( comp == persistedDetailGrid.DataRowTemplateStyles )
        return true;

      foreach( VisualGridElementStyle visualGEStyle in persistedDetailGrid.DataRowTemplateStyles )
      {
        if( comp == visualGEStyle )
          return true;
      }

      foreach( Cell cell in persistedDetailGrid.DataRowTemplate.Cells )
      {
        if( comp == cell )
          return true;
      }

      if( this.IsChildOfRowList( comp, persistedDetailGrid.FooterRows ) ||
          ( this.IsMasterGrid( persistedDetailGrid ) && this.IsChildOfRowList( comp, persistedDetailGrid.GridControl.FixedFooterRows ) ) )
      {
        return true;
      }

      bool isChild = false;
      // Depth-first recursion, stopping at the first nested detail template that claims comp.
      for( int i = 0; ( i < persistedDetailGrid.DetailGridTemplates.Count ) && ( isChild == false ); i++ )
      {
        isChild = IsChildDetailComponent( comp, persistedDetailGrid.DetailGridTemplates[ i ] );
      }
      return isChild;
    }

    /// <summary>
    /// Only a DetailGrid with no parent is the master. A Group, or any other GroupBase, gives
    /// false.
    /// </summary>
    public bool IsMasterGrid( GroupBase group )
    {
      return ( group is DetailGrid && ( ( DetailGrid )group ).ParentGrid == null );
    }

    /// <summary>
    /// A null argument throws when ParentGrid is read.
    /// </summary>
    public bool IsMasterGrid( DetailGrid detailGrid )
    {
      return ( detailGrid.ParentGrid == null );
    }

    /// <summary>
    /// The same ownership test as the detail version, for the master GridControl: it checks the
    /// control, the side margin, the RowSelectorPane and its parent grid, columns, all row lists,
    /// groups, data row template and styles, but doesn't descend into detail grids. With no
    /// persisted grid it throws error 46; a null comp gives false.
    /// </summary>
    public bool IsChildComponent( object comp )
    {
      GridControl persistedGridControl = this.PersistedGridControl;

      if( persistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (46)" );

      if( comp == null )
        return false;


      if( comp == persistedGridControl )
        return true;

      if( comp == persistedGridControl.SideMargin )
        return true;

      if( comp == persistedGridControl.RowSelectorPane.ParentGrid )
        return true;

      if( comp == persistedGridControl.Columns )
        return true;

      if( comp == persistedGridControl.GroupTemplates )
        return true;

      if( comp == persistedGridControl.SortedColumns )
        return true;

      if( comp == persistedGridControl.RowSelectorPane )
        return true;

      foreach( Column persistedColumn in persistedGridControl.Columns )
      {
        if( comp == persistedColumn )
          return true;
      }

      if( this.IsChildOfRowList( comp, persistedGridControl.FixedHeaderRows ) ||
          this.IsChildOfRowList( comp, persistedGridControl.HeaderRows ) )
      {
        return true;
      }

      foreach( Group group in persistedGridControl.GroupTemplates )
      {
        if( comp == group )
          return true;

        if( comp == group.SideMargin )
          return true;

        if( this.IsChildOfRowList( comp, group.HeaderRows ) || this.IsChildOfRowList( comp, group.FooterRows ) )
          return true;
      }

      if( comp == persistedGridControl.DataRowTemplate ||
          comp == persistedGridControl.DataRowTemplate.Cells ||
          comp == persistedGridControl.DataRowTemplate.RowSelector )
        return true;

      if( comp == persistedGridControl.DataRowTemplateStyles )
        return true;

      foreach( VisualGridElementStyle visualGEStyle in persistedGridControl.DataRowTemplateStyles )
      {
        if( comp == visualGEStyle )
          return true;
      }

      foreach( Cell cell in persistedGridControl.DataRowTemplate.Cells )
      {
        if( comp == cell )
          return true;
      }

      if( this.IsChildOfRowList( comp, persistedGridControl.FooterRows ) ||
          this.IsChildOfRowList( comp, persistedGridControl.FixedFooterRows ) )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// A component belongs to a row list if it is the list itself, one of its rows, a row's
    /// selector, or, for a CellRow, its cell collection or one of its cells.
    /// </summary>
    private bool IsChildOfRowList( object comp, RowList rowList )
    {
      if( comp == rowList )
        return true;

      foreach( Row rowEditor in rowList )
      {
        if( rowEditor == comp )
          return true;

        if( rowEditor.RowSelector == comp )
          return true;

        if( rowEditor is CellRow )
        {
          if( ( ( CellRow )rowEditor ).Cells == comp )
            return true;

          foreach( Cell cell in ( ( CellRow )rowEditor ).Cells )
          {
            if( cell == comp )
              return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Matches the editor's size to the persisted control. When the persisted grid has no columns,
    /// the first IDE column fills the space left.
    /// </summary>
    private void ResizeInGridControl()
    {
      this.Width = this.PersistedGridControl.Width;
      this.Height = this.PersistedGridControl.Height;

      // Example: a display width of 500, two visible group margins of 20 each and a visible row
      // selector of 30 give 500 - 40 - 30 = 430. The first detail template's margin is subtracted
      // only if that template is visible.
      if( this.PersistedGridControl.Columns.Count == 0 )
      {
        // Try to maximize the size of the visible column.
        int newWidth = this.IDEGridControl.DisplayRectangle.Width;

        foreach( Group group in this.IDEGridControl.GroupTemplates )
        {
          if( group.SideMargin.Visible )
            newWidth -= group.SideMargin.Width;
        }

        if( ( this.IDEGridControl.DetailGridTemplates.Count > 0 ) && ( this.IDEGridControl.DetailGridTemplates[ 0 ].Visible ) )
          newWidth -= this.IDEGridControl.DetailGridTemplates[ 0 ].SideMargin.Width;

        if( this.IDEGridControl.RowSelectorPane.Visible )
          newWidth -= this.IDEGridControl.RowSelectorPane.Width;

        // A negative result, or no IDE column to size, leaves the widths alone.
        if( ( newWidth >= 0 ) && ( this.IDEGridControl.Columns.Count > 0 ) )
        {
          var firstCol = this.IDEGridControl.Columns[ 0 ];

          // Setting the minimum, maximum and width to the same value locks the column at that
          // width.
          firstCol.MinWidth = newWidth;
          firstCol.MaxWidth = newWidth;
          firstCol.Width = newWidth;
        }
      }

      // Runs in both cases, so the assistant follows every resize.
      m_gridAssistant.UpdateSize();
    }

    /// <summary>
    /// Subscribing first unsubscribes, so calling with true more than once still leaves one handler
    /// per event. A null cell throws ArgumentNullException.
    /// </summary>
    private void SubscribeToCellEvents( Cell cell, bool subscribe )
    {
      if( cell == null )
        throw new System.ArgumentNullException( "cell" );

      if( subscribe )
      {
        this.SubscribeToCellEvents( cell, false );

        cell.MouseDown += new System.Windows.Forms.MouseEventHandler( GridElement_MouseDown );
        cell.MouseUp += new System.Windows.Forms.MouseEventHandler( GridElement_MouseUp );
        cell.MouseMove += new System.Windows.Forms.MouseEventHandler( GridElement_MouseMove );
        cell.MouseEnter += new System.EventHandler( GridElement_MouseEnter );
        cell.MouseLeave += new System.EventHandler( GridElement_MouseLeave );
        cell.DoubleClick += new System.EventHandler( GridElement_DoubleClick );
      }
      else
      {
        cell.MouseDown -= new System.Windows.Forms.MouseEventHandler( GridElement_MouseDown );
        cell.MouseUp -= new System.Windows.Forms.MouseEventHandler( GridElement_MouseUp );
        cell.MouseMove -= new System.Windows.Forms.MouseEventHandler( GridElement_MouseMove );
        cell.MouseEnter -= new System.EventHandler( GridElement_MouseEnter );
        cell.MouseLeave -= new System.EventHandler( GridElement_MouseLeave );
        cell.DoubleClick -= new System.EventHandler( GridElement_DoubleClick );
      }
    }

    /// <summary>
    /// There is no unsubscribe before subscribing here, so two calls with true attach each handler
    /// twice; calls must pair true with false.
    /// </summary>
    private void SubscribeToColumnEvents( Column column, bool subscribe )
    {
      if( column == null )
        throw new System.ArgumentNullException( "column" );

      if( subscribe )
      {
        column.WidthChanged += new System.EventHandler( IDECol_WidthChanged );
        column.VisibleIndexChanged += new System.EventHandler( IDECol_VisibleIndexChanged );
        column.SortDirectionChanged += new System.EventHandler( IDECol_SortDirectionChanged );
        column.FixedChanged += new System.EventHandler( IDECol_FixedChanged );
      }
      else
      {
        column.WidthChanged -= new System.EventHandler( IDECol_WidthChanged );
        column.VisibleIndexChanged -= new System.EventHandler( IDECol_VisibleIndexChanged );
        column.SortDirectionChanged -= new System.EventHandler( IDECol_SortDirectionChanged );
        column.FixedChanged -= new System.EventHandler( IDECol_FixedChanged );
      }
    }

    /// <summary>
    /// Handlers go on the row selector pane, the side margin, the current data row template and the
    /// grid. The template handler stays on the template that was current at the call, so a replaced
    /// template needs its own subscription.
    /// </summary>
    private void SubscribeToGridEvents( GridControl grid, bool subscribe )
    {
      if( grid == null )
        throw new System.ArgumentNullException( "grid" );

      if( subscribe )
      {
        grid.RowSelectorPane.MouseDown += new System.Windows.Forms.MouseEventHandler( this.IDEGridControl_MouseDown );
        grid.SideMargin.MouseDown += new System.Windows.Forms.MouseEventHandler( this.IDEGridControl_MouseDown );
        grid.SideMargin.MouseUp += new System.Windows.Forms.MouseEventHandler( this.IDEGridControl_MouseUp );
        grid.DataRowTemplate.HeightChanged += new EventHandler( this.rowEditor_HeightChanged );
        grid.MouseDown += new System.Windows.Forms.MouseEventHandler( this.IDEGridControl_MouseDown );
        grid.MouseEnter += new System.EventHandler( this.IDEGridControl_MouseEnter );
        grid.MouseLeave += new System.EventHandler( this.IDEGridControl_MouseLeave );
        grid.Paint += new System.Windows.Forms.PaintEventHandler( this.IDEGridControl_Paint );
        grid.SortedColumnsChanged += new System.EventHandler( this.IDEGridControl_SortedColumnsChanged );
        grid.GroupingUpdated += new System.EventHandler( this.IDEGridControl_GroupingUpdated );
      }
      else
      {
        grid.RowSelectorPane.MouseDown -= new System.Windows.Forms.MouseEventHandler( this.IDEGridControl_MouseDown );
        grid.SideMargin.MouseDown -= new System.Windows.Forms.MouseEventHandler( this.IDEGridControl_MouseDown );
        grid.SideMargin.MouseUp -= new System.Windows.Forms.MouseEventHandler( this.IDEGridControl_MouseUp );
        grid.DataRowTemplate.HeightChanged -= new EventHandler( this.rowEditor_HeightChanged );
        grid.MouseDown -= new System.Windows.Forms.MouseEventHandler( this.IDEGridControl_MouseDown );
        grid.MouseEnter -= new System.EventHandler( this.IDEGridControl_MouseEnter );
        grid.MouseLeave -= new System.EventHandler( this.IDEGridControl_MouseLeave );
        grid.Paint -= new System.Windows.Forms.PaintEventHandler( this.IDEGridControl_Paint );
        grid.SortedColumnsChanged -= new System.EventHandler( this.IDEGridControl_SortedColumnsChanged );
        grid.GroupingUpdated -= new System.EventHandler( this.IDEGridControl_GroupingUpdated );
      }
    }

    /// <summary>
    /// Also hooks the row selector's double-click. As with columns, repeated calls with true attach
    /// each handler again, and a null row throws ArgumentNullException.
    /// </summary>
    private void SubscribeToRowEvents( Row row, bool subscribe )
    {
      if( row == null )
        throw new System.ArgumentNullException( "row" );

      if( subscribe )
      {
        row.HeightChanged += new EventHandler( this.rowEditor_HeightChanged );
        row.MouseDown += new System.Windows.Forms.MouseEventHandler( this.GridElement_MouseDown );
        row.MouseUp += new System.Windows.Forms.MouseEventHandler( this.GridElement_MouseUp );
        row.MouseMove += new System.Windows.Forms.MouseEventHandler( this.GridElement_MouseMove );
        row.MouseEnter += new System.EventHandler( this.GridElement_MouseEnter );
        row.MouseLeave += new System.EventHandler( this.GridElement_MouseLeave );
        row.DoubleClick += new System.EventHandler( this.GridElement_DoubleClick );
        row.RowSelector.DoubleClick += new System.EventHandler( GridElement_DoubleClick );
      }
      else
      {
        row.HeightChanged -= new EventHandler( this.rowEditor_HeightChanged );
        row.MouseDown -= new System.Windows.Forms.MouseEventHandler( this.GridElement_MouseDown );
        row.MouseUp -= new System.Windows.Forms.MouseEventHandler( this.GridElement_MouseUp );
        row.MouseMove -= new System.Windows.Forms.MouseEventHandler( this.GridElement_MouseMove );
        row.MouseEnter -= new System.EventHandler( this.GridElement_MouseEnter );
        row.MouseLeave -= new System.EventHandler( this.GridElement_MouseLeave );
        row.DoubleClick -= new System.EventHandler( this.GridElement_DoubleClick );
        row.RowSelector.DoubleClick -= new System.EventHandler( GridElement_DoubleClick );
      }
    }
  }
}
