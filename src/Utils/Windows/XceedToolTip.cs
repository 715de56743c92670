/*
 * A floating tooltip in the system info colors that sizes itself to its text and stays inside the
 * screen's working area. Calls go through SetToolTip: empty text hides the window, while new text
 * is measured, the window is resized with a margin, optionally placed under the pointer, clamped
 * and shown. OnPaint then draws a frame and the text at that same margin.
 */
using System;

using System.Windows.Forms;
using System.Drawing;

using Xceed.Grid;

namespace Xceed.Utils.Windows
{
  internal class XceedToolTip : FloatingWindow
  {
    private const int Margin = 2;
    /// <summary>
    /// Gap between the pointer and the window; zero when the owner-only constructor is used.
    /// </summary>
    int m_verticalMargin;
    bool m_autoLocation = true;
    string m_toolTipText = string.Empty;

    public XceedToolTip( Form owner )
      : base( owner )
    {
      this.BackColor = SystemColors.Info;
      this.ForeColor = SystemColors.InfoText;
    }

    public XceedToolTip( int verticalMargin, Form owner )
      : this( owner )
    {
      m_verticalMargin = verticalMargin;
    }

    public bool AutoLocation
    {
      get { return m_autoLocation; }
      set { m_autoLocation = value; }
    }

    public void SetToolTip( string toolTip )
    {
      if( ( toolTip == null ) || ( toolTip == string.Empty ) )
      {
        HideWindow();
        m_toolTipText = string.Empty;
        return;
      }
      
      // Unchanged text skips measuring and moving, so the window stays put.
      if( toolTip != m_toolTipText )
      {
        m_toolTipText = toolTip;

        using( Graphics graphics = this.CreateGraphics() )
        {
          SizeF newSize = graphics.MeasureString( m_toolTipText, this.Font );

          this.Width = Convert.ToInt32( newSize.Width ) + Margin * 2;
          this.Height = Convert.ToInt32( newSize.Height ) + Margin * 2;

          if( m_autoLocation )
          {
            this.Top = Control.MousePosition.Y + m_verticalMargin;
            // Centers on the pointer; with the pointer at x 500 and width 100, Left is 450.
            this.Left = Control.MousePosition.X - this.Width / 2;
          }

          Rectangle workingArea = Screen.FromPoint( this.Location ).WorkingArea;

          if( this.Right > workingArea.Right )
            this.Left = workingArea.Right - this.Width;

          if( this.Left < workingArea.Left )
            this.Left = workingArea.Left;

          // A window that would run off the bottom flips above the pointer by the same gap.
          if( this.Bottom > workingArea.Bottom )
            this.Top = Control.MousePosition.Y - Height - m_verticalMargin;

          if( this.Top < workingArea.Top )
            this.Top = workingArea.Top;
        }

        if( !this.Visible )
          ShowWindow();

        this.Invalidate();
      }
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      base.OnPaint( e );

      Rectangle rect = this.ClientRectangle;
      // Shrinking by one keeps the frame's right and bottom edges inside the client area.
      rect.Width -= 1;
      rect.Height -= 1;

      e.Graphics.DrawRectangle( SystemPens.WindowFrame, rect );
      e.Graphics.DrawString( m_toolTipText, this.Font, SystemBrushes.FromSystemColor (SystemColors.InfoText), Margin, Margin );
    }
  }
}
