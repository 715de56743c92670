/*
 * Makes the Enter key in this grid commit any pending edit on the current data row, move the
 * current cell one row down and one column right, and leave only that new row selected if it can
 * be selected.
 */
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.Grid.Editors;
using Xceed.Grid.Design;

namespace Xceed.Editors.Design
{
  internal class ItemsSelectorGridControl : GridControl
  {
    public ItemsSelectorGridControl()
      : base( typeof( ItemsSelectorGridControl ), new RowSelectorPane(), new FixedColumnSplitter() )
    {
    }

    protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
    {
      bool result = base.ProcessCmdKey( ref msg, keyData );

      if( keyData == ( Keys.Enter ) )
      {
        if( this.CurrentRow is DataRow )
        {
          (this.CurrentRow as DataRow).EndEdit();
        }

        this.MoveCurrentRow( VerticalDirection.Down );
        this.MoveCurrentColumn( Xceed.Grid.HorizontalDirection.Right );

        this.SelectedRows.Clear();
        if( this.CurrentRow.CanBeSelected == true )
        {
          this.SelectedRows.Add( this.CurrentRow );
        }

        // Enter counts as handled whatever the base processing returned.
        return true;
      }

      return result;
    }
  }
}
