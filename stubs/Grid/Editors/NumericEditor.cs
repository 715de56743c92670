// Stand-in of the grid runtime library's numeric cell editor and of its numeric text box: a
// component holding the text box that serves as the template of its cell editors; the grid's
// plain text box keeps to the template's range. Left out: its own cell editing, and the meaning of
// the constructor's flag (it is ignored).
using Xceed.Editors;

namespace Xceed.Grid.Editors
{
  public class NumericEditor : CellEditorManager
  {
    public NumericEditor( bool option )
    {
      m_templateControl = new GridNumericTextBox();
    }

    public GridNumericTextBox TemplateControl
    {
      get
      {
        return m_templateControl;
      }
    }

    private GridNumericTextBox m_templateControl;
  }

  public class GridNumericTextBox : WinNumericTextBox
  {
  }
}
