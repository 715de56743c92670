using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xceed.Grid;
using Xceed.Grid.Design;
using Xceed.Editors;

using Microsoft.Win32;
using System.ComponentModel.Design.Serialization;

namespace Xceed.Grid.Design
{
  /// <summary>
  /// Designer for GridControl; it adds verbs, associated components, hit testing and the DataSource
  /// converter.
  /// </summary>
  [ToolboxItem( false )]
  internal class GridControlDesigner : ControlDesigner
  {
    #region Constructors

    /// <summary>
    /// Both libraries are unlocked before any designer work creates grid or editor components.
    /// </summary>
    public GridControlDesigner()
    {
      // Unlock the grid components
      Licenser.Unlock();
      
      // Unlock the editors.
      Xceed.Editors.Licenser.Unlock();
    }

    #endregion

    #region ControlDesigner Members

    /// <summary>
    /// Asks the host's inheritance service, as the component designer does; Mono's control
    /// designer does not implement this property.
    /// </summary>
    protected override InheritanceAttribute InheritanceAttribute
    {
      get
      {
        IInheritanceService inheritanceService = ( IInheritanceService )this.GetService( typeof( IInheritanceService ) );
        return ( inheritanceService == null ) ? InheritanceAttribute.Default : inheritanceService.GetInheritanceAttribute( this.Component );
      }
    }

    public override DesignerVerbCollection Verbs
    {
      get
      {
        // The editor is null for inherited controls (see Initialize), so they get no verbs.
        if( m_editor == null )
          return new DesignerVerbCollection();

        DesignerVerbCollection retValue = new DesignerVerbCollection();
        retValue.AddRange( new DesignerVerb[]{
                                                                 new DesignerVerb("Add column (unbound)", new EventHandler(GridDesigner_AddColumn)),
                                                                 new DesignerVerb("Add group", new EventHandler(GridDesigner_AddGroupVerb)),
                                                                 new DesignerVerb("Add row...", new EventHandler(GridDesigner_AddRowVerb)),
                                                                 new DesignerVerb("Add data row style", new EventHandler(GridDesigner_AddDataRowStyle)),
                                                                 new DesignerVerb("Apply style sheet...", new EventHandler(GridDesigner_ShowStyles)),
                                                                 new DesignerVerb("Add detail grid", new EventHandler(GridDesigner_AddDetailGrid))
                                                               } );

        // This one hides or shows the Grid Assistant
        if( m_editor.GridAssistant.Visible )
        {
          // Verb text and handler follow the current state, so the verb list must be rebuilt on
          // each query.
          retValue.Add( new DesignerVerb( "Hide Grid Assistant",
            new EventHandler( this.GridDesigner_HideToolbox ) ) );
        }
        else
        {
          retValue.Add( new DesignerVerb( "Show Grid Assistant",
            new EventHandler( this.GridDesigner_ShowToolbox ) ) );
        }

        // This one shows only if empty sections are hidden or shown
        if( m_editor.EmptySectionsVisible )
        {
          retValue.Add( new DesignerVerb( "Hide empty sections",
            new EventHandler( this.GridDesigner_HideEmptySections ) ) );
        }
        else
        {
          retValue.Add( new DesignerVerb( "Show empty sections",
            new EventHandler( this.GridDesigner_ShowEmptySections ) ) );
        }

        // This one show up if the user deleted the DataRowTemplate, thus making
        // the Grid unusable.
        if( !m_editor.GridElementComponentExist( ( (GridControl)Control ).DataRowTemplate ) )
        {
          retValue.Add( new DesignerVerb( "Restore DataRowTemplate component",
                                          new EventHandler( this.GridDesigner_RestoreDataRowTemplate ) ) );
        }

        retValue.Add( new DesignerVerb( "About...",
          new EventHandler( GridDesigner_AboutVerb ) ) );

        return retValue;
      }
    }

    /// <summary>
    /// Lets the designer treat child grid elements as belonging to the grid when copying or
    /// deleting it.
    /// </summary>
    public override ICollection AssociatedComponents
    {
      get
      {
        ArrayList associatedComponents = new ArrayList();

        associatedComponents.AddRange(
          ( (GridControl)this.Component ).DetailGridTemplates );
        associatedComponents.AddRange(
          ( (GridControl)this.Component ).Columns );
        associatedComponents.AddRange(
          ( (GridControl)this.Component ).FixedHeaderRows );
        associatedComponents.AddRange(
          ( (GridControl)this.Component ).HeaderRows );
        associatedComponents.AddRange(
          ( (GridControl)this.Component ).GroupTemplates );
        associatedComponents.AddRange(
          ( (GridControl)this.Component ).FooterRows );
        associatedComponents.AddRange(
          ( (GridControl)this.Component ).FixedFooterRows );
        associatedComponents.AddRange(
          ( (GridControl)this.Component ).DataRowTemplateStyles );

        associatedComponents.Add( ( (GridControl)this.Component ).DataRowTemplate );

        return associatedComponents;
      }
    }

    public override void OnSetComponentDefaults()
    {
      if( m_editor == null )
        return;
      
      m_editor.CreateDefaultRows();
    }

    public override void Initialize( System.ComponentModel.IComponent component )
    {
      base.Initialize( component );

      // Inherited controls get no editor; every member that uses m_editor must tolerate null.
      if( !this.Inherited ) // Do not draw the child control if we are inheriting
      {
        // Create the GridControlEditor
        m_editor = new GridControlEditor( this );

        // Registered per component; it is removed in Dispose, and adding the same component twice
        // would throw.
        AllEditors.Editors.Add( component, m_editor );

        m_editor.SelectionService = (ISelectionService)this.GetService( typeof( ISelectionService ) );
        m_editor.DesignerHost = (IDesignerHost)this.GetService( typeof( IDesignerHost ) );
        m_editor.ComponentChangeService = (IComponentChangeService)this.GetService( typeof( IComponentChangeService ) );
        m_editor.DesignerLoader = (IDesignerLoaderService)this.GetService( typeof( IDesignerLoaderService ) );
        m_editor.UIService = (IUIService)this.GetService( typeof( IUIService ) );
        m_editor.MenuCommandService = (IMenuCommandService)this.GetService( typeof( IMenuCommandService ) );

        // subscribe to the logical tree change flags
        this.HookChildControls( m_editor );

        m_addRowMenu = new AddRowContextMenu();
        m_addRowMenu.GridControlEditor = m_editor;
      }
    }

    /// <summary>
    /// Returns true to let the grid receive the mouse itself, false to let the designer handle it.
    /// The point argument is ignored; Cursor.Position is used instead.
    /// </summary>
    public bool InternalGetHitTest( Point point )
    {
      // GridControlEditor instantiated in OnInitialize
      if( m_editor == null )
        return true;

      // If the mouse cursor is on the elements after the GridControl, bring it the focus
      Rectangle screenBounds = this.m_editor.IDEGridControl.RectangleToScreen( m_editor.IDEGridControl.ClientRectangle );

      if( screenBounds.Contains( Cursor.Position ) )
      {
        // Do not bring the focus if the click is on the 
        // Add row, Inserbar, etc... control.
        foreach( Control c in m_editor.IDEGridControl.Controls )
        {
          // Clicks on child controls such as the add-row bar must reach them.
          if( c.RectangleToScreen( c.ClientRectangle ).Contains( Cursor.Position ) )
            return true;
        }

        // Do not bring the focus when the mouse cursor is over
        // the row selector pane or over no grid element at all.

        VisualGridElement visual = this.m_editor.IDEGridControl.GetVisualGridElementAtPoint(
          this.m_editor.IDEGridControl.PointToClient( Cursor.Position ) );

        // Empty space and the row selector pane stay with the designer, so selection and dragging
        // still work there.
        if( visual == null || visual is RowSelectorPane )
          return false;
        else
          return true;
      }

      return true;
    }

    protected override bool GetHitTest( Point point )
    {
      return this.InternalGetHitTest( point );
    }

    #endregion

    #region Protected Methods

    protected override void Dispose( bool disposing )
    {
      // Let's clean all varibles that refer to objects we don't want
      // to keep a reference to.
      if( disposing )
      {
        // Drops the static entry so the editor and component are not kept alive after the designer
        // goes away.
        AllEditors.Editors.Remove( this.Component );
      }

      base.Dispose( disposing );
    }

    protected override void PreFilterProperties( IDictionary properties )
    {
      // Call the base method
      base.PreFilterProperties( properties );

      Version v = Environment.Version;

      // Before .NET 2.0 the converter is named by an assembly-qualified string built from the
      // name of the loaded System.Design assembly.
      if( v.Major < 2 )
      {
        // This is not an ideal solution, I would prefer finding the attribute only once and
        // generating the hashtable, but this way we can be sure that in further versions of the framework
        // everything will always be up to date no matter what.

        Attribute tca = new TypeConverterAttribute( "System.Windows.Forms.Design.DataSourceConverter, "
                                                      + typeof( ControlDesigner ).Assembly.FullName );

        properties[ "DataSource" ] = TypeDescriptor.CreateProperty( typeof( GridControl ), (System.ComponentModel.PropertyDescriptor)properties[ "DataSource" ], tca );
      }
      else
      {
        // The DataSourceConverter cannot be instantiated this way on the .NET 2.0
        // - it's easier to copy the attributes of System.ComponentModel.IListSource

        Object[] attrs = typeof( IListSource ).GetCustomAttributes( false );
        // Every attribute of IListSource is copied; the as-cast leaves null for any non-Attribute
        // entry.
        Attribute[] tcas = new Attribute[ attrs.Length ];

        for( int i = 0; i < attrs.Length; i++ )
        {
          tcas[ i ] = attrs[ i ] as Attribute;
        }

        properties[ "DataSource" ] = TypeDescriptor.CreateProperty( typeof( GridControl ), (PropertyDescriptor)properties[ "DataSource" ], tcas );
      }
    }

    #endregion

    #region Private Event Handlers

    private void GridDesigner_AboutVerb( object sender, System.EventArgs e )
    {
      using( AboutBox box = new AboutBox() )
      {
        box.ShowDialog();
      }
    }

    private void GridDesigner_AddGroupVerb( object sender, System.EventArgs e )
    {
      m_editor.AddGroup();
    }

    private void GridDesigner_AddRowVerb( object sender, System.EventArgs e )
    {
      m_editor.ShowContextMenu( m_addRowMenu );
    }

    private void GridDesigner_AddColumn( object sender, System.EventArgs e )
    {
      m_editor.InsertColumn( null, null );
    }

    private void GridDesigner_AddDataRowStyle( object sender, System.EventArgs e )
    {
      this.m_editor.AddDataRowStyle();
    }

    private void GridDesigner_AddDetailGrid( object sender, System.EventArgs e )
    {
      this.m_editor.AddDetailGrid();
    }

    private void GridDesigner_ShowStyles( object sender, System.EventArgs e )
    {
      StyleEditor editor = new StyleEditor();

      StyleSheet styleSheet = editor.ShowDialog( this.Control );

      if( styleSheet != null )
        this.m_editor.ApplyStyleSheet( styleSheet );
    }

    private void GridDesigner_HideToolbox( object sender, System.EventArgs e )
    {
      // Changing visibility also persists the preference through OnVisibleChanged.
      m_editor.GridAssistant.Visible = false;

      // to make the designer display correctly
      m_editor.SelectComponent( this.Control.Parent, true );
      // Selecting the parent and then the grid again forces the designer to refresh the verbs and
      // layout.
      m_editor.SelectComponent( this.Control, true );
    }

    private void GridDesigner_RestoreDataRowTemplate( object sender, System.EventArgs e )
    {
      // non-silent mode
      m_editor.RestoreDataRowTemplateComponent( false );
    }

    private void GridDesigner_ShowToolbox( object sender, System.EventArgs e )
    {
      m_editor.GridAssistant.Visible = true;

      // to make the designer display correctly
      m_editor.SelectComponent( this.Control.Parent, true );
      m_editor.SelectComponent( this.Control, true );
    }

    private void GridDesigner_HideEmptySections( object sender, System.EventArgs e )
    {
      // make the empty sections hidden from now on.
      m_editor.EmptySectionsVisible = false;

      // to make the designer display correctly
      m_editor.SelectComponent( this.Control.Parent, true );
      m_editor.SelectComponent( this.Control, true );
    }

    private void GridDesigner_ShowEmptySections( object sender, System.EventArgs e )
    {
      // make the empty sections visible from now on.
      m_editor.EmptySectionsVisible = true;

      // to make the designer display correctly
      m_editor.SelectComponent( this.Control.Parent, true );
      m_editor.SelectComponent( this.Control, true );
    }

    #endregion

    #region Private Fields

    // Editor to show and control the GUI
    private GridControlEditor m_editor;
    private AddRowContextMenu m_addRowMenu;

    #endregion

    #region Public Fields

    // Global settings
    private static readonly string RegistryBasePath = @"Software\Xceed Software\Xceed Grid for .NET\3.8";
    /// <summary>
    /// Both keys share the base path, so the assistant's per-user and machine settings live under
    /// one version-specific branch.
    /// </summary>
    public static readonly string RegistryDesignerPath = RegistryBasePath + @"\Designer";
    public static readonly string RegistryGridAssistantPath = RegistryBasePath + @"\Grid Assistant";

    #endregion
  }
}
