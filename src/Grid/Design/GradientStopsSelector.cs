/*
 * Edits a gradient stop list in a grid with Offset, Color and Alpha columns, and draws a live
 * horizontal preview of the gradient. On Load, InitGrid builds the columns and copies each stop
 * into a row, splitting its color into an opaque swatch and a separate alpha value. Every edit,
 * color pick, add or remove repaints the preview, which rebuilds a temporary list from the rows
 * sorted by offset. UpdateGradientStopList writes the rows back into the list passed to the
 * constructor, and OK does not call it, so the caller must.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel;

using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.Grid.Editors;
using Xceed.Utils.Drawing;

namespace Xceed.Grid.Design
{
  internal class GradientStopsSelector : Form
  {
    private IContainer components;
    /// <summary>
    /// The list is kept by reference and is changed only when UpdateGradientStopList runs.
    /// </summary>
    public GradientStopsSelector( ComponentDesigner designer, GradientStopList gradientStopList )
    {
      m_designer = designer;
      m_originalGradientStopList = gradientStopList;
      m_colorDialog = new ColorDialog();
      m_colorDialog.AnyColor = true;
      m_colorDialog.FullOpen = true;

      this.InitializeComponent();
    }

    private void GradientStopsSelector_Load( object sender, EventArgs e )
    {
      this.InitGrid();

      // The handler is attached after the grid is filled, and Invalidate forces the first draw.
      this.groupBoxPreview.Paint += new PaintEventHandler( this.groupBoxPreview_Paint );
      this.groupBoxPreview.Invalidate();
    }

    private void groupBoxPreview_Paint( object sender, PaintEventArgs e )
    {
      // The Offset column sorts ascending, so rows come back in offset order: rows at 0.7 and 0.2
      // yield stops 0.2 then 0.7.
      ReadOnlyDataRowList sortedDataRows = this.gridControl1.GetSortedDataRows( true );
      int count = sortedDataRows.Count;
      // With no rows, nothing is drawn and the box shows only its frame.
      if( count == 0 )
        return;

      GradientStopList gradientStopList = new GradientStopList();
      for( int i = 0 ; i < count ; i++ )
      {
        DataRow dataRow = sortedDataRows[ i ];
        // The Alpha column value is recombined with the RGB of the cell's back color, so Alpha 128
        // over a red swatch gives semi-transparent red.
        gradientStopList.Add(
          new GradientStop(
            ( double )dataRow.Cells[ "Offset" ].Value,
            Color.FromArgb( ( int )dataRow.Cells[ "Alpha" ].Value, ( ( GridElement )dataRow.Cells[ "Color" ] ).BackColor )
          )
        );
      }

      double[] offsets;
      Color[] colors;
      gradientStopList.GetOffsetColorPairs( out offsets, out colors );

      // Any exception from drawing is discarded, so a bad set of stops leaves the preview blank
      // instead of failing the paint.
      try
      {
        // This insets 5 px left, right and bottom, and 15 px at the top to clear the "Preview"
        // caption.
        Rectangle bounds = new Rectangle( 5, 15, this.groupBoxPreview.Width - 10, this.groupBoxPreview.Height - 20 );
        DrawTool.DrawGradientMap( e.Graphics, bounds, GradientStyle.Horizontal, offsets, colors );
      }
      catch
      {
      }
    }

    private void InitGrid()
    {
      this.gridControl1.SingleClickEdit = true;

      // Change SelectionStyle to not use VSC (will look the same)
      ( ( GridElementStyle )( this.gridControl1.DataRowTemplate as VisualGridElement ).HotVisualStyle ).OverrideUIStyle = true;
      ( ( GridElementStyle )this.gridControl1.SelectionVisualStyle ).OverrideUIStyle = true;
      ( ( GridElementStyle )this.gridControl1.InactiveSelectionVisualStyle ).OverrideUIStyle = true;

      this.gridControl1.Columns.Add( new Column( "Offset", typeof( double ) ) );
      this.gridControl1.Columns.Add( new Column( "Color", typeof( string ) ) );
      this.gridControl1.Columns.Add( new Column( "Alpha", typeof( int ) ) );

      // This ordering is what both the preview and UpdateGradientStopList rely on to emit stops
      // sorted by offset.
      this.gridControl1.Columns[ "Offset" ].SortDirection = SortDirection.Ascending;

      ( this.gridControl1.DataRowTemplate as CellRow ).Cells[ "Color" ].ReadOnly = true;
      ( this.gridControl1.DataRowTemplate as CellRow ).Cells[ "Color" ].Click += new EventHandler( this.ColorCell_Click );
      ( this.gridControl1.DataRowTemplate as CellRow ).Cells[ "Offset" ].ValueChanged += new EventHandler( this.GradientStopsSelector_ValueChanged );
      ( this.gridControl1.DataRowTemplate as CellRow ).Cells[ "Alpha" ].ValueChanged += new EventHandler( this.GradientStopsSelector_ValueChanged );

      // The editors restrict Offset to 0..1 and Alpha to 0..255.
      NumericEditor numericEditorOffset = new NumericEditor( false );
      WinNumericTextBox textBoxOffset = numericEditorOffset.TemplateControl;
      textBoxOffset.DataType = typeof( double );
      textBoxOffset.MinValue = 0;
      textBoxOffset.MaxValue = 1;
      this.gridControl1.Columns[ "Offset" ].CellEditorManager = numericEditorOffset;

      NumericEditor numericEditorAlpha = new NumericEditor( false );
      WinNumericTextBox textBoxAlpha = numericEditorAlpha.TemplateControl;
      textBoxAlpha.DataType = typeof( int );
      textBoxAlpha.MinValue = 0;
      textBoxAlpha.MaxValue = 255;
      this.gridControl1.Columns[ "Alpha" ].CellEditorManager = numericEditorAlpha;

      int itemCount = this.m_originalGradientStopList.Count;
      DataRow dataRow;
      for( int i = 0 ; i < itemCount ; i++ )
      {
        GradientStop gs = this.m_originalGradientStopList[ i ];
        dataRow = this.gridControl1.DataRows.AddNew();
        dataRow.Cells[ "Offset" ].Value = gs.Offset;
        // The swatch is forced opaque and alpha moves to its own column, so ARGB(128,255,0,0)
        // shows a solid red cell with Alpha 128.
        Color color = gs.Color;
        ( dataRow.Cells[ "Color" ] as GridElement ).BackColor = Color.FromArgb( 255, color.R, color.G, color.B );
        dataRow.Cells[ "Alpha" ].Value = Convert.ToInt32( color.A );
        // Commits the new row so it joins the grid's data rows.
        dataRow.EndEdit();
      }
    }

    private void GradientStopsSelector_ValueChanged( object sender, EventArgs e )
    {
      this.groupBoxPreview.Invalidate();
    }

    private void ColorCell_Click( object sender, EventArgs e )
    {
      Cell cell = ( Cell )sender;
      // A cell with no color of its own opens the dialog at Transparent.
      if( cell.IsBackColorAmbient )
        this.m_colorDialog.Color = Color.Transparent;
      else
        this.m_colorDialog.Color = cell.BackColor;

      if( this.m_colorDialog.ShowDialog() == DialogResult.OK )
      {
        // The picked color replaces the swatch, and the preview is redrawn with it.
        cell.BackColor = this.m_colorDialog.Color;
        this.groupBoxPreview.Invalidate();
      }
    }

    private ComponentDesigner m_designer;
    private GradientStopList m_originalGradientStopList;
    private ColorDialog m_colorDialog;

    ///'<summary>
    /// Clean up any resources being used.
    ///'</summary>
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

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
      this.gridControl1 = new Xceed.Grid.GridControl();
      this.dataRowTemplate1 = new Xceed.Grid.DataRow();
      this.columnManagerRow1 = new Xceed.Grid.ColumnManagerRow();
      this.winPanel1 = new Xceed.Editors.WinPanel();
      this.buttonRemove = new System.Windows.Forms.Button();
      this.winButtonCancel = new Xceed.Editors.WinButton();
      this.buttonAdd = new System.Windows.Forms.Button();
      this.winButtonOK = new Xceed.Editors.WinButton();
      this.panel2 = new System.Windows.Forms.Panel();
      this.splitter1 = new System.Windows.Forms.Splitter();
      this.groupBoxPreview = new System.Windows.Forms.GroupBox();
      ( ( System.ComponentModel.ISupportInitialize )( this.gridControl1 ) ).BeginInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.dataRowTemplate1 ) ).BeginInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.columnManagerRow1 ) ).BeginInit();
      this.winPanel1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // gridControl1
      // 
      this.gridControl1.DataRowTemplate = this.dataRowTemplate1;
      this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridControl1.FixedColumnSplitter.Visible = false;
      this.gridControl1.FixedHeaderRows.Add( this.columnManagerRow1 );
      this.gridControl1.Location = new System.Drawing.Point( 10, 10 );
      this.gridControl1.Name = "gridControl1";
      this.gridControl1.SelectionMode = System.Windows.Forms.SelectionMode.None;
      this.gridControl1.Size = new System.Drawing.Size( 364, 280 );
      this.gridControl1.TabIndex = 0;
      // 
      // columnManagerRow1
      // 
      this.columnManagerRow1.AllowColumnReorder = false;
      this.columnManagerRow1.AllowColumnResize = false;
      this.columnManagerRow1.AllowSort = false;
      this.columnManagerRow1.Height = 17;
      // 
      // winPanel1
      // 
      this.winPanel1.Controls.Add( this.buttonRemove );
      this.winPanel1.Controls.Add( this.winButtonCancel );
      this.winPanel1.Controls.Add( this.buttonAdd );
      this.winPanel1.Controls.Add( this.winButtonOK );
      this.winPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.winPanel1.Location = new System.Drawing.Point( 0, 359 );
      this.winPanel1.Name = "winPanel1";
      this.winPanel1.Size = new System.Drawing.Size( 384, 37 );
      this.winPanel1.TabIndex = 1;
      // 
      // buttonRemove
      // 
      this.buttonRemove.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
      this.buttonRemove.Location = new System.Drawing.Point( 91, 11 );
      this.buttonRemove.Name = "buttonRemove";
      this.buttonRemove.Size = new System.Drawing.Size( 75, 23 );
      this.buttonRemove.TabIndex = 1;
      this.buttonRemove.Text = "Remove";
      this.buttonRemove.UseVisualStyleBackColor = true;
      this.buttonRemove.Click += new System.EventHandler( this.buttonRemove_Click );
      // 
      // winButtonCancel
      // 
      this.winButtonCancel.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.winButtonCancel.Location = new System.Drawing.Point( 299, 11 );
      this.winButtonCancel.Name = "winButtonCancel";
      this.winButtonCancel.Size = new System.Drawing.Size( 75, 23 );
      this.winButtonCancel.TabIndex = 1;
      this.winButtonCancel.Text = "Cancel";
      this.winButtonCancel.Click += new System.EventHandler( this.winButtonCancel_Click );
      // 
      // buttonAdd
      // 
      this.buttonAdd.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
      this.buttonAdd.Location = new System.Drawing.Point( 10, 11 );
      this.buttonAdd.Name = "buttonAdd";
      this.buttonAdd.Size = new System.Drawing.Size( 75, 23 );
      this.buttonAdd.TabIndex = 0;
      this.buttonAdd.Text = "Add";
      this.buttonAdd.UseVisualStyleBackColor = true;
      this.buttonAdd.Click += new System.EventHandler( this.buttonAdd_Click );
      // 
      // winButtonOK
      // 
      this.winButtonOK.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.winButtonOK.Location = new System.Drawing.Point( 218, 11 );
      this.winButtonOK.Name = "winButtonOK";
      this.winButtonOK.Size = new System.Drawing.Size( 75, 23 );
      this.winButtonOK.TabIndex = 0;
      this.winButtonOK.Text = "OK";
      this.winButtonOK.Click += new System.EventHandler( this.winButtonOK_Click );
      // 
      // panel2
      // 
      this.panel2.Controls.Add( this.splitter1 );
      this.panel2.Controls.Add( this.gridControl1 );
      this.panel2.Controls.Add( this.groupBoxPreview );
      this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel2.Location = new System.Drawing.Point( 0, 0 );
      this.panel2.Name = "panel2";
      this.panel2.Padding = new System.Windows.Forms.Padding( 10 );
      this.panel2.Size = new System.Drawing.Size( 384, 359 );
      this.panel2.TabIndex = 3;
      // 
      // splitter1
      // 
      this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.splitter1.Location = new System.Drawing.Point( 10, 285 );
      this.splitter1.Name = "splitter1";
      this.splitter1.Size = new System.Drawing.Size( 364, 5 );
      this.splitter1.TabIndex = 2;
      this.splitter1.TabStop = false;
      // 
      // groupBoxPreview
      // 
      this.groupBoxPreview.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.groupBoxPreview.Location = new System.Drawing.Point( 10, 290 );
      this.groupBoxPreview.Name = "groupBoxPreview";
      this.groupBoxPreview.Size = new System.Drawing.Size( 364, 59 );
      this.groupBoxPreview.TabIndex = 1;
      this.groupBoxPreview.TabStop = false;
      this.groupBoxPreview.Text = "Preview";
      // 
      // GradientStopsSelector
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size( 384, 394 );
      this.Controls.Add( this.panel2 );
      this.Controls.Add( this.winPanel1 );
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.MinimumSize = new System.Drawing.Size( 400, 430 );
      this.Name = "GradientStopsSelector";
      this.Text = "Gradient stops editor";
      this.Load += new System.EventHandler( this.GradientStopsSelector_Load );
      ( ( System.ComponentModel.ISupportInitialize )( this.gridControl1 ) ).EndInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.dataRowTemplate1 ) ).EndInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.columnManagerRow1 ) ).EndInit();
      this.winPanel1.ResumeLayout( false );
      this.panel2.ResumeLayout( false );
      this.ResumeLayout( false );

    }
    #endregion

    private GridControl gridControl1;
    private DataRow dataRowTemplate1;
    private ColumnManagerRow columnManagerRow1;
    private WinPanel winPanel1;
    private WinButton winButtonCancel;
    private WinButton winButtonOK;
    private Panel panel2;
    private GroupBox groupBoxPreview;
    private Button buttonRemove;
    private Button buttonAdd;
    private Splitter splitter1;

    public void UpdateGradientStopList()
    {
      // The list is cleared and refilled in place, so anyone holding the same list sees the edited
      // stops.
      this.m_originalGradientStopList.Clear();
      ReadOnlyDataRowList sortedDataRows = this.gridControl1.GetSortedDataRows( true );
      int count = sortedDataRows.Count;
      for( int i = 0 ; i < count ; i++ )
      {
        DataRow dataRow = sortedDataRows[ i ];

        this.m_originalGradientStopList.Add(
          new GradientStop(
            ( double )dataRow.Cells[ "Offset" ].Value,
            Color.FromArgb( ( int )dataRow.Cells[ "Alpha" ].Value, ( ( GridElement )dataRow.Cells[ "Color" ] ).BackColor )
          )
        );
      }
    }

    private void buttonAdd_Click( object sender, EventArgs e )
    {
      ReadOnlyDataRowList sortedDataRows = this.gridControl1.GetSortedDataRows( true );
      int count = sortedDataRows.Count;

      DataRow dataRow = this.gridControl1.DataRows.AddNew();
      // A new row copies the highest existing offset so it sorts last; in an empty grid it starts
      // at 0.0.
      if( count > 0 )
        dataRow.Cells[ "Offset" ].Value = sortedDataRows[ count - 1 ].Cells[ "Offset" ].Value;
      else
        dataRow.Cells[ "Offset" ].Value = 0.0;

      ( dataRow.Cells[ "Color" ] as GridElement ).BackColor = Color.Transparent;
      // Combined with the Transparent back color, alpha 255 makes this stop opaque white.
      dataRow.Cells[ "Alpha" ].Value = 255;
      dataRow.EndEdit();

      this.groupBoxPreview.Invalidate();
    }

    private void buttonRemove_Click( object sender, EventArgs e )
    {
      // If the current row is not a data row, nothing is removed, but the preview is still
      // repainted.
      DataRow dataRow = this.gridControl1.CurrentRow as DataRow;
      if( dataRow != null )
        dataRow.Remove();

      this.groupBoxPreview.Invalidate();
    }

    private void winButtonOK_Click( object sender, EventArgs e )
    {
      // Setting DialogResult closes a modal form; the stop list is left unchanged until
      // UpdateGradientStopList is called.
      this.DialogResult = DialogResult.OK;
    }

    private void winButtonCancel_Click( object sender, EventArgs e )
    {
      // Closing without calling UpdateGradientStopList discards every edit.
      this.Close();
    }
  }
}
