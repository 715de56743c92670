using System;

using System.Windows.Forms;
using System.Drawing;

namespace Xceed.Utils.Windows
{
  /// <summary>
  /// Borderless window owned by a form that shows without taking the focus, partly transparent by
  /// its alpha factor. SetLocation places it so that TranslationPoint (a point inside the window)
  /// falls on the given screen point.
  /// </summary>
  internal class FloatingWindow : Form
  {
    private Point m_translationPoint = Point.Empty;
    private bool m_hideOnLeave;

    public FloatingWindow( Form owner )
      : this( 1.0, owner )
    {
    }

    public FloatingWindow( double alphaFactor, Form owner )
    {
      this.FormBorderStyle = FormBorderStyle.None;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.Manual;
      this.ControlBox = false;
      this.Opacity = alphaFactor;
      this.Owner = owner;
    }

    public Point TranslationPoint
    {
      get { return m_translationPoint; }
      set { m_translationPoint = value; }
    }

    protected override bool ShowWithoutActivation
    {
      get { return true; }
    }

    public void ShowWindow()
    {
      if( !this.Visible )
        this.Show();
    }

    public void HideWindow()
    {
      this.HideWindow( false );
    }

    /// <summary>
    /// Hides the window; on a mouse leave (mouseLeave), not while the pointer is over the window,
    /// which then hides as the pointer leaves it.
    /// </summary>
    public void HideWindow( bool mouseLeave )
    {
      m_hideOnLeave = mouseLeave && this.Bounds.Contains( Control.MousePosition );

      if( this.Visible && !m_hideOnLeave )
        this.Hide();
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      base.OnMouseLeave( e );

      if( m_hideOnLeave )
        this.HideWindow( false );
    }

    public void SetLocation( Point screenPoint )
    {
      this.Location = new Point( screenPoint.X - m_translationPoint.X, screenPoint.Y - m_translationPoint.Y );
    }
  }
}
