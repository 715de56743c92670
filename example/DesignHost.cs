// Does the forms designer host's part: a design surface whose root is a form, components added
// the way a toolbox adds them, and the services that the designers ask for.
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Example
{
  public class DesignHost : IDisposable
  {
    private readonly DesignSurface m_surface;
    private readonly Form m_rootForm;

    /// <summary>
    /// An exception in a window's message handling is reported, as a designer host does, rather
    /// than ending the application; Mono's control designers throw on some messages.
    /// </summary>
    static DesignHost()
    {
      Application.ThreadException += delegate( object sender, System.Threading.ThreadExceptionEventArgs e )
      {
        Console.Error.WriteLine( e.Exception );
      };
    }

    public DesignHost()
    {
      ServiceContainer services = new ServiceContainer();
      services.AddService( typeof( IUIService ), new UIService() );
      services.AddService( typeof( INameCreationService ), new NameCreationService() );
      m_surface = new DesignSurface( services );
      services.AddService( typeof( IMenuCommandService ), new MenuCommandService( m_surface ) );
      services.AddService( typeof( IDesignerLoaderService ), new LoaderService( ( IDesignerLoaderHost )this.Host ) );
      m_surface.BeginLoad( typeof( Form ) );
      m_rootForm = ( Form )this.Host.RootComponent;
      this.DetachMonoSelectionFrames();
      m_rootForm.WindowTarget = new MenuTrackingTarget( m_rootForm );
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
      get { return m_rootForm; }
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
      // Mono's designers leave InitializeNewComponent out; what it does for a new component is
      // OnSetComponentDefaults.
      ComponentDesigner designer = this.Host.GetDesigner( component ) as ComponentDesigner;
      if( designer != null )
#pragma warning disable 618
        designer.OnSetComponentDefaults();
#pragma warning restore 618

      Control control = component as Control;
      if( control != null )
      {
        this.HookChildControls( control, component );
        int top = 8;
        foreach( Control other in this.RootForm.Controls )
          top = Math.Max( top, other.Bottom + 8 );

        control.Parent = this.RootForm;
        control.SetBounds( 8, top, 480, control.Height );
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

    /// <summary>
    /// Does the forms designer's part for the controls inside a component's control: a mouse
    /// button that the component's designer does not leave to the control (its GetHitTest) selects
    /// that component, or the child itself when it is a component (a combo box's drop-down button).
    /// Mono's ControlDesigner.HookChildControls routes the messages of a designer's child controls
    /// to the designer, whose DefWndProc then hands them to the designer's own control, not to the
    /// child: the child is never sized nor painted. Such a child (not a component, which has its
    /// own designer) gets its own window target back for every other message.
    /// </summary>
    private void HookChildControls( Control parent, IComponent owner )
    {
      foreach( Control child in parent.Controls )
      {
        IWindowTarget target = child.WindowTarget;
        PropertyInfo oldTarget = target.GetType().GetProperty( "OldWindowTarget" );
        if( child.Site == null && oldTarget != null && target.GetType().Name == "WndProcRouter" )
          target = ( IWindowTarget )oldTarget.GetValue( target, null );
        IComponent childOwner = child.Site != null ? child : owner;
        child.WindowTarget = new ChildTarget( this, childOwner, target );
        this.HookChildControls( child, childOwner );
      }
    }

    private class ChildTarget : IWindowTarget
    {
      private static readonly MethodInfo GetHitTest = typeof( ControlDesigner ).GetMethod( "GetHitTest", BindingFlags.Instance | BindingFlags.NonPublic );
      private readonly DesignHost m_host;
      private readonly IComponent m_owner;
      private readonly IWindowTarget m_target;

      public ChildTarget( DesignHost host, IComponent owner, IWindowTarget target )
      {
        m_host = host;
        m_owner = owner;
        m_target = target;
      }

      public void OnHandleChange( IntPtr newHandle )
      {
        m_target.OnHandleChange( newHandle );
      }

      public void OnMessage( ref Message m )
      {
        // WM_LBUTTONDOWN to WM_MBUTTONDBLCLK; the designer's hit test takes screen coordinates.
        if( m.Msg < 0x201 || m.Msg > 0x209 || ( bool )GetHitTest.Invoke( m_host.Host.GetDesigner( m_owner ), new object[] { Control.MousePosition } ) )
          m_target.OnMessage( ref m );
        else if( m.Msg == 0x201 || m.Msg == 0x204 )
          m_host.Selection.SetSelectedComponents( new object[] { m_owner } );
      }
    }

    /// <summary>
    /// Mono's form designer draws a frame around each selected component and takes every one for
    /// a control; the grid's rows, columns and cells are not. Its handler is taken off the
    /// selection, so the host shows no frames.
    /// </summary>
    private void DetachMonoSelectionFrames()
    {
      Type frameServiceType = typeof( ComponentDesigner ).Assembly.GetType( "System.Windows.Forms.Design.IUISelectionService" );
      object frameService = ( frameServiceType == null ) ? null : m_surface.GetService( frameServiceType );
      MethodInfo handler = ( frameService == null ) ? null : frameService.GetType().GetMethod( "OnSelectionChanged", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public );
      if( handler != null )
        this.Selection.SelectionChanged -= ( EventHandler )Delegate.CreateDelegate( typeof( EventHandler ), frameService, handler );
    }

    /// <summary>
    /// While a context menu of a control on the form is open, Mono's menu takes the mouse through
    /// the form: the form's own message handling hands its mouse messages to the menu. Mono's form
    /// designer takes the form's messages first and keeps the mouse ones, so they go to the form
    /// itself while a menu is open.
    /// </summary>
    private class MenuTrackingTarget : IWindowTarget
    {
      private static readonly PropertyInfo ActiveTracker = typeof( Control ).GetProperty( "ActiveTracker", BindingFlags.Instance | BindingFlags.NonPublic );
      private readonly Control m_form;
      private readonly IWindowTarget m_designer;
      private readonly IWindowTarget m_own;

      public MenuTrackingTarget( Control form )
      {
        m_form = form;
        m_designer = form.WindowTarget;
        m_own = ( IWindowTarget )m_designer.GetType().GetProperty( "OldWindowTarget" ).GetValue( m_designer, null );
      }

      public void OnHandleChange( IntPtr newHandle )
      {
        m_designer.OnHandleChange( newHandle );
      }

      public void OnMessage( ref Message m )
      {
        // WM_MOUSEFIRST to WM_MOUSELAST.
        if( m.Msg >= 0x200 && m.Msg <= 0x20D && ActiveTracker.GetValue( m_form, null ) != null )
          m_own.OnMessage( ref m );
        else
          m_designer.OnMessage( ref m );
      }
    }

    /// <summary>
    /// Destroys the controls on the form (their designers go with them), then disposes the
    /// surface. Mono's form designer does not implement its own disposal, which ends the
    /// surface's.
    /// </summary>
    public void Dispose()
    {
      foreach( Control control in new ArrayList( this.RootForm.Controls ) )
      {
        if( control.Site != null )
          this.Host.DestroyComponent( control );
      }

      try
      {
        m_surface.Dispose();
      }
      catch( NotImplementedException )
      {
      }
    }

    /// <summary>
    /// The host's names: the type's name in camel case with the first number unused.
    /// </summary>
    private class NameCreationService : INameCreationService
    {
      public string CreateName( IContainer container, Type dataType )
      {
        string baseName = char.ToLowerInvariant( dataType.Name[ 0 ] ) + dataType.Name.Substring( 1 );
        for( int i = 1; ; i++ )
        {
          if( container == null || container.Components[ baseName + i ] == null )
            return baseName + i;
        }
      }

      public bool IsValidName( string name )
      {
        return CodeGenerator.IsValidLanguageIndependentIdentifier( name );
      }

      public void ValidateName( string name )
      {
        if( !this.IsValidName( name ) )
          throw new ArgumentException( "Invalid name: " + name );
      }
    }

    /// <summary>
    /// The loader's service. A reload ends, for the designers, as a load does: Mono's designer host
    /// raises LoadComplete again on EndLoad, and each designer rebuilds what it shows.
    /// </summary>
    private class LoaderService : IDesignerLoaderService
    {
      private readonly IDesignerLoaderHost m_host;

      public LoaderService( IDesignerLoaderHost host )
      {
        m_host = host;
      }

      public void AddLoadDependency() { }
      public void DependentLoadComplete( bool successful, ICollection errorCollection ) { }

      public bool Reload()
      {
        m_host.EndLoad( m_host.RootComponentClassName, true, null );
        return true;
      }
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
