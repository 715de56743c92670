using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using Example;
using Xceed.Grid;

namespace Tests
{
  /// <summary>
  /// What the tests share: the example host, a grid added to it, a verb invoked by its text, a
  /// dialog's controls, and a modal dialog closed from a timer.
  /// </summary>
  internal static class HostTests
  {
    /// <summary>
    /// The example host's window, shown, with its design surface.
    /// </summary>
    public static DesignHost Open()
    {
      DesignHost host = new DesignHost();
      Form window = Program.CreateMainForm( host );
      window.Show();
      host.Surface.Disposed += delegate { window.Dispose(); };
      Settle();
      return host;
    }

    /// <summary>
    /// Adds a grid to the host's form and lets its designer finish its idle work.
    /// </summary>
    public static GridControl AddGrid( DesignHost host )
    {
      GridControl grid = ( GridControl )host.Add( typeof( GridControl ) );
      Settle();
      return grid;
    }

    /// <summary>
    /// Lets the message loop run, so the designers' idle work is done.
    /// </summary>
    public static void Settle()
    {
      for( int i = 0; i < 3; i++ )
      {
        Application.DoEvents();
        Application.RaiseIdle( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Selects the component, as a user does before choosing one of its verbs, and invokes the
    /// verb.
    /// </summary>
    public static void Invoke( DesignHost host, object component, string verbText )
    {
      host.Selection.SetSelectedComponents( new object[] { component } );
      DesignerVerb verb = host.VerbsOf( component ).Cast<DesignerVerb>().FirstOrDefault( v => v.Text == verbText );
      if( verb == null )
        throw new InvalidOperationException( "No verb " + verbText );
      verb.Invoke();
      Settle();
    }

    /// <summary>
    /// Adds a component to the host outside a verb, as a paste does: sited already, so the grid
    /// editors take it for the designed grid's.
    /// </summary>
    public static void Paste( DesignHost host, IComponent component )
    {
      new Container().Add( component );
      host.Host.Container.Add( component );
      Settle();
    }

        public static string[] VerbTexts( DesignHost host, object component )
    {
      return host.VerbsOf( component ).Cast<DesignerVerb>().Select( v => v.Text ).ToArray();
    }

    public static IEnumerable<Control> All( Control root )
    {
      return root.Controls.Cast<Control>().SelectMany( c => new[] { c }.Concat( All( c ) ) );
    }

    public static T Find<T>( Control root, string name ) where T : Control
    {
      return ( T )All( root ).Single( c => c.Name == name );
    }

    /// <summary>
    /// Runs the action; the first modal form it opens is handed to onShown, then closed.
    /// </summary>
    public static Form WithDialog( Action action, Action<Form> onShown )
    {
      Form shown = null;
      Timer timer = new Timer();
      timer.Interval = 100;
      timer.Tick += delegate
      {
        Form form = Application.OpenForms.Cast<Form>().LastOrDefault( f => f.Modal );
        if( form == null )
          return;
        timer.Stop();
        shown = form;
        try
        {
          onShown( form );
        }
        finally
        {
          if( form.Visible )
            form.Close();
        }
      };
      timer.Start();
      try
      {
        action();
      }
      finally
      {
        timer.Stop();
        timer.Dispose();
      }

      return shown;
    }
  }
}
