/*
 * Handles mouse input for group-by row selectors on the design surface. A press that is not a
 * resize records the press point, captures the mouse and selects the row's design component. Later
 * moves either pass hover handling to the base or start an editor drag once the pointer travels
 * far enough. Releasing the button clears the pending press. Entering and leaving the selector
 * toggle the editor's selection glyph, tooltip and highlighted element. m_beginDragPosition is the
 * only state shared between the handlers, with Point.Empty meaning that no press is pending.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Design;
using System.Drawing;

namespace Xceed.Grid.Design
{
  internal class DesignGroupByRowSelector : RowSelector
  {
    public DesignGroupByRowSelector()
      : base()
    {
    }

    /// <summary>
    /// Client point of the press that may start a drag. Point.Empty means none is pending, so a
    /// press at client point (0,0) also reads as none.
    /// </summary>
    private Point m_beginDragPosition = Point.Empty;

    protected override RowSelector CreateInstance( Row parentRow )
    {
      return new DesignGroupByRowSelector( this, parentRow );
    }

    protected DesignGroupByRowSelector( DesignGroupByRowSelector template, Row parentRow )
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

    protected override void OnMouseDown( MouseEventArgs mouseArgs )
    {
      // A resize in progress is left entirely to the base handler. No press point is recorded, so
      // no drag can start from it.
      if( this.MouseState == RowSelector.RowSelectorMouseState.ReSizing )
      {
        base.OnMouseDown( mouseArgs );
      }
      else
      {
        m_beginDragPosition = new Point( mouseArgs.X, mouseArgs.Y );
        // Capturing keeps move and up events arriving here after the pointer leaves the selector,
        // so the drag threshold and the release are still seen.
        this.Capture = true;

        if( this.ParentGridEditor != null )
        {
          IComponent containerGridElement = this.ParentGridEditor.GetComponentOfEditor( this.Row );

          // The component is selected only when the editor both maps this row to one and still
          // holds it as a grid element.
          if( ( containerGridElement != null ) &&
            ( this.ParentGridEditor.GridElementComponentExist( containerGridElement ) ) )
          {
            this.ParentGridEditor.SelectComponent( containerGridElement, false );
          }
        }
      }
    }

    protected override void OnMouseUp( MouseEventArgs mouseArgs )
    {
      // Clearing the press point before the base call keeps a later plain hover from being taken
      // as a drag.
      m_beginDragPosition = Point.Empty;

      this.Capture = false;

      base.OnMouseUp( mouseArgs );
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      if( m_beginDragPosition == Point.Empty )
      {
        // Hover on a data row reaches the base only while the DataRowTemplate component still
        // exists in the editor. Other rows always reach it.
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
        // The drag starts once either axis moves more than 3 pixels. For a press at (10,10), a
        // move to (14,10) starts a drag, while (13,13) does not.
        if( ( Math.Abs( e.X - m_beginDragPosition.X ) > 3 ) ||
          ( Math.Abs( e.Y - m_beginDragPosition.Y ) > 3 ) )
        {
          // The press point is cleared before BeginDrag so that one press starts at most one drag.
          m_beginDragPosition = Point.Empty;
          this.ParentGridEditor.BeginDrag( this.Row );
        }
      }
    }

    protected override void OnMouseEnter( EventArgs e )
    {
      this.ParentGridEditor.ShowGridSelectionGlyph();
      this.ParentGridEditor.SetTooltip( this.Row, true );

      IComponent containerGridElement = this.ParentGridEditor.GetComponentOfEditor( this.Row );

      // Only rows backed by an existing component become the highlighted element.
      if( ( containerGridElement != null ) &&
        ( this.ParentGridEditor.GridElementComponentExist( containerGridElement ) ) )
      {
        this.ParentGridEditor.HighlightedElement = this.Row;
      }

      base.OnMouseEnter( e );
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      // Cleanup is skipped when the selector is no longer inside a GridControlEditor.
      if( this.ParentGridEditor != null )
      {
        this.ParentGridEditor.HideGridSelectionGlyph();
        this.ParentGridEditor.SetTooltip( string.Empty );
        this.ParentGridEditor.HighlightedElement = null;
      }

      base.OnMouseLeave( e );
    }
  }
}
