/*
 * Keeps the designer's own editing grid (IDEGridControl) in step with the persisted grid being
 * designed, and handles dragging rows between sections. Row lists found on the editing grid are
 * matched by reference against header, footer and group-template lists. The list at the same
 * position in the persisted grid is then returned, along with a PropertyDescriptor for the
 * property that holds it. Detail grids are searched depth-first by recursion.
 * m_templateEditorDictionary, holding editor elements as keys and persisted elements as values, is
 * how code gets from a persisted element back to its editor. The drag methods hit-test the editing
 * grid and resolve a target list, a target row and a before/after flag, and LoadIDEDetailGrids
 * builds editors for persisted detail templates parent before child.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Xceed.Grid.Editors;
using Xceed.Grid;
using Xceed.UI;
using Xceed.Utils.Design;
using Xceed.Editors.Design;
using System.ComponentModel.Design;
using System.Reflection;
using System.Design;
using Xceed.Editors;
using Xceed.Grid.Collections;

namespace Xceed.Grid.Design
{
  partial class GridControlEditor : ThemedControl
  {
    /// <summary>
    /// Maps an editor-side row list inside a detail-grid template to the persisted list in the same
    /// place, trying the detail grid's header and footer first, then each group template, then
    /// child detail templates. persistedRowListParent receives the owning persisted object and
    /// propDescriptor the property holding the list. When nothing matches, the result is null and
    /// propDescriptor keeps whatever value the caller passed in.
    /// </summary>
    RowList GetDesignedRowList( DetailGrid ideParentDetailGridTemplate, RowList editorListTemplate, ref PropertyDescriptor propDescriptor, ref object persistedRowListParent )
    {
      if( editorListTemplate == null )
        throw new ArgumentNullException( "editorList" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (39)" );

      // The top-level grid has fixed header and footer lists as well, so it is handled by the
      // overload that checks those.
      if( this.IsMasterGrid( ideParentDetailGridTemplate ) )
      {
        return this.GetDesignedRowList( editorListTemplate, ref propDescriptor, ref persistedRowListParent );
      }

      DetailGrid persistedParentDetailGridTemplate = 
        this.GetComponentOfEditor( ideParentDetailGridTemplate ) as DetailGrid;

      // This is set before any comparison, so a match on the detail grid's own header or footer
      // returns with the detail grid as the owner.
      persistedRowListParent = persistedParentDetailGridTemplate;

      if( ideParentDetailGridTemplate.HeaderRows == editorListTemplate )
      {
        propDescriptor = TypeDescriptor.GetProperties( persistedParentDetailGridTemplate )[ "HeaderRows" ];
        return persistedParentDetailGridTemplate.HeaderRows;
      }

      if( ideParentDetailGridTemplate.FooterRows == editorListTemplate )
      {
        propDescriptor = TypeDescriptor.GetProperties( persistedParentDetailGridTemplate )[ "FooterRows" ];
        return persistedParentDetailGridTemplate.FooterRows;
      }

      // Group templates are paired by index: IDE template h is assumed to correspond to persisted
      // template h. The owner is updated before the test so that a match returns with the group
      // template as parent.
      for( int h = 0; h < ideParentDetailGridTemplate.GroupTemplates.Count; h++ )
      {
        persistedRowListParent = persistedParentDetailGridTemplate.GroupTemplates[ h ];

        if( ideParentDetailGridTemplate.GroupTemplates[ h ].HeaderRows == editorListTemplate )
        {
          propDescriptor = TypeDescriptor.GetProperties( persistedParentDetailGridTemplate.GroupTemplates[ h ] )[ "HeaderRows" ];

          return persistedParentDetailGridTemplate.GroupTemplates[ h ].HeaderRows;
        }

        if( ideParentDetailGridTemplate.GroupTemplates[ h ].FooterRows == editorListTemplate )
        {
          propDescriptor = TypeDescriptor.GetProperties( persistedParentDetailGridTemplate.GroupTemplates[ h ] )[ "FooterRows" ];

          return persistedParentDetailGridTemplate.GroupTemplates[ h ].FooterRows;
        }
      }

      RowList rowList = null;
      // Recurses depth-first and stops at the first child template that yields a list. Each call
      // overwrites persistedRowListParent, so after a miss it is left pointing into whichever
      // branch was searched last.
      for( int i = 0; ( rowList == null ) && ( i < ideParentDetailGridTemplate.DetailGridTemplates.Count ); i++ )
      {
        rowList = this.GetDesignedRowList( ideParentDetailGridTemplate.DetailGridTemplates[ i ], editorListTemplate, ref propDescriptor, ref persistedRowListParent );
      }

      return rowList;
    }

    /// <summary>
    /// Same mapping for the top-level grid, where the four fixed and scrolling header and footer
    /// lists exist. Group templates and detail templates are tried only after those four lists.
    /// </summary>
    RowList GetDesignedRowList( RowList editorListTemplate, ref PropertyDescriptor propDescriptor, ref object persistedRowListParent )
    {
      if( editorListTemplate == null )
        throw new ArgumentNullException( "editorList" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (39)" );

      GridControl persistedGridControl = this.PersistedGridControl;
      persistedRowListParent = persistedGridControl;

      if( this.IDEGridControl.FixedHeaderRows == editorListTemplate )
      {
        propDescriptor = TypeDescriptor.GetProperties( persistedGridControl )[ "FixedHeaderRows" ];
        return persistedGridControl.FixedHeaderRows;
      }

      if( this.IDEGridControl.HeaderRows == editorListTemplate )
      {
        propDescriptor = TypeDescriptor.GetProperties( persistedGridControl )[ "HeaderRows" ];
        return persistedGridControl.HeaderRows;
      }

      if( this.IDEGridControl.FooterRows == editorListTemplate )
      {
        propDescriptor = TypeDescriptor.GetProperties( persistedGridControl )[ "FooterRows" ];
        return persistedGridControl.FooterRows;
      }

      if( this.IDEGridControl.FixedFooterRows == editorListTemplate )
      {
        propDescriptor = TypeDescriptor.GetProperties( persistedGridControl )[ "FixedFooterRows" ];
        return persistedGridControl.FixedFooterRows;
      }

      for( int h = 0; h < this.IDEGridControl.GroupTemplates.Count; h++ )
      {
        persistedRowListParent = persistedGridControl.GroupTemplates[ h ];

        if( this.IDEGridControl.GroupTemplates[ h ].HeaderRows == editorListTemplate )
        {
          propDescriptor = TypeDescriptor.GetProperties( persistedGridControl.GroupTemplates[ h ] )[ "HeaderRows" ];

          return persistedGridControl.GroupTemplates[ h ].HeaderRows;
        }

        if( this.IDEGridControl.GroupTemplates[ h ].FooterRows == editorListTemplate )
        {
          propDescriptor = TypeDescriptor.GetProperties( persistedGridControl.GroupTemplates[ h ] )[ "FooterRows" ];
          return persistedGridControl.GroupTemplates[ h ].FooterRows;
        }
      }

      RowList rowList = null;
      // Cleared before descending, because a non-master recursive call sets its own owner. If
      // there are no detail templates, a miss returns null with a null owner.
      persistedRowListParent = null;
      for( int i = 0; ( rowList == null ) && ( i < this.IDEGridControl.DetailGridTemplates.Count ); i++ )
      {
        rowList = this.GetDesignedRowList( this.IDEGridControl.DetailGridTemplates[ i ], editorListTemplate, ref propDescriptor, ref persistedRowListParent );
      }

      return rowList;
    }

    /// <summary>
    /// Maps a row list taken from a live detail grid back to the IDE template list it was built
    /// from. Group lists are resolved through the group's Level, which is used directly as the
    /// GroupTemplates index. For example, a footer list on a group whose Level is 1 maps to
    /// GroupTemplates[1].FooterRows of that detail grid's IDE template.
    /// </summary>
    RowList GetEditorRowList( DetailGrid builtParentGrid, RowList builtList )
    {
      if( builtList == null )
        throw new ArgumentNullException( "builtList" );

      if( this.IsMasterGrid( builtParentGrid ) )
      {
        return this.GetEditorRowList( builtList );
      }

      if( builtList == builtParentGrid.HeaderRows )
      {
        DetailGrid ideDetailGridTemplate = this.GetGlobalIDEDetailGridTemplate( builtParentGrid );
        return ideDetailGridTemplate.HeaderRows;
      }

      if( builtList == builtParentGrid.FooterRows )
      {
        DetailGrid ideDetailGridTemplate = this.GetGlobalIDEDetailGridTemplate( builtParentGrid );
        return ideDetailGridTemplate.FooterRows;
      }

      // Only the first group at each depth is examined, following Groups[0] downward. A list that
      // belongs to any other sibling group is not recognised here.
      Group builtGroup = null;
      if( builtParentGrid.Groups.Count > 0 )
        builtGroup = builtParentGrid.Groups[ 0 ];

      while( null != builtGroup )
      {
        if( builtGroup.HeaderRows == builtList )
        {
          DetailGrid ideDetailGridTemplate = this.GetGlobalIDEDetailGridTemplate( builtParentGrid );
          return ideDetailGridTemplate.GroupTemplates[ builtGroup.Level ].HeaderRows;
        }

        if( builtGroup.FooterRows == builtList )
        {
          DetailGrid ideDetailGridTemplate = this.GetGlobalIDEDetailGridTemplate( builtParentGrid );
          return ideDetailGridTemplate.GroupTemplates[ builtGroup.Level ].FooterRows;
        }

        if( builtGroup.Groups.Count > 0 )
        {
          builtGroup = builtGroup.Groups[ 0 ];
        }
        else
        {
          builtGroup = null;
        }
      }

      RowList editorList = null;
      // Nested detail grids are searched only under the last data row of the grid. The loop stops
      // at the first non-null result.
      for( int lastIndex = builtParentGrid.DataRows.Count - 1, i = 0; ( editorList == null ) && ( i < builtParentGrid.DataRows[ lastIndex ].DetailGrids.Count ); i++ )
      {
        editorList = this.GetEditorRowList( builtParentGrid.DataRows[ lastIndex ].DetailGrids[ i ], builtList );
      }

      return editorList;
    }

    /// <summary>
    /// For the top-level grid the editor lists are the IDE grid's own lists, so a direct match is
    /// returned unchanged.
    /// </summary>
    RowList GetEditorRowList( RowList builtList )
    {
      if( builtList == null )
        throw new ArgumentNullException( "builtList" );

      if( ( builtList == this.IDEGridControl.FixedHeaderRows ) ||
          ( builtList == this.IDEGridControl.HeaderRows ) ||
          ( builtList == this.IDEGridControl.FooterRows ) ||
          ( builtList == this.IDEGridControl.FixedFooterRows ) )
      {
        return builtList;
      }

      Group builtGroup = null;
      if( this.IDEGridControl.Groups.Count > 0 )
        builtGroup = this.IDEGridControl.Groups[ 0 ];

      // Walks the chain of first groups, mapping a live group's header or footer to the template
      // at that group's Level.
      while( null != builtGroup )
      {
        if( builtGroup.HeaderRows == builtList )
        {
          return this.IDEGridControl.GroupTemplates[ builtGroup.Level ].HeaderRows;
        }

        if( builtGroup.FooterRows == builtList )
        {
          return this.IDEGridControl.GroupTemplates[ builtGroup.Level ].FooterRows;
        }

        if( builtGroup.Groups.Count > 0 )
        {
          builtGroup = builtGroup.Groups[ 0 ];
        }
        else
        {
          builtGroup = null;
        }
      }

      RowList ideList = null;
      for( int lastIndex = this.IDEGridControl.DataRows.Count - 1, i = 0; ( ideList == null ) && ( i < this.IDEGridControl.DataRows[ lastIndex ].DetailGrids.Count ); i++ )
      {
        ideList = this.GetEditorRowList( this.IDEGridControl.DataRows[ lastIndex ].DetailGrids[ i ], builtList );
      }

      return ideList;
    }

    /// <summary>
    /// Finds the DetailGridEditor whose PersistedDetailGridTemplate is the given persisted grid.
    /// The scan root is checked first; then, for each direct child, its own children are searched
    /// recursively before the child itself is compared. A null argument matches only when the
    /// root's persisted template is also null, and the method returns null otherwise.
    /// </summary>
    DetailGridEditor GetDetailGridEditor( DetailGrid persistedDetailGridToScanFor, DetailGridEditor ideDetailGridToScan )
    {
      DetailGridEditor ideFoundGrid = null;

      if( persistedDetailGridToScanFor == ideDetailGridToScan.PersistedDetailGridTemplate )
        return ideDetailGridToScan;

      if( persistedDetailGridToScanFor != null )
      {
        foreach( DetailGridEditor ideGrid in ideDetailGridToScan.DetailGridTemplates )
        {
          foreach( DetailGridEditor ideChildGrid in ideGrid.DetailGridTemplates )
          {
            ideFoundGrid = this.GetDetailGridEditor( persistedDetailGridToScanFor, ideChildGrid );

            if( ideFoundGrid != null )
              return ideFoundGrid;
          }

          if( persistedDetailGridToScanFor == ideGrid.PersistedDetailGridTemplate )
          {
            ideFoundGrid = ideGrid;
            break;
          }
        }
      }

      return ideFoundGrid;
    }

    /// <summary>
    /// Returns a contrasting colour: black over light colours, white over dark ones.
    /// </summary>
    Color GetHighlightColor( Color colorToHighlight )
    {
      if( this.IsLightColor( colorToHighlight ) )
      {
        return Color.Black;
      }

      return Color.White;
    }

    /// <summary>
    /// A colour counts as light when its brightness is above 0.5, or its saturation is above 0.5
    /// and its brightness is above 0.4. Pure red (255,0,0) has brightness 0.5 and saturation 1.0,
    /// so it is light and gets black. Gray (64,64,64) has brightness about 0.25 and saturation 0,
    /// so it gets white.
    /// </summary>
    bool IsLightColor( Color color )
    {
      return ( color.GetBrightness() > 0.5 ) || ( color.GetSaturation() > 0.5 && color.GetBrightness() > 0.4 );
    }

    /// <summary>
    /// Reverse lookup in m_templateEditorDictionary, done by a linear scan of the values. Returns
    /// null for null input or when no entry holds the element.
    /// </summary>
    IComponent GetTemplateEditorOf( IComponent persistedElement )
    {
      if( persistedElement == null )
        return null;

      IComponent ideEditor = null;

      // The dictionary stores rows rather than row selectors, so a selector is resolved through
      // its row, and the matching editor row's RowSelector is returned.
      if( persistedElement is RowSelector )
      {
        Row persistedRow = ( ( RowSelector )persistedElement ).Row;

        if( this.m_templateEditorDictionary.ContainsValue( persistedRow ) )
        {
          foreach( object ideElement in this.m_templateEditorDictionary.Keys )
          {
            if( persistedRow == this.m_templateEditorDictionary[ ideElement ] )
            {
              ideEditor = ( ( Row )ideElement ).RowSelector;
              break;
            }
          }
        }
      }
      else if( this.m_templateEditorDictionary.ContainsValue( persistedElement ) )
      {
        foreach( object ideElement in this.m_templateEditorDictionary.Keys )
        {
          if( persistedElement == this.m_templateEditorDictionary[ ideElement ] )
          {
            ideEditor = ideElement as IComponent;
            break;
          }
        }
      }

      return ideEditor;
    }

    /// <summary>
    /// Finds the CellRow whose Cells collection is the given list, compared by reference, and
    /// returns null if none is found. The search order is the data row template, fixed headers,
    /// headers, footers, fixed footers, then each group template's header and footer rows. The
    /// first match wins.
    /// </summary>
    CellRow GetParentRow( GridControl parentGrid, CellList cellList )
    {
      if( parentGrid == null )
        throw new ArgumentNullException( "parentGrid" );

      if( cellList == null )
        return null;

      if( ( ( CellRow )parentGrid.DataRowTemplate ).Cells == cellList )
        return parentGrid.DataRowTemplate;

      CellRow cellRow = this.GetParentRow( parentGrid.FixedHeaderRows, cellList );

      if( cellRow == null )
        cellRow = this.GetParentRow( parentGrid.HeaderRows, cellList );

      if( cellRow == null )
        cellRow = this.GetParentRow( parentGrid.FooterRows, cellList );

      if( cellRow == null )
        cellRow = this.GetParentRow( parentGrid.FixedFooterRows, cellList );

      if( cellRow == null )
      {
        foreach( Group grp in parentGrid.GroupTemplates )
        {
          if( cellRow == null )
            cellRow = this.GetParentRow( grp.HeaderRows, cellList );

          if( cellRow == null )
            cellRow = this.GetParentRow( grp.FooterRows, cellList );

          if( cellRow != null )
            break;
        }
      }

      return cellRow;
    }

    /// <summary>
    /// Rows that are not CellRows are skipped. A null row list throws, while a null cell list
    /// simply returns null.
    /// </summary>
    CellRow GetParentRow( RowList rowList, CellList cellList )
    {
      if( rowList == null )
        throw new ArgumentNullException( "parentGrid" );

      if( cellList == null )
        return null;

      foreach( Row row in rowList )
      {
        if( row is CellRow && ( ( CellRow )row ).Cells == cellList )
          return ( CellRow )row;
      }

      return null;
    }

    /// <summary>
    /// Picks the row list containing the row from its Location and reports the property that holds
    /// it. propDescriptor is cleared first, so a null result always comes with a null descriptor.
    /// </summary>
    RowList GetParentRowList( Row row, ref PropertyDescriptor propDescriptor )
    {
      propDescriptor = null;

      GroupBase parentGroup = row.ParentGroup;
      GridControl parentGrid = row.GridControl;

      // On the top-level grid only the four fixed and scrolling header and footer locations are
      // mapped. Any other location falls through and returns null.
      if( this.IsMasterGrid( parentGroup ) )
      {
        if( parentGrid == null )
          return null;

        switch( row.Location )
        {
          case RowLocation.FixedFooter:
            {
              propDescriptor = TypeDescriptor.GetProperties( parentGrid )[ "FixedFooterRows" ];
              return parentGrid.FixedFooterRows;
            }

          case RowLocation.FixedHeader:
            {
              propDescriptor = TypeDescriptor.GetProperties( parentGrid )[ "FixedHeaderRows" ];
              return parentGrid.FixedHeaderRows;
            }

          case RowLocation.Footer:
            {
              propDescriptor = TypeDescriptor.GetProperties( parentGrid )[ "FooterRows" ];
              return parentGrid.FooterRows;
            }

          case RowLocation.Header:
            {
              propDescriptor = TypeDescriptor.GetProperties( parentGrid )[ "HeaderRows" ];
              return parentGrid.HeaderRows;
            }
        }
      }
      else
      {
        // Inside a group or detail grid, bottom-fixed rows live in the ordinary FooterRows or
        // HeaderRows of the parent group.
        switch( row.Location )
        {
          case RowLocation.BottomFixedFooter:
          case RowLocation.Footer:
            {
              propDescriptor = TypeDescriptor.GetProperties( parentGroup )[ "FooterRows" ];
              return parentGroup.FooterRows;
            }

          case RowLocation.BottomFixedHeader:
          case RowLocation.Header:
            {
              propDescriptor = TypeDescriptor.GetProperties( parentGroup )[ "HeaderRows" ];
              return parentGroup.HeaderRows;
            }
        }
      }

      return null;
    }

    /// <summary>
    /// Convenience form that discards the property descriptor.
    /// </summary>
    RowList GetParentRowList( Row row )
    {
      PropertyDescriptor propertyDescriptorPlaceholder = null;
      return this.GetParentRowList( row, ref propertyDescriptorPlaceholder );
    }

    /// <summary>
    /// Builds a label of the form prefix, section word, then " Section". A header row whose parent
    /// is a Group gives "Group Header Section".
    /// </summary>
    string GetRowDescription( Row row )
    {
      string rowTypeDescription = string.Empty;

      DetailGrid parentGridOfRow = row.ParentGroup as DetailGrid;
      Group parentGroupOfRow = row.ParentGroup as Group;
      // When the parent is neither a DetailGrid nor a Group, the prefix stays empty and the label
      // starts with a space.
      if( parentGridOfRow != null )
        rowTypeDescription = "Grid";
      else if( parentGroupOfRow != null )
        rowTypeDescription = "Group";

      switch( row.Location )
      {
        case RowLocation.FixedFooter:
          rowTypeDescription += " Fixed Footer";
          break;

        case RowLocation.FixedHeader:
          rowTypeDescription += " Fixed Header";
          break;

        case RowLocation.BottomFixedHeader:
        case RowLocation.Header:
          rowTypeDescription += " Header";
          break;

        case RowLocation.BottomFixedFooter:
        case RowLocation.Footer:
          rowTypeDescription += " Footer";
          break;

        // Rows placed inside a header or footer are named by the current drop side, m_dropBefore,
        // rather than by the row itself.
        case RowLocation.InHeader:
        case RowLocation.InFooter:
          if( this.m_dropBefore )
            rowTypeDescription += " Header";
          else
            rowTypeDescription += " Footer";
          break;

        // Any other location appends the enum value's name.
        default:
          rowTypeDescription += " " + row.Location;
          break;
      }

      return rowTypeDescription + " Section";
    }

    /// <summary>
    /// Resolves the drop target for a point given in screen coordinates. The return value is false
    /// when the drop is not possible or would leave the dragged row where it is. The ref arguments
    /// carry the target list, the target row, whether to insert before it, and an indent
    /// adjustment.
    /// </summary>
    bool GetDragTargetRow( Point dragPoint, ref RowList rowList, ref Row targetRow, ref bool before, ref int decreasedIndent )
    {
      VisualGridElement target = (VisualGridElement)this.IDEGridControl.GetVisualGridElementAtPoint( this.IDEGridControl.PointToClient( dragPoint ) );
      if( target is RowSelector )
        target = ( ( RowSelector )target ).Row;
      // Cells and row selectors are lifted to their row, so hit-testing works anywhere on a row.
      if( target is Cell )
        target = ( ( Cell )target ).ParentRow;
      if( target == null || target == this.CurrentDropSource )
        return false;
      // A spacer row inserts before only when it sits in the bottom fixed footer. The indent is
      // reduced by the parent grid's side-margin width.
      if( target is SpacerRow )
      {
        Row sr = ( SpacerRow )target;
        before = ( sr.Location == RowLocation.BottomFixedFooter );
        decreasedIndent = - ( ( GridElement )sr ).ParentGrid.SideMargin.Width;
      }
      else if( target is EmptySectionRow )
      {
        before = true;
      }
      else
      {
        // The upper half of a row means before. With a height of 20, Y=9 is before (9 < 10) and
        // Y=10 is after.
        before = target.PointToClient( dragPoint ).Y < target.ClientRectangle.Height / 2;
      }
      // When the target and side match the current drop line, the cached list and row are reused
      // instead of being resolved again.
      if( target == m_dropRowForDropLine && before == m_dropBefore )
      {
        rowList = m_dropRowList;
        targetRow = m_dropRowForDropLine;
      }
      else if( target is GroupMargin )
      {
        GetDragTargetOverGroupMargin( dragPoint, ( GroupMargin )target, ref rowList, ref targetRow, ref before, ref decreasedIndent );
      }
      else if( target is DataRow )
      {
        // Rows can only land in header or footer lists, so over data rows a drop is accepted only
        // above the first or below the last. With a single data row both sides are allowed.
        if( ( ( DataRow )target ).ParentGrid.DataRows.Count > 1 )
        {
          if( before )
          {
            if( target != ( ( DataRow )target ).ParentGrid.DataRows[ 0 ] )
              return false;
          }
          else
          {
            if( target != ( ( DataRow )target ).ParentGrid.DataRows[ ( ( DataRow )target ).ParentGrid.DataRows.Count - 1 ] )
              return false;
          }
        }
        GetDragTargetOverDataRow( target as DataRow, ref rowList, ref targetRow, ref before, ref decreasedIndent );
      }
      else if( target is Row )
      {
        targetRow = ( Row )target;
        rowList = GetParentRowList( targetRow );
      }
      else
      {
        return false;
      }
      // Rejects moves that change nothing within the same list. With the source at index 2, target
      // index 2 fails, target 3 with before fails (2 == 3-1), and target 1 with after fails (2 ==
      // 1+1).
      if( GetParentRowList( ( Row )m_dragSource ) == rowList )
      {
        if( rowList.IndexOf( ( Row )m_dragSource ) == rowList.IndexOf( targetRow ) )
          return false;
        if( before )
        {
          if( rowList.IndexOf( ( Row )m_dragSource ) == rowList.IndexOf( targetRow ) - 1 )
            return false;
        }
        else
        {
          if( rowList.IndexOf( ( Row )m_dragSource ) == rowList.IndexOf( targetRow ) + 1 )
            return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Above the first data row, the drop goes after the last header row of the parent group. With
    /// no headers, it goes before the first data row and the empty header list is used as the list.
    /// Below the last data row the logic mirrors this with footers. decreasedIndent is not changed.
    /// </summary>
    void GetDragTargetOverDataRow( DataRow target, ref RowList rowList, ref Row targetRow, ref bool before, ref int decreasedIndent )
    {
      GroupBase group = target.ParentGroup;
      DetailGrid parentGrid = target.ParentGrid;
      if( before )
      {
        rowList = group.HeaderRows;
        if( rowList.Count > 0 )
        {
          before = false;
          targetRow = rowList[ rowList.Count - 1 ];
        }
        else
        {
          targetRow = parentGrid.DataRows[ 0 ];
        }
      }
      else
      {
        rowList = group.FooterRows;
        if( rowList.Count > 0 )
        {
          before = true;
          targetRow = rowList[ 0 ];
        }
        else
        {
          targetRow = parentGrid.DataRows[ parentGrid.DataRows.Count - 1 ];
        }
      }
    }

    /// <summary>
    /// Over a group margin, the default target is the end of the header list (or the start of the
    /// footer list). Each row is then tested for whether the point lies within its height, with
    /// upper and lower halves choosing the side.
    /// </summary>
    void GetDragTargetOverGroupMargin( Point dragPoint, GroupMargin target, ref RowList rowList, ref Row targetRow, ref bool before, ref int decreasedIndent )
    {
      if( before )
      {
        rowList = target.ParentGroup.HeaderRows;
        if( rowList.Count > 0 )
        {
          before = false;
          targetRow = rowList[ rowList.Count - 1 ];

          foreach( Row row in rowList )
          {
            Point point = row.PointToClient( dragPoint );
            if( point.Y >= 0 )
            {
              if( point.Y <= row.ClientRectangle.Bottom )
              {
                targetRow = row;
                if( point.Y < row.ClientRectangle.Height / 2 )
                {
                  before = true;
                }
              }
            }
          }
        }
        else
        {
          // When the margin's group has no header rows, the method descends through first child
          // groups until one has headers. The target becomes that group's first header row, or
          // else the first data row. rowList stays the margin group's own empty list and before
          // stays true.
          Group group = target.ParentGroup as Group;
          RowList groupRowList = rowList;
          while( ( group != null ) && ( groupRowList.Count == 0 ) )
          {
            if( group.Groups.Count > 0 )
            {
              group = group.Groups[ 0 ];
              groupRowList = group.HeaderRows;
            }
            else
            {
              group = null;
            }
          }

          if( groupRowList.Count > 0 )
          {
            targetRow = groupRowList[ 0 ];
          }
          else
          {
            targetRow = target.ParentGrid.DataRows[ 0 ];
          }
        }
      }
      else
      {
        // Footer side: the default is before the first footer row, switched to after when the
        // point is in the lower half of the row it falls on.
        rowList = target.ParentGroup.FooterRows;
        if( rowList.Count > 0 )
        {
          before = true;
          targetRow = rowList[ 0 ];

          foreach( Row row in rowList )
          {
            Point point = row.PointToClient( dragPoint );
            if( point.Y >= 0 )
            {
              if( point.Y <= row.ClientRectangle.Bottom )
              {
                targetRow = row;
                if( point.Y >= row.ClientRectangle.Height / 2 )
                {
                  before = false;
                }
              }
            }
          }
        }
        else
        {
          // With no footer rows, the target becomes the last footer row of the first nested group
          // that has any, or else the last data row.
          Group group = target.ParentGroup as Group;
          RowList groupRowList = rowList;
          while( ( group != null ) && ( groupRowList.Count == 0 ) )
          {
            if( group.Groups.Count > 0 )
            {
              group = group.Groups[ 0 ];
              groupRowList = group.FooterRows;
            }
            else
            {
              group = null;
            }
          }

          if( groupRowList.Count > 0 )
          {
            targetRow = groupRowList[ groupRowList.Count - 1 ];
          }
          else
          {
            targetRow = target.ParentGrid.DataRows[ target.ParentGrid.DataRows.Count - 1 ];
          }
        }
      }
    }

    /// <summary>
    /// Defers loading to the application's idle event. While the handler field is non-null, further
    /// calls do nothing, so repeated requests before idle result in a single subscription.
    /// </summary>
    void LoadIDEGrid()
    {
      if( m_delayedLoadIDEGridHandler == null )
      {
        m_delayedLoadIDEGridHandler = new EventHandler( this.m_delayedLoadIDEGrid_Idle );
        Application.Idle += m_delayedLoadIDEGridHandler;
      }
    }

    /// <summary>
    /// Loads each top-level persisted detail template; each call recurses into its own child
    /// templates.
    /// </summary>
    void LoadIDEDetailGrids()
    {
      foreach( DetailGrid persistedDetailGridTemplate in this.PersistedGridControl.DetailGridTemplates )
      {
        this.LoadIDEDetailGrids( persistedDetailGridTemplate );
      }
    }

    /// <summary>
    /// Builds the editor for one persisted detail template and attaches it under its parent. The
    /// steps are: register the editor, create its data row template, copy properties, load rows,
    /// groups, styles and columns, then load child templates.
    /// </summary>
    void LoadIDEDetailGrids( DetailGrid persistedDetailGridTemplate )
    {
      DetailGridEditor builtDetailGrid = new DetailGridEditor( persistedDetailGridTemplate );
      builtDetailGrid.CollapsedChanged += new EventHandler( builtDetailGrid_CollapsedChanged );

      if( this.IsMasterGrid( persistedDetailGridTemplate.ParentGrid ) )
      {
        this.IDEGridControl.DetailGridTemplates.Add( builtDetailGrid );
      }
      else
      {
        // A nested template's parent editor is found through the dictionary. This relies on the
        // parent having been registered earlier, which the recursion at the end of this method
        // ensures.
        DetailGridEditor parentIDEDetailGrid = ( DetailGridEditor )this.GetTemplateEditorOf( persistedDetailGridTemplate.ParentGrid );
        parentIDEDetailGrid.DetailGridTemplates.Add( builtDetailGrid );
      }

      this.AddToTemplateEditorDictionary( builtDetailGrid, persistedDetailGridTemplate );

      // The data row template is created with the persisted template's exact type, which must have
      // a constructor accepting a DesignRowSelector.
      builtDetailGrid.DataRowTemplate = ( DataRow )Activator.CreateInstance(
         persistedDetailGridTemplate.DataRowTemplate.GetType(), new DesignRowSelector() );

      this.CopyComponentProperties( persistedDetailGridTemplate, builtDetailGrid );
      this.CopyComponentProperties( persistedDetailGridTemplate.SideMargin, builtDetailGrid.SideMargin );
      this.CopyComponentProperties( persistedDetailGridTemplate.BottomMargin, builtDetailGrid.BottomMargin );
      this.CopyComponentProperties( persistedDetailGridTemplate.TopMargin, builtDetailGrid.TopMargin );

      this.LoadRows( persistedDetailGridTemplate.HeaderRows, builtDetailGrid.HeaderRows );

      GroupEditor currentIDEGroup = null;
      foreach( Group persistedGroup in persistedDetailGridTemplate.GroupTemplates )
      {
        // Each group editor is created from the previous one, so the group templates form a chain.
        // A null result skips that group's rows and is passed on to the next call.
        currentIDEGroup = this.AddGroupEditor( currentIDEGroup, persistedGroup );

        if( currentIDEGroup != null )
        {
          this.LoadRows( persistedGroup.HeaderRows, currentIDEGroup.HeaderRows );
          this.LoadRows( persistedGroup.FooterRows, currentIDEGroup.FooterRows );
        }
      }

      this.CopyComponentProperties( persistedDetailGridTemplate.DataRowTemplate, builtDetailGrid.DataRowTemplate );
      // Applied after the property copy, so copied values cannot re-enable making the template row
      // current or selected in the designer.
      builtDetailGrid.DataRowTemplate.CanBeCurrent = false;
      builtDetailGrid.DataRowTemplate.CanBeSelected = false;
      this.SubscribeToRowEvents( builtDetailGrid.DataRowTemplate, true );

      foreach( VisualGridElementStyle persistedStyle in persistedDetailGridTemplate.DataRowTemplateStyles )
      {
        this.AddDataRowStyleEditor( builtDetailGrid, -1, persistedStyle );
      }

      this.LoadRows( persistedDetailGridTemplate.FooterRows, builtDetailGrid.FooterRows );

      this.UpdateColumnComponents( persistedDetailGridTemplate, builtDetailGrid, false );

      this.CreateEmptyDetailColumn( builtDetailGrid, false );
      this.UpdateDataRowComponent( persistedDetailGridTemplate, builtDetailGrid, false );

      // Sort order is rebuilt by FieldName from the persisted template. Persisted sorted columns
      // with no matching editor column are skipped.
      builtDetailGrid.SortedColumns.Clear();

      foreach( Column persistedSortedColumn in persistedDetailGridTemplate.SortedColumns )
      {
        Column ideColumn = builtDetailGrid.Columns[ persistedSortedColumn.FieldName ];
        if( ideColumn != null )
        {
          builtDetailGrid.SortedColumns.Add( ideColumn, ( persistedSortedColumn.SortDirection == SortDirection.Ascending ) );
        }
      }

      // Children load after this grid's dictionary entry exists, which is what lets them find
      // their parent editor.
      foreach( DetailGrid persistedChildGrid in persistedDetailGridTemplate.DetailGridTemplates )
      {
        this.LoadIDEDetailGrids( persistedChildGrid );
      }
    }
  }
}
