/*
 * Sizes its window to the images' total width and tallest height, paints them left to right, and
 * maps mouse points back to a tab index by walking the same widths. Mouse moves, leaving the
 * window and hiding it all go through SetHotTab. SetHotTab keeps a single hot index and turns each
 * change into leave and enter events plus a tooltip update. The tooltip is made on the first
 * non-empty tip and disposed with the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Xceed.Utils.Windows;

namespace Xceed.Grid.Design
{
  /// <summary>
  /// Floating strip of tabs, one per image, side by side and sized to the images. Raises the tab
  /// events with the index of the tab under the mouse, and shows that tab's tooltip.
  /// </summary>
  internal class SelectionTab : FloatingWindow
  {
    /// <summary>
    /// Empty arrays let painting and hit tests run before any images are set.
    /// </summary>
    private Image[] m_images = new Image[ 0 ];
    private string[] m_toolTips = new string[ 0 ];
    /// <summary>
    /// -1 means no tab is hot.
    /// </summary>
    private int m_hotTab = -1;
    private XceedToolTip m_toolTip;

    public SelectionTab( Form owner )
      : base( owner )
    {
    }

    public event TabEventHandler TabMouseDown;
    public event TabEventHandler TabMouseEnter;
    public event TabEventHandler TabMouseLeave;

    public Image[] Images
    {
      get { return m_images; }
      set
      {
        m_images = value;

        Size size = Size.Empty;

        // For example, images of 16 by 16 and 16 by 20 give a client size of 32 by 20.
        foreach( Image image in m_images )
        {
          size.Width += image.Width;
          size.Height = Math.Max( size.Height, image.Height );
        }

        this.ClientSize = size;
        this.Invalidate();
      }
    }

    public string[] ToolTips
    {
      get { return m_toolTips; }
      set { m_toolTips = value; }
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      base.OnPaint( e );

      int left = 0;

      foreach( Image image in m_images )
      {
        e.Graphics.DrawImage( image, left, 0, image.Width, image.Height );
        left += image.Width;
      }
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );

      int tab = this.GetTabAt( e.X, e.Y );

      // A press outside every image raises nothing.
      if( ( tab != -1 ) && ( this.TabMouseDown != null ) )
        this.TabMouseDown( this, new TabEventArgs( tab, e.Button ) );
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );
      this.SetHotTab( this.GetTabAt( e.X, e.Y ) );
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      base.OnMouseLeave( e );
      this.SetHotTab( -1 );
    }

    protected override void OnVisibleChanged( EventArgs e )
    {
      base.OnVisibleChanged( e );

      // Hidden under the mouse, the tab gets no MouseLeave.
      if( !this.Visible )
        this.SetHotTab( -1 );
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && ( m_toolTip != null ) )
        m_toolTip.Dispose();

      base.Dispose( disposing );
    }

    private int GetTabAt( int x, int y )
    {
      int left = 0;

      for( int i = 0 ; i < m_images.Length ; i++ )
      {
        int right = left + m_images[ i ].Width;

        // A point in a tab's column but below a shorter image hits nothing. With the 16 by 16 and
        // 16 by 20 images, (5, 18) gives -1 and (20, 18) gives 1.
        if( ( x >= left ) && ( x < right ) )
          return ( ( y >= 0 ) && ( y < m_images[ i ].Height ) ) ? i : -1;

        left = right;
      }

      return -1;
    }

    /// <summary>
    /// Raises TabMouseLeave for the tab the mouse left and TabMouseEnter for the one it entered,
    /// and shows the entered tab's tooltip.
    /// </summary>
    private void SetHotTab( int tab )
    {
      if( tab == m_hotTab )
        return;

      // Leave is raised before m_hotTab changes, so it carries the old index.
      if( ( m_hotTab != -1 ) && ( this.TabMouseLeave != null ) )
        this.TabMouseLeave( this, new TabEventArgs( m_hotTab, MouseButtons.None ) );

      m_hotTab = tab;

      // No tab, or a tab past the end of the tooltip array, yields an empty tip that clears the
      // one shown.
      string toolTip = ( ( tab != -1 ) && ( tab < m_toolTips.Length ) ) ? m_toolTips[ tab ] : string.Empty;

      if( ( toolTip != string.Empty ) && ( m_toolTip == null ) )
        m_toolTip = new XceedToolTip( 20, this );

      if( m_toolTip != null )
        m_toolTip.SetToolTip( toolTip );

      // Enter comes last, after the tooltip already shows the new tab's text.
      if( ( tab != -1 ) && ( this.TabMouseEnter != null ) )
        this.TabMouseEnter( this, new TabEventArgs( tab, MouseButtons.None ) );
    }
  }
}
