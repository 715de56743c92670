/*
 * A design-time dialog edits a WinComboBox's columns and items in a grid. The constructor loads
 * the combo box's Columns and Items into the grid through SetupDesignGrid. It also links a
 * ColumnPropertyGrid to the grid, the combo box and this form. A second combo lists column titles,
 * and picking one loads a ColumnInfo snapshot of that column into the property grid. Grid and
 * column events keep that snapshot in step and call UpdateActions, which enables the toolbar
 * buttons. GetChoices writes the grid's visible columns and sorted rows back into a combo box;
 * with a DataSource set, item editing is off and new columns come from the bound list's
 * properties.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

#region Other editors

using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.Editors;

#endregion Other editors

namespace Xceed.Editors.Design
{
  internal class ItemsSelector : System.Windows.Forms.Form
  {
    #region Construction

    /// <summary>
    /// An ITypeDescriptorContext for one property of the designed component, whose services and
    /// change notifications are routed to the designer passed in.
    /// </summary>
    private class TypeDescriptorContextImpl : ITypeDescriptorContext
    {
      public TypeDescriptorContextImpl( System.ComponentModel.Design.ComponentDesigner designer, PropertyDescriptor propDescriptor )
      {
        Designer = designer;
        PropDescriptor = propDescriptor;
      }


      public object GetService( Type serviceType )
      {
        // Every lookup goes to the designer through IServiceProvider; nothing is cached, so each
        // call may return a different service or null.
        return ( ( ( object )Designer as IServiceProvider ).GetService( serviceType ) );
      }

      IContainer ITypeDescriptorContext.Container
      {
        get
        {  // IComponent doesn't expose a container property, so we must gain access to it through the Site property
          // Requires the designed component to be sited; with a null Site this line throws instead
          // of returning null.
          return Designer.Component.Site.Container;
        }
      }

      public Object Instance
      {
        get
        {
          return Designer.Component;
        }
      }

      public PropertyDescriptor PropertyDescriptor
      {
        get
        {
          return PropDescriptor;
        }
      }

      /// <summary>
      /// With no change service available the notification is silently skipped.
      /// </summary>
      void ITypeDescriptorContext.OnComponentChanged()
      {
        if( ComponentChangeService != null )
        {
          ComponentChangeService.OnComponentChanged( Instance, PropertyDescriptor, null, null );
        }
      }


      /// <summary>
      /// Returns false only when the user cancels a checkout, so the caller can abandon the change;
      /// any other checkout failure is rethrown, and with no change service the change is allowed.
      /// </summary>
      bool ITypeDescriptorContext.OnComponentChanging()
      {
        if( ComponentChangeService != null )
        {
          try
          {
            ComponentChangeService.OnComponentChanging( Instance, PropertyDescriptor );
          }
          catch( CheckoutException ce )
          {
            if( ce == CheckoutException.Canceled )
              return false;
            throw ce;
          }
        }
        return true;
      }


      private System.ComponentModel.PropertyDescriptor PropDescriptor;
      private System.ComponentModel.Design.ComponentDesigner Designer;

      #region Private Properties

      /// <summary>
      /// Resolved again on each access and may be null, which both notification methods tolerate.
      /// </summary>
      private System.ComponentModel.Design.IComponentChangeService
      ComponentChangeService
      {
        get
        {
          return ( ( System.ComponentModel.Design.IComponentChangeService )
            GetService( typeof( System.ComponentModel.Design.IComponentChangeService ) ) );
        }
      }

      #endregion Private Properties

    } // class TypeDescriptorContextImpl

    /// <summary>
    /// The designer is kept in m_designer; the combo box is both the source of the initial columns
    /// and items and the target that ColumnPropertyGrid updates.
    /// </summary>
    public ItemsSelector( System.ComponentModel.Design.ComponentDesigner designer, WinComboBox comboBox )
    {
      m_designer = designer;

      InitializeComponent();

      // Save a reference as it is needed to update the ValueMember and ColumnWidthAdjustment properties.
      m_comboBox = comboBox;
      // Set before SetupDesignGrid, because adding a visible column makes it current, which pushes
      // it into the property grid through the selector combo.
      columnPropertyGrid1.WinComboBox = m_comboBox;

      // The insertion row appears only in unbound mode; with a DataSource the read-only "Bound
      // values will be used" row takes its place.
      insertionRow1.Visible = ( m_comboBox.DataSource == null );
      boundModeRow.Visible = !insertionRow1.Visible;

      // Initialize the ItemsSelector
      // dialog's grid.
      SetupDesignGrid( comboBox.Columns, comboBox.Items );
      // The grid and form links are given to the property grid only after the grid has been
      // filled.
      columnPropertyGrid1.GridControl = gridControl1;
      columnPropertyGrid1.ItemsSelector = this;
    }

    /// <summary>
    /// Only the components container, which owns the tooltip, is disposed here; the base class
    /// disposes the child controls.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( components != null )
        {
          components.Dispose();
        }
      }

      base.Dispose( disposing );
    }

    /// <summary>
    /// Lays out the toolbar buttons above the item grid on the left, a splitter, the column
    /// selector above the property grid on the right, and OK and Cancel at the bottom. BeginInit
    /// and SuspendLayout calls are matched by EndInit and ResumeLayout at the end. OK and Cancel
    /// carry DialogResult values, so closing through them reports the result to ShowDialog.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ItemsSelector ) );
      this.toolTip1 = new System.Windows.Forms.ToolTip( this.components );
      this.btnDelete = new Xceed.Editors.WinButton();
      this.btnCancel = new Xceed.Editors.WinButton();
      this.btnOK = new Xceed.Editors.WinButton();
      this.btnMinus = new Xceed.Editors.WinButton();
      this.btnPlus = new Xceed.Editors.WinButton();
      this.btnMoveUp = new Xceed.Editors.WinButton();
      this.btnMoveDown = new Xceed.Editors.WinButton();
      this.btnAddItem = new Xceed.Editors.WinButton();
      this.gridControl1 = new Xceed.Editors.Design.ItemsSelectorGridControl();
      this.dataRowTemplate1 = new Xceed.Grid.DataRow();
      this.columnManagerRow1 = new Xceed.Grid.ColumnManagerRow();
      this.insertionRow1 = new Xceed.Grid.InsertionRow();
      this.boundModeRow = new Xceed.Grid.TextRow();
      this.gridPanel = new System.Windows.Forms.Panel();
      this.panel1 = new System.Windows.Forms.Panel();
      this.columnPropertyGrid1 = new Xceed.Editors.Design.ColumnPropertyGrid();
      this.winComboBoxColumnInfoSelector = new Xceed.Editors.WinComboBox();
      this.dropDownButton1 = new Xceed.Editors.WinButton();
      this.columnPropertyGridPanel = new System.Windows.Forms.Panel();
      this.comboPanel = new System.Windows.Forms.Panel();
      this.splitter1 = new System.Windows.Forms.Splitter();
      this.winPanel1 = new Xceed.Editors.WinPanel();
      ( ( System.ComponentModel.ISupportInitialize )( this.gridControl1 ) ).BeginInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.dataRowTemplate1 ) ).BeginInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.columnManagerRow1 ) ).BeginInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.insertionRow1 ) ).BeginInit();
      this.gridPanel.SuspendLayout();
      this.panel1.SuspendLayout();
      ( ( System.ComponentModel.ISupportInitialize )( this.winComboBoxColumnInfoSelector ) ).BeginInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.winComboBoxColumnInfoSelector.DropDownControl ) ).BeginInit();
      this.winComboBoxColumnInfoSelector.SuspendLayout();
      this.columnPropertyGridPanel.SuspendLayout();
      this.comboPanel.SuspendLayout();
      this.winPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // btnDelete
      // 
      this.btnDelete.ButtonType = new Xceed.Editors.ButtonType( ( Xceed.Editors.ButtonBackgroundImageType )( 11 ), ( Xceed.Editors.ButtonImageType )( 0 ) );
      this.btnDelete.Image = ( ( System.Drawing.Image )( resources.GetObject( "btnDelete.Image" ) ) );
      this.btnDelete.Location = new System.Drawing.Point( 8, 8 );
      this.btnDelete.Name = "btnDelete";
      this.btnDelete.Size = new System.Drawing.Size( 20, 20 );
      this.btnDelete.TabIndex = 30;
      this.toolTip1.SetToolTip( this.btnDelete, "Remove Item" );
      this.btnDelete.Click += new System.EventHandler( this.btnDelete_Click );
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point( 498, 6 );
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size( 80, 24 );
      this.btnCancel.TabIndex = 20;
      this.btnCancel.Text = "Cancel";
      this.toolTip1.SetToolTip( this.btnCancel, "Ignore changes" );
      this.btnCancel.Click += new System.EventHandler( this.btnCancel_Click );
      // 
      // btnOK
      // 
      this.btnOK.Anchor = ( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnOK.Location = new System.Drawing.Point( 412, 6 );
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size( 80, 24 );
      this.btnOK.TabIndex = 10;
      this.btnOK.Text = "OK";
      this.toolTip1.SetToolTip( this.btnOK, "Submit Changes" );
      this.btnOK.Click += new System.EventHandler( this.btnOK_Click );
      // 
      // btnMinus
      // 
      this.btnMinus.ButtonType = new Xceed.Editors.ButtonType( ( Xceed.Editors.ButtonBackgroundImageType )( 11 ), ( Xceed.Editors.ButtonImageType )( 0 ) );
      this.btnMinus.Image = ( ( System.Drawing.Image )( resources.GetObject( "btnMinus.Image" ) ) );
      this.btnMinus.Location = new System.Drawing.Point( 118, 8 );
      this.btnMinus.Name = "btnMinus";
      this.btnMinus.Size = new System.Drawing.Size( 20, 20 );
      this.btnMinus.TabIndex = 80;
      this.toolTip1.SetToolTip( this.btnMinus, "Remove Column" );
      this.btnMinus.Click += new System.EventHandler( this.btnMinus_Click );
      // 
      // btnPlus
      // 
      this.btnPlus.ButtonType = new Xceed.Editors.ButtonType( ( Xceed.Editors.ButtonBackgroundImageType )( 11 ), ( Xceed.Editors.ButtonImageType )( 0 ) );
      this.btnPlus.Image = ( ( System.Drawing.Image )( resources.GetObject( "btnPlus.Image" ) ) );
      this.btnPlus.Location = new System.Drawing.Point( 96, 8 );
      this.btnPlus.Name = "btnPlus";
      this.btnPlus.Size = new System.Drawing.Size( 20, 20 );
      this.btnPlus.TabIndex = 70;
      this.toolTip1.SetToolTip( this.btnPlus, "Add Column" );
      this.btnPlus.Click += new System.EventHandler( this.btnPlus_Click );
      // 
      // btnMoveUp
      // 
      this.btnMoveUp.BackColor = System.Drawing.SystemColors.Control;
      this.btnMoveUp.ButtonType = new Xceed.Editors.ButtonType( ( Xceed.Editors.ButtonBackgroundImageType )( 11 ), ( Xceed.Editors.ButtonImageType )( 0 ) );
      this.btnMoveUp.Image = ( ( System.Drawing.Image )( resources.GetObject( "btnMoveUp.Image" ) ) );
      this.btnMoveUp.Location = new System.Drawing.Point( 54, 8 );
      this.btnMoveUp.Name = "btnMoveUp";
      this.btnMoveUp.Size = new System.Drawing.Size( 20, 20 );
      this.btnMoveUp.TabIndex = 50;
      this.toolTip1.SetToolTip( this.btnMoveUp, "Move Up Item" );
      this.btnMoveUp.Click += new System.EventHandler( this.btnMoveUp_Click );
      // 
      // btnMoveDown
      // 
      this.btnMoveDown.BackColor = System.Drawing.SystemColors.Control;
      this.btnMoveDown.ButtonType = new Xceed.Editors.ButtonType( ( Xceed.Editors.ButtonBackgroundImageType )( 11 ), ( Xceed.Editors.ButtonImageType )( 0 ) );
      this.btnMoveDown.Image = ( ( System.Drawing.Image )( resources.GetObject( "btnMoveDown.Image" ) ) );
      this.btnMoveDown.Location = new System.Drawing.Point( 76, 8 );
      this.btnMoveDown.Name = "btnMoveDown";
      this.btnMoveDown.Size = new System.Drawing.Size( 20, 20 );
      this.btnMoveDown.TabIndex = 60;
      this.toolTip1.SetToolTip( this.btnMoveDown, "Move Down Item" );
      this.btnMoveDown.Click += new System.EventHandler( this.btnMoveDown_Click );
      // 
      // btnAddItem
      // 
      this.btnAddItem.ButtonType = new Xceed.Editors.ButtonType( ( Xceed.Editors.ButtonBackgroundImageType )( 11 ), ( Xceed.Editors.ButtonImageType )( 0 ) );
      this.btnAddItem.Image = ( ( System.Drawing.Image )( resources.GetObject( "btnAddItem.Image" ) ) );
      this.btnAddItem.Location = new System.Drawing.Point( 31, 8 );
      this.btnAddItem.Name = "btnAddItem";
      this.btnAddItem.Size = new System.Drawing.Size( 20, 20 );
      this.btnAddItem.TabIndex = 40;
      this.toolTip1.SetToolTip( this.btnAddItem, "Add Item" );
      this.btnAddItem.Click += new System.EventHandler( this.btnAddItem_Click );
      // 
      // gridControl1
      // 
      this.gridControl1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.gridControl1.DataRowTemplate = this.dataRowTemplate1;
      this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridControl1.FixedColumnSplitter.Visible = false;
      this.gridControl1.FixedHeaderRows.Add( this.columnManagerRow1 );
      this.gridControl1.FooterRows.Add( this.insertionRow1 );
      this.gridControl1.FooterRows.Add( this.boundModeRow );
      this.gridControl1.Location = new System.Drawing.Point( 0, 32 );
      this.gridControl1.Name = "gridControl1";
      this.gridControl1.RowSelectorPane.AllowRowResize = false;
      this.gridControl1.Size = new System.Drawing.Size( 361, 450 );
      this.gridControl1.TabIndex = 90;
      this.gridControl1.CurrentColumnChanged += new System.EventHandler( this.gridControl1_CurrentColumnChanged );
      this.gridControl1.AddingDataRow += new Xceed.Grid.AddingDataRowEventHandler( this.gridControl1_AddingDataRow );
      this.gridControl1.SelectedRowsChanged += new System.EventHandler( this.gridControl1_SelectedRowsChanged );
      this.gridControl1.SortedColumnsChanged += new System.EventHandler( this.gridControl1_SortedColumnsChanged );
      this.gridControl1.CurrentRowChanged += new System.EventHandler( this.gridControl1_CurrentRowChanged );
      // 
      // dataRowTemplate1
      // 
      this.dataRowTemplate1.FitHeightToEditors = true;
      // 
      // columnManagerRow1
      // 
      this.columnManagerRow1.Height = 21;
      // 
      // insertionRow1
      // 
      this.insertionRow1.FitHeightToEditors = true;
      // 
      // boundModeRow
      // 
      this.boundModeRow.BackColor = System.Drawing.SystemColors.InactiveBorder;
      this.boundModeRow.CanBeCurrent = false;
      this.boundModeRow.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ( ( byte )( 0 ) ) );
      this.boundModeRow.Text = "Bound values will be used";
      this.boundModeRow.Visible = false;
      // 
      // gridPanel
      // 
      this.gridPanel.Controls.Add( this.gridControl1 );
      this.gridPanel.Controls.Add( this.panel1 );
      this.gridPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridPanel.Location = new System.Drawing.Point( 5, 0 );
      this.gridPanel.Name = "gridPanel";
      this.gridPanel.Padding = new System.Windows.Forms.Padding( 0, 0, 5, 0 );
      this.gridPanel.Size = new System.Drawing.Size( 366, 482 );
      this.gridPanel.TabIndex = 90;
      // 
      // panel1
      // 
      this.panel1.Controls.Add( this.btnDelete );
      this.panel1.Controls.Add( this.btnAddItem );
      this.panel1.Controls.Add( this.btnMinus );
      this.panel1.Controls.Add( this.btnPlus );
      this.panel1.Controls.Add( this.btnMoveUp );
      this.panel1.Controls.Add( this.btnMoveDown );
      this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
      this.panel1.Location = new System.Drawing.Point( 0, 0 );
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size( 361, 32 );
      this.panel1.TabIndex = 28;
      // 
      // columnPropertyGrid1
      // 
      this.columnPropertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.columnPropertyGrid1.EditedColumn = null;
      this.columnPropertyGrid1.ItemsSelector = null;
      this.columnPropertyGrid1.LineColor = System.Drawing.SystemColors.ScrollBar;
      this.columnPropertyGrid1.Location = new System.Drawing.Point( 5, 32 );
      this.columnPropertyGrid1.Name = "columnPropertyGrid1";
      this.columnPropertyGrid1.Size = new System.Drawing.Size( 203, 450 );
      this.columnPropertyGrid1.TabIndex = 110;
      this.columnPropertyGrid1.WinComboBox = null;
      // 
      // winComboBoxColumnInfoSelector
      // 
      this.winComboBoxColumnInfoSelector.AllowFreeText = false;
      this.winComboBoxColumnInfoSelector.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                  | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.winComboBoxColumnInfoSelector.Columns.AddRange( new Xceed.Editors.ColumnInfo[] {
            new Xceed.Editors.ColumnInfo( "Column1", typeof( string ), 100, -1, Xceed.Editors.ColumnSortDirection.None, true)} );
      this.winComboBoxColumnInfoSelector.Controls.Add( this.dropDownButton1 );
      this.winComboBoxColumnInfoSelector.DropDownButton = this.dropDownButton1;
      // 
      // winComboBoxColumnInfoSelector.DropDownControl
      // 
      this.winComboBoxColumnInfoSelector.DropDownControl.Size = new System.Drawing.Size( 174, 174 );
      this.winComboBoxColumnInfoSelector.DropDownControl.TabIndex = 0;
      this.winComboBoxColumnInfoSelector.Location = new System.Drawing.Point( 0, 8 );
      this.winComboBoxColumnInfoSelector.Name = "winComboBoxColumnInfoSelector";
      this.winComboBoxColumnInfoSelector.Size = new System.Drawing.Size( 200, 20 );
      this.winComboBoxColumnInfoSelector.TabIndex = 100;
      // 
      // winComboBoxColumnInfoSelector.TextBoxArea
      // 
      this.winComboBoxColumnInfoSelector.TextBoxArea.BackColor = System.Drawing.SystemColors.Window;
      this.winComboBoxColumnInfoSelector.TextBoxArea.HideCaret = true;
      this.winComboBoxColumnInfoSelector.TextBoxArea.Name = "";
      this.winComboBoxColumnInfoSelector.TextBoxArea.ReadOnly = true;
      this.winComboBoxColumnInfoSelector.TextBoxArea.TabIndex = 0;
      this.winComboBoxColumnInfoSelector.ValueMember = "Column1";
      this.winComboBoxColumnInfoSelector.SelectedItemChanged += new System.EventHandler( this.winComboBoxColumnInfoSelector_SelectedItemChanged );
      // 
      // dropDownButton1
      // 
      this.dropDownButton1.BackColor = System.Drawing.SystemColors.ActiveBorder;
      this.dropDownButton1.ButtonType = new Xceed.Editors.ButtonType( ( Xceed.Editors.ButtonBackgroundImageType )( 2 ), ( Xceed.Editors.ButtonImageType )( 41 ) );
      this.dropDownButton1.CanSelect = false;
      this.dropDownButton1.CausesValidation = false;
      this.dropDownButton1.Dock = System.Windows.Forms.DockStyle.Right;
      this.dropDownButton1.ForeColor = System.Drawing.SystemColors.ControlText;
      this.dropDownButton1.Location = new System.Drawing.Point( 181, 0 );
      this.dropDownButton1.Name = "dropDownButton1";
      this.dropDownButton1.Size = new System.Drawing.Size( 17, 18 );
      this.dropDownButton1.TabIndex = 1;
      // 
      // columnPropertyGridPanel
      // 
      this.columnPropertyGridPanel.Controls.Add( this.columnPropertyGrid1 );
      this.columnPropertyGridPanel.Controls.Add( this.comboPanel );
      this.columnPropertyGridPanel.Dock = System.Windows.Forms.DockStyle.Right;
      this.columnPropertyGridPanel.Location = new System.Drawing.Point( 379, 0 );
      this.columnPropertyGridPanel.Name = "columnPropertyGridPanel";
      this.columnPropertyGridPanel.Padding = new System.Windows.Forms.Padding( 5, 0, 0, 0 );
      this.columnPropertyGridPanel.Size = new System.Drawing.Size( 208, 482 );
      this.columnPropertyGridPanel.TabIndex = 110;
      // 
      // comboPanel
      // 
      this.comboPanel.Controls.Add( this.winComboBoxColumnInfoSelector );
      this.comboPanel.Dock = System.Windows.Forms.DockStyle.Top;
      this.comboPanel.Location = new System.Drawing.Point( 5, 0 );
      this.comboPanel.Name = "comboPanel";
      this.comboPanel.Size = new System.Drawing.Size( 203, 32 );
      this.comboPanel.TabIndex = 100;
      // 
      // splitter1
      // 
      this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
      this.splitter1.Location = new System.Drawing.Point( 371, 0 );
      this.splitter1.MinSize = 100;
      this.splitter1.Name = "splitter1";
      this.splitter1.Size = new System.Drawing.Size( 8, 482 );
      this.splitter1.TabIndex = 205;
      this.splitter1.TabStop = false;
      // 
      // winPanel1
      // 
      this.winPanel1.Controls.Add( this.btnOK );
      this.winPanel1.Controls.Add( this.btnCancel );
      this.winPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.winPanel1.Location = new System.Drawing.Point( 5, 482 );
      this.winPanel1.Name = "winPanel1";
      this.winPanel1.Size = new System.Drawing.Size( 582, 33 );
      this.winPanel1.TabIndex = 206;
      // 
      // ItemsSelector
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.ClientSize = new System.Drawing.Size( 592, 515 );
      this.Controls.Add( this.gridPanel );
      this.Controls.Add( this.splitter1 );
      this.Controls.Add( this.columnPropertyGridPanel );
      this.Controls.Add( this.winPanel1 );
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.MinimumSize = new System.Drawing.Size( 366, 376 );
      this.Name = "ItemsSelector";
      this.Padding = new System.Windows.Forms.Padding( 5, 0, 5, 0 );
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Items And Columns Designer";
      ( ( System.ComponentModel.ISupportInitialize )( this.gridControl1 ) ).EndInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.dataRowTemplate1 ) ).EndInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.columnManagerRow1 ) ).EndInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.insertionRow1 ) ).EndInit();
      this.gridPanel.ResumeLayout( false );
      this.panel1.ResumeLayout( false );
      ( ( System.ComponentModel.ISupportInitialize )( this.winComboBoxColumnInfoSelector.DropDownControl ) ).EndInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.winComboBoxColumnInfoSelector ) ).EndInit();
      this.winComboBoxColumnInfoSelector.ResumeLayout( false );
      this.columnPropertyGridPanel.ResumeLayout( false );
      this.comboPanel.ResumeLayout( false );
      this.winPanel1.ResumeLayout( false );
      this.ResumeLayout( false );

    }

    #endregion Construction

    #region Methods

    /// <summary>
    /// Lists every column title in a ColumnRemovalSelector and, after OK, deletes each column whose
    /// title was marked, together with its entry in the selector combo.
    /// </summary>
    private void RemoveColumn()
    {
      ColumnRemovalSelector inclus = new ColumnRemovalSelector();
      inclus.Clear();
      foreach( Column c in gridControl1.Columns )
      {
        inclus.Add( c.Title );
      }

      int i, z;

      if( inclus.ShowDialog( this ) == DialogResult.OK )
      {
        foreach( object o in ( inclus.Items ) )
        {
          if( inclus.ShouldRemove( o ) )
          {
            // Walks backwards so RemoveAt does not shift the columns still to be checked, and
            // removes every column carrying the marked title, not just the first.
            for( i = gridControl1.Columns.Count - 1; i > -1; i-- )
            {
              if( gridControl1.Columns[ i ].Title == ( string )o )
              {
                gridControl1.Columns.RemoveAt( i );

                // Only the first matching entry in the selector combo is removed for each removed
                // column, because of the break below.
                for( z = winComboBoxColumnInfoSelector.Items.Count - 1; z > -1; z-- )
                {
                  if( ( ( object[] )winComboBoxColumnInfoSelector.Items[ z ].Values )[ 0 ] == o )
                  {
                    winComboBoxColumnInfoSelector.Items.RemoveAt( z );
                    break;
                  }
                }
              }
            }
          }
        }
      }

      // The removal dialog is disposed whether it was confirmed or cancelled.
      inclus.Dispose();
      UpdateActions();
    }

    /// <summary>
    /// Tries Column1, Column2 and so on, and returns the first name that no column uses as its
    /// FieldName. For example, with Column1 and Column3 present, Column1 matches and i becomes 2;
    /// Column2 matches nothing, so it is returned.
    /// </summary>
    private string ChooseColumnName()
    {
      ColumnList columns = gridControl1.Columns;
      int count = columns.Count;
      string name = string.Empty;

      int i = 1;
      bool match = false;
      while( !match )
      {
        bool foundmatch = false;
        name = "Column" + i.ToString();
        for( int x = 0; x < count; x++ )
        {
          Column c = columns[ x ];
          if( c.FieldName == name )
          {
            foundmatch = true;
            i++;
            break;
          }
        }

        if( !foundmatch )
          match = true;
      }

      return name;
    }

    /// <summary>
    /// A null columnInfo creates a string column with a generated name; otherwise the ColumnInfo is
    /// converted, and an existing column with that name throws InvalidOperationException. A
    /// negative index appends and any other index inserts at that position.
    /// </summary>
    public void AddColumn( ColumnInfo columnInfo, int index )
    {
      Column newCol;
      if( columnInfo == null )
      {
        newCol = new Column( this.ChooseColumnName(), typeof( string ) );
        // Tag must hold a bool, since GetChoices and the selector handler read it back with a
        // (bool) cast.
        newCol.Tag = true;
        if( index < 0 )
          gridControl1.Columns.Add( newCol );
        else
          gridControl1.Columns.Insert( index, newCol );
      }
      else
      {
        if( gridControl1.Columns[ columnInfo.Name ] != null )
          throw new InvalidOperationException( "A column with the specified name already exists." );

        newCol = ColumnConverter.ColumnInfoToColumn( columnInfo, new Column( columnInfo.Name, columnInfo.DataType ) );
        if( index < 0 )
          gridControl1.Columns.Add( newCol );
        else
          gridControl1.Columns.Insert( index, newCol );
      }

      // These handlers copy width and sort-direction changes made in the grid into the property
      // grid's edited column.
      newCol.SortDirectionChanged += new EventHandler( newColumn_SortDirectionChanged );
      newCol.WidthChanged += new EventHandler( newColumn_WidthChanged );

      // Hidden columns are neither listed in the selector combo nor made current.
      if( newCol.Visible )
      {
        winComboBoxColumnInfoSelector.Items.Add( newCol.Title );
        gridControl1.CurrentColumn = newCol;
      }

      int count, i;
      // Rows that already exist get the validation handler on the new column's cell; rows added
      // later get it through gridControl1_AddingDataRow.
      for( count = gridControl1.DataRows.Count, i = 0; i < count; i++ )
      {
        gridControl1.DataRows[ i ].Cells[ newCol.FieldName ].ValidationError +=
          new CellValidationErrorEventHandler( this.ItemsSelector_ValidationError );
      }

      UpdateActions();
    }

    public void AddColumn( ColumnInfo columnInfo )
    {
      AddColumn( columnInfo, -1 );
    }

    /// <summary>
    /// Rebuilds the selector combo from all columns, hidden ones included, unlike AddColumn, which
    /// lists only visible columns.
    /// </summary>
    public void AssignColumnNames()
    {
      this.winComboBoxColumnInfoSelector.Items.Clear();

      for( int i = 0; i < gridControl1.Columns.Count; i++ )
      {
        winComboBoxColumnInfoSelector.Items.Add( gridControl1.Columns[ i ].Title );
      }
    }

    /// <summary>
    /// Replaces the grid's columns, selector entries and rows with the given lists. BeginInit and
    /// EndInit bracket the whole rebuild.
    /// </summary>
    public void SetupDesignGrid( System.Collections.IList columns, System.Collections.IList itemList )
    {
      //Clear everything      
      gridControl1.BeginInit();

      int columnCount = 0;

      this.gridControl1.Columns.Clear();
      this.winComboBoxColumnInfoSelector.Items.Clear();
      this.gridControl1.DataRows.Clear();

      // Determine the number of columns in the itemlist.
      // This is done to ensure that a ColumnInfo object
      // is defined for every column in the items.
      if( itemList != null && itemList.Count > 0 )
      {
        // The first item sets the expected column count. For example, two ColumnInfo objects and
        // items with three values lead to one extra generated column below.
        columnCount = ( ( ComboBoxItem )itemList[ 0 ] ).ValueCount;
      }

      // Setup the columns.
      if( columns != null )
      {
        foreach( ColumnInfo c in columns )
        {
          this.AddColumn( c );
        }
      }

      // If there are fewer columns than what is known should exist ...
      for( int i = this.gridControl1.Columns.Count; i < columnCount; i++ )
      {
        // Create one.
        this.AddColumn( null );
      }

      // Now set the values of the cells.
      if( itemList != null )
      {
        int count;
        int i;

        for( count = itemList.Count, i = 0; i < count; i++ )
        {
          DataRow dr = this.gridControl1.DataRows.AddNew();
          ComboBoxItem item = itemList[ i ] as ComboBoxItem;

          int j;
          // An entry that is not a ComboBoxItem still gets a row, but the row stays empty.
          for( j = 0; item != null && j < item.ValueCount; j++ )
          {
            // Values are placed by position, so value j goes into the j-th cell whatever the
            // column names are.
            dr.Cells[ j ].Value = item[ j ];
          }

          // Each row is committed right away, so the grid holds finished rows and no pending
          // edits.
          dr.EndEdit();
        }
      }

      gridControl1.EndInit();
    }

    /// <summary>
    /// Rewrites the combo box's Columns and Items from the grid in display order. Each visible
    /// index gives one ColumnInfo built from the column's title, type, width, sort settings and
    /// bool Tag. A visible index with no column gives a blank ColumnInfo.
    /// </summary>
    public void GetChoices( WinComboBox comboBox )
    {
      System.Collections.IList colTarget = comboBox.Columns;
      System.Collections.IList itemTarget = comboBox.Items;
      ColumnList cols = gridControl1.Columns;

      int count = cols.Count;
      Column c;
      ColumnInfo ci;
      int i;

      colTarget.Clear();

      for( i = 0; i < count; i++ )
      {
        ci = null;

        c = cols.GetColumnAtVisibleIndex( i );

        if( c == null )
        {
          ci = new ColumnInfo();
        }
        else
        {
          ci = new ColumnInfo( c.Title, c.DataType, c.Width, c.SortIndex, c.SortDirection, ( bool )c.Tag );
        }

        colTarget.Add( ci );
      }

      // While the items are replaced, ColumnWidthAdjustment is held at FixedUseAll, and the
      // finally block restores the saved value even if copying throws.
      ColumnWidthAdjustment savedCWA = comboBox.ColumnWidthAdjustment;
      try
      {
        comboBox.ColumnWidthAdjustment = ColumnWidthAdjustment.FixedUseAll;

        itemTarget.Clear();

        // Taking the sorted rows makes the grid's current sort order the order of the items
        // written back.
        foreach( DataRow dr in this.gridControl1.GetSortedDataRows( true ) )
        {
          // The array is sized by the total column count, and the loop below fills one slot per
          // visible index; a slot with no visible column stays null, as its ColumnInfo is blank.
          object[] values = new object[ cols.Count ];

          for( i = 0; i < count; i++ )
          {
            c = cols.GetColumnAtVisibleIndex( i );
            if( c != null )
              values[ i ] = dr.Cells[ c.FieldName ].Value;
          }

          // With no columns at all, no items are written.
          if( count > 0 )
          {
            itemTarget.Add( new ComboBoxItem( values ) );
          }
        }
      }
      finally
      {
        comboBox.ColumnWidthAdjustment = savedCWA;
      }
    }

    #endregion Methods

    #region Event Handlers

    #region GUI Button Callbacks

    /// <summary>
    /// Asks for confirmation, then removes the selected rows one at a time; each removal shrinks
    /// SelectedRows, so index 0 always holds the next row.
    /// </summary>
    private void btnDelete_Click( object sender, System.EventArgs e )
    {
      if (gridControl1.SelectedRows.Count > 0 )
      {
        if ( MessageBox.Show("Are you sure you want to delete the selected item(s)?", "Delete Item(s)",
          MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
        {
          // Would be more efficient to remove a batch, but this would cause too much 
          // complexity otherwise.
          while (gridControl1.SelectedRows.Count > 0)
          {
            gridControl1.SelectedRows[0].Remove();
          }
        }
      }
      UpdateActions();
    }

    /// <summary>
    /// Discards the current row's pending edit, if there is one.
    /// </summary>
    private void btnUndo_Click( object sender, System.EventArgs e )
    {
      CellRow row = gridControl1.CurrentRow as CellRow;
      if( row != null && row.IsBeingEdited )
        row.CancelEdit();

      UpdateActions();
    }

    private void btnOK_Click( object sender, System.EventArgs e )
    {
      // The pending edit is committed before closing, so a value still being typed is kept.
      CellRow row = gridControl1.CurrentRow as CellRow;
      if( row != null && row.IsBeingEdited )
        row.EndEdit();

      this.Close();
    }

    private void btnCancel_Click( object sender, System.EventArgs e )
    {
      this.Close();
    }

    #endregion GUI Button Callbacks

    #region Grid Callbacks

    private void gridControl1_CurrentRowChanged( object sender, System.EventArgs e )
    {
      UpdateActions();
    }

    /// <summary>
    /// In unbound mode this adds one string column with a free generated name. In bound mode it
    /// offers the bound list's properties whose DisplayName matches no column title, and adds one
    /// column for each property picked.
    /// </summary>
    private void AddColumn()
    {
      // If we aren't using data bound stuff.
      if( m_comboBox.DataSource == null )
      {
        this.AddColumn( new ColumnInfo( this.ChooseColumnName(), typeof( string ) ) );
      }
      // Else we are using data bound stuff.
      else
      {
        GridControl grid = m_comboBox.DropDownControl;
        // The list is resolved through the drop-down grid's own binding, and anything that is not
        // a CurrencyManager throws.
        CurrencyManager cm = grid.BindingContext[ grid.DataSource, grid.DataMember ] as CurrencyManager;
        if( cm == null )
        {
          throw new System.InvalidOperationException( "Impossible to bind the combobox to the specified data source and member." );
        }

        PropertyDescriptorCollection pdc = cm.GetItemProperties();
        BoundColumnAdditionSelector selector = new BoundColumnAdditionSelector();
        selector.Clear();

        bool match;
        int i;
        string name;
        foreach( PropertyDescriptor p in pdc )
        {
          match = false;

          for( i = 0; i < this.gridControl1.Columns.Count && !match; i++ )
          {
            name = this.gridControl1.Columns[ i ].Title;

            // Properties are matched to columns by display name and title, which keeps the
            // AddColumn call below from hitting its duplicate-name exception.
            if( name == p.DisplayName )
            {
              match = true;
            }
          }

          if( !match )
          {
            selector.Add( new PropertyDescriptorContainer( p ) );
          }
        }

        if( selector.ShowDialog() == DialogResult.OK )
        {
          ListBox.SelectedObjectCollection list = selector.SelectedItems;
          foreach( object o in list )
          {
            PropertyDescriptor pd = ( ( PropertyDescriptorContainer )o ).Descriptor;
            this.AddColumn( new ColumnInfo( pd.DisplayName, pd.PropertyType ) );
          }
        }

        // The selector is disposed whether it was confirmed or cancelled.
        selector.Dispose();
      }
    }

    // Swap row values without actually swapping rows in the grid.
    private void SwapRows( CellRow one, CellRow two )
    {
      // Cells are paired by index, so both rows must have the same cell layout; the values move
      // while the row objects stay in place.
      for( int i = 0; i < one.Cells.Count; i++ )
      {
        object backup = one.Cells[ i ].Value;
        one.Cells[ i ].Value = two.Cells[ i ].Value;
        two.Cells[ i ].Value = backup;
      }
    }

    private void btnMoveUp_Click( object sender, System.EventArgs e )
    {
      DataRowList rows = this.gridControl1.DataRows;
      DataRow cur = gridControl1.CurrentRow as DataRow;

      // Moving is refused while any column is sorted, because then a row's place in DataRows need
      // not match where it is shown.
      if( cur != null && this.gridControl1.SortedColumns.Count == 0 )
      {

        int index = rows.IndexOf( cur );
        // Relies on UpdateActions, which enables this button only for a single selected row with
        // an index above 0.
        DataRow dr = this.gridControl1.DataRows[ index - 1 ];

        this.SwapRows( cur, dr );

        // The selection moves with the values, so the row the user moved stays selected.
        this.gridControl1.SelectedRows.Clear();
        this.gridControl1.CurrentRow = dr;
        this.gridControl1.SelectedRows.Add( dr );
      }
    }

    private void btnMoveDown_Click( object sender, System.EventArgs e )
    {
      DataRowList rows = this.gridControl1.DataRows;
      DataRow cur = gridControl1.CurrentRow as DataRow;

      if( cur != null && this.gridControl1.SortedColumns.Count == 0 )
      {

        int index = rows.IndexOf( cur );
        // Relies on UpdateActions, which enables this button only when the row is not the last
        // one.
        DataRow dr = this.gridControl1.DataRows[ index + 1 ];

        this.SwapRows( cur, dr );

        this.gridControl1.SelectedRows.Clear();
        this.gridControl1.CurrentRow = dr;
        this.gridControl1.SelectedRows.Add( dr );
      }
    }

    private void gridControl1_SelectedRowsChanged( object sender, System.EventArgs e )
    {
      UpdateActions();
    }

    private void btnPlus_Click( object sender, System.EventArgs e )
    {
      AddColumn();
      UpdateActions();
    }

    private void btnMinus_Click( object sender, System.EventArgs e )
    {
      RemoveColumn();
      UpdateActions();
    }

    /// <summary>
    /// Selects the selector entry whose title matches the new current column, which in turn loads
    /// that column into the property grid; with no current column both are cleared.
    /// </summary>
    private void gridControl1_CurrentColumnChanged( object sender, System.EventArgs e )
    {
      if( gridControl1.CurrentColumn != null )
      {
        foreach( ComboBoxItem item in winComboBoxColumnInfoSelector.Items )
        {
          if( ( ( object[] )item.Values )[ 0 ] as string == gridControl1.CurrentColumn.Title )
          {
            winComboBoxColumnInfoSelector.SelectedItem = item;
          }
        }
      }
      else
      {
        winComboBoxColumnInfoSelector.SelectedItem = null;
        columnPropertyGrid1.EditedColumn = null;
      }
    }

    private void btnAddItem_Click( object sender, System.EventArgs e )
    {
      // Rows can only be added in unbound mode; the new row is committed empty right away.
      if( m_comboBox.DataSource == null )
      {
        DataRow row = this.gridControl1.DataRows.AddNew();
        row.EndEdit();
      }
    }

    #endregion Grid Callbacks

    #region Combo Callbacks

    /// <summary>
    /// Finds a column whose title matches the selected entry and gives the property grid a
    /// ColumnInfo copy of it.
    /// </summary>
    private void winComboBoxColumnInfoSelector_SelectedItemChanged( object sender, System.EventArgs e )
    {
      string title = winComboBoxColumnInfoSelector.SelectedValue as string;

      Column column = null;
      // Searches from the last column down; if nothing matches, column ends at the first column,
      // hence the second title check below.
      for( int i = gridControl1.Columns.Count - 1; i > -1; i-- )
      {
        column = gridControl1.Columns[ i ];
        if( column.Title == title )
          break;
      }

      // With no matching column, the property grid keeps whatever column it was editing.
      if( column != null && column.Title == title )
      {
        ColumnInfo info = new ColumnInfo( column.Title, column.DataType, column.Width, column.SortIndex, column.SortDirection, ( bool )column.Tag );
        // Linking the ColumnInfo to the live column lets edits made in the property grid reach the
        // grid column.
        info.InternalSetColumn( column );
        columnPropertyGrid1.EditedColumn = info;
      }
    }

    #endregion Combo Callbacks

    #region Column Callbacks

    public void newColumn_SortDirectionChanged( object sender, System.EventArgs e )
    {
      Column column = sender as Column;
      if( column != null )
      {
        // The sort direction is copied only when a column is being edited, the change concerns
        // it, and the values differ.
        if( columnPropertyGrid1.EditedColumn != null && columnPropertyGrid1.EditedColumn.Name == column.Title && columnPropertyGrid1.EditedColumn.SortDirection != column.SortDirection )
        {
          columnPropertyGrid1.EditedColumn.SortDirection = column.SortDirection;
        }
      }

      // The property grid is redrawn only when its layout is not suspended.
      if( !columnPropertyGrid1.LayoutSuspended() )
        columnPropertyGrid1.Refresh();

      UpdateActions();
    }

    public void newColumn_WidthChanged( object sender, System.EventArgs e )
    {
      Column column = sender as Column;
      if( column != null )
      {
        // The width is copied only when a column is being edited, the change concerns it, and the
        // values differ.
        if( columnPropertyGrid1.EditedColumn != null && columnPropertyGrid1.EditedColumn.Name == column.Title && columnPropertyGrid1.EditedColumn.Width != column.Width )
        {
          columnPropertyGrid1.EditedColumn.Width = column.Width;
        }
      }

      if( !columnPropertyGrid1.LayoutSuspended() )
        columnPropertyGrid1.Refresh();
    }

    /// <summary>
    /// The edited column is found by its Name, which is the title it was built from, and only its
    /// SortIndex is copied.
    /// </summary>
    private void gridControl1_SortedColumnsChanged( object sender, System.EventArgs e )
    {
      SortedColumnList list = sender as SortedColumnList;
      if( list != null && columnPropertyGrid1.EditedColumn != null )
      {
        Column currColumn = gridControl1.Columns[ columnPropertyGrid1.EditedColumn.Name ];

        if( list.Contains( currColumn ) )
        {
          columnPropertyGrid1.EditedColumn.SortIndex = currColumn.SortIndex;
        }
      }

      if( !columnPropertyGrid1.LayoutSuspended() )
        columnPropertyGrid1.Refresh();

      UpdateActions();
    }

    /// <summary>
    /// Shows a type-mismatch message whenever a cell value cannot be converted to its column's data
    /// type.
    /// </summary>
    public void ItemsSelector_ValidationError( object sender, CellValidationErrorEventArgs e )
    {
      MessageBox.Show( "The provided value does not match column's datatype.", "Validation Error",
        MessageBoxButtons.OK );
      e.CancelEdit = false;
      return;
    }

    /// <summary>
    /// Attaches the validation handler to each cell of a newly added row, matching the per-cell
    /// wiring AddColumn does for existing rows.
    /// </summary>
    private void gridControl1_AddingDataRow( object sender, AddingDataRowEventArgs e )
    {
      foreach( Cell c in e.DataRow.Cells )
      {
        c.ValidationError += new CellValidationErrorEventHandler( this.ItemsSelector_ValidationError );
      }
    }

    #endregion Column Callbacks

    #endregion Event Handlers

    #region Methods

    /// <summary>
    /// Does nothing until m_comboBox is set. The row checked is the first selected row, or else the
    /// current row. In unbound mode, move buttons need no sorting, exactly one selected row and
    /// room to move: with 3 rows and index 2, Down is off and Up is on. In bound mode every editing
    /// button is disabled; btnAddItem is changed only in this bound branch.
    /// </summary>
    private void UpdateActions()
    {
      if( m_comboBox == null )
        return;

      DataRow dataRow = ( gridControl1.SelectedRows.Count > 0 ) ? gridControl1.SelectedRows[ 0 ] as DataRow : gridControl1.CurrentRow as DataRow;

      if( m_comboBox.DataSource == null )
      {
        if( dataRow != null )
        {
          if( this.gridControl1.SortedColumns.Count == 0 )
          {
            DataRowList rows = this.gridControl1.DataRows;
            int index = rows.IndexOf( dataRow );
            this.btnMoveDown.Enabled = ( this.gridControl1.SelectedRows.Count == 1 && index < ( rows.Count - 1 ) );
            this.btnMoveUp.Enabled = ( this.gridControl1.SelectedRows.Count == 1 && index > 0 );
          }
          else
          {
            this.btnMoveDown.Enabled = false;
            this.btnMoveUp.Enabled = false;
          }

          this.btnDelete.Enabled = ( this.gridControl1.SelectedRows.Count > 0 );
        }
        else
        {
          this.btnMoveDown.Enabled = false;
          this.btnMoveUp.Enabled = false;
          this.btnDelete.Enabled = false;
        }

        this.btnMinus.Enabled = !( gridControl1.Columns.Count == 0 );
        this.btnPlus.Enabled = true;
      }
      else
      {
        this.btnAddItem.Enabled = false;
        this.btnMoveDown.Enabled = false;
        this.btnMoveUp.Enabled = false;
        this.btnDelete.Enabled = false;
        this.btnMinus.Enabled = false;
        this.btnPlus.Enabled = false;
      }
    }

    #endregion Methods

    #region Attributes

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ToolTip toolTip1;
    private Xceed.Editors.WinButton btnMoveUp;
    private Xceed.Editors.WinButton btnMoveDown;
    private Xceed.Editors.WinButton btnDelete;
    private Xceed.Editors.WinButton btnCancel;
    private Xceed.Editors.WinButton btnOK;
    private ItemsSelectorGridControl gridControl1;
    private Xceed.Grid.ColumnManagerRow columnManagerRow1;
    private Xceed.Grid.DataRow dataRowTemplate1;
    private System.Windows.Forms.Panel gridPanel;
    private System.Windows.Forms.Panel panel1;
    private Xceed.Grid.InsertionRow insertionRow1;
    private Xceed.Grid.TextRow boundModeRow;
    private ColumnPropertyGrid columnPropertyGrid1;
    /// <summary>
    /// Lists column titles through its single column, Column1, which is also its ValueMember.
    /// </summary>
    public Xceed.Editors.WinComboBox winComboBoxColumnInfoSelector;
    private Xceed.Editors.WinButton dropDownButton1;
    private Xceed.Editors.WinButton btnMinus;
    private Xceed.Editors.WinButton btnPlus;
    private Xceed.Editors.WinButton btnAddItem;
    private System.Windows.Forms.Panel columnPropertyGridPanel;
    private System.Windows.Forms.Splitter splitter1;
    private System.Windows.Forms.Panel comboPanel;
    private Xceed.Editors.WinPanel winPanel1;

    private System.ComponentModel.Design.ComponentDesigner m_designer;
    /// <summary>
    /// The combo box being edited; its DataSource decides between bound and unbound mode throughout
    /// the dialog.
    /// </summary>
    private WinComboBox m_comboBox;

    #endregion Attributes
  }
}
