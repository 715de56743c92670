/*
 * A displayed detail grid in the designer, paired with the persisted DetailGrid component that it
 * edits. The public constructor only stores the persisted template. Clones made through
 * CreateInstance share that template, move the margin mouse handlers from the original to
 * themselves, and subscribe to grouping and sort events. Margin clicks select the persisted
 * template, run its designer's default action, or open the editor's context menu. Changes to the
 * sorted columns are copied onto the persisted template inside component-change notifications.
 * Every interaction reaches the editor by walking up the parent controls, and is skipped when no
 * GridControlEditor is found.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Security.Permissions;
using Xceed.Editors;

namespace Xceed.Grid.Design
{
  internal class DetailGridEditor : DetailGrid
  {
    public DetailGridEditor( DetailGrid persistedDetailGridTemplate )
      : base()
    {
      // Only this instance stores the template. The margin and event wiring is done by the clone
      // constructor below.
      m_persistedDetailGridTemplate = persistedDetailGridTemplate;
    }

    protected DetailGridEditor( DetailGridEditor originalDetailGridTemplate, DetailGrid synchronizationRoot )
      : base( originalDetailGridTemplate, synchronizationRoot )
    {
      if( m_originalIDEDetailGridTemplate == null )
      {
        m_originalIDEDetailGridTemplate = originalDetailGridTemplate;
      }

      // Clones inherit the original's persisted template, so every copy edits the same component.
      m_persistedDetailGridTemplate = originalDetailGridTemplate.PersistedDetailGridTemplate;

      this.GroupingUpdated += new EventHandler( IDEDetailGridEditor_GroupingUpdated );

      // For each margin, handlers bound to the original's methods are removed and this instance's
      // are added, so margin events act on this copy. Removing a handler that was never attached
      // does nothing.
      this.SideMargin.MouseDown -= new MouseEventHandler( originalDetailGridTemplate.Margin_MouseDown );
      this.SideMargin.MouseUp -= new MouseEventHandler( originalDetailGridTemplate.Margin_MouseUp );
      this.SideMargin.MouseEnter -= new EventHandler( originalDetailGridTemplate.Margin_MouseEnter );
      this.SideMargin.MouseLeave -= new EventHandler( originalDetailGridTemplate.Margin_MouseLeave );
      this.SideMargin.DoubleClick -= new EventHandler( originalDetailGridTemplate.Margin_DoubleClick );
      this.SideMargin.MouseDown += new MouseEventHandler( this.Margin_MouseDown );
      this.SideMargin.MouseUp += new MouseEventHandler( this.Margin_MouseUp );
      this.SideMargin.MouseEnter += new EventHandler( this.Margin_MouseEnter );
      this.SideMargin.MouseLeave += new EventHandler( this.Margin_MouseLeave );
      this.SideMargin.DoubleClick += new EventHandler( this.Margin_DoubleClick );

      this.TopMargin.MouseDown -= new MouseEventHandler( originalDetailGridTemplate.Margin_MouseDown );
      this.TopMargin.MouseUp -= new MouseEventHandler( originalDetailGridTemplate.Margin_MouseUp );
      this.TopMargin.MouseEnter -= new EventHandler( originalDetailGridTemplate.Margin_MouseEnter );
      this.TopMargin.MouseLeave -= new EventHandler( originalDetailGridTemplate.Margin_MouseLeave );
      this.TopMargin.DoubleClick -= new EventHandler( originalDetailGridTemplate.Margin_DoubleClick );
      this.TopMargin.MouseDown += new MouseEventHandler( this.Margin_MouseDown );
      this.TopMargin.MouseUp += new MouseEventHandler( this.Margin_MouseUp );
      this.TopMargin.MouseEnter += new EventHandler( this.Margin_MouseEnter );
      this.TopMargin.MouseLeave += new EventHandler( this.Margin_MouseLeave );
      this.TopMargin.DoubleClick += new EventHandler( this.Margin_DoubleClick );

      this.BottomMargin.MouseDown -= new MouseEventHandler( originalDetailGridTemplate.Margin_MouseDown );
      this.BottomMargin.MouseUp -= new MouseEventHandler( originalDetailGridTemplate.Margin_MouseUp );
      this.BottomMargin.MouseEnter -= new EventHandler( originalDetailGridTemplate.Margin_MouseEnter );
      this.BottomMargin.MouseLeave -= new EventHandler( originalDetailGridTemplate.Margin_MouseLeave );
      this.BottomMargin.DoubleClick -= new EventHandler( originalDetailGridTemplate.Margin_DoubleClick );
      this.BottomMargin.MouseDown += new MouseEventHandler( this.Margin_MouseDown );
      this.BottomMargin.MouseUp += new MouseEventHandler( this.Margin_MouseUp );
      this.BottomMargin.MouseEnter += new EventHandler( this.Margin_MouseEnter );
      this.BottomMargin.MouseLeave += new EventHandler( this.Margin_MouseLeave );
      this.BottomMargin.DoubleClick += new EventHandler( this.Margin_DoubleClick );

      // Removing before adding keeps at most one subscription from this handler, even if the same
      // handler was already attached.
      this.SortedColumnsChanged -= new EventHandler( DetailGrid_SortedColumnsChanged );
      this.SortedColumnsChanged += new EventHandler( DetailGrid_SortedColumnsChanged );
    }

    protected override DetailGrid CreateInstance( DetailGrid synchronizationRoot )
    {
      return new DetailGridEditor( this, synchronizationRoot );
    }

    public DetailGrid PersistedDetailGridTemplate
    {
      get
      {
        return m_persistedDetailGridTemplate;
      }
    }

    public IDesignerHost DesignerHost
    {
      get
      {
        return this.ParentGridEditor.DesignerHost;
      }
    }

    // For design-time synchronization
    protected void DetailGrid_SortedColumnsChanged( object sender, EventArgs e )
    {
      // Skipped while the editor is itself applying a component change or still loading, so
      // changes it pushes or loads are not echoed back.
      GridControlEditor gridEditor = this.ParentGridEditor;

      if( gridEditor.InComponentChanged || ( !gridEditor.LoadCompleted ) )
        return;

      System.ComponentModel.MemberDescriptor propertyDescriptor =
        System.ComponentModel.TypeDescriptor.GetProperties( this.PersistedDetailGridTemplate )[ "SortedColumns" ];

      // Nothing is copied when the persisted template exposes no SortedColumns property.
      if( propertyDescriptor != null )
      {
        // The change is wrapped in Changing and Changed notifications, so the designer host
        // records the SortedColumns edit. No old or new values are passed.
        gridEditor.ComponentChangeService.OnComponentChanging( this.PersistedDetailGridTemplate, propertyDescriptor );

        // The finally block makes sure EndInit runs even if rebuilding the list throws.
        this.PersistedDetailGridTemplate.BeginInit();

        try
        {
          this.PersistedDetailGridTemplate.SortedColumns.Clear();

          // Columns are matched by FieldName, and sorted columns missing from the persisted
          // template are dropped. For example, [Name ascending, Age descending] with no Age column
          // in the template becomes [Name ascending]. Any direction other than Ascending is stored
          // as descending.
          foreach( Column column in this.SortedColumns )
          {
            Column targetColumn = this.PersistedDetailGridTemplate.Columns[ column.FieldName ];

            if( targetColumn != null )
            {
              this.PersistedDetailGridTemplate.SortedColumns.Add( targetColumn,
                ( column.SortDirection == Xceed.Grid.SortDirection.Ascending ) );
            }
          }
        }
        finally
        {
          this.PersistedDetailGridTemplate.EndInit();
        }

        gridEditor.ComponentChangeService.OnComponentChanged( this.PersistedDetailGridTemplate, propertyDescriptor, null, null );
      }
    }

    private void Margin_DoubleClick( object sender, EventArgs e )
    {
      GridControlEditor parentGridEditor = this.ParentGridEditor;

      if( parentGridEditor != null )
      {
        // Runs the default action of the persisted template's designer, when the host has one.
        IDesigner designer = parentGridEditor.DesignerHost.GetDesigner(
          m_persistedDetailGridTemplate );

        if( designer != null )
        {
          designer.DoDefaultAction();
        }
      }
    }

    private void Margin_MouseDown( object sender, MouseEventArgs e )
    {
      GridControlEditor parentGridEditor = this.ParentGridEditor;

      if( parentGridEditor != null )
      {
        parentGridEditor.SelectComponent( m_persistedDetailGridTemplate, false );
      }
    }

    private void Margin_MouseUp( object sender, MouseEventArgs e )
    {
      GridControlEditor parentGridEditor = this.ParentGridEditor;

      // Only a right-button release opens the context menu. Other releases do nothing here.
      if( e.Button == MouseButtons.Right )
      {
        if( parentGridEditor != null )
        {
          parentGridEditor.ShowContextMenu();
        }
      }
    }

    private void Margin_MouseEnter( object sender, EventArgs e )
    {
      GridControlEditor parentGridEditor = this.ParentGridEditor;

      if( parentGridEditor != null )
      {
        parentGridEditor.ShowGridSelectionGlyph();
        parentGridEditor.SetTooltip( m_persistedDetailGridTemplate, false );
        parentGridEditor.HighlightedElement = this.PersistedDetailGridTemplate;
      }
    }

    private void Margin_MouseLeave( object sender, EventArgs e )
    {
      GridControlEditor parentGridEditor = this.ParentGridEditor;

      if( parentGridEditor != null )
      {
        parentGridEditor.ShowGridSelectionGlyph();
        parentGridEditor.SetTooltip( string.Empty );
        parentGridEditor.HighlightedElement = null;
      }
    }

    private GridControlEditor ParentGridEditor
    {
      get
      {
        Control parentControl = this.GridControl;

        while( parentControl != null && !( parentControl is GridControlEditor ) )
        {
          parentControl = parentControl.Parent;
        }

        return parentControl as GridControlEditor;
      }
    }

    /// <summary>
    /// Retitles each group with the full type name of the column it groups by, for example
    /// "System.String". The walk follows only the first group at each level, going down through
    /// Groups[0], so sibling groups keep their titles. Groups whose GroupBy matches no column are
    /// skipped.
    /// </summary>
    private void IDEDetailGridEditor_GroupingUpdated( object sender, EventArgs e )
    {
      Group currentGroup = null;

      if( this.Groups.Count > 0 )
      {
        currentGroup = this.Groups[ 0 ];
      }

      while( currentGroup != null )
      {
        Column column = this.Columns[ currentGroup.GroupBy ];

        if( column != null )
        {
          currentGroup.Title = column.DataType.ToString();
        }

        if( currentGroup.Groups.Count > 0 )
        {
          currentGroup = currentGroup.Groups[ 0 ];
        }
        else
        {
          currentGroup = null;
        }
      }
    }

    /// <summary>
    /// The persisted component that margin selection, tooltips, highlighting and sort
    /// synchronization act on.
    /// </summary>
    private DetailGrid m_persistedDetailGridTemplate;
    private DetailGrid m_originalIDEDetailGridTemplate;
  }
}
