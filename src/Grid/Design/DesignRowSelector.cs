/*
 * Handles mouse input for row selectors on the design surface. Press, drag threshold, hover
 * highlighting and glyph handling follow the same steps as in the group-by selector. In addition,
 * a right-button release in the default state opens the editor's context menu. The tooltip text
 * differs for data rows. For data rows in grids with at least one data-row template style, a
 * floating SelectionTab appears just left of the selector. Clicking that tab selects the matching
 * DataRowTemplate component. A static field records which tab was shown last, so that showing one
 * tab hides the previous one.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Design;
using System.Drawing;

namespace Xceed.Grid.Design
{
  internal class DesignRowSelector : RowSelector
  {
    public DesignRowSelector()
      : base()
    {
    }

    /// <summary>
    /// Pixels by which the tab reaches into the selector. With a selector whose screen left edge is
    /// 200 and a tab 20 wide, the tab's Left becomes 200 - 20 + 4 = 184, so its right edge sits 4
    /// pixels inside the selector.
    /// </summary>
    private const int HorizontalOverlapping = 4;

    /// <summary>
    /// Shared by all instances: the tab most recently made current. ShowSelectionTab hides it when
    /// another selector's tab takes over.
    /// </summary>
    private static SelectionTab s_currentSelectionTab = null;

    /// <summary>
    /// This selector's own tab. It is created on the first show and reused afterwards, along with
    /// its event wiring.
    /// </summary>
    private SelectionTab m_selectionTab = null;
    private Point m_beginDragPosition = Point.Empty;

    protected override RowSelector CreateInstance( Row parentRow )
    {
      return new DesignRowSelector( this, parentRow );
    }

    protected DesignRowSelector( DesignRowSelector template, Row parentRow )
      : base( template, parentRow )
    {
    }

    protected GridControlEditor ParentGridEditor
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

    protected override void OnMouseDown( MouseEventArgs e )
    {
      // Any press hides this selector's tab first, whether or not the press becomes a resize.
      if( m_selectionTab != null )
        m_selectionTab.HideWindow( false );

      if( this.MouseState == RowSelector.RowSelectorMouseState.ReSizing )
      {
        base.OnMouseDown( e );
      }
      else
      {
        m_beginDragPosition = new Point( e.X, e.Y );
        this.Capture = true;

        if( this.ParentGridEditor != null )
        {
          IComponent containerGridElement = this.ParentGridEditor.GetComponentOfEditor( this.Row );

          if( ( containerGridElement != null ) &&
            ( this.ParentGridEditor.GridElementComponentExist( containerGridElement ) ) )
          {
            this.ParentGridEditor.SelectComponent( containerGridElement, false );
          }
        }
      }
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      m_beginDragPosition = Point.Empty;

      this.Capture = false;

      // In the default state the base handler is skipped. A right release opens the editor's
      // context menu, and other buttons only clear the press and capture. Any other state, such as
      // resizing, is finished by the base class.
      if( this.MouseState == RowSelector.RowSelectorMouseState.Default )
      {
        if( ( e.Button == MouseButtons.Right ) && ( this.ParentGridEditor != null ) )
        {
          this.ParentGridEditor.ShowContextMenu();
        }
      }
      else
      {
        base.OnMouseUp( e );
      }
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      // The tab is refreshed only while no button is held, so dragging or resizing does not
      // reposition it.
      if( e.Button == MouseButtons.None )
      {
        ShowSelectionTab();
      }

      if( m_beginDragPosition == Point.Empty )
      {
        if( this.Row is DataRow )
        {
          if( this.ParentGridEditor.GridElementComponentExist(
            this.ParentGridEditor.PersistedGridControl.DataRowTemplate ) )
          {
            base.OnMouseMove( e );
          }
        }
        else
        {
          base.OnMouseMove( e );
        }
      }
      else
      {
        if( ( Math.Abs( e.X - m_beginDragPosition.X ) > 3 ) ||
          ( Math.Abs( e.Y - m_beginDragPosition.Y ) > 3 ) )
        {
          m_beginDragPosition = Point.Empty;
          this.ParentGridEditor.BeginDrag( this.Row );
        }
      }
    }

    protected override void OnMouseEnter( EventArgs e )
    {
      this.ParentGridEditor.ShowGridSelectionGlyph();
      this.ShowSelectionTab();

      // Data rows get text saying they cannot be moved and that resizing one resizes all rows when
      // styles are used. Other rows are described as movable.
      if( this.Row is DataRow )
      {
        this.ParentGridEditor.SetTooltip(
          "The RowSelectors are used to manage the rows in the grid." +
          Environment.NewLine +
          "You can : " + Environment.NewLine +
          "  • Select and resize each row using its corresponding RowSelector (the data rows cannot be moved)" + Environment.NewLine +
          "  • Show/Hide the RowSelectors by setting the Visible property of the " + Environment.NewLine +
          "         RowSelectorPane to false" + Environment.NewLine + Environment.NewLine +
          "Note that if you use data row styles and you resize one data row, all the data rows " + Environment.NewLine +
          "(data row styles) will be resized accordingly." );
      }
      else
      {
        this.ParentGridEditor.SetTooltip(
          "The RowSelectors are used to manage the rows in the grid." +
          Environment.NewLine +
          "You can : " + Environment.NewLine +
          "  • Select, move and resize each row using its corresponding RowSelector" + Environment.NewLine +
          "  • Hide the RowSelectors by setting the Visible property of the " + Environment.NewLine +
          "         RowSelectorPane to false" );
      }

      IComponent containerGridElement = this.ParentGridEditor.GetComponentOfEditor( this.Row );

      if( ( containerGridElement != null ) &&
        ( this.ParentGridEditor.GridElementComponentExist( containerGridElement ) ) )
      {
        this.ParentGridEditor.HighlightedElement = this.Row;
      }

      base.OnMouseEnter( e );
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      if( this.ParentGridEditor != null )
      {
        this.ParentGridEditor.HideGridSelectionGlyph();
        this.ParentGridEditor.SetTooltip( string.Empty );
        this.ParentGridEditor.HighlightedElement = null;
      }

      // Leaving the selector also hides its tab if one was created.
      if( m_selectionTab != null )
      {
        m_selectionTab.HideWindow( true );
      }

      base.OnMouseLeave( e );
    }

    /// <summary>
    /// Shows and positions this selector's tab, making it the current one. It exits early for
    /// non-data rows and for data rows whose grid has no DataRowTemplateStyles.
    /// </summary>
    private void ShowSelectionTab()
    {
      //Only show on the DataRow
      if( !( this.Row is DataRow )
        || ( ( ( DataRow )this.Row ).ParentGrid.DataRowTemplateStyles.Count < 1 ) )
        return;

      // The switch-over runs when there is no tab yet, the tab is hidden, or another selector's
      // tab is current. Otherwise only the position below is updated.
      if( m_selectionTab == null
        || !m_selectionTab.Visible
        || m_selectionTab != s_currentSelectionTab )
      {
        // Hides the tab that another selector showed, so that only one tab is visible at a time.
        if( s_currentSelectionTab != m_selectionTab )
        {
          s_currentSelectionTab.HideWindow( false );
        }

        if( m_selectionTab == null )
        {
          // The tab is created with the grid's form as its constructor argument. It is given one
          // tooltip and one image, loaded from an embedded resource found relative to this type's
          // namespace.
          m_selectionTab = new SelectionTab( this.GridControl.FindForm() );
          m_selectionTab.ToolTips = new string[] { "Select the datarow template" };

          m_selectionTab.Images = new Image[] { new Bitmap( this.GetType(),
            "Bitmaps.SelectDataRow.bmp" ) };

          m_selectionTab.TabMouseDown +=
            new TabEventHandler( m_selectionTab_TabMouseDown );

          m_selectionTab.TabMouseEnter +=
            new TabEventHandler( m_selectionTab_TabMouseEnter );

          m_selectionTab.TabMouseLeave +=
            new TabEventHandler( m_selectionTab_TabMouseLeave );
        }

        s_currentSelectionTab = m_selectionTab;
      }

      // The position is recomputed in screen coordinates on every call, so the tab follows the
      // selector when the grid scrolls or moves.
      Rectangle selectorScreenLocation = this.RectangleToScreen(
        this.ClientRectangle );

      m_selectionTab.Top = selectorScreenLocation.Top;
      m_selectionTab.Left = selectorScreenLocation.Left - m_selectionTab.Width + HorizontalOverlapping;

      // Form.MouseButtons reads the current global button state. The window is shown only when no
      // button is held, even though its position was already updated.
      if( Form.MouseButtons == MouseButtons.None )
        m_selectionTab.ShowWindow();
    }

    /// <summary>
    /// Hides the tab, then selects a persisted DataRowTemplate. For the master grid it uses the
    /// editor's PersistedGridControl. For a detail grid it uses the component the editor maps the
    /// row's displayed grid to.
    /// </summary>
    private void m_selectionTab_TabMouseDown( object sender, TabEventArgs e )
    {
      m_selectionTab.HideWindow( false );

      if( ParentGridEditor.IsMasterGrid( this.Row.ParentGrid ) )
      {
        ParentGridEditor.SelectComponent( ParentGridEditor.PersistedGridControl.DataRowTemplate, false );
      }
      else
      {
        DetailGrid detailGrid = null;
        detailGrid =
          ParentGridEditor.GetComponentOfEditor( this.Row.ParentGrid ) as DetailGrid;

        ParentGridEditor.SelectComponent( detailGrid.DataRowTemplate, false );
      }
    }

    private void m_selectionTab_TabMouseEnter( object sender, TabEventArgs e )
    {
      // While the pointer is over the tab, the highlight goes to the displayed grid's
      // DataRowTemplate, not to the persisted one.
      ParentGridEditor.HighlightedElement = this.Row.ParentGrid.DataRowTemplate;
    }

    private void m_selectionTab_TabMouseLeave( object sender, TabEventArgs e )
    {
      ParentGridEditor.HighlightedElement = null;
    }
  }
}
