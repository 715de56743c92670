/*
 * Builds a design-time context menu with seven owner-drawn items, one per row kind that can be
 * added to a grid. Each item is paired by position with a bitmap loaded in the constructor. The
 * shared draw and measure handlers lay out a left strip, the item text and the image on the right.
 * Each click handler raises its matching public event if anyone has subscribed and stops there.
 * Otherwise it calls AddRow on the assigned GridControlEditor, so the editor must be set before
 * the default actions do anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Xceed.Utils.Drawing;

namespace Xceed.Grid.Design
{
  internal class AddRowContextMenu:ContextMenu
  {
    /// <summary>
    /// Defaults the verb to "Add", giving captions such as "Add Text Row".
    /// </summary>
    public AddRowContextMenu()
        : this("Add")
    {
    }

    public AddRowContextMenu( string actionName )
      : base()
    {
      // Item order must match the m_menuImages indexes below, because the draw handler picks the
      // image by the item's position in the menu.
      MenuItem[] items = new MenuItem[] {
        new MenuItem( actionName + " Text Row", new EventHandler( AddTextRow_Click ) ),
        new MenuItem( actionName + " Value Row", new EventHandler( AddValueRow_Click ) ),
        new MenuItem( actionName + " Insertion Row", new EventHandler( AddInsertionRow_Click ) ),
        new MenuItem( actionName + " GroupBy Row", new EventHandler( AddGroupByRow_Click ) ),
        new MenuItem( actionName + " Column Manager Row", new EventHandler( AddColumnManagerRow_Click ) ),
        new MenuItem( actionName + " Group Manager Row", new EventHandler( AddGroupManagerRow_Click ) ),
        new MenuItem( actionName + " Summary Row", new EventHandler( AddSummaryRow_Click ) ) };

      // Each bitmap is read from a resource embedded in this type's assembly and scoped to its
      // namespace, so renaming or moving a resource breaks construction.
      m_menuImages[0] = new Bitmap( this.GetType(), "Bitmaps.TextRow.bmp" );
      m_menuImages[1] = new Bitmap( this.GetType(), "Bitmaps.ValueRow.bmp" );
      m_menuImages[2] = new Bitmap( this.GetType(), "Bitmaps.InsertionRow.bmp" );
      m_menuImages[3] = new Bitmap( this.GetType(), "Bitmaps.GroupByRow.bmp" );
      m_menuImages[4] = new Bitmap( this.GetType(), "Bitmaps.ColumnManagerRow.bmp" );
      m_menuImages[5] = new Bitmap( this.GetType(), "Bitmaps.GroupManagerRow.bmp" );
      m_menuImages[6] = new Bitmap( this.GetType(), "Bitmaps.SummaryRow.bmp" );

      foreach( MenuItem item in items )
      {
        // With OwnerDraw set, the menu paints nothing for these items, so both the size and the
        // look come from the two handlers attached here.
        item.OwnerDraw = true;
        item.DrawItem += new DrawItemEventHandler( AddAnyRow_DrawItem );
        item.MeasureItem += new MeasureItemEventHandler( AddAnyRow_MeasureItem );
      }

      this.MenuItems.AddRange( items );
    }

    /// <summary>
    /// Target of the default click actions; while it is null, a click with no event subscriber does
    /// nothing.
    /// </summary>
    public GridControlEditor GridControlEditor
    {
      get
      {
        return m_gridControlEditor;
      }
      set
      {
        m_gridControlEditor = value;
      }
    }

    private void AddAnyRow_DrawItem( object sender, DrawItemEventArgs e )
    {
      MenuItem item = ( MenuItem )sender;
      Rectangle bounds = e.Bounds;
      // The full-height bounds are split into a 20-pixel strip and the rest; for bounds at X 0
      // with width 200, the strip spans 0 to 20 and the right side starts at 20 with width 180.
      Rectangle leftSide = bounds;
      Rectangle rightSide = bounds;
      leftSide.Width = MenuLeftMargin;
      rightSide.Width -= MenuLeftMargin;
      rightSide.Offset( MenuLeftMargin, 0 );

      // Shrinks only the copy used for the selection box by one pixel at top and bottom; the two
      // halves were copied first and keep the full height.
      bounds.Inflate( 0, -1 );

      // Draw background, highlighting where needed
      if( ( e.State & DrawItemState.Selected ) == DrawItemState.Selected )
      {
        Color color = XceedColor.Merge( SystemColors.Highlight, 0.3f, SystemColors.Window );
        using( SolidBrush brush = new SolidBrush( color ) )
          e.Graphics.FillRectangle( brush, bounds );
        e.Graphics.DrawRectangle( SystemPens.Highlight, bounds );
      }
      else
      {
        Color leftColor = XceedColor.Merge( SystemColors.Control, 0.84f, SystemColors.Window );
        Color rightColor = XceedColor.Merge( SystemColors.ControlLightLight, 0.7f, SystemColors.ControlLight );
        using( SolidBrush brush = new SolidBrush( leftColor ) )
          e.Graphics.FillRectangle( brush, leftSide );
        using( SolidBrush brush = new SolidBrush( rightColor ) )
          e.Graphics.FillRectangle( brush, rightSide );
      }

      Size textSize = e.Graphics.MeasureString( item.Text, e.Font ).ToSize();
      StringFormat sF = new StringFormat();
      // Draws the character after an ampersand as underlined instead of printing the ampersand
      // itself.
      sF.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
      e.Graphics.DrawString( 
        item.Text,
        e.Font,
        SystemBrushes.ControlText,
        rightSide.Left + MenuTextOffsetWidth,
        rightSide.Top + ( rightSide.Height - textSize.Height ) / 2,
        sF);
      sF.Dispose();

      // e.Index is the item's position in this menu, which lines up with the seven bitmap slots
      // filled in the constructor.
      if( m_menuImages[e.Index] != null )
      {
        // The image goes at the left edge of an 80-pixel slot set 5 pixels in from the right, so a
        // narrower image still lines up with the others.
        e.Graphics.DrawImage(
          m_menuImages[e.Index],
          rightSide.Right - MenuImageWidthMax - MenuTextOffsetWidth,
          rightSide.Top + ( rightSide.Height - m_menuImages[e.Index].Height ) / 2
          );
      }
    }

    private void AddAnyRow_MeasureItem( object sender, MeasureItemEventArgs e )
    {
      MenuItem item = ( MenuItem )sender;
      // Measures with the font of the control the menu was opened on, so SourceControl must be set
      // whenever items are measured.
      Size size = e.Graphics.MeasureString( item.Text, item.GetContextMenu().SourceControl.Font ).ToSize();
      // Height is the larger of the text height and 18, plus 4; for example, 15-pixel text gives
      // 22.
      e.ItemHeight = Math.Max( size.Height, MenuImageHeightMax ) + 4;
      // We add 15 to the menu item width for the space the menu text is drawn with
      e.ItemWidth = size.Width + MenuLeftMargin + ( MenuTextOffsetWidth * 3 ) + MenuImageWidthMax;
    }

    /// <summary>
    /// All seven click handlers follow this pattern; only the row type and the two flags passed to
    /// AddRow differ, for example true, true for GroupBy rows and true, false for group manager
    /// rows.
    /// </summary>
    private void AddTextRow_Click( object sender, EventArgs e )
    {
      // If the event was sub-classed, 
      // make the editor utilize the new action
      if( AddTextRow != null )
      {
        AddTextRow( this, e );
        return;
      }

      // Perform default behavior for the action
      if( m_gridControlEditor != null )
      {
        m_gridControlEditor.AddRow( typeof( TextRow ), false, false );
      }
    }

    private void AddValueRow_Click( object sender, EventArgs e )
    {
      // If the event was sub-classed, 
      // make the editor utilize the new action
      if( AddValueRow != null )
      {
        AddValueRow( this, e );
        return;
      }

      // Perform default behavior for the action
      if( m_gridControlEditor != null )
      {
        m_gridControlEditor.AddRow( typeof( ValueRow ), false, false );
      }
    }

    private void AddInsertionRow_Click( object sender, EventArgs e )
    {
      // If the event was sub-classed, 
      // make the editor utilize the new action
      if( AddInsertionRow != null )
      {
        AddInsertionRow( this, e );
        return;
      }

      // Perform default behavior for the action
      if( m_gridControlEditor != null )
      {
        m_gridControlEditor.AddRow( typeof( InsertionRow ), false, false );
      }
    }

    private void AddGroupByRow_Click( object sender, EventArgs e )
    {
      // If the event was sub-classed, 
      // make the editor utilize the new action
      if( AddGroupByRow != null )
      {
        AddGroupByRow( this, e );
        return;
      }

      // Perform default behavior for the action
      if( m_gridControlEditor != null )
      {
        m_gridControlEditor.AddRow( typeof( GroupByRow ), true, true );
      }
    }

    private void AddColumnManagerRow_Click( object sender, EventArgs e )
    {
      // If the event was sub-classed, 
      // make the editor utilize the new action
      if( AddColumnManagerRow != null )
      {
        AddColumnManagerRow( this, e );
        return;
      }

      // Perform default behavior for the action
      if( m_gridControlEditor != null )
      {
        m_gridControlEditor.AddRow( typeof( ColumnManagerRow ), true, true );
      }
    }

    private void AddGroupManagerRow_Click( object sender, EventArgs e )
    {
      // If the event was sub-classed, 
      // make the editor utilize the new action
      if( AddGroupManagerRow != null )
      {
        AddGroupManagerRow( this, e );
        return;
      }

      // Perform default behavior for the action
      if( m_gridControlEditor != null )
      {
        m_gridControlEditor.AddRow( typeof( GroupManagerRow ), true, false );
      }
    }

    private void AddSummaryRow_Click( object sender, EventArgs e )
    {
      // If the event was sub-classed, 
      // make the editor utilize the new action
      if( AddSummaryRow != null )
      {
        AddSummaryRow( this, e );
        return;
      }

      // Perform default behavior for the action
      if( m_gridControlEditor != null )
      {
        m_gridControlEditor.AddRow( typeof( SummaryRow ), false, false );
      }
    }

    /// <summary>
    /// Subscribing to one of these events replaces the default AddRow call for that item.
    /// </summary>
    public event EventHandler AddTextRow;
    public event EventHandler AddValueRow;
    public event EventHandler AddInsertionRow;
    public event EventHandler AddGroupByRow;
    public event EventHandler AddColumnManagerRow;
    public event EventHandler AddGroupManagerRow;
    public event EventHandler AddSummaryRow;

    private const int MenuLeftMargin = 20;
    private const int MenuTextOffsetWidth = 5;
    private const int MenuTextOffsetHeight = 2;
    private const int MenuImageWidthMax = 80;
    private const int MenuImageHeightMax = 18;

    /// <summary>
    /// Seven slots, one per menu item, in constructor order.
    /// </summary>
    private Bitmap[] m_menuImages = new Bitmap[ 7 ];
    private GridControlEditor m_gridControlEditor;
  }
}
