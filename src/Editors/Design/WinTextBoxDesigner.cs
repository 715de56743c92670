using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.Windows.Forms.Design;

namespace Xceed.Editors.Design
{
  /// <summary>
  /// Designer for the text box, and base of the combo box's designer: it offers the text box verbs
  /// and names the components that derived designers create.
  /// </summary>
  internal class WinTextBoxDesigner : ControlDesigner
  {
    /// <summary>
    /// A new verb collection is built on every read, so a derived designer can insert its own verbs
    /// into the one it gets. "About..." is always the last verb.
    /// </summary>
    public override DesignerVerbCollection Verbs
    {
      get
      {
        DesignerVerbCollection verbs = new DesignerVerbCollection();

        verbs.Add( new DesignerVerb( "About...", new EventHandler( WinTextBoxDesigner_About ) ) );

        return verbs;
      }
    }

    #region Protected Methods

    /// <summary>
    /// Returns a name that no component of the designer host's container uses: the base name with
    /// a lowered first letter, then a number. With trailingNumber, numbering starts at 1 (for
    /// example "dropDownButton1"); without it, the bare name is tried first.
    /// </summary>
    protected string CreateComponentName( string baseName, bool trailingNumber )
    {
      IDesignerHost host = ( IDesignerHost )this.GetService( typeof( IDesignerHost ) );
      string validName = Char.ToLower( baseName[ 0 ], CultureInfo.InvariantCulture ) + baseName.Substring( 1 );
      int i = trailingNumber ? 1 : 0;
      string componentName = trailingNumber ? validName + "1" : validName;

      while( host.Container.Components[ componentName ] != null )
      {
        i++;
        componentName = validName + i.ToString( CultureInfo.InvariantCulture );
      }

      return componentName;
    }

    #endregion

    #region Private Methods

    private void WinTextBoxDesigner_About( object sender, EventArgs e )
    {
      Xceed.Grid.Design.AboutBox box = new Xceed.Grid.Design.AboutBox();

      box.ShowDialog();
    }

    #endregion
  }
}
