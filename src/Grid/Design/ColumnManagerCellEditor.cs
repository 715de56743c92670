using System;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid.Design
{
  /// <summary>
  /// Column manager cell of the designer's own grid. While the mouse is over it, a selection tab
  /// above it selects the persisted column; a deleted column's tab shows the deleted marker.
  /// </summary>
  internal class ColumnManagerCellEditor : ColumnManagerCell
  {
    public ColumnManagerCellEditor( Column parentColumn )
      : base( parentColumn )
    {
    }

    protected ColumnManagerCellEditor( ColumnManagerCellEditor template )
      : base( template )
    {
      m_deleted = template.m_deleted;
    }

    protected override Cell CreateInstance()
    {
      return new ColumnManagerCellEditor( this );
    }

    public void SetSelectionTab( bool deleted )
    {
      m_deleted = deleted;

      if( m_selectionTab != null )
        m_selectionTab.Images = new Image[] { this.TabImage };
    }

    private Image TabImage
    {
      get
      {
        return m_deleted ? GridControlEditor.DeletedBitmap : s_tabBitmap;
      }
    }

    protected override void OnMouseEnter( EventArgs e )
    {
      base.OnMouseEnter( e );

      if( m_selectionTab == null )
      {
        m_selectionTab = new SelectionTab( this.GridControl.FindForm() );
        m_selectionTab.ToolTips = new string[] { "Select the column" };
        m_selectionTab.Images = new Image[] { this.TabImage };
        m_selectionTab.TabMouseDown += new TabEventHandler( m_selectionTab_TabMouseDown );
      }

      Rectangle cellScreenLocation = this.RectangleToScreen( this.ClientRectangle );

      // The tab sits just above the cell, at its left edge.
      m_selectionTab.Left = cellScreenLocation.Left;
      m_selectionTab.Top = cellScreenLocation.Top - m_selectionTab.Height;

      if( Control.MouseButtons == MouseButtons.None )
        m_selectionTab.ShowWindow();
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      base.OnMouseLeave( e );

      // The tab stays while the mouse moves onto it.
      if( m_selectionTab != null )
        m_selectionTab.HideWindow( true );
    }

    private void m_selectionTab_TabMouseDown( object sender, TabEventArgs e )
    {
      m_selectionTab.HideWindow( false );

      // The designer's own grid is a direct child of its editor.
      GridControlEditor editor = ( GridControlEditor )this.GridControl.Parent;
      object persistedColumn = editor.GetComponentOfEditor( this.ParentColumn );
      if( persistedColumn != null )
        editor.SelectComponent( persistedColumn, false );
    }

    private static readonly Image s_tabBitmap = new Bitmap( typeof( GridControlEditor ), "Bitmaps.SelectGrid.bmp" );
    private SelectionTab m_selectionTab;
    private bool m_deleted;
  }
}
