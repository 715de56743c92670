// Stand-in of the grid runtime library's combo box cell editor: a component holding the combo box
// that serves as the template of its cell editors. Left out: all cell editing (creating, showing
// and reading back the editing control).
using System.ComponentModel;
using System.Drawing.Design;
using Xceed.Editors;

namespace Xceed.Grid.Editors
{
  public class ComboBoxEditor : CellEditorManager
  {
    public ComboBoxEditor()
    {
      m_templateControl = new WinComboBox();
    }

    public WinComboBox TemplateControl
    {
      get
      {
        return m_templateControl;
      }
    }

    // The template combo box's items.
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [Editor( "Xceed.Editors.Design.ItemsUIEditor, Xceed.Grid.Design", typeof( UITypeEditor ) )]
    public ComboBoxItemList Items
    {
      get
      {
        return m_templateControl.Items;
      }
    }

    private WinComboBox m_templateControl;
  }
}
