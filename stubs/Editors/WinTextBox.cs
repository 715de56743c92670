// Stand-in of the runtime editors library's text boxes and panel: a plain control holding a
// System.Windows.Forms.TextBox as its text area. Left out: themes and painted borders, caret
// hiding (HideCaret is only kept), and numeric parsing, formatting and range checks
// (WinNumericTextBox only keeps its data type and bounds).
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Xceed.Editors
{
  [Designer( "Xceed.Editors.Design.WinTextBoxDesigner, Xceed.Grid.Design" )]
  public class WinTextBox : Xceed.UI.ThemedControl
  {
    protected override System.Drawing.Size DefaultSize
    {
      get { return new System.Drawing.Size( 120, 20 ); }
    }

    public WinTextBox()
    {
      m_textBoxArea = new TextBoxArea();
      m_textBoxArea.BorderStyle = BorderStyle.None;
      m_textBoxArea.Dock = DockStyle.Fill;
      m_textBoxArea.TextChanged += new EventHandler( this.TextBoxArea_TextChanged );
      this.Controls.Add( m_textBoxArea );
    }

    public TextBoxArea TextBoxArea
    {
      get
      {
        return m_textBoxArea;
      }
    }

    // The text lives in the text area.
    public override string Text
    {
      get
      {
        return m_textBoxArea.Text;
      }
      set
      {
        m_textBoxArea.Text = value;
      }
    }

    // Lays out the text area and side buttons once shown, also when the size was set while the
    // layout was suspended and resumed without performing it.
    protected override void OnCreateControl()
    {
      base.OnCreateControl();
      this.PerformLayout();
    }

    private void TextBoxArea_TextChanged( object sender, EventArgs e )
    {
      this.OnTextChanged( EventArgs.Empty );
    }

    private TextBoxArea m_textBoxArea;
  }

  public class TextBoxArea : TextBox
  {
    public bool HideCaret
    {
      get
      {
        return m_hideCaret;
      }
      set
      {
        m_hideCaret = value;
      }
    }

    private bool m_hideCaret;
  }

  public class WinNumericTextBox : WinTextBox
  {
    public Type DataType
    {
      get
      {
        return m_dataType;
      }
      set
      {
        m_dataType = value;
      }
    }

    public object MinValue
    {
      get
      {
        return m_minValue;
      }
      set
      {
        m_minValue = value;
      }
    }

    public object MaxValue
    {
      get
      {
        return m_maxValue;
      }
      set
      {
        m_maxValue = value;
      }
    }

    private Type m_dataType;
    private object m_minValue;
    private object m_maxValue;
  }

  public class WinPanel : Xceed.UI.ThemedControl
  {
  }
}
