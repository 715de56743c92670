/*
 * Designer for DetailGrid components that hands every action to the GridControlEditor registered
 * in AllEditors.Editors for the detail grid's GridControl. It offers verbs for adding columns,
 * detail grids, data row styles, groups and rows. A restore verb is added only when the
 * DataRowTemplate component has gone missing from the editor. It reports the grid's child elements
 * as associated components. It replaces the DataSource property descriptor so that DataSource gets
 * different type attributes in the designer, depending on the runtime version.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Xceed.Grid.Design
{
  internal class DetailGridDesigner : GridElementDesigner
  {
    /// <summary>
    /// The collection is rebuilt on every read, so the restore verb appears or disappears as soon
    /// as the template component is removed or restored.
    /// </summary>
    public override DesignerVerbCollection Verbs
    {
      get
      {
        DesignerVerbCollection verbCollection = new DesignerVerbCollection();

        verbCollection.AddRange( new DesignerVerb[]
          {
            new DesignerVerb( "Add column (unbound)" ,
              new EventHandler( this.DetailGridDesigner_AddColumn ) ),

            new DesignerVerb( "Add detail grid" ,
              new EventHandler( this.DetailGridDesigner_AddDetailGridVerb ) ),

            new DesignerVerb( "Add data row style" ,
              new EventHandler( this.DetailGridDesigner_AddDataRowStyle ) ),

            new DesignerVerb( "Add group" ,
              new EventHandler( this.DetailGridDesigner_AddGroupVerb ) ),

            new DesignerVerb( "Add row..." ,
              new EventHandler( this.DetailGridDesigner_AddRowVerb ) ),

          } );

        if( !this.Editor.GridElementComponentExist( ( ( DetailGrid )this.Component ).DataRowTemplate ) )
        {
          verbCollection.Add( new DesignerVerb( "Restore DataRowTemplate component",
            new EventHandler( this.DetailGridDesigner_RestoreDataRowTemplate ) ) );
        }

        return verbCollection;
      }
    }

    /// <summary>
    /// Associated components are gathered in a fixed order: columns, header rows, footer rows,
    /// template styles, the single DataRowTemplate, data rows, then detail grid templates. The
    /// template is added as one item rather than as a range.
    /// </summary>
    public override ICollection AssociatedComponents
    {
      get
      {
        ArrayList arrayList = new ArrayList();
        DetailGrid detailGrid = ( DetailGrid )this.Component;

        arrayList.AddRange( detailGrid.Columns );
        arrayList.AddRange( detailGrid.HeaderRows );
        arrayList.AddRange( detailGrid.FooterRows );
        arrayList.AddRange( detailGrid.DataRowTemplateStyles );
        arrayList.Add( detailGrid.DataRowTemplate );
        arrayList.AddRange( detailGrid.DataRows );
        arrayList.AddRange( detailGrid.DetailGridTemplates );

        return arrayList;
      }
    }

    protected override void PreFilterProperties( IDictionary properties )
    {
      base.PreFilterProperties( properties );

      // This is just doing the equivalent of using the DataSourceConverter instead of the DataSourceListConverter, 
      //so that the DataRelationListEditor (supported by DataMember prop) is working in design-time
      Version version = Environment.Version;

      // On runtime version 2 or later the attributes are copied from IListSource; earlier runtimes
      // name the converter type with the loaded System.Design assembly's name.
      if( version.Major >= 2 )
      {
        // Every attribute declared directly on IListSource, without inherited ones, is copied onto
        // the new DataSource descriptor.
        object[] arrayAttributes = typeof( IListSource ).GetCustomAttributes( false );
        Attribute[] attr = new Attribute[ arrayAttributes.Length ];

        for( int i = 0; i < arrayAttributes.Length; i++ )
        {
          attr[ i ] = arrayAttributes[ i ] as Attribute;
        }

        // The new descriptor wraps the existing DataSource descriptor and applies the given
        // attributes, which replace attributes of the same type.
        properties[ "DataSource" ] = TypeDescriptor.CreateProperty( typeof( DetailGrid ),
          ( PropertyDescriptor )properties[ "DataSource" ], attr );
      }
      else
      {
        // The converter is named by an assembly-qualified string built from the assembly that
        // defines ComponentDesigner, so the name resolves against whichever System.Design assembly
        // is loaded.
        Attribute attr = new TypeConverterAttribute(
          "System.Windows.Forms.Design.DataSourceConverter, " + typeof( ComponentDesigner ).Assembly.FullName );

        properties[ "DataSource" ] = TypeDescriptor.CreateProperty( typeof( DetailGrid ),
          ( PropertyDescriptor )properties[ "DataSource" ], attr );
      }
    }

    private GridControl GridControl
    {
      get
      {
        return ( ( DetailGrid )this.Component ).GridControl;
      }
    }

    private GridControlEditor Editor
    {
      get
      {
        GridControl grid = this.GridControl;

        // A detail grid that is not attached to any GridControl has no editor to look up, so every
        // verb fails here with an exception.
        if( grid == null )
        {
          throw new Exception( "Internal error in the grid designer. (68)" );
        }

        // The as cast returns null when the registered editor is missing or of another type.
        return AllEditors.Editors[ grid ] as GridControlEditor;
      }
    }

    private void DetailGridDesigner_AddDataRowStyle( object sender, EventArgs e )
    {
      this.Editor.AddDataRowStyle( ( DetailGrid )this.Component );
    }

    private void DetailGridDesigner_AddDetailGridVerb( object sender, EventArgs e )
    {
      this.Editor.AddDetailGrid();
    }

    private void DetailGridDesigner_RestoreDataRowTemplate( object sender, EventArgs e )
    {
      this.Editor.RestoreDataRowTemplateComponent( ( DetailGrid )this.Component, false );
    }

    private void DetailGridDesigner_AddGroupVerb( object sender, EventArgs e )
    {
      this.Editor.AddGroup();
    }

    /// <summary>
    /// Created on the first "Add row..." verb and kept for later calls. It stays bound to the
    /// editor that was current at creation.
    /// </summary>
    private AddRowContextMenu m_addRowMenu;

    private void DetailGridDesigner_AddRowVerb( object sender, EventArgs e )
    {
      if( m_addRowMenu == null )
      {
        m_addRowMenu = new AddRowContextMenu();
        m_addRowMenu.GridControlEditor = this.Editor;
      }

      this.Editor.ShowContextMenu( m_addRowMenu );
    }

    /// <summary>
    /// Adds the column to this designer's own DetailGrid through the editor, unlike the detail-grid
    /// and group verbs, which take no grid argument.
    /// </summary>
    private void DetailGridDesigner_AddColumn( object sender, EventArgs e )
    {
      DetailGrid parentGrid = ( DetailGrid )this.Component;

      this.Editor.InsertColumn( parentGrid, null );
    }
  }
}
