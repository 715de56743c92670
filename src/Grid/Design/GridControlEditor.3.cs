/*
 * Shows design-time help for a grid editor that pairs an editable copy of a grid with the grid
 * that gets saved. It sets tooltips and context menus on that copy. Two dictionaries,
 * m_builtEditorDictionary and m_templateEditorDictionary, map copy elements to saved components
 * and must be kept in step. SynchronizeDesignGroupTemplates rebinds built groups first and group
 * templates second, recursing depth-first through detail grids before each level. AddAllDataRows
 * fills the grids with placeholder data rows, the style-sheet methods apply a sheet recursively,
 * and UpdateEmptySections walks every row section from top to bottom and then resizes.
 */
namespace Xceed.Grid.Design
{
  #region Using directives

  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Drawing;
  using System.Drawing.Design;
  using System.Windows.Forms;
  using System.Windows.Forms.Design;
  using Xceed.Editors.Design;
  using Xceed.Grid;

  #endregion Using directives

  internal partial class GridControlEditor : Xceed.UI.ThemedControl
  {
    #region Public Methods

    /// <summary>
    /// Picks the component to describe, then sets the copy grid's tooltip. When the grid has no
    /// columns, a cell stands in for its row: a DataCell maps to the DataRowTemplate if there are
    /// no template styles, and otherwise to its parent row's entry in m_builtEditorDictionary. Any
    /// other cell maps to its parent row's entry. With columns and isBuiltElement set, the element
    /// itself is looked up in that dictionary. Without either, the element describes itself.
    /// </summary>
    public void SetTooltip( GridElement element, bool isBuiltElement )
    {
      System.ComponentModel.IComponent comp = element as System.ComponentModel.IComponent;

      // A grid with no columns is the only case where the cell branches below apply; "isGridEmpty
      // != false" is simply isGridEmpty being true.
      bool isGridEmpty = element.ParentGrid.Columns.Count == 0;

      if( element is DataCell && isGridEmpty != false )
      {
        if( ( ( DataCell )element ).ParentGrid.DataRowTemplateStyles.Count == 0 )
        {
          //show the tooltip of the data row template instead of the data row template style
          comp = ( ( DataCell )element ).ParentGrid.DataRowTemplate;
        }
        else
        {
          // The "as" cast gives null when the mapped value is missing or is not a component, which
          // sends control to the deleted-component messages below.
          comp = m_builtEditorDictionary[ ( ( Cell )element ).ParentRow ] as System.ComponentModel.IComponent;
        }
      }
      else if( element is Cell && isGridEmpty != false )
      {
        //show the tooltip of the parent row for empty grids
        comp = ( Row )m_builtEditorDictionary[ ( ( Cell )element ).ParentRow ];
      }
      else if( isBuiltElement )
      {
        // An entry that is not a GridElement gives null here and is then reported as deleted.
        comp = m_builtEditorDictionary[ element ] as GridElement;
      }

      // A missing or no longer existing component is treated as deleted. Elements other than cells
      // and empty section rows set no tooltip in this branch, so whatever tooltip was set before
      // stays.
      if( (comp == null) || !GridElementComponentExist( comp ) )
      {
        // Reached for a cell only through a failed lookup or a deleted component, so the message
        // explains how to restore it.
        if( element is Cell )
        {
          // A data cell whose parent row's counterpart is gone is reported as a deleted data row
          // template; any other cell here is reported as a deleted cell.
          if( ( element is DataCell ) && !GridElementComponentExist( ( System.ComponentModel.IComponent )m_builtEditorDictionary[ ( ( Cell )( DataCell )element ).ParentRow ] ) )
            m_gridToolTip.SetToolTip( this.IDEGridControl,
              "The data row template component has been deleted and will not be persisted." + Environment.NewLine +
              "Use the grid's \"Restore DataRowTemplate component\" verb to restore it." + Environment.NewLine +
              "Clicking in a deleted DataRowTemplate component will select the grid or the data row " + Environment.NewLine +
              "style if applicable but not the row." );
          else
            m_gridToolTip.SetToolTip( this.IDEGridControl,
              "This cell component has been deleted and will not be persisted." + Environment.NewLine +
              "Use the containing row's \"Restore cell components\" verb to restore it." + Environment.NewLine +
              "Clicking in a deleted cell component will select its containing row and not the cell." );
        }
        else if( element is EmptySectionRow )
        {
          // GetRowDescription supplies the section name that starts the message.
          string rowName = this.GetRowDescription( ( Row )element );
          this.m_gridToolTip.SetToolTip( this.IDEGridControl,
            rowName + " section." + Environment.NewLine +
            "Drop a row here to add it to this section." + Environment.NewLine +
            "You can hide/show the empty sections by using the verb in the property grid." );
        }
      }
      else
      {
        //Set the tooltip to:
        //[Component.Site.Name]
        //The Component.ToString()
        //A small explanation of the element

        string text = comp.ToString();

        // Keeps only the short type name, e.g. "Grid.Design.ValueRowEditor" has its last dot at
        // 11, so it becomes "ValueRowEditor". Text with no dot (pos is -1) or only a leading dot
        // (pos is 0) is left as is.
        int pos = text.LastIndexOf( "." );

        if( pos > 0 )
          text = text.Remove( 0, pos + 1 );

        // Dropping the "Editor" suffix lets an editor type and the component type it stands for
        // share one case label, e.g. "ValueRowEditor" becomes "ValueRow".
        if( text.EndsWith( "Editor" ) )
          text = text.Remove( text.Length - "Editor".Length, "Editor".Length );

        // An unsited component gets no description and the tooltip is cleared at the else branch.
        if( comp.Site != null )
        {
          // The bracketed site name is the first tooltip line; each known case below appends its
          // explanation after it.
          string tooltip = "[" + comp.Site.Name + "]" + Environment.NewLine;

          switch( text )
          {
            case "DataCell":
              tooltip += "The " + text + " is used to display data retrieved from a data source." + Environment.NewLine +
                "You can: " + Environment.NewLine +
                "  • Select it to change its properties" + Environment.NewLine +
                Environment.NewLine + "Note that deleting a " + text + " will only prevent it from being persisted.";
              break;
            case "ValueCell":
              tooltip += "The " + text + " is used to display unbound data." + Environment.NewLine +
                "You can: " + Environment.NewLine +
                "  • Select it to change its properties" + Environment.NewLine +
                "  • Change its content by setting its Value property" + Environment.NewLine +
                Environment.NewLine + "Note that deleting a " + text + " will only prevent it from being persisted.";
              break;
            case "ColumnManagerCell":
              tooltip += "The " + text + " is used to manage the columns in the grid." + Environment.NewLine +
                "You can: " + Environment.NewLine +
                "  • Change its position in the row to change the position of its corresponding column" + Environment.NewLine +
                "  • Click it to change its corresponding column's sort direction" + Environment.NewLine +
                "  • Using the glyph, select it to change its properties" + Environment.NewLine +
                "  • Using the glyph, select its corresponding column to change its properties" + Environment.NewLine +
                "  • Resize it to change the width of its corresponding column" + Environment.NewLine +
                Environment.NewLine + "Note that deleting a " + text + " will only prevent it from being persisted.";
              break;
            case "InsertionCell":
              tooltip += "You can : " + Environment.NewLine +
                "  • Select it to change its properties" + Environment.NewLine +
                Environment.NewLine + "Note that deleting a " + text + " will only prevent it from being persisted.";
              break;
            case "DataRow":
              tooltip += "The " + text + " is used to display the data retrieved from a data source." + Environment.NewLine +
                "You can: " + Environment.NewLine +
                "  • Resize it using its RowSelector" + Environment.NewLine +
                "  • Select it to change its properties" + Environment.NewLine +
                Environment.NewLine + "Note that the DataRow is a template that will be used to create " + Environment.NewLine +
                "all the data rows in the grid.";
              break;
            case "ValueRow":
              tooltip += "The " + text + " contains a cell for each column in the grid." + Environment.NewLine +
                "You can: " + Environment.NewLine +
                "  • Resize it using its RowSelector" + Environment.NewLine +
                "  • Select it to change its properties" + Environment.NewLine +
                "  • Move it to a different location using drag and drop";
              break;
            case "TextRow":
              tooltip += "The " + text + " does not contain cells and only displays text." + Environment.NewLine +
                "You can: " + Environment.NewLine +
                "  • Resize it using its RowSelector" + Environment.NewLine +
                "  • Select it to change its properties" + Environment.NewLine +
                "  • Change the text displayed using the Text property" + Environment.NewLine +
                "  • Move it to a different location using drag and drop";
              break;
            case "ColumnManagerRow":
              tooltip += "The " + text + " manages the columns in the grid." + Environment.NewLine +
                "You can: " + Environment.NewLine +
                "  • Move and resize it using its RowSelector" + Environment.NewLine +
                "  • Select it to change its properties" + Environment.NewLine +
                "  • Move columns using drag and drop" + Environment.NewLine +
                "  • Resize and delete columns" + Environment.NewLine +
                "  • Change column sort directions";
              break;
            case "GroupManagerRow":
              tooltip += "The " + text + " manages the groups in the grid." + Environment.NewLine +
                "You can: " + Environment.NewLine +
                "  • Resize it using its RowSelector" + Environment.NewLine +
                "  • Select it to change its properties" + Environment.NewLine +
                "  • Expand or collapse the group";
              break;
            case "GroupByRow":
              tooltip += "The " + text + " manages the groups in the grid." + Environment.NewLine +
                "You can: " + Environment.NewLine +
                "  • Drag and drop ColumnManagerCells into it to create new groups" + Environment.NewLine +
                "  • Move the cells in the row to reorder existing groups" + Environment.NewLine +
                "  • Remove groups by drag and dropping a cell into the body of the grid" + Environment.NewLine +
                "  • Select it to change its properties" + Environment.NewLine +
                "  • Move it to a different location using drag and drop";
              break;
            case "InsertionRow":
              tooltip += "The " + text + " is used to insert new data rows into the grid." + Environment.NewLine +
                "You can: " + Environment.NewLine +
                "  • Resize it using its RowSelector" + Environment.NewLine +
                "  • Select it to change its properties" + Environment.NewLine +
                "  • Move it to a different location using drag and drop";
              break;
            case "VisualGridElementStyle":
              // The style's type name differs from the name users see in the property grid, so
              // this message spells out DataRowTemplateStyle instead of using text.
              tooltip += "The DataRowTemplateStyle is used to provide data rows with alternating styles." + Environment.NewLine +
                "Each DataRowTemplateStyle will be applied one after the other repeatedly to " + Environment.NewLine +
                "each data row added to the grid." + Environment.NewLine + Environment.NewLine +
                "If one of the properties common to both the DataRowTemplateStyle and the " + Environment.NewLine +
                "DataRowTemplate, for example BackColor, is set on both, " + Environment.NewLine +
                "the DataRowTemplate's property will be used.";
              break;
            case "Group":
              tooltip += "The " + text + " groups data rows in the grid." + Environment.NewLine +
                "You can : " + Environment.NewLine +
                "  • Move it using its margin" + Environment.NewLine +
                "  • Select it to change its properties" + Environment.NewLine +
                "  • Expand or collapse it using its GroupManagerRow (when available)";
              break;
            case "RowSelectorPane":
              tooltip += "The " + text + " contains the RowSelectors which manage the rows in the grid." + Environment.NewLine +
                "You can : " + Environment.NewLine +
                "  • Select, move and resize each row using its corresponding RowSelector" + Environment.NewLine +
                "  • Select it to change its properties" + Environment.NewLine +
                "  • Hide it by setting its Visible property to false ";
              break;
            case "DetailGrid":
              tooltip += "The " + text + " is used to display detail data in a hierarchical master/detail grid." + Environment.NewLine +
                "You can: " + Environment.NewLine +
                "  • Add rows, columns or other detail grids to it" + Environment.NewLine +
                "  • Select it using its margin" + Environment.NewLine +
                "  • Select its elements to change their properties" + Environment.NewLine +
                "  • Expand or collapse it using its parent DataRow" + Environment.NewLine +
                Environment.NewLine + "Note that deleting a " + text + " will also delete its child elements.";
              break;
            default:
              // Assignment replaces rather than appends, so unknown types show only the bare site
              // name, without brackets or a trailing newline.
              tooltip = comp.Site.Name;
              break;
          }

          this.m_gridToolTip.SetToolTip( this.IDEGridControl, tooltip );
        }
        else
        {
          // An empty string clears the tooltip, so no stale text stays over an unsited component.
          this.m_gridToolTip.SetToolTip( this.IDEGridControl, "" );
        }
      }
    }

    /// <summary>
    /// Sets the text directly, with no element lookup or deletion checks.
    /// </summary>
    public void SetTooltip( string tooltip )
    {
      this.m_gridToolTip.SetToolTip( this.IDEGridControl, tooltip );
    }

    public void ShowContextMenu( ContextMenu menu )
    {
      // MousePosition is in screen coordinates, while ContextMenu.Show takes a point relative to
      // the given control, hence the PointToClient conversion.
      menu.Show( this.IDEGridControl, this.IDEGridControl.PointToClient( Control.MousePosition ) );
    }
    /// <summary>
    /// Shows the designer's selection menu at the cursor, and does nothing when no menu command
    /// service was obtained.
    /// </summary>
    public void ShowContextMenu()
    {
      if( this.m_menuCommandService != null )
      {
        // The menu command service takes screen coordinates, so the cursor position is passed
        // without conversion.
        Point screen = Cursor.Position;
        this.m_menuCommandService.ShowContextMenu(
          MenuCommands.SelectionMenu,
          screen.X,
          screen.Y );
      }
    }
    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Recurses into child detail grid templates from last to first before handling the current
    /// level, so the deepest templates are rebound first. The master grid is paired with the saved
    /// control's root grid, reached through RowSelectorPane.ParentGrid. A detail grid is paired
    /// with the component GetComponentOfEditor maps it to.
    /// </summary>
    private void RedefineGroupTemplates( DetailGrid ideDetailGridTemplate )
    {
      //first go to the bottom and work your way up
      //bottom up could not be done while filling the dictionary because we could not know how many
      //table templates anymore
      for( int i = ideDetailGridTemplate.DetailGridTemplates.Count - 1; i >= 0; i-- )
      {
        this.RedefineGroupTemplates( ideDetailGridTemplate.DetailGridTemplates[ i ] );
      }

      if( this.IsMasterGrid( ideDetailGridTemplate ) )
      {
        // we pass it the GridControl here ...
        this.RedefineGroupTemplates( ideDetailGridTemplate, this.PersistedGridControl.RowSelectorPane.ParentGrid );
      }
      else
      {
        //here we pass the detail grid that corresponds to the master detail grid passed in
        this.RedefineGroupTemplates( ideDetailGridTemplate, this.GetComponentOfEditor( ideDetailGridTemplate ) as DetailGrid );
      }
    }

    /// <summary>
    /// For each saved group template, drops the stale entries that point to it in both
    /// dictionaries, then maps the copy's group template at the same Level to it. The copy's header
    /// and footer rows are mapped to the saved rows by position. The copy must have a group
    /// template at each saved Level and at least as many header and footer rows, or the indexers
    /// throw.
    /// </summary>
    private void RedefineGroupTemplates( DetailGrid ideDetailGridTemplate, DetailGrid persistedDetailGridTemplate )
    {
      Group ideGroup = null;

      //traverse the Group Templates in the persisted GridControl
      foreach( Group persistedGroup in persistedDetailGridTemplate.GroupTemplates )
      {
        //find it's corresponding editor (if any) and remove all
        //his bindings from the template editor component dictionary
        IDictionaryEnumerator item = this.m_templateEditorDictionary.GetEnumerator();

        // Finds a key by its value with a linear scan. The loop breaks right after the removals,
        // so the enumerator is not used again once the dictionary has changed.
        while( item.MoveNext() )
        {
          if( item.Value == persistedGroup )
          {
            ideGroup = ( Group )item.Key;

            foreach( Row editorChildItem in ideGroup.HeaderRows )
            {
              this.m_templateEditorDictionary.Remove( editorChildItem );
            }
            foreach( Row editorChildItem in ideGroup.FooterRows )
            {
              this.m_templateEditorDictionary.Remove( editorChildItem );
            }

            // The group entry goes after its rows, and only the first entry bound to this saved
            // group is handled.
            this.m_templateEditorDictionary.Remove( ideGroup );
            break;
          }
        }

        //find it's corresponding editor in the built editor component dictionary and
        //remove it for convenience sake
        item = this.m_builtEditorDictionary.GetEnumerator();

        // Same search in the built dictionary; removing the matching built group unbinds it from
        // this saved template.
        while( item.MoveNext() )
        {
          if( item.Value == persistedGroup )
          {
            Group builtGroup = ( Group )item.Key;

            foreach( Row editorChildItem in builtGroup.HeaderRows )
            {
              this.m_templateEditorDictionary.Remove( editorChildItem );
            }
            foreach( Row editorChildItem in builtGroup.FooterRows )
            {
              this.m_templateEditorDictionary.Remove( editorChildItem );
            }

            this.m_builtEditorDictionary.Remove( item.Key );
            break;
          }
        }

        //Add new matches to the template editor component dictionary

        int childCount = 0;
        // Level is used as an index into GroupTemplates, so templates are expected in level order,
        // e.g. a saved group at Level 1 pairs with the copy's GroupTemplates[1].
        ideGroup = ( Group )ideDetailGridTemplate.GroupTemplates[ persistedGroup.Level ];

        foreach( Row childItem in persistedGroup.HeaderRows )
        {
          // Indexer assignment adds or overwrites, so running this again for the same rows
          // replaces their bindings instead of throwing as Add would.
          this.m_templateEditorDictionary[ ideGroup.HeaderRows[ childCount ] ] = childItem;
          childCount++;
        }
        childCount = 0;

        foreach( Row childItem in persistedGroup.FooterRows )
        {
          this.m_templateEditorDictionary[ ideGroup.FooterRows[ childCount ] ] = childItem;
          childCount++;
        }

        // The group entry is written after its rows, completing the pairing for this level.
        this.m_templateEditorDictionary[ ideGroup ] = persistedGroup;
      }
    }

    /// <summary>
    /// With no data rows nothing is recursed, but the current grid is still rebound below.
    /// </summary>
    private void RedefineBuiltGroups( DetailGrid ideDetailGrid )
    {
      //Table templates are deep first therefore the last data row
      //of a detail grid is the one that was copied into the table template
      //last therefore the one to use in recursion for the right type
      //of binding

      if( ideDetailGrid.DataRows.Count > 0 )
      {
        int dataRow = ideDetailGrid.DataRows.Count - 1;

        for( int detailGrid = ideDetailGrid.DataRows[ dataRow ].DetailGrids.Count - 1; detailGrid >= 0; detailGrid-- )
        {
          this.RedefineBuiltGroups( ideDetailGrid.DataRows[ dataRow ].DetailGrids[ detailGrid ] );
        }
      }

      if( this.IsMasterGrid( ideDetailGrid ) )
      {
        //here we pass the GridControl because when first creating the grid
        //it will not have an TableTemplate.ParentGroup but we want the detail
        //tabletemplate
        this.RedefineBuiltGroups( ideDetailGrid, this.PersistedGridControl.RowSelectorPane.ParentGrid );
      }
      else
      {
        //here we pass the detail grid that corresponds to the master detail grid passed in
        this.RedefineBuiltGroups( ideDetailGrid, this.GetComponentOfEditor( ideDetailGrid ) as DetailGrid );
      }
    }

    /// <summary>
    /// Built groups form a chain through each level's first subgroup, and the group n steps down
    /// the chain maps to GroupTemplates[n]. For example, group A holding only A1 maps A to
    /// GroupTemplates[0] and A1 to GroupTemplates[1]; the loop then ends because A1 has no
    /// subgroups. The saved grid needs at least as many templates as the chain is deep.
    /// </summary>
    private void RedefineBuiltGroups( DetailGrid ideDetailGrid, DetailGrid persistedDetailGridTemplate )
    {
      //Groups are deep first meaning the innermost group is the last one

      if( ideDetailGrid.Groups.Count > 0 )
      {
        Group current = ideDetailGrid.Groups[ 0 ];
        int parentGroupsCount = 0;

        do
        {
          // Overwrites any earlier binding for this built group instead of throwing on an existing
          // key.
          this.m_builtEditorDictionary[ current ] = persistedDetailGridTemplate.GroupTemplates[ parentGroupsCount ];
          parentGroupsCount++;

          if( current.Groups.Count > 0 )
          {
            current = current.Groups[ 0 ];
          }
          else
          {
            current = null;
          }
        }
        while( current != null );
      }
    }

    //This is very important to preserve indentity correspondance between the grid and the component. 
    public void SynchronizeDesignGroupTemplates()
    {
      // Order matters: the second pass scans m_builtEditorDictionary for entries bound to each
      // saved group template, so it sees the bindings this first pass just wrote.
      this.RedefineBuiltGroups( this.IDEGridControl.RowSelectorPane.ParentGrid );

      //2nd pass. Add new pairs to template dictionary.
      this.RedefineGroupTemplates( this.IDEGridControl.RowSelectorPane.ParentGrid );
    }

    protected override void OnCreateControl()
    {
      base.OnCreateControl();

      // Marks loading as not finished before a possible LoadIDEGrid call. While the designer host
      // is still loading, LoadIDEGrid is not called here.
      this.m_loadCompleted = false;
      if( !this.m_designerHost.Loading )
      {
        this.LoadIDEGrid();
      }
    }

    /// <summary>
    /// Add throws when the key is already present, unlike the indexer assignments used by the
    /// rebinding methods.
    /// </summary>
    private void AddToBuiltEditorDictionary( object key, object val )
    {
      this.m_builtEditorDictionary.Add( key, val );
    }
    private void AddToTemplateEditorDictionary( object key, object val )
    {
      this.m_templateEditorDictionary.Add( key, val );
    }
    /// <summary>
    /// Adds one placeholder row per template style of the saved control, and at least one: 3 styles
    /// give i = 3, 2, 1 and three rows, while 0 styles give one row. The rows can be neither
    /// current nor selected. Detail grids are hidden on every row except the last added (i == 1).
    /// Only that last row's detail grids are then filled recursively; each must be a
    /// DetailGridEditor, or the typed foreach throws InvalidCastException.
    /// </summary>
    private void AddAllDataRows()
    {
      for( int i = Math.Max( this.PersistedGridControl.DataRowTemplateStyles.Count, 1 ); i > 0; i--)
      {
        DataRow dataRow = this.IDEGridControl.DataRows.AddNew();
        dataRow.CanBeCurrent = false;
        dataRow.CanBeSelected = false;

        // When the saved control has no columns, the first cell carries a label saying whether the
        // row stands for a template style or the template.
        if( this.PersistedGridControl.Columns.Count == 0 )
        {
          if( this.PersistedGridControl.DataRowTemplateStyles.Count > 0 )
            dataRow.Cells[ 0 ].Value = "Data row template style (no data)";
          else
            dataRow.Cells[ 0 ].Value = "Data row template (no data)";
        }

        // Cell values are set before EndEdit is called on the new row.
        dataRow.EndEdit();

        if( i != 1 )
        {
          foreach( DetailGrid currentDetailGrid in dataRow.DetailGrids )
            currentDetailGrid.Visible = false;
        }

        // Each placeholder row is hooked to the row events that SubscribeToRowEvents handles.
        SubscribeToRowEvents( dataRow, true );
      }

      {
        // Here dataRow is an index; the last row is the only one whose detail grids were left
        // visible.
        int dataRow = this.IDEGridControl.DataRows.Count - 1;

        foreach( DetailGridEditor topDetailGrid in this.IDEGridControl.DataRows[ dataRow ].DetailGrids )
          this.AddAllDataRows( topDetailGrid );
      }
    }

    /// <summary>
    /// Same filling for a detail grid, and a null grid is skipped. The no-columns check reads
    /// PersistedDetailGridTemplate, while the style count comes from the copy's own
    /// DataRowTemplateStyles.
    /// </summary>
    private void AddAllDataRows( DetailGridEditor topDetailGrid )
    {
      if( topDetailGrid != null )
      {
        for( int i = Math.Max( topDetailGrid.DataRowTemplateStyles.Count, 1 ); i > 0; i-- )
        {
          DataRow dataRow = topDetailGrid.DataRows.AddNew();
          dataRow.CanBeCurrent = false;
          dataRow.CanBeSelected = false;

          if( topDetailGrid.PersistedDetailGridTemplate.Columns.Count == 0 )
          {
            if( topDetailGrid.DataRowTemplateStyles.Count > 0 )
              dataRow.Cells[ 0 ].Value = "Data row template style (no data)";
            else
              dataRow.Cells[ 0 ].Value = "Data row template (no data)";
          }

          dataRow.EndEdit();

          if( i != 1 )
          {
            foreach( DetailGrid currentDetailGrid in dataRow.DetailGrids )
              currentDetailGrid.Visible = false;
          }

          SubscribeToRowEvents( dataRow, true );
        }

        {
          int dataRow = topDetailGrid.DataRows.Count - 1;

          foreach( DetailGridEditor sourceDetailGrid in topDetailGrid.DataRows[ dataRow ].DetailGrids )
            this.AddAllDataRows( sourceDetailGrid );
        }
      }
    }

    /// <summary>
    /// Throws ArgumentNullException for a null trans before any change. It recurses into detail
    /// grid templates first, so the deepest get the sheet first. The current template styles are
    /// taken out of the container, the sheet is applied, and whatever styles then exist are added
    /// back. The container thus holds the styles present after the sheet was applied.
    /// </summary>
    private void ApplyPersistedStyleSheet( DesignerTransaction trans, IContainer container, GridControl gridControl, StyleSheet styleSheet )
    {
      if( trans == null )
        throw new ArgumentNullException( "trans" );

      foreach( DetailGrid detailGrid in gridControl.DetailGridTemplates )
        this.ApplyPersistedStyleSheet( trans, container, detailGrid, styleSheet );

      // first remove all DataRowTemplateStyle children from IDE-container
      for( int i = gridControl.DataRowTemplateStyles.Count - 1; i >= 0; i-- )
        container.Remove( gridControl.DataRowTemplateStyles[ i ] );

      // then apply style-sheet (thereby re-adding the children to persisted-container
      gridControl.ApplyStyleSheet( styleSheet );

      // now add the DataRowTemplateStyle children to IDE-container
      foreach( VisualGridElementStyle gridElementStyle in gridControl.DataRowTemplateStyles )
        container.Add( gridElementStyle );
    }

    /// <summary>
    /// Detail grid counterpart of the GridControl overload, with the same null check, depth-first
    /// order and remove, apply and re-add sequence for template styles.
    /// </summary>
    private void ApplyPersistedStyleSheet( DesignerTransaction trans, IContainer container, DetailGrid detailGrid, StyleSheet styleSheet )
    {
      if( trans == null )
        throw new ArgumentNullException( "trans" );

      foreach( DetailGrid templatedDetailGrid in detailGrid.DetailGridTemplates )
        this.ApplyPersistedStyleSheet( trans, container, templatedDetailGrid, styleSheet );

      // first remove all DataRowTemplateStyle children from IDE-container
      for( int i = detailGrid.DataRowTemplateStyles.Count - 1; i >= 0; i-- )
        container.Remove( detailGrid.DataRowTemplateStyles[ i ] );

      // then apply style-sheet (thereby re-adding the children to persisted-container
      detailGrid.ApplyStyleSheet( styleSheet );

      // now add the DataRowTemplateStyle children to IDE-container
      foreach( VisualGridElementStyle gridElementStyle in detailGrid.DataRowTemplateStyles )
        container.Add( gridElementStyle );
    }

    /// <summary>
    /// Applies the sheet to the copy depth-first without touching any container or transaction.
    /// </summary>
    private void ApplyIDEStyleSheet( GridControl gridControl, StyleSheet styleSheet )
    {
      foreach( DetailGrid detailGrid in gridControl.DetailGridTemplates )
        this.ApplyIDEStyleSheet( detailGrid, styleSheet );

      gridControl.ApplyStyleSheet( styleSheet );
    }

    /// <summary>
    /// Recurses into nested templates before applying the sheet to this detail grid.
    /// </summary>
    private void ApplyIDEStyleSheet( DetailGrid detailGrid, StyleSheet styleSheet )
    {
      foreach( DetailGrid templatedDetailGrid in detailGrid.DetailGridTemplates )
        this.ApplyIDEStyleSheet( templatedDetailGrid, styleSheet );

      detailGrid.ApplyStyleSheet( styleSheet );
    }

    /// <summary>
    /// Refreshes empty section rows in display order: fixed headers and headers, then each group
    /// level's headers and footers along the chain of first subgroups, then footers and fixed
    /// footers. ResizeInGridControl runs last, after the section rows have changed.
    /// </summary>
    public void UpdateEmptySections()
    {
      this.UpdateEmptySections( this.IDEGridControl.FixedHeaderRows );
      this.UpdateEmptySections( this.IDEGridControl.HeaderRows );

      Group parentGroup = null;

      if( this.IDEGridControl.Groups.Count > 0 )
        parentGroup = this.IDEGridControl.Groups[ 0 ];

      while( parentGroup != null )
      {
        this.UpdateEmptySections( parentGroup.HeaderRows );
        this.UpdateEmptySections( parentGroup.FooterRows );

        if( parentGroup.Groups.Count > 0 )
          parentGroup = parentGroup.Groups[ 0 ];
        else
          parentGroup = null;
      }

      this.UpdateEmptySections( this.IDEGridControl.FooterRows );
      this.UpdateEmptySections( this.IDEGridControl.FixedFooterRows );

      if( this.IDEGridControl.DataRows.Count > 0 )
      {
        // Only the last data row is used, matching AddAllDataRows, which leaves detail grids
        // visible only on the last row it adds.
        int lastDataRow = this.IDEGridControl.DataRows.Count - 1;

        // traverse detail-grids from last
        for( int i = this.IDEGridControl.DataRows[ lastDataRow ].DetailGrids.Count - 1; i >= 0; i-- )
          this.UpdateEmptyDetailSections( this.IDEGridControl.DataRows[ lastDataRow ].DetailGrids[ i ] );
      }

      this.ResizeInGridControl();
    }

    #endregion Private Methods
  }
}
