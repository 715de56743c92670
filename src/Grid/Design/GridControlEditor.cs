/*
 * Hosts a design-time editing surface inside the persisted grid control. The editor adds itself as
 * a child of that grid, builds a second GridControl that mirrors it, and turns designer commands
 * into paired changes on both grids. A typical command creates the component through the designer
 * host and inserts it into the persisted grid's collections, usually inside a designer transaction
 * and component-change notifications. It then adds a matching editor element to the mirror grid
 * and selects the new component. Designer services arrive through properties whose setters attach
 * and detach event handlers, and Dispose detaches them again. The counters m_addingFromVerb and
 * m_preventBuild are raised around these operations and restored in finally blocks, while row
 * dragging keeps its state in the drag and drop fields and a translucent floating window.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.IO.Compression;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.Win32;
using Xceed.Grid.Collections;
using Xceed.Utils.Windows;
using Xceed.UI;

namespace Xceed.Grid.Design
{
  [ToolboxItem( false )]
  internal partial class GridControlEditor : ThemedControl
  {
    #region Constants

    private const int FloatingRowBorderWidth = 1;
    private const double FloatingRowAlphaFactor = 0.5;
    private const int DragDropToolTipDistance = 5;
    private const int DropLineWidth = 2;
    private const int AutomaticScrollZone = 10;
    private const int AutomaticScrollDelay = 400;
    /// <summary>
    /// Public so code outside this class can use the same mouse-movement threshold before it treats
    /// a press as the start of a drag.
    /// </summary>
    public const int DistanceToBeginDrag = 3;
    private const int GridLineWidth = 1;
    private const int HighlightedAlphaFactor = 80;
    private const int SelectedAlphaFactor = 100;
    private const int Fixed3DBorderSize = 2;
    private const int FixedSingleBorderSize = 1;
    private const int SplitterHeight = 4;
    private const int DataRowSelectionGlyphWidth = 11;
    /// <summary>
    /// Name of the registry value, under the designer's key in HKEY_CURRENT_USER, that the
    /// EmptySectionsVisible setter writes as the bool's text, "True" or "False".
    /// </summary>
    private const string ShowEmptySectionsRegValueName = "ShowEmptySections";

    #endregion

    #region Static Constructor

    /// <summary>
    /// Runs once per type, so the deleted-state bitmap and the mouse hook are shared by every
    /// editor instance. Each instance registers itself with the hook in its constructor and
    /// unregisters in Dispose.
    /// </summary>
    static GridControlEditor()
    {
      m_deletedBitmap = new Icon( typeof( GridControlEditor ), "Bitmaps.Deleted.ico" ).ToBitmap();
      MouseHook = new EditorMouseHook();
    }

    #endregion

    #region Constructor

    /// <summary>
    /// The order matters. The editor must become a child of the persisted grid before anything
    /// reads PersistedGridControl, because that property casts Parent. The mirror grid and the
    /// assistant are created before AddGridComponents runs, and the hook registration comes last.
    /// m_loadCompleted starts false here.
    /// </summary>
    public GridControlEditor( GridControlDesigner gridDesigner )
    {
      m_gridDesigner = gridDesigner;
      m_loadCompleted = false;

      Control ctrl = gridDesigner.Control;
      // The type test also fails for a null control, so a designer without a GridControl never
      // reaches the child-control setup.
      if( !( ctrl is GridControl ) )
        throw new Exception( "An internal error has occurred in the Grid Designer. Make sure that the Copy Local property of the Xceed.Grid reference is set to false." );

      this.BackColor = SystemColors.AppWorkspace;
      m_gridToolTip = new ToolTip();

      // Add the editor as a child of the control
      ctrl.Controls.Add( this );

      // Bring this window to the front
      base.BringToFront();

      // Set the left + top to 0
      base.Left = 0;
      base.Top = 0;

      ctrl.Resize += new System.EventHandler( GridControl_Resize );

      // This is a separate GridControl instance from the persisted one. Every later edit is
      // applied to both, and the dictionaries link elements of this mirror grid back to persisted
      // components.
      IDEGridControl = new GridControl( typeof( GridControlEditor ), new RowSelectorPane(), new FixedColumnSplitter() );
      IDEGridControl.UIVirtualizationMode = UIVirtualizationMode.None;
      IDEGridControl.CanSelect = false;
      IDEGridControl.SynchronizeDetailGrids = true;
      IDEGridControl.RowSelectorPane.Visible = false;
      // While the mirror grid is loading, its painting goes through IDEGridControlLoading_Paint.
      IDEGridControl.Paint += new System.Windows.Forms.PaintEventHandler( this.IDEGridControlLoading_Paint );


      m_gridAssistant = new GridAssistant();
      AddGridComponents();

      MouseHook.Register( this );
    }

    #endregion

    #region Dispose Method

    /// <summary>
    /// Unsubscribing from every service matters because each service holds delegates that target
    /// this instance. Without it, a disposed editor would keep receiving selection, change and load
    /// events. Removing a new delegate works because delegate equality compares the target and the
    /// method.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        ResetDropTarget();

        if( m_selectionService != null )
        {
          m_selectionService.SelectionChanged -= new EventHandler( this.m_selectionService_SelectionChanged );
        }

        if( m_changeService != null )
        {
          m_changeService.ComponentRemoving -= new ComponentEventHandler( this.m_changeService_ComponentRemoving );
          m_changeService.ComponentRemoved -= new ComponentEventHandler( this.m_changeService_ComponentRemoved );
          m_changeService.ComponentChanging -= new ComponentChangingEventHandler( this.m_changeService_ComponentChanging );
          m_changeService.ComponentChanged -= new ComponentChangedEventHandler( this.m_changeService_ComponentChanged );
          m_changeService.ComponentAdding -= new ComponentEventHandler( this.m_changeService_ComponentAdding );
          m_changeService.ComponentAdded -= new ComponentEventHandler( this.m_changeService_ComponentAdded );
        }

        if( m_designerHost != null )
        {
          m_designerHost.LoadComplete -= new System.EventHandler( this.m_designerHost_LoadComplete );
        }

        if( m_gridSelectionGlyph != null )
          m_gridSelectionGlyph.Dispose();

        MouseHook.Unregister( this );

      }

      base.Dispose( disposing );
    }
    #endregion

    #region DeletedBitmap Static Property

    public static System.Drawing.Bitmap DeletedBitmap
    {
      get
      {
        return m_deletedBitmap;
      }
    }
    #endregion

    #region ComponentChangeService Property

    public IComponentChangeService ComponentChangeService
    {
      get
      {
        return m_changeService;
      }
      // Equal values are ignored, so handlers are never attached twice. When the service changes,
      // the six handlers come off the old service before they go onto the new one. The new value
      // must be non-null, since the handlers are attached to it without a check.
      set
      {
        if( value != m_changeService )
        {
          if( m_changeService != null )
          {
            m_changeService.ComponentRemoving -= new ComponentEventHandler( this.m_changeService_ComponentRemoving );
            m_changeService.ComponentRemoved -= new ComponentEventHandler( this.m_changeService_ComponentRemoved );
            m_changeService.ComponentChanging -= new ComponentChangingEventHandler( this.m_changeService_ComponentChanging );
            m_changeService.ComponentChanged -= new ComponentChangedEventHandler( this.m_changeService_ComponentChanged );
            m_changeService.ComponentAdding -= new ComponentEventHandler( this.m_changeService_ComponentAdding );
            m_changeService.ComponentAdded -= new ComponentEventHandler( this.m_changeService_ComponentAdded );
          }

          m_changeService = value;

          m_changeService.ComponentRemoving += new ComponentEventHandler( this.m_changeService_ComponentRemoving );
          m_changeService.ComponentRemoved += new ComponentEventHandler( this.m_changeService_ComponentRemoved );
          m_changeService.ComponentChanging += new ComponentChangingEventHandler( this.m_changeService_ComponentChanging );
          m_changeService.ComponentChanged += new ComponentChangedEventHandler( this.m_changeService_ComponentChanged );
          m_changeService.ComponentAdding += new ComponentEventHandler( this.m_changeService_ComponentAdding );
          m_changeService.ComponentAdded += new ComponentEventHandler( this.m_changeService_ComponentAdded );
        }
      }
    }
    #endregion

    #region CurrentDropSource Read-Only Property

    public GridElement CurrentDropSource
    {
      get
      {
        return m_dragSource;
      }
    }
    #endregion

    #region DesignerHost Property

    public IDesignerHost DesignerHost
    {
      get
      {
        return m_designerHost;
      }
      // Same pattern as ComponentChangeService: LoadComplete is moved from the old host to the new
      // one, and a new value must be non-null.
      set
      {
        if( m_designerHost != value )
        {
          if( m_designerHost != null )
          {
            m_designerHost.LoadComplete -= new System.EventHandler( this.m_designerHost_LoadComplete );
          }

          m_designerHost = value;
          m_designerHost.LoadComplete += new System.EventHandler( this.m_designerHost_LoadComplete );
        }
      }
    }
    #endregion

    #region DesignerLoader Property

    public IDesignerLoaderService DesignerLoader
    {
      get
      {
        return m_designerLoader;
      }
      set
      {
        m_designerLoader = value;
      }
    }
    #endregion

    #region IDEGridControl Property

    public GridControl IDEGridControl
    {
      get
      {
        return m_ideGridControl;
      }
      set
      {
        m_ideGridControl = value;
      }
    }
    #endregion

    #region PersistedGridControl Read-Only Property

    /// <summary>
    /// The value comes straight from the control hierarchy, so it is null before the editor has a
    /// parent, and the cast fails if the parent is anything other than a GridControl.
    /// </summary>
    public GridControl PersistedGridControl
    {
      get
      {
        return ( GridControl )base.Parent;
      }
    }
    #endregion

    #region EmptySectionsVisible Property

    public bool EmptySectionsVisible
    {
      get
      {
        return m_showEmptySections;
      }
      // An unchanged value returns early, with no registry write and no rescroll. Otherwise the
      // key is opened writable, or created if absent, and the bool's text is stored. Registry
      // exceptions are swallowed, so the on-screen change still happens. The key is closed outside
      // the try so it is released whether or not SetValue threw.
      set
      {
        if( m_showEmptySections == value )
          return;

        m_showEmptySections = value;

        RegistryKey designerKey = null;

        // persist that state in the registry
        try
        {
          designerKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey( GridControlDesigner.RegistryDesignerPath, true );
          if( designerKey == null )
            designerKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey( GridControlDesigner.RegistryDesignerPath );

          designerKey.SetValue( ShowEmptySectionsRegValueName, m_showEmptySections.ToString() );
        }
        catch
        {
        }

        if( designerKey != null )
          designerKey.Close();

        UpdateEmptySections();

        // Showing or hiding sections changes the layout, so the mirror grid is scrolled back to
        // its left edge and first row.
        IDEGridControl.Scroll( ScrollDirection.PageLeft );
        IDEGridControl.Scroll( ScrollDirection.FirstRow );
      }
    }
    #endregion

    #region GridAssistant Read-Only Property

    public GridAssistant GridAssistant
    {
      get
      {
        return m_gridAssistant;
      }
    }

    #endregion

    #region HighlightedElement Property
    public GridElement HighlightedElement
    {
      get
      {
        return m_highlightedElement;
      }
      // Invalidating with true also repaints the child controls, and an unchanged value skips the
      // repaint.
      set
      {
        if( m_highlightedElement == value )
          return;

        m_highlightedElement = value;
        IDEGridControl.Invalidate( true );
      }
    }
    #endregion

    #region SelectedComponent Read-Only Property

    public object SelectedComponent
    {
      get
      {
        // Gives null while no selection service is set, so callers' type tests such as "is Group"
        // simply fail instead of throwing.
        object selectedComponent = null;
        if( this.SelectionService != null )
          selectedComponent = this.SelectionService.PrimarySelection;

        return selectedComponent;
      }
    }
    #endregion

    #region SelectionService Property

    public ISelectionService SelectionService
    {
      get
      {
        return m_selectionService;
      }
      // Unlike the other service setters, this one accepts null: it detaches from the old service
      // and attaches only when the new one exists.
      set
      {
        if( value != m_selectionService )
        {
          if( m_selectionService != null )
          {
            m_selectionService.SelectionChanged -= new EventHandler( this.m_selectionService_SelectionChanged );
          }

          m_selectionService = value;

          if( m_selectionService != null )
          {
            m_selectionService.SelectionChanged += new EventHandler( this.m_selectionService_SelectionChanged );
          }
        }
      }
    }
    #endregion

    #region UIService Property

    public IUIService UIService
    {
      get
      {
        return m_UIService;
      }
      set
      {
        if( value != m_UIService )
        {
          m_UIService = value;
        }
      }
    }
    #endregion

    #region MenuCommandService Property

    public IMenuCommandService MenuCommandService
    {
      get
      {
        return m_menuCommandService;
      }
      set
      {
        if( value != m_menuCommandService )
        {
          m_menuCommandService = value;
        }
      }
    }
    #endregion

    #region InComponentChanged Read-Only Property

    public bool InComponentChanged
    {
      get
      {
        return m_inComponentChanged;
      }
    }
    #endregion

    #region LoadCompleted Read-Only Property

    public bool LoadCompleted
    {
      get
      {
        return m_loadCompleted;
      }
    }
    #endregion

    #region AddDataRowStyle Method

    /// <summary>
    /// m_addingFromVerb is a counter, not a flag, so nested operations each add one and the finally
    /// block restores it even if the insertion throws.
    /// </summary>
    public void AddDataRowStyle()
    {
      try
      {
        m_addingFromVerb++;
        this.InsertDataRowStyle( -1 );
      }
      finally
      {
        m_addingFromVerb--;
      }
    }

    public void AddDataRowStyle( DetailGrid targetPersistedDetailGrid )
    {
      try
      {
        m_addingFromVerb++;
        this.InsertDataRowStyle( targetPersistedDetailGrid, -1 );
      }
      finally
      {
        m_addingFromVerb--;
      }
    }

    #endregion

    #region AddDetailGrid Method

    /// <summary>
    /// The target detail grid comes from the selection. A selected DataRow gives its parent grid, a
    /// DetailGrid is used as is, and a selected GridControl gives the master grid through
    /// RowSelectorPane.ParentGrid. Both grids stay in BeginInit, and both counters stay raised,
    /// until the finally block undoes them in reverse order and rebuilds.
    /// </summary>
    public void AddDetailGrid()
    {
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (6)" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (7)" );

      DetailGrid selectedDetailGrid = null;
      DetailGrid persistedDetailGridTemplate = null;

      if( this.SelectedComponent is DataRow )
      {
        DataRow selectedDataRow = this.SelectedComponent as DataRow;
        if( selectedDataRow != null )
          selectedDetailGrid = selectedDataRow.ParentGrid;
      }

      else if( this.SelectedComponent is DetailGrid )
      {
        selectedDetailGrid = ( DetailGrid )this.SelectedComponent;
      }

      else if( this.SelectedComponent is GridControl )
      {
        selectedDetailGrid = this.PersistedGridControl.RowSelectorPane.ParentGrid;
      }

      this.PersistedGridControl.BeginInit();
      this.IDEGridControl.BeginInit();

      ++m_addingFromVerb;
      ++m_preventBuild;
      try
      {
        PropertyDescriptor prop = null;
        persistedDetailGridTemplate = ( DetailGrid )this.DesignerHost.CreateComponent( typeof( DetailGrid ), this.CreateComponentName( "detailGridTemplate", true ) );

        // Add the detail grid to the master DetailGridTemplates
        bool isMasterGrid = this.IsMasterGrid( selectedDetailGrid );
        // For the master grid the change is reported against the GridControl's DetailGridTemplates
        // property, even though the Add goes through the root detail grid's own collection. A
        // nested grid reports the change on itself.
        if( isMasterGrid )
        {
          prop = TypeDescriptor.GetProperties( this.PersistedGridControl )[ "DetailGridTemplates" ];
          this.ComponentChangeService.OnComponentChanging( this.PersistedGridControl, prop );
        }
        else
        {
          prop = TypeDescriptor.GetProperties( selectedDetailGrid )[ "DetailGridTemplates" ];
          this.ComponentChangeService.OnComponentChanging( selectedDetailGrid, prop );
        }

        selectedDetailGrid.DetailGridTemplates.Add( persistedDetailGridTemplate );

        if( isMasterGrid )
        {
          this.ComponentChangeService.OnComponentChanged( this.PersistedGridControl, prop, null, null );
        }
        else
        {
          this.ComponentChangeService.OnComponentChanged( selectedDetailGrid, prop, null, null );
        }

        // The mirror grid gets its own editor for the new template. The default rows and the data
        // row template are filled in before UpdateDetailGrids runs in the finally block.
        DetailGridEditor builtDetailGrid = this.AddDetailGridEditor( persistedDetailGridTemplate );
        builtDetailGrid.CollapsedChanged += new EventHandler( this.builtDetailGrid_CollapsedChanged );
        this.CreateDefaultDetailGridRows( persistedDetailGridTemplate, builtDetailGrid );
        // The template is created with the same runtime type as the selected grid's
        // DataRowTemplate, so a derived data row type carries over. That type needs a constructor
        // that accepts a single DesignRowSelector.
        builtDetailGrid.DataRowTemplate = ( DataRow )Activator.CreateInstance( selectedDetailGrid.DataRowTemplate.GetType(), new object[] { new DesignRowSelector() } );
        // Reading Cells[0] requires the new template to have at least one cell.
        this.SubscribeToCellEvents( ( ( CellRow )builtDetailGrid.DataRowTemplate ).Cells[ 0 ], true );
      }
      finally
      {
        // This runs whether or not creation succeeded. m_preventBuild is lowered before
        // Build(false), so that Build call is the one that runs with the counter back at its
        // previous value.
        this.IDEGridControl.UpdateDetailGrids();
        --m_addingFromVerb;
        this.IDEGridControl.EndInit();
        this.PersistedGridControl.EndInit();
        --m_preventBuild;
        this.Build( false );
      }

      if( persistedDetailGridTemplate != null )
        this.SelectComponent( persistedDetailGridTemplate, true );
    }
    #endregion

    #region AddGroup Method

    /// <summary>
    /// The insertion index is derived from the selection. For a selected group it is that group's
    /// Level + 1, so a group at Level 0 among three groups gets index 1 and the new group becomes
    /// the second one. For a detail grid or the GridControl the new group is appended after all
    /// existing groups.
    /// </summary>
    public void AddGroup()
    {
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (6)" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (7)" );

      int index = 0;
      DetailGrid selectedDetailGrid = null;

      if( this.SelectedComponent is Group )
      {
        Group selectedGroup = this.SelectedComponent as Group;
        selectedDetailGrid = selectedGroup.ParentGrid;
        index = selectedGroup.Level + 1;
      }
      else if( this.SelectedComponent is DetailGrid )
      {
        selectedDetailGrid = this.SelectedComponent as DetailGrid;
        index = selectedDetailGrid.GroupTemplates.Count;
      }
      else if( this.SelectedComponent is GridControl )
      {
        selectedDetailGrid = this.PersistedGridControl.RowSelectorPane.ParentGrid;
        index = this.PersistedGridControl.GroupTemplates.Count;
      }

      this.InsertGroup( selectedDetailGrid, index, String.Empty );
    }

    /// <summary>
    /// Throws if index is greater than GroupTemplates.Count; an index equal to the count appends.
    /// Everything happens inside one designer transaction, and disposing a transaction that was
    /// never committed cancels it. If anything throws before Commit, the group creation and
    /// insertion are rolled back as a single unit.
    /// </summary>
    public void InsertGroup( DetailGrid persistedDetailGridTemplate, int index, String fieldName )
    {
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (8)" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (9)" );

      if( fieldName == null )
        throw new ArgumentNullException( "fieldName" );

      if( index > persistedDetailGridTemplate.GroupTemplates.Count )
        throw new ArgumentOutOfRangeException( "index", index, "index must be less than or equals to the number of groups currently in the grid." );

      Group newGroup = null;
      using( DesignerTransaction designerTransaction = this.DesignerHost.CreateTransaction( "Add group" ) )
      {
        try
        {
          m_addingFromVerb++;
          newGroup = ( Group )this.DesignerHost.CreateComponent( typeof( Group ) );
        }
        finally
        {
          m_addingFromVerb--;
        }

        // An empty field name leaves GroupBy at the value the new Group was created with.
        if( fieldName != String.Empty )
          newGroup.GroupBy = fieldName;

        GroupEditor builtGroupEditor = null;
        DetailGrid ideDetailGridOfInterest = null;
        if( this.IsMasterGrid( persistedDetailGridTemplate ) )
          ideDetailGridOfInterest = this.IDEGridControl.RowSelectorPane.ParentGrid;
        else
          ideDetailGridOfInterest = this.GetTemplateEditorOf( persistedDetailGridTemplate ) as DetailGrid;

        // The mirror grid's list is read before the persisted insertion, so index - 1 still names
        // the group that will precede the new one. For index 2 this is GroupTemplates[1]. At index
        // 0 there is no predecessor and null is passed on.
        if( index > 0 )
          builtGroupEditor = ideDetailGridOfInterest.GroupTemplates[ index - 1 ] as GroupEditor;

        persistedDetailGridTemplate.GroupTemplates.Insert( index, newGroup );
        this.AddGroupEditor( builtGroupEditor, newGroup );

        // Add the default GroupHeaderRow.
        ++m_preventBuild;
        try
        {
          this.AddDetailRow( persistedDetailGridTemplate, newGroup, typeof( GroupManagerRow ), true, false );
        }
        finally
        {
          --m_preventBuild;
          this.Build( true );
        }

        designerTransaction.Commit();
      }

      // Selection and regrouping come after the transaction is committed, so they see the finished
      // group.
      this.SelectComponent( newGroup, true );
      this.UpdateGrouping( false );
    }
    #endregion

    #region AddDetailRow Methods

    /// <summary>
    /// Returns the row added to the mirror grid, not the persisted component. The section is chosen
    /// in this order: if the group has an editor, the row goes to that group's header or footer
    /// rows. Otherwise the detail grid's header or footer rows are used. Only the master grid
    /// honours fixedSection, by using the GridControl's FixedHeaderRows or FixedFooterRows; for
    /// other detail grids, fixedSection is ignored.
    /// </summary>
    public Row AddDetailRow( DetailGrid persistedDetailGrid, Group persistedDestinationGroup, System.Type rowType, bool headerRow, bool fixedSection )
    {
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (10)" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (11)" );

      // The master grid maps to the mirror grid's root detail grid. Any other detail grid is
      // looked up as its template editor.
      DetailGrid builtDetailGrid = this.IsMasterGrid( persistedDetailGrid ) ? this.IDEGridControl.RowSelectorPane.ParentGrid : ( DetailGrid )this.GetTemplateEditorOf( persistedDetailGrid );
      Row newRow = null;
      Row insertedRow = null;

      using( DesignerTransaction designerTransaction = this.DesignerHost.CreateTransaction( "Add row" ) )
      {
        try
        {
          m_addingFromVerb++;
          newRow = ( Row )this.DesignerHost.CreateComponent( rowType );
        }
        finally
        {
          m_addingFromVerb--;
        }

        GroupEditor builtGroupEditor = this.GetTemplateEditorOf( persistedDestinationGroup ) as GroupEditor;
        if( builtGroupEditor == null )
        {
          if( headerRow )
          {
            if( fixedSection && this.IsMasterGrid( persistedDetailGrid ) )
            {
              GridControl persistedMasterGrid = persistedDetailGrid.GridControl;

              // Each direct edit of a persisted collection is bracketed by OnComponentChanging and
              // OnComponentChanged on the collection's property, so the designer records the
              // collection property as changed.
              PropertyDescriptor prop = TypeDescriptor.GetProperties( persistedMasterGrid )[ "FixedHeaderRows" ];
              this.ComponentChangeService.OnComponentChanging( persistedMasterGrid, prop );
              persistedMasterGrid.FixedHeaderRows.Add( newRow );
              this.ComponentChangeService.OnComponentChanged( persistedMasterGrid, prop, null, null );

              insertedRow = this.AddRowEditor( -1, this.IDEGridControl.FixedHeaderRows, newRow );
            }
            else
            {
              PropertyDescriptor prop = TypeDescriptor.GetProperties( persistedDetailGrid )[ "HeaderRows" ];
              this.ComponentChangeService.OnComponentChanging( persistedDetailGrid, prop );
              persistedDetailGrid.HeaderRows.Add( newRow );
              this.ComponentChangeService.OnComponentChanged( persistedDetailGrid, prop, null, null );

              insertedRow = this.AddRowEditor( -1, builtDetailGrid.HeaderRows, newRow );
            }
          }
          else
          {
            if( fixedSection && this.IsMasterGrid( persistedDetailGrid ) )
            {
              GridControl persistedMasterGrid = persistedDetailGrid.GridControl;

              PropertyDescriptor prop = TypeDescriptor.GetProperties( persistedMasterGrid )[ "FixedFooterRows" ];
              this.ComponentChangeService.OnComponentChanging( persistedMasterGrid, prop );
              persistedMasterGrid.FixedFooterRows.Add( newRow );
              this.ComponentChangeService.OnComponentChanged( persistedMasterGrid, prop, null, null );

              insertedRow = this.AddRowEditor( -1, this.IDEGridControl.FixedFooterRows, newRow );
            }
            else
            {
              PropertyDescriptor prop = TypeDescriptor.GetProperties( persistedDetailGrid )[ "FooterRows" ];
              this.ComponentChangeService.OnComponentChanging( persistedDetailGrid, prop );
              persistedDetailGrid.FooterRows.Add( newRow );
              this.ComponentChangeService.OnComponentChanged( persistedDetailGrid, prop, null, null );

              insertedRow = this.AddRowEditor( -1, builtDetailGrid.FooterRows, newRow );
            }
          }
        }
        else
        {
          if( headerRow )
          {
            builtGroupEditor.PersistedGroup.HeaderRows.Add( newRow );
            insertedRow = this.AddRowEditor( -1, builtGroupEditor.HeaderRows, newRow );
          }
          else
          {
            builtGroupEditor.PersistedGroup.FooterRows.Add( newRow );
            insertedRow = this.AddRowEditor( -1, builtGroupEditor.FooterRows, newRow );
          }
        }

        // The row is finished and selected before Commit, inside the same transaction as the
        // insertion.
        this.CompleteAddRow( persistedDetailGrid, builtDetailGrid, newRow );
        this.SelectComponent( newRow, true );
        designerTransaction.Commit();
      }
      return insertedRow;
    }

    /// <summary>
    /// A selection that is not a Group turns into a null group, which sends the row to the detail
    /// grid's own sections.
    /// </summary>
    public Row AddDetailRow( DetailGrid detailGrid, System.Type rowType, bool headerRow, bool fixedSection )
    {
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (12)" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (13)" );

      return this.AddDetailRow( detailGrid, this.SelectedComponent as Group, rowType, headerRow, fixedSection );
    }

    #endregion

    #region AddRow Methods

    /// <summary>
    /// Same section rules as AddDetailRow, but the collections are those of the GridControl and the
    /// mirror GridControl themselves, and fixedSection is honoured for both header and footer rows.
    /// </summary>
    public Row AddRow( Group persistedDestinationGroup, System.Type rowType, bool headerRow, bool fixedSection )
    {
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (10)" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (11)" );

      Row newRow = null;
      Row insertedRow = null;
      using( DesignerTransaction designerTransaction = this.DesignerHost.CreateTransaction( "Add row" ) )
      {
        try
        {
          m_addingFromVerb++;
          newRow = ( Row )this.DesignerHost.CreateComponent( rowType );
        }
        finally
        {
          m_addingFromVerb--;
        }

        GroupEditor persistedDestinationGroupEditor = this.GetTemplateEditorOf( persistedDestinationGroup ) as GroupEditor;

        if( persistedDestinationGroupEditor == null )
        {
          if( headerRow )
          {
            if( fixedSection )
            {
              this.PersistedGridControl.FixedHeaderRows.Add( newRow );
              insertedRow = this.AddRowEditor( -1, this.IDEGridControl.FixedHeaderRows, newRow );
            }
            else
            {
              this.PersistedGridControl.HeaderRows.Add( newRow );
              insertedRow = this.AddRowEditor( -1, this.IDEGridControl.HeaderRows, newRow );
            }
          }
          else
          {
            if( fixedSection )
            {
              this.PersistedGridControl.FixedFooterRows.Add( newRow );
              insertedRow = this.AddRowEditor( -1, this.IDEGridControl.FixedFooterRows, newRow );
            }
            else
            {
              this.PersistedGridControl.FooterRows.Add( newRow );
              insertedRow = this.AddRowEditor( -1, this.IDEGridControl.FooterRows, newRow );
            }
          }
        }
        else
        {
          if( headerRow )
          {
            persistedDestinationGroupEditor.PersistedGroup.HeaderRows.Add( newRow );
            insertedRow = this.AddRowEditor( -1, persistedDestinationGroupEditor.HeaderRows, newRow );
          }
          else
          {
            persistedDestinationGroupEditor.PersistedGroup.FooterRows.Add( newRow );
            insertedRow = this.AddRowEditor( -1, persistedDestinationGroupEditor.FooterRows, newRow );
          }
        }

        this.CompleteAddRow( newRow );

        this.SelectComponent( newRow, true );
        designerTransaction.Commit();
      }

      return insertedRow;
    }

    /// <summary>
    /// Routing depends on the selection. A group whose parent is a non-master detail grid goes
    /// through AddDetailRow. A group in the master grid, or with no parent grid, goes through the
    /// group overload of AddRow. A selected DetailGrid always gets a non-fixed row. Anything else
    /// adds the row to the master GridControl.
    /// </summary>
    public Row AddRow( System.Type rowType, bool headerRow, bool fixedSection )
    {
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (12)" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (13)" );

      if( this.SelectedComponent is Group )
      {
        Group selectedGroup = this.SelectedComponent as Group;
        DetailGrid detailGridOfInterest = selectedGroup.ParentGrid;
        if( ( detailGridOfInterest != null ) && !this.IsMasterGrid( detailGridOfInterest ) )
          return this.AddDetailRow( detailGridOfInterest, selectedGroup, rowType, headerRow, fixedSection );
        else
          return this.AddRow( selectedGroup, rowType, headerRow, fixedSection );
      }

      if( this.SelectedComponent is DetailGrid )
      {
        DetailGrid selectedDetailGrid = this.SelectedComponent as DetailGrid;
        return this.AddDetailRow( selectedDetailGrid, null, rowType, headerRow, false );
      }

      return this.AddRow( null, rowType, headerRow, fixedSection );
    }
    #endregion

    #region ApplyStyleSheet Method

    /// <summary>
    /// Only the persisted grid is changed inside the transaction. The mirror grid is restyled
    /// afterwards, and then a full Build refreshes the view.
    /// </summary>
    public void ApplyStyleSheet( StyleSheet styleSheet )
    {
      using( DesignerTransaction designerTransaction = this.DesignerHost.CreateTransaction( "Apply style sheet" ) )
      {
        this.ApplyPersistedStyleSheet( designerTransaction, this.DesignerHost.Container, this.PersistedGridControl, styleSheet );
        designerTransaction.Commit();
      }

      this.ApplyIDEStyleSheet( this.IDEGridControl, styleSheet );

      this.Build( false );
    }
    #endregion

    #region BeginDrag Method
    /// <summary>
    /// Starts a row drag. A cell is replaced by its parent row, and only in that case is the row's
    /// component selected first. Data rows return without starting a drag. The source captures the
    /// mouse so that moves and the release still reach the drag handlers when the pointer leaves
    /// it.
    /// </summary>
    public void BeginDrag( VisualGridElement builtSource )
    {
      Row builtRow = null;

      if( builtSource == null )
        throw new ArgumentNullException( "builtSource" );

      if( builtSource is Cell )
      {
        builtSource = ( ( Cell )builtSource ).ParentRow;
        builtRow = ( Row )builtSource;
      }

      if( !( builtSource is Row ) )
        throw new Exception( "Internal error in the grid designer. (14)" );

      if( builtSource is DataRow )
        return;

      if( builtRow != null )
        SelectComponent( m_builtEditorDictionary[ builtRow ], true );

      m_dragSource = builtSource;
      builtSource.MouseMove += new System.Windows.Forms.MouseEventHandler( dragObject_MouseMove );
      builtSource.MouseUp += new System.Windows.Forms.MouseEventHandler( dragObject_MouseUp );
      builtSource.MouseDown += new System.Windows.Forms.MouseEventHandler( this.dragObject_MouseDown );

      builtSource.Capture = true;

      // Every draggable built row is expected to have an entry in m_builtEditorDictionary; a
      // missing entry stops the drag with an internal error.
      if( m_builtEditorDictionary[ builtSource ] == null )
        throw new Exception( "Internal error in the grid designer. (15)" );

      Row builtTemplate = ( Row )m_dragSource;

      m_dropRowForDropLine = null;

      // This is the fallback size when no snapshot is available. For a 400-pixel-wide grid and a
      // 600-pixel row the width is 402. A snapshot replaces both dimensions with its own size plus
      // one.
      int width = Math.Min( IDEGridControl.Width, builtTemplate.ClientRectangle.Width ) + 2;
      int height = builtTemplate.ClientRectangle.Height + 2;

      // GetRowSnapshot is non-public, so it is found and invoked by reflection on the mirror grid.
      MethodInfo mi = IDEGridControl.GetType().GetMethod( "GetRowSnapshot", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );
      m_dragBitmap = ( Bitmap )mi.Invoke( IDEGridControl, new object[] { builtSource } );
      if( m_dragBitmap != null )
      {
        width = m_dragBitmap.Width + 1;
        height = m_dragBitmap.Height + 1;
      }

      m_floatingRow = new FloatingWindow( FloatingRowAlphaFactor, this.FindForm() );

      m_floatingRow.Height = height;
      m_floatingRow.Width = width;

      // Storing the cursor's offset inside the row lets the floating copy keep the same point
      // under the mouse as it moves.
      m_floatingRow.TranslationPoint = builtSource.PointToClient( MousePosition );
      m_floatingRow.Paint += new System.Windows.Forms.PaintEventHandler( this.m_floatingRow_Paint );

      m_floatingRow.ShowWindow();

      //Add the tool tip only if we are dragging a row
      m_dragDropToolTip = new XceedToolTip( builtTemplate.Height + DragDropToolTipDistance, FindForm() );
    }

    #endregion

    #region CreateDefaultDetailGridRows Methods

    /// <summary>
    /// Gives a new detail grid template one non-fixed ColumnManagerRow header. If the template's
    /// DataRowTemplate has no component, that component is restored.
    /// </summary>
    public void CreateDefaultDetailGridRows( DetailGrid persistedDetailGridTemplate, DetailGridEditor ideDetailGridTemplate )
    {
      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (216)" );

      if( persistedDetailGridTemplate == null )
        throw new Exception( "Internal error in the grid designer. (217)" );

      this.AddDetailRow( persistedDetailGridTemplate, null, typeof( ColumnManagerRow ), true, false );

      if( !this.GridElementComponentExist( persistedDetailGridTemplate.DataRowTemplate ) )
        this.RestoreDataRowTemplateComponent( persistedDetailGridTemplate, ideDetailGridTemplate, true );
    }

    /// <summary>
    /// The group-by row is added before the column manager row, so it comes first among the master
    /// grid's fixed header rows.
    /// </summary>
    public void CreateDefaultRows()
    {
      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (16)" );

      this.AddRow( null, typeof( GroupByRow ), true, true );
      this.AddRow( null, typeof( ColumnManagerRow ), true, true );

      if( !this.GridElementComponentExist( this.PersistedGridControl.DataRowTemplate ) )
        this.RestoreDataRowTemplateComponent( true );
    }
    #endregion

    #region GetGlobalIDEDetailGridTemplate Method
    /// <summary>
    /// Walks up from a mirror-grid detail grid to the master, recording its index among its parent
    /// data row's DetailGrids at each level. Each index is inserted at the front, so the path reads
    /// from root to leaf: a grid at index 1 under a grid at index 0 gives the path [0, 1]. The
    /// master itself, or null, gives an empty path and a null result.
    /// </summary>
    public DetailGrid GetGlobalIDEDetailGridTemplate( DetailGrid ideDetailGrid )
    {
      ArrayList detailGridPath = new ArrayList( 4 );

      DetailGrid detailGridTemplate = ideDetailGrid;
      while( ( detailGridTemplate != null ) && !IsMasterGrid( detailGridTemplate ) )
      {
        int index = detailGridTemplate.ParentDataRow.DetailGrids.IndexOf( detailGridTemplate );
        detailGridPath.Insert( 0, index );

        detailGridTemplate = detailGridTemplate.ParentGrid;
      }

      if( detailGridPath.Count == 0 )
        return null;

      return GetGlobalDetailGridTemplate( IDEGridControl.RowSelectorPane.ParentGrid, detailGridPath, 0 );
    }
    #endregion

    #region GetContainingDetailGridOf Methods
    /// <summary>
    /// Checks the master grid's styles first, then searches the detail templates depth first. The
    /// first grid found to contain the style wins, and null means no grid holds it.
    /// </summary>
    internal DetailGrid GetContainingDetailGridOf( VisualGridElementStyle style )
    {
      if( this.PersistedGridControl.DataRowTemplateStyles.Contains( style ) )
        return this.PersistedGridControl.RowSelectorPane.ParentGrid;

      DetailGrid containingDetailGrid = null;
      foreach( DetailGrid detailGrid in this.PersistedGridControl.DetailGridTemplates )
      {
        containingDetailGrid = this.GetContainingDetailGridOf( detailGrid, style );
        if( containingDetailGrid != null )
          return containingDetailGrid;
      }

      return null;
    }

    /// <summary>
    /// Children are searched before the grid itself, so a nested template that holds the style is
    /// found before its parent is checked.
    /// </summary>
    private DetailGrid GetContainingDetailGridOf( DetailGrid subDetailGrid, VisualGridElementStyle style )
    {
      DetailGrid containingDetailGrid = null;
      foreach( DetailGrid detailGrid in subDetailGrid.DetailGridTemplates )
      {
        containingDetailGrid = this.GetContainingDetailGridOf( detailGrid, style );
        if( containingDetailGrid != null )
          return containingDetailGrid;
      }

      if( subDetailGrid.DataRowTemplateStyles.Contains( style ) )
        return subDetailGrid;

      return null;
    }
    #endregion

    #region Private Fields

    private System.EventHandler m_delayedUpdateGroupingHandler;
    private System.EventHandler m_delayedBuildHandler;
    private System.EventHandler m_delayedLoadIDEGridHandler;
    private ToolTip m_gridToolTip;
    private SelectionTab m_gridSelectionGlyph;
    private IDesignerHost m_designerHost;
    private IUIService m_UIService;
    private IMenuCommandService m_menuCommandService;
    private ISelectionService m_selectionService;
    private IComponentChangeService m_changeService;
    private IDesignerLoaderService m_designerLoader;
    private GridControl m_ideGridControl;
    private bool m_showEmptySections;
    private IComponent m_oldSelection;
    private GridElement m_highlightedElement;
    private GridAssistant m_gridAssistant;
    /// <summary>
    /// One bitmap shared by all instances, set once in the static constructor and also exposed
    /// through DeletedBitmap.
    /// </summary>
    public static System.Drawing.Bitmap m_deletedBitmap;
    /// <summary>
    /// The row being dragged. BeginDrag sets it, and CurrentDropSource exposes it.
    /// </summary>
    private GridElement m_dragSource;
    private RowList m_dropRowList;
    private Row m_dropRowForDropLine;
    private bool m_dropBefore;
    private int m_decreasedIndent;
    private FloatingWindow m_floatingRow;
    private XceedToolTip m_dragDropToolTip;
    private Bitmap m_dragBitmap;
    /// <summary>
    /// Counter raised around bulk operations. Each increment is paired with a decrement in a
    /// finally block.
    /// </summary>
    private int m_preventBuild;
    private bool m_inRowDeletion;
    private bool m_componentSelectedDuringMouseDown;
    private bool m_suppressComponentModification;
    private bool m_inInvokeComponentChanging;
    private bool m_inInvokeComponentChanged;
    private bool m_inComponentChanged;
    private bool m_loadCompleted;
    /// <summary>
    /// Depth counter raised while components are created by the editor's own commands. Being a
    /// counter, it stays correct when those commands nest, as when AddDetailGrid creates default
    /// rows.
    /// </summary>
    private int m_addingFromVerb;
    private object m_undoAddedElement;
    private GridControlDesigner m_gridDesigner;
    /// <summary>
    /// A single hook shared by every editor instance; each instance registers with it on
    /// construction and unregisters on dispose.
    /// </summary>
    private static EditorMouseHook MouseHook;

    private Hashtable m_templateEditorDictionary = new Hashtable();
    /// <summary>
    /// Maps elements built in the mirror grid to the component that BeginDrag selects for them, and
    /// BeginDrag requires an entry for every dragged row.
    /// </summary>
    private Hashtable m_builtEditorDictionary = new Hashtable();
    private DateTime m_dragScrollStart = DateTime.MaxValue;
    private Point m_mouseDownPositionForDrag = Point.Empty;
    private ListDictionary m_changesQueues = new ListDictionary();
    /// <summary>
    /// The system HotTrack color is read once, when the instance is created.
    /// </summary>
    private Color DropLineColor = SystemColors.HotTrack;

    #endregion
  }
}
