// Stand-in of the runtime editors library's button: a plain control painted as a standard push
// button with its image or text, that passes its DialogResult to its form when clicked. Left out:
// themes, keyboard activation, and the looks that ButtonType names (they are only kept).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Editors
{
  public class WinButton : Xceed.UI.ThemedControl
  {
    public WinButton()
    {
      this.SetStyle( ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true );
    }

    public ButtonType ButtonType
    {
      get
      {
        return m_buttonType;
      }
      set
      {
        m_buttonType = value;
      }
    }

    public Image Image
    {
      get
      {
        return m_image;
      }
      set
      {
        m_image = value;
        this.Invalidate();
      }
    }

    public DialogResult DialogResult
    {
      get
      {
        return m_dialogResult;
      }
      set
      {
        m_dialogResult = value;
      }
    }

    // Control.CanSelect has no setter; this one turns the Selectable style on or off.
    public new bool CanSelect
    {
      get
      {
        return base.CanSelect;
      }
      set
      {
        this.SetStyle( ControlStyles.Selectable, value );
      }
    }

    protected override void OnClick( EventArgs e )
    {
      Form form = this.FindForm();

      if( ( form != null ) && ( m_dialogResult != DialogResult.None ) )
      {
        form.DialogResult = m_dialogResult;
      }

      base.OnClick( e );
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      ControlPaint.DrawButton( e.Graphics, this.ClientRectangle, this.Enabled ? ButtonState.Normal : ButtonState.Inactive );

      if( m_image != null )
      {
        int x = ( this.Width - m_image.Width ) / 2;
        int y = ( this.Height - m_image.Height ) / 2;

        if( this.Enabled )
        {
          e.Graphics.DrawImage( m_image, x, y, m_image.Width, m_image.Height );
        }
        else
        {
          ControlPaint.DrawImageDisabled( e.Graphics, m_image, x, y, this.BackColor );
        }
      }
      else
      {
        TextRenderer.DrawText( e.Graphics, this.Text, this.Font, this.ClientRectangle,
          this.Enabled ? this.ForeColor : SystemColors.GrayText,
          TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter );
      }

      base.OnPaint( e );
    }

    private ButtonType m_buttonType;
    private Image m_image;
    private DialogResult m_dialogResult = DialogResult.None;
  }

  // Kept by value: two button types are equal when both of their kinds are.
  public struct ButtonType
  {
    public ButtonType( ButtonBackgroundImageType backgroundImageType, ButtonImageType imageType )
    {
      m_backgroundImageType = backgroundImageType;
      m_imageType = imageType;
    }

    private readonly ButtonBackgroundImageType m_backgroundImageType;
    private readonly ButtonImageType m_imageType;
  }

  // The design code names these kinds by number only.
  public enum ButtonBackgroundImageType
  {
  }

  public enum ButtonImageType
  {
  }
}
