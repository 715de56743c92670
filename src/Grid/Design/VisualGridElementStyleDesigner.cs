/*
 * Gives a grid element style a designer verb that inserts a data row style, passing this style
 * along. When the verb runs, the Editor property scans every open grid editor for one whose grids
 * contain this style. The handler then asks that editor which detail grid holds the style and
 * inserts into either the master grid or that detail grid.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Xceed.Grid.Design
{
  internal class VisualGridElementStyleDesigner : ComponentDesigner
  {
    public override System.ComponentModel.Design.DesignerVerbCollection Verbs
    {
      get
      {
        // A new collection is built on every get.
        System.ComponentModel.Design.DesignerVerbCollection verbs = new System.ComponentModel.Design.DesignerVerbCollection() ;
        verbs.AddRange( new System.ComponentModel.Design.DesignerVerb[] 
        { 
          new System.ComponentModel.Design.DesignerVerb( "Insert data row style", new EventHandler( StyleDesigner_InsertStyle ) ),
        } );
        return verbs;
      }
    }

    /// <summary>
    /// Finds the editor of the first open grid that holds this style, in its own DataRowTemplateStyles
    /// or in a detail grid's at any depth; throws if none does.
    /// </summary>
    private GridControlEditor Editor
    {
      get
      {
        GridControl grid = null;
        foreach( GridControl control in Xceed.Grid.Design.AllEditors.Editors.Keys )
        {
          if( ( ( GridControlEditor )Xceed.Grid.Design.AllEditors.Editors[ control ] ).GetContainingDetailGridOf( ( VisualGridElementStyle )Component ) != null )
          {
            grid = control;
            break;
          }
        }

        if (grid == null)
        {
          throw new Exception("Internal error in the grid designer. (70)");
        }
        return Xceed.Grid.Design.AllEditors.Editors[ grid ] as GridControlEditor;
      }
    }

    private void StyleDesigner_InsertStyle(object sender, System.EventArgs e)
    {
      GridControlEditor editor = Editor;
      DetailGrid detailGrid = editor.GetContainingDetailGridOf( ( VisualGridElementStyle )Component );
      // The master grid takes the overload without a detail grid; any other holder is passed
      // explicitly.
      if( editor.IsMasterGrid( detailGrid ) )
        editor.InsertDataRowStyle( ( VisualGridElementStyle )Component ) ;
      else
        editor.InsertDataRowStyle( detailGrid, ( VisualGridElementStyle )Component ) ;
    }
  }
}
