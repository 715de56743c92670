/*
 * A group-by row for the design surface that sends every group edit to the GridControlEditor
 * holding the grid, not to the grid on screen. Its row selector is a DesignGroupByRowSelector. The
 * insert, move and remove overrides each resolve the persisted grid that the change targets. For
 * the master grid that is the editor's PersistedGridControl.RowSelectorPane.ParentGrid. For a
 * detail grid it is the DetailGridEditor's PersistedDetailGridTemplate. Each override calls
 * SynchronizeDesignGroupTemplates before applying the change through the editor. Insert differs in
 * that it computes its index before that call, while move and remove call it first.
 */
using System;
using System.Design;
using System.Windows.Forms;

namespace Xceed.Grid.Design
{
  internal class DesignGroupByRow : GroupByRow
  {
    public DesignGroupByRow()
      : base( new DesignGroupByRowSelector() )
    {
    }

    /// <summary>
    /// Tests the point against the DisplayRectangle of each group cell in turn. It returns true on
    /// the first cell that contains the point, and false when none does or the row has no cells.
    /// </summary>
    public bool IsOverCell( int x, int y )
    {
      foreach( GroupByCell groupCell in this.GetCells() )
      {
        if( groupCell.DisplayRectangle.Contains( x, y ) )
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Copy constructor reached through CreateInstance, so that cloned rows remain design rows and
    /// keep routing group edits to the editor.
    /// </summary>
    protected DesignGroupByRow( GroupByRow template )
      : base( template )
    {
    }

    protected override Row CreateInstance()
    {
      return new DesignGroupByRow( this );
    }

    /// <summary>
    /// The displayed grid only picks which persisted grid to change; the group itself is inserted
    /// into the persisted grid.
    /// </summary>
    protected override void InsertGroupCore( DetailGrid detailGrid, int index, string fieldName )
    {
      DetailGrid parentDetailGrid = null;

      DetailGridEditor currentDetailGridEditor = detailGrid as DetailGridEditor;

      if( !ParentGridEditor.IsMasterGrid( detailGrid ) )
      {
        parentDetailGrid = currentDetailGridEditor.PersistedDetailGridTemplate;
      }
      else
      {
        parentDetailGrid = ParentGridEditor.PersistedGridControl.RowSelectorPane.ParentGrid;
      }

      // An index of -1 means append at the end of the persisted grid's templates. For example,
      // with 2 existing GroupTemplates the index becomes 2.
      if( index == -1 )
      {
        index = parentDetailGrid.GroupTemplates.Count;
      }

      ParentGridEditor.SynchronizeDesignGroupTemplates();
      ParentGridEditor.InsertGroup( parentDetailGrid, index, fieldName );
    }

    protected override void MoveGroupCore( DetailGrid detailGrid, int index, int insertAt )
    {
      ParentGridEditor.SynchronizeDesignGroupTemplates();

      DetailGrid parentDetailGrid = null;

      DetailGridEditor currentDetailGridEditor = detailGrid as DetailGridEditor;

      if( !ParentGridEditor.IsMasterGrid( detailGrid ) )
      {
        parentDetailGrid = currentDetailGridEditor.PersistedDetailGridTemplate;
      }
      else
      {
        parentDetailGrid = ParentGridEditor.PersistedGridControl.RowSelectorPane.ParentGrid;
      }

      ParentGridEditor.MoveGroup( parentDetailGrid, index, insertAt );
    }

    /// <summary>
    /// Removal repeats the master-versus-detail choice made by insert and move, with the branches
    /// in the opposite order.
    /// </summary>
    protected override void RemoveGroupCore( DetailGrid detailGrid, int index )
    {
      ParentGridEditor.SynchronizeDesignGroupTemplates();

      if( ParentGridEditor.IsMasterGrid( detailGrid ) )
      {
        ParentGridEditor.RemoveGroup(
          ParentGridEditor.PersistedGridControl.RowSelectorPane.ParentGrid,
          index );
      }
      else
      {
        DetailGridEditor currentDetailGridEditor = detailGrid as DetailGridEditor;
        ParentGridEditor.RemoveGroup( currentDetailGridEditor.PersistedDetailGridTemplate, index );
      }
    }

    /// <summary>
    /// Walks up the Parent chain from the hosting GridControl until it reaches a GridControlEditor.
    /// It returns null when there is no GridControl or no such ancestor.
    /// </summary>
    private GridControlEditor ParentGridEditor
    {
      get
      {
        Control parentControl = this.GridControl;

        while( parentControl != null && !( parentControl is GridControlEditor ) )
        {
          parentControl = parentControl.Parent;
        }

        return parentControl as GridControlEditor;
      }
    }
  }
}
