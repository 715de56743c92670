// Stand-in of the grid runtime library: the base elements. A grid element is a component that
// knows its grid control, parent grid and parent group, and keeps the values written to it.
// Visual elements get their bounds from the stand-in's plain layout (GridControl.PerformGridLayout);
// one made from a template raises its mouse events to the template's handlers. Theming,
// scrolling and editing are left out.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid
{
  [Designer( "Xceed.Grid.Design.GridElementDesigner, Xceed.Grid.Design" )]
  public class GridElement : Component, ISupportInitialize
  {
    internal GridControl m_gridControl;
    internal DetailGrid m_parentGrid;
    internal GroupBase m_parentGroup;
    private Color m_backColor = Color.Empty;
    private Color m_foreColor = Color.Empty;
    private Font m_font;
    private bool m_visible = true;

    public GridElement()
    {
    }

    protected GridElement( GridElement template )
    {
      if( template == null )
        return;

      m_backColor = template.m_backColor;
      m_foreColor = template.m_foreColor;
      m_font = template.m_font;
      m_visible = template.m_visible;
    }

    [Browsable( false )]
    public virtual GridControl GridControl
    {
      get
      {
        if( m_gridControl != null )
          return m_gridControl;

        if( m_parentGroup != null && m_parentGroup != this )
          return m_parentGroup.GridControl;

        return ( m_parentGrid != null && m_parentGrid != this ) ? m_parentGrid.GridControl : null;
      }
    }

    [Browsable( false )]
    public virtual DetailGrid ParentGrid
    {
      get { return m_parentGrid; }
    }

    internal virtual GridElement AmbientParent
    {
      get { return ( GridElement )m_parentGroup ?? m_parentGrid; }
    }

    /// <summary>
    /// The style whose colours and font come before the ambient parent's: a data row's style.
    /// </summary>
    internal virtual GridElementStyle AmbientStyle
    {
      get { return null; }
    }

    [ApplyToDesigner( true )]
    public Color BackColor
    {
      get
      {
        if( !m_backColor.IsEmpty )
          return m_backColor;
        if( this.AmbientStyle != null && !this.AmbientStyle.BackColor.IsEmpty )
          return this.AmbientStyle.BackColor;

        GridElement parent = this.AmbientParent;
        if( parent != null && parent != this )
          return parent.BackColor;

        return ( this.GridControl != null ) ? this.GridControl.BackColor : SystemColors.Window;
      }
      set
      {
        m_backColor = value;
        this.Invalidate();
      }
    }

    [Browsable( false )]
    public bool IsBackColorAmbient
    {
      get { return m_backColor.IsEmpty; }
    }

    public void ResetBackColor()
    {
      this.BackColor = Color.Empty;
    }

    /// <summary>
    /// Only a colour set on the element itself is kept; an ambient one is not.
    /// </summary>
    private bool ShouldSerializeBackColor()
    {
      return !m_backColor.IsEmpty;
    }

    [ApplyToDesigner( true )]
    public Color ForeColor
    {
      get
      {
        if( !m_foreColor.IsEmpty )
          return m_foreColor;
        if( this.AmbientStyle != null && !this.AmbientStyle.ForeColor.IsEmpty )
          return this.AmbientStyle.ForeColor;

        GridElement parent = this.AmbientParent;
        if( parent != null && parent != this )
          return parent.ForeColor;

        return ( this.GridControl != null ) ? this.GridControl.ForeColor : SystemColors.WindowText;
      }
      set { m_foreColor = value; }
    }

    public void ResetForeColor()
    {
      this.ForeColor = Color.Empty;
    }

    private bool ShouldSerializeForeColor()
    {
      return !m_foreColor.IsEmpty;
    }

    [ApplyToDesigner( true )]
    public Font Font
    {
      get
      {
        if( m_font != null )
          return m_font;
        if( this.AmbientStyle != null && this.AmbientStyle.Font != null )
          return this.AmbientStyle.Font;

        GridElement parent = this.AmbientParent;
        if( parent != null && parent != this )
          return parent.Font;

        return ( this.GridControl != null ) ? this.GridControl.Font : Control.DefaultFont;
      }
      set { m_font = value; }
    }

    public void ResetFont()
    {
      this.Font = null;
    }

    private bool ShouldSerializeFont()
    {
      return m_font != null;
    }

    [ApplyToDesigner( true )]
    public bool Visible
    {
      get { return m_visible; }
      set
      {
        if( m_visible == value )
          return;

        m_visible = value;
        this.Invalidate();
      }
    }

    internal virtual void Invalidate()
    {
      if( this.GridControl != null )
        this.GridControl.Invalidate();
    }

    public virtual void BeginInit()
    {
    }

    public virtual void EndInit()
    {
    }

    /// <summary>
    /// The element's type name.
    /// </summary>
    public override string ToString()
    {
      return this.GetType().FullName;
    }
  }

  public class VisualGridElement : GridElement
  {
    internal Rectangle m_bounds = Rectangle.Empty;
    private Borders m_borders = new Borders();
    private Image m_backgroundImage;
    private ContentAlignment m_backgroundImageAlignment = ContentAlignment.TopLeft;

    public VisualGridElement()
    {
    }

    protected VisualGridElement( VisualGridElement template )
      : base( template )
    {
      if( template == null )
        return;

      m_backgroundImage = template.m_backgroundImage;
      m_backgroundImageAlignment = template.m_backgroundImageAlignment;

      // Handlers on a template (the data row template's cells) go to the elements made from it.
      this.MouseDown = template.MouseDown;
      this.MouseUp = template.MouseUp;
      this.MouseMove = template.MouseMove;
      this.MouseEnter = template.MouseEnter;
      this.MouseLeave = template.MouseLeave;
      this.Click = template.Click;
      this.DoubleClick = template.DoubleClick;
    }

    public event MouseEventHandler MouseDown;
    public event MouseEventHandler MouseUp;
    public event MouseEventHandler MouseMove;
    public event EventHandler MouseEnter;
    public event EventHandler MouseLeave;
    public event EventHandler Click;
    public event EventHandler DoubleClick;

    private GridElementStyle m_hotVisualStyle = new GridElementStyle();

    public GridElementStyle HotVisualStyle
    {
      get { return m_hotVisualStyle; }
    }

    public Borders Borders
    {
      get { return m_borders; }
    }

    public Image BackgroundImage
    {
      get { return m_backgroundImage; }
      set { m_backgroundImage = value; }
    }

    public void ResetBackgroundImage()
    {
      m_backgroundImage = null;
    }

    public ContentAlignment BackgroundImageAlignment
    {
      get { return m_backgroundImageAlignment; }
      set { m_backgroundImageAlignment = value; }
    }

    public void ResetBackgroundImageAlignment()
    {
      m_backgroundImageAlignment = ContentAlignment.TopLeft;
    }

    /// <summary>
    /// Bounds in the grid control's client coordinates, as the last layout placed the element.
    /// </summary>
    [Browsable( false )]
    public Rectangle Bounds
    {
      get { return m_bounds; }
    }

    [Browsable( false )]
    public Rectangle DisplayRectangle
    {
      get { return m_bounds; }
    }

    [Browsable( false )]
    public Rectangle ClientRectangle
    {
      get { return new Rectangle( 0, 0, m_bounds.Width, m_bounds.Height ); }
    }

    public Rectangle ClientRectangleToGrid( Rectangle rectangle )
    {
      rectangle.Offset( m_bounds.Location );
      return rectangle;
    }

    public Point PointToClient( Point screenPoint )
    {
      Point gridPoint = ( this.GridControl != null ) ? this.GridControl.PointToClient( screenPoint ) : screenPoint;
      return new Point( gridPoint.X - m_bounds.X, gridPoint.Y - m_bounds.Y );
    }

    public Point PointToScreen( Point clientPoint )
    {
      Point gridPoint = new Point( clientPoint.X + m_bounds.X, clientPoint.Y + m_bounds.Y );
      return ( this.GridControl != null ) ? this.GridControl.PointToScreen( gridPoint ) : gridPoint;
    }

    public Rectangle RectangleToScreen( Rectangle clientRectangle )
    {
      return new Rectangle( this.PointToScreen( clientRectangle.Location ), clientRectangle.Size );
    }

    /// <summary>
    /// True while this element holds the grid's mouse capture.
    /// </summary>
    [Browsable( false )]
    public bool Capture
    {
      get { return ( this.GridControl != null ) && ( this.GridControl.m_capturedElement == this ); }
      set
      {
        if( this.GridControl == null )
          return;

        if( value )
          this.GridControl.m_capturedElement = this;
        else if( this.GridControl.m_capturedElement == this )
          this.GridControl.m_capturedElement = null;

        this.GridControl.Capture = value;
      }
    }

    protected virtual void OnMouseDown( MouseEventArgs e )
    {
      if( this.MouseDown != null )
        this.MouseDown( this, e );
    }

    protected virtual void OnMouseUp( MouseEventArgs e )
    {
      if( this.MouseUp != null )
        this.MouseUp( this, e );
    }

    protected virtual void OnMouseMove( MouseEventArgs e )
    {
      if( this.MouseMove != null )
        this.MouseMove( this, e );
    }

    protected virtual void OnMouseEnter( EventArgs e )
    {
      if( this.MouseEnter != null )
        this.MouseEnter( this, e );
    }

    protected virtual void OnMouseLeave( EventArgs e )
    {
      if( this.MouseLeave != null )
        this.MouseLeave( this, e );
    }

    protected virtual void OnClick( EventArgs e )
    {
      if( this.Click != null )
        this.Click( this, e );
    }

    protected virtual void OnDoubleClick( EventArgs e )
    {
      if( this.DoubleClick != null )
        this.DoubleClick( this, e );
    }

    internal void RaiseMouseDown( MouseEventArgs e ) { this.OnMouseDown( e ); }
    internal void RaiseMouseUp( MouseEventArgs e ) { this.OnMouseUp( e ); }
    internal void RaiseMouseMove( MouseEventArgs e ) { this.OnMouseMove( e ); }
    internal void RaiseMouseEnter() { this.OnMouseEnter( EventArgs.Empty ); }
    internal void RaiseMouseLeave() { this.OnMouseLeave( EventArgs.Empty ); }
    internal void RaiseClick() { this.OnClick( EventArgs.Empty ); }
    internal void RaiseDoubleClick() { this.OnDoubleClick( EventArgs.Empty ); }

    /// <summary>
    /// Paints the element's background; derived elements draw their content in PaintForeground.
    /// </summary>
    internal virtual void Paint( Graphics graphics )
    {
      if( m_bounds.Width <= 0 || m_bounds.Height <= 0 )
        return;

      Color backColor = ( this.IsHeader && this.IsBackColorAmbient ) ? SystemColors.Control : this.BackColor;
      using( Brush brush = new SolidBrush( backColor ) )
        graphics.FillRectangle( brush, m_bounds );

      this.PaintForeground( new GridPaintEventArgs( graphics, m_bounds ) );
      graphics.DrawRectangle( SystemPens.ControlDark, m_bounds.X, m_bounds.Y, m_bounds.Width - 1, m_bounds.Height - 1 );
    }

    /// <summary>
    /// Headers (row selectors, column and group-by headers) are painted in the control colour
    /// unless given their own.
    /// </summary>
    internal virtual bool IsHeader
    {
      get { return false; }
    }

    protected virtual void PaintForeground( GridPaintEventArgs e )
    {
    }
  }

  public class GridPaintEventArgs : EventArgs
  {
    private Graphics m_graphics;
    private Rectangle m_displayRectangle;

    public GridPaintEventArgs( Graphics graphics, Rectangle displayRectangle )
    {
      m_graphics = graphics;
      m_displayRectangle = displayRectangle;
    }

    public Graphics Graphics
    {
      get { return m_graphics; }
    }

    public Rectangle DisplayRectangle
    {
      get { return m_displayRectangle; }
    }
  }

  [TypeConverter( typeof( ExpandableObjectConverter ) )]
  public class Borders
  {
    private int m_left = 1;
    private int m_top = 1;
    private int m_right = 1;
    private int m_bottom = 1;

    public int Left { get { return m_left; } set { m_left = value; } }
    public int Top { get { return m_top; } set { m_top = value; } }
    public int Right { get { return m_right; } set { m_right = value; } }
    public int Bottom { get { return m_bottom; } set { m_bottom = value; } }
  }
}
