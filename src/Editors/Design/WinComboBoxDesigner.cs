/*
 * Design-time support for WinComboBox. Construction unlocks the editor and grid licensers. A Set
 * items verb opens the ItemsSelector dialog, and new components get a host-created drop-down
 * button plus one string column. The designer also serves as its own IWindowsFormsEditorService,
 * showing dialogs modally and ignoring drop-down requests. After Initialize subscribes to the
 * change service, removing the drop-down button clears the combo's DropDownButton, and a change to
 * DataSource or DataMember clears the columns. PreFilterProperties swaps the DataSource descriptor
 * for one with attributes chosen by runtime version.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Xceed.Editors.Design
{
  internal class WinComboBoxDesigner : WinTextBoxDesigner, IServiceProvider, IWindowsFormsEditorService
  {
    #region Constructors

    public WinComboBoxDesigner()
    {
      Xceed.Editors.Licenser.Unlock();
      Xceed.Grid.Licenser.Unlock();
    }

    #endregion

    #region Private Methods

    private void WinComboBoxDesigner_About( object sender, System.EventArgs e )
    {
    }

    #endregion

    public override DesignerVerbCollection Verbs
    {
      get
      {
        DesignerVerbCollection verbs = base.Verbs;
        Xceed.Editors.WinComboBox winComboBox = (Xceed.Editors.WinComboBox)this.Component;

        // The new verb goes just before the last base verb. For example, with three base verbs it
        // is inserted at index 2, so the final base verb stays last.
        verbs.Insert( verbs.Count - 1, new System.ComponentModel.Design.DesignerVerb( "Set items...", new EventHandler( WinComboBoxDesigner_SetupItems ) ) );
        return verbs;
      }
    }

    public override void Initialize( IComponent component )
    {
      base.Initialize( component );

      IComponentChangeService m_changeService = ( IComponentChangeService )this.Component.Site.GetService( typeof( IComponentChangeService ) );

      // The removal and changing handlers are hooked only when the site offers a change service;
      // otherwise neither reaction below happens.
      if( m_changeService != null )
      {
        m_changeService.ComponentRemoving += new ComponentEventHandler( m_changeService_ComponentRemoving );
        m_changeService.ComponentChanging += new ComponentChangingEventHandler( m_changeService_ComponentChanging );
      }
    }

    public override void OnSetComponentDefaults()
    {
      Xceed.Editors.WinComboBox winComboBox = (Xceed.Editors.WinComboBox)this.Component;

      Xceed.Editors.WinButton dropDownButton = winComboBox.DropDownButton;
      // An existing drop-down button is taken out of SideButtons first, so the replacement does
      // not sit beside it.
      if( dropDownButton != null )
      {
        if( winComboBox.SideButtons.Contains( dropDownButton ) == true )
        {
          winComboBox.SideButtons.Remove( dropDownButton );
        }
      }

      IDesignerHost host = ( IDesignerHost )this.Component.Site.GetService( typeof( IDesignerHost ) );
      string name = CreateComponentName( "DropDownButton", true );
      // Creating the button through the designer host makes it a sited component on the design
      // surface rather than a plain object.
      dropDownButton = host.CreateComponent( typeof( Xceed.Editors.WinButton ), name ) as Xceed.Editors.WinButton;
      // The defaults are applied before the button joins SideButtons and becomes DropDownButton,
      // so it is fully set up when the combo first sees it.
      winComboBox.SetDropDownButtonDefaults( dropDownButton );
      winComboBox.SideButtons.Add( dropDownButton );
      winComboBox.DropDownButton = dropDownButton;
      // Each new combo starts with one string column named Column1.
      winComboBox.Columns.Add( new ColumnInfo( "Column1", typeof( System.String ) ) );
    }

    private void WinComboBoxDesigner_SetupItems( object sender, EventArgs e )
    {
      // Nothing happens when the designer has no control.
      if( this.Control != null )
      {
        Xceed.Editors.WinComboBox winComboBox = (Xceed.Editors.WinComboBox)this.Component;

        ItemsSelector ItemsSelector = new ItemsSelector( this, winComboBox );

        // The dialog is shown directly with ShowDialog here, not through an editor service.
        ItemsSelector.ShowDialog();

        if( System.Windows.Forms.DialogResult.OK == ItemsSelector.DialogResult )
        {
          // This uses the same notification bracket as the items type editor: both Changing calls
          // come before GetChoices and both Changed calls come after it.
          IComponentChangeService m_changeService = ( IComponentChangeService )this.GetService( typeof( IComponentChangeService ) );
          MemberDescriptor member = TypeDescriptor.GetProperties( winComboBox )[ "Columns" ];
          m_changeService.OnComponentChanging( winComboBox, member );
          MemberDescriptor itemsMember = TypeDescriptor.GetProperties( winComboBox )[ "Items" ];
          m_changeService.OnComponentChanging( winComboBox, itemsMember );
          ItemsSelector.GetChoices( winComboBox );
          m_changeService.OnComponentChanged( winComboBox, member, null, null );
          m_changeService.OnComponentChanged( winComboBox, itemsMember, null, null );
        }

        ItemsSelector.Dispose();
      }
    }

    #region IServiceProvider Members

    /// <summary>
    /// Requests for IWindowsFormsEditorService get this designer itself, so editors launched
    /// through it use the ShowDialog below; every other service comes from the base designer.
    /// </summary>
    object IServiceProvider.GetService( System.Type serviceType )
    {
      if( serviceType == typeof( IWindowsFormsEditorService ) )
      {
        return this;
      }
      else
      {
        return base.GetService( serviceType );
      }
    }

    #endregion

    #region IWindowsFormsEditorService Members

    /// <summary>
    /// Drop-down requests are ignored, and nothing is shown.
    /// </summary>
    public void DropDownControl( Control control )
    {
    }

    public void CloseDropDown()
    {
    }

    /// <summary>
    /// Shows the dialog modally with no owner and returns its result.
    /// </summary>
    public DialogResult ShowDialog( Form dialog )
    {
      return dialog.ShowDialog();
    }

    #endregion

    protected override void PreFilterProperties( IDictionary properties )
    {
      base.PreFilterProperties( properties );

      Version netVersion = System.Environment.Version;

      // On runtime 2 or later, DataSource gets copies of the attributes declared on IListSource.
      // For example, a runtime reporting version 4.0 takes this branch.
      if( netVersion.Major >= 2 )
      {
        object[] attribs = typeof( IListSource ).GetCustomAttributes( false );
        Attribute[] attribArray = new Attribute[ attribs.Length ];

        for( int i = 0; i < attribs.Length; i++ )
        {
          // Any element that is not an Attribute would become null in the array.
          attribArray[ i ] = attribs[ i ] as Attribute;
        }

        properties[ "DataSource" ] = TypeDescriptor.CreateProperty(
           typeof( Xceed.Editors.WinComboBox ),
           ( PropertyDescriptor )properties[ "DataSource" ],
           attribArray );
      }
      else
      {
        // The type name carries the loaded System.Design assembly's name.
        Attribute typeConverterAttrib =
           new TypeConverterAttribute( "System.Windows.Forms.Design.DataSourceConverter, " +
                                       typeof( ControlDesigner ).Assembly.FullName );

        properties[ "DataSource" ] = TypeDescriptor.CreateProperty(
           typeof( Xceed.Editors.WinComboBox ),
           ( PropertyDescriptor )properties[ "DataSource" ],
           typeConverterAttrib );
      }
    }

    private void m_changeService_ComponentRemoving( object sender, ComponentEventArgs e )
    {
      Xceed.Editors.WinComboBox winComboBox = this.Component as Xceed.Editors.WinComboBox;

      if( winComboBox != null )
      {
        // This handler fires for every component being removed; only the combo's own drop-down
        // button is acted on, and a null DropDownButton never matches.
        if( e.Component.Equals( winComboBox.DropDownButton ) == true )
        {
          // It prevents asking for confirmation when deleting associated DropDownButton
          PropertyDescriptor pd = TypeDescriptor.GetProperties( winComboBox )[ "DropDownButton" ];
          // Setting the property through its descriptor, rather than directly, lets the designer
          // see the change.
          pd.SetValue( winComboBox, null );
        }
      }
    }

    private void m_changeService_ComponentChanging( object sender, ComponentChangingEventArgs e )
    {
      Xceed.Editors.WinComboBox winComboBox = e.Component as Xceed.Editors.WinComboBox;

      // Only changes to this designer's own combo that name a specific member are considered.
      if( ( this.Component == winComboBox ) && ( winComboBox != null ) && ( e.Member != null ) )
      {
        // Before DataSource or DataMember changes, all columns are cleared between BeginInit and
        // EndInit; the finally block makes sure EndInit runs even if the clear throws.
        if( ( e.Member.Name == "DataSource" ) || ( e.Member.Name == "DataMember" ) )
        {
          try
          {
            ( ( ISupportInitialize )winComboBox ).BeginInit();
            winComboBox.Columns.Clear();
          }
          finally
          {
            ( ( ISupportInitialize )winComboBox ).EndInit();
          }
        }
      }
    }
  }
}
