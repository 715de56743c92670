// Does the forms designer host's part: a window with the design surface, a property grid that
// shows the selected components, and a menu of the selected component's designer verbs.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.Grid;

namespace Example
{
  public static class Program
  {
    [STAThread]
    public static void Main()
    {
      DesignHost host = new DesignHost();
      Form mainForm = CreateMainForm( host );
      host.Add( typeof( GridControl ) );
      host.Add( typeof( WinComboBox ) );
      Application.Run( mainForm );
    }

    public static Form CreateMainForm( DesignHost host )
    {
      Form mainForm = new Form();
      mainForm.Text = "Design host";
      mainForm.Size = new System.Drawing.Size( 900, 600 );

      PropertyGrid propertyGrid = new PropertyGrid();
      propertyGrid.Dock = DockStyle.Right;
      propertyGrid.Width = 300;
      propertyGrid.Site = new PropertyGridSite( host );

      Control view = ( Control )host.Surface.View;
      view.Dock = DockStyle.Fill;

      MenuStrip menu = new MenuStrip();
      ToolStripMenuItem verbsMenu = new ToolStripMenuItem( "Verbs" );
      verbsMenu.DropDownOpening += delegate
      {
        verbsMenu.DropDownItems.Clear();
        // Mono's context menus take their keys through the form of the control they are shown
        // on, when the focus is in that form: a verb gives the focus to the designed form first.
        foreach( DesignerVerb verb in host.VerbsOf( host.Selection.PrimarySelection ) )
        {
          DesignerVerb chosen = verb;
          verbsMenu.DropDownItems.Add( verb.Text, null, delegate { host.RootForm.Focus(); chosen.Invoke(); } );
        }
      };
      verbsMenu.DropDownItems.Add( "(none)" );
      menu.Items.Add( verbsMenu );
      // The designers' Delete command, as a forms designer's Edit menu offers it.
      menu.Items.Add( "Delete", null, delegate
      {
        ( ( IMenuCommandService )host.Surface.GetService( typeof( IMenuCommandService ) ) ).GlobalInvoke( StandardCommands.Delete );
      } );

      mainForm.Controls.Add( view );
      mainForm.Controls.Add( propertyGrid );
      mainForm.Controls.Add( menu );
      mainForm.MainMenuStrip = menu;

      host.Selection.SelectionChanged += delegate
      {
        object[] selected = new object[ host.Selection.SelectionCount ];
        host.Selection.GetSelectedComponents().CopyTo( selected, 0 );
        propertyGrid.SelectedObjects = selected;
      };

      // Mono's property grid stores the text picked or typed for a string property as it is;
      // .NET's passes it through the property's converter (a format name becomes its code).
      propertyGrid.PropertyValueChanged += delegate( object sender, PropertyValueChangedEventArgs e )
      {
        PropertyDescriptor property = e.ChangedItem.PropertyDescriptor;
        ITypeDescriptorContext context = e.ChangedItem as ITypeDescriptorContext;
        if( property == null || context == null || property.PropertyType != typeof( string ) || !( e.ChangedItem.Value is string ) )
          return;

        // The text is converted once, through a context whose Instance is the selected object, or
        // the array of them when several are selected, and the value is written to each.
        object[] owners = ( context.Instance == propertyGrid.SelectedObject ) ? propertyGrid.SelectedObjects : new object[] { context.Instance };
        object text = e.ChangedItem.Value;
        object value = property.Converter.ConvertFrom( new OwnerContext( context, ( owners.Length == 1 ) ? owners[ 0 ] : owners ), CultureInfo.CurrentCulture, text );
        if( !object.Equals( value, text ) )
        {
          foreach( object owner in owners )
            property.SetValue( owner, value );
        }
        propertyGrid.Refresh();
      };

      return mainForm;
    }

    /// <summary>
    /// The property grid's context for the selected object, or the array of selected objects.
    /// </summary>
    private class OwnerContext : ITypeDescriptorContext
    {
      private readonly ITypeDescriptorContext m_context;
      private readonly object m_owner;

      public OwnerContext( ITypeDescriptorContext context, object owner )
      {
        m_context = context;
        m_owner = owner;
      }

      public IContainer Container { get { return m_context.Container; } }
      public object Instance { get { return m_owner; } }
      public PropertyDescriptor PropertyDescriptor { get { return m_context.PropertyDescriptor; } }
      public void OnComponentChanged() { m_context.OnComponentChanged(); }
      public bool OnComponentChanging() { return m_context.OnComponentChanging(); }
      public object GetService( Type serviceType ) { return m_context.GetService( serviceType ); }
    }

    /// <summary>
    /// Gives the property grid the host's services, as a designer's property window has them.
    /// </summary>
    private class PropertyGridSite : ISite
    {
      private readonly DesignHost m_host;

      public PropertyGridSite( DesignHost host )
      {
        m_host = host;
      }

      public IComponent Component { get { return null; } }
      public IContainer Container { get { return null; } }
      public bool DesignMode { get { return false; } }
      public string Name { get; set; }

      public object GetService( Type serviceType )
      {
        return m_host.Surface.GetService( serviceType );
      }
    }
  }
}
