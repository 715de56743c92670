// Does the forms designer host's part: a design surface whose root is a form, components added
// the way a toolbox adds them, and the services that the designers ask for.
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Example
{
  public class DesignHost : IDisposable
  {
    private readonly DesignSurface m_surface;

    public DesignHost()
    {
      m_surface = new DesignSurface();
      m_surface.ServiceContainer.AddService( typeof( IUIService ), new UIService() );
      m_surface.ServiceContainer.AddService( typeof( IMenuCommandService ), new MenuCommandService( m_surface ) );
      m_surface.BeginLoad( typeof( Form ) );
      this.RootForm.Size = new System.Drawing.Size( 520, 420 );
    }

    public DesignSurface Surface
    {
      get { return m_surface; }
    }

    public IDesignerHost Host
    {
      get { return ( IDesignerHost )m_surface.GetService( typeof( IDesignerHost ) ); }
    }

    public Form RootForm
    {
      get { return ( Form )this.Host.RootComponent; }
    }

    public ISelectionService Selection
    {
      get { return ( ISelectionService )m_surface.GetService( typeof( ISelectionService ) ); }
    }

    /// <summary>
    /// Creates a component through the designer host, initialises it as a new component (so its
    /// designer's OnSetComponentDefaults runs) and puts a control on the form.
    /// </summary>
    public IComponent Add( Type componentType )
    {
      IComponent component = this.Host.CreateComponent( componentType );
      IComponentInitializer initializer = this.Host.GetDesigner( component ) as IComponentInitializer;
      if( initializer != null )
        initializer.InitializeNewComponent( new Hashtable() );

      Control control = component as Control;
      if( control != null )
      {
        control.Parent = this.RootForm;
        control.SetBounds( 8, 8 + 210 * ( this.RootForm.Controls.Count - 1 ), 480, 200 );
      }

      this.Selection.SetSelectedComponents( new object[] { component } );
      return component;
    }

    /// <summary>
    /// The verbs of the designer of a component.
    /// </summary>
    public DesignerVerbCollection VerbsOf( object component )
    {
      IDesigner designer = ( component is IComponent ) ? this.Host.GetDesigner( ( IComponent )component ) : null;
      return ( designer != null ) ? designer.Verbs : new DesignerVerbCollection();
    }

    public void Dispose()
    {
      m_surface.Dispose();
    }

    /// <summary>
    /// The host's UI service: messages and dialogs go to the screen.
    /// </summary>
    private class UIService : IUIService
    {
      private readonly IDictionary m_styles = new Hashtable();

      public IDictionary Styles { get { return m_styles; } }
      public bool CanShowComponentEditor( object component ) { return false; }
      public IWin32Window GetDialogOwnerWindow() { return null; }
      public void SetUIDirty() { }
      public bool ShowComponentEditor( object component, IWin32Window parent ) { return false; }
      public DialogResult ShowDialog( Form form ) { return form.ShowDialog(); }
      public void ShowError( string message ) { MessageBox.Show( message ); }
      public void ShowError( Exception ex ) { MessageBox.Show( ex.Message ); }
      public void ShowError( Exception ex, string message ) { MessageBox.Show( message ); }
      public void ShowMessage( string message ) { MessageBox.Show( message ); }
      public void ShowMessage( string message, string caption ) { MessageBox.Show( message, caption ); }
      public DialogResult ShowMessage( string message, string caption, MessageBoxButtons buttons ) { return MessageBox.Show( message, caption, buttons ); }
      public bool ShowToolWindow( Guid toolWindow ) { return false; }
    }
  }
}
