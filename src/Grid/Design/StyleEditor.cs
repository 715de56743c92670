/*
 * A modal dialog that lets the user pick a grid style sheet, preview it on a sample grid, and get
 * it back as the dialog's result. The Load handler builds a read-only sample grid with rows in
 * every section and binds it to an in-memory array of states with nested cities. It then fills the
 * list box from the public static properties of StyleSheet. Selecting a list item, or loading an
 * XML file through Browse, applies that sheet to the sample grid and, recursively, to every detail
 * grid. ShowDialog restores the form's bounds from the current user's registry before showing and
 * saves them afterwards. A Paint handler writes each visible row's type name over the preview.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.Win32;
using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.Grid.Editors;
using Xceed.UI;

namespace Xceed.Grid.Design
{
    /// <summary>
    /// Summary description for StyleEditor.
    /// </summary>
    internal class StyleEditor : System.Windows.Forms.Form
    {
        // Constants
        private const string RectangleRegistryValueName = "StyleEditorBounds";

        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Panel StyleSheetPanel;
        /// <summary>
        /// Preview grid, built with this form's type plus a row selector pane and a fixed column
        /// splitter; it is only configured and placed into MainPanel in StyleEditor_Load, not in
        /// InitializeComponent.
        /// </summary>
        private Xceed.Grid.GridControl m_grid = new Xceed.Grid.GridControl(
            typeof( StyleEditor ), 
            new Xceed.Grid.RowSelectorPane(), 
            new Xceed.Grid.FixedColumnSplitter() );

        private System.Windows.Forms.Button OkBtn;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.Panel MainPanel;
        private System.Windows.Forms.Button BrowseBtn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.OpenFileDialog OpenStyleSheetFileDialog;
        private System.Windows.Forms.ListBox StyleListBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label UIStyleLabel;
        private System.Windows.Forms.ComboBox UIStyleComboBox;
        /// <summary>
        /// Sample rows bound as the preview grid's DataSource; each state carries a nested city
        /// array that feeds the "Cities" detail grid, and in every nested array exactly one entry,
        /// the first, has its flag set to true.
        /// </summary>
        private Xceed.Grid.Design.SampleData[] m_sampleData = new SampleData[] {
        new SampleData("USA", "California", 35116033, 411469, new SampleDetailedData[] {
           new SampleDetailedData("Sacramento", 407018, true),
           new SampleDetailedData("San Diego", 1223400, false),
           new SampleDetailedData("San Jose", 894943, false),
           new SampleDetailedData("Los Angeles", 3694820, false),
           new SampleDetailedData("San Francisco", 776773, false)}),
        new SampleData("USA", "Texas", 21779893, 692244, new SampleDetailedData[] {
           new SampleDetailedData("Austin", 656562, true),
           new SampleDetailedData("Dallas", 1188580, false),
           new SampleDetailedData("San Antonio", 1144646, false),
           new SampleDetailedData("Houston", 1953631, false)}),
        new SampleData("USA", "New York", 19157532, 139831, new SampleDetailedData[] {
           new SampleDetailedData("Albany", 95658, true),
           new SampleDetailedData("New York", 8008278, false)}),
        new SampleData("USA", "Florida", 16713149, 155213, new SampleDetailedData[] {
           new SampleDetailedData("Tallahassee", 133000, true),
           new SampleDetailedData("Jacksonville", 735617, false)}),
        new SampleData("USA", "Illinois", 12600620, 150007, new SampleDetailedData[] {
           new SampleDetailedData("Springfield", 111454, true),
           new SampleDetailedData("Chicago", 2896016, false)}),
        new SampleData("USA", "Pennsylvania", 12335091, 119290, new SampleDetailedData[] {
           new SampleDetailedData("Harrisburg", 48950, true),
           new SampleDetailedData("Philadephia", 1517550, false)}),
        new SampleData("USA", "Ohio", 11421267, 116104, new SampleDetailedData[] {
           new SampleDetailedData("Columbus", 711470, true),
           new SampleDetailedData("Cleveland", 478403, false)}),
        new SampleData("USA", "Michigan", 10050446, 250465, new SampleDetailedData[] {
           new SampleDetailedData("Lansing", 119128, true),
           new SampleDetailedData("Detroit", 951270, false)}),
        new SampleData("USA", "New Jersey", 8590300, 21277, new SampleDetailedData[] {
           new SampleDetailedData("Trenton", 85403, true),
           new SampleDetailedData("Newark", 273546, false)}),
        new SampleData("USA", "Georgia", 8560310, 152750, new SampleDetailedData[] {
           new SampleDetailedData("Atlanta", 416474, true)}),
        new SampleData("USA", "North Carolina", 8320146, 136420, new SampleDetailedData[] {
           new SampleDetailedData("Raleigh", 276093, true),
           new SampleDetailedData("Charlotte", 540828, false)}),
        new SampleData("USA", "Virginia", 7293542, 109624, new SampleDetailedData[] {
           new SampleDetailedData("Richmond", 197790, true),
           new SampleDetailedData("Virginia Beach", 425257, false)}),
        new SampleData("Canada", "Ontario", 12068300, 1076395, new SampleDetailedData[] {
           new SampleDetailedData("Toronto", 2481494, true),
           new SampleDetailedData("Ottawa", 774072, false),
           new SampleDetailedData("Hamilton", 490268, false)}),
        new SampleData("Canada", "Quebec", 7455200, 1542056, new SampleDetailedData[] {
           new SampleDetailedData("Quebec City", 169076, true),
           new SampleDetailedData("Montreal", 1039534, false)}),
        new SampleData("Canada", "British Columbia", 4141300, 944735, new SampleDetailedData[] {
           new SampleDetailedData("Victoria", 74125, true),
           new SampleDetailedData("Vancouver", 545671, false)})
    };
        /// <summary>
        /// Insertion row for the main grid, added to FixedHeaderRows in StyleEditor_Load; the
        /// detail grid's insertion row is created locally instead.
        /// </summary>
        private InsertionRow m_mainInsertionRow = new InsertionRow();

        /// <summary>
        /// Only builds the controls; the sample grid, its data and the style list are set up later
        /// by the Load event.
        /// </summary>
        public StyleEditor()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Hides Form.ShowDialog() so callers receive the chosen StyleSheet instead of a
        /// DialogResult; it forwards with no owner.
        /// </summary>
        public StyleSheet ShowDialog()
        {
            return this.ShowDialog( null );
        }

        public StyleSheet ShowDialog( System.Windows.Forms.IWin32Window owner )
        {
            // An owner that is an IWin32Window but not a Control becomes null here, so
            // RestorePosition then checks against the primary screen's working area.
            RestorePosition( owner as System.Windows.Forms.Control );

            // base.ShowDialog is required here, because this class's own ShowDialog overloads hide
            // the Form ones and calling them would recurse.
            System.Windows.Forms.DialogResult result = 
                ( owner == null ? base.ShowDialog() : base.ShowDialog( owner ) );

            // Runs for every result, so the position is remembered after Cancel as well as OK.
            SavePosition();

            if( result == DialogResult.OK )
            {
                // SelectedItem can be null after OK when no item is selected, for example when no
                // "Default" sheet was found and the user picked nothing.
                StyleListItem style = StyleListBox.SelectedItem as StyleListItem;
                if( style != null )
                    return style.StyleSheet;
            }

            // Null covers both Cancel and OK with no selection; callers cannot tell these apart.
            return null;
        }

        /// <summary>
        /// Clean up any resources being used.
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

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.StyleSheetPanel = new System.Windows.Forms.Panel();
            this.UIStyleComboBox = new System.Windows.Forms.ComboBox();
            this.UIStyleLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.StyleListBox = new System.Windows.Forms.ListBox();
            this.BrowseBtn = new System.Windows.Forms.Button();
            this.OkBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.MainPanel = new System.Windows.Forms.Panel();
            this.OpenStyleSheetFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.label2 = new System.Windows.Forms.Label();
            this.StyleSheetPanel.SuspendLayout();
            this.MainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // StyleSheetPanel
            // 
            this.StyleSheetPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                           this.UIStyleComboBox,
                                                                                           this.UIStyleLabel,
                                                                                           this.label1,
                                                                                           this.StyleListBox,
                                                                                           this.BrowseBtn});
            this.StyleSheetPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.StyleSheetPanel.Name = "StyleSheetPanel";
            this.StyleSheetPanel.Size = new System.Drawing.Size(168, 288);
            this.StyleSheetPanel.TabIndex = 0;
            // 
            // UIStyleComboBox
            // 
            this.UIStyleComboBox.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.UIStyleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.UIStyleComboBox.Items.AddRange(new object[] {
                                                                 "UIStyle.WindowsClassic",
                                                                 "UIStyle.WindowsXP",
                                                                 "UIStyle.System"});
            this.UIStyleComboBox.Location = new System.Drawing.Point(8, 264);
            this.UIStyleComboBox.Name = "UIStyleComboBox";
            this.UIStyleComboBox.Size = new System.Drawing.Size(152, 21);
            this.UIStyleComboBox.TabIndex = 10;
            this.UIStyleComboBox.SelectedIndexChanged += new System.EventHandler(this.UIStyleComboBox_SelectedIndexChanged);
            // 
            // UIStyleLabel
            // 
            this.UIStyleLabel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.UIStyleLabel.Location = new System.Drawing.Point(8, 248);
            this.UIStyleLabel.Name = "UIStyleLabel";
            this.UIStyleLabel.Size = new System.Drawing.Size(152, 16);
            this.UIStyleLabel.TabIndex = 9;
            this.UIStyleLabel.Text = "Sample Grid UI Style:";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(152, 16);
            this.label1.TabIndex = 5;
            this.label1.Text = "Available style sheets:";
            // 
            // StyleListBox
            // 
            this.StyleListBox.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left));
            this.StyleListBox.Location = new System.Drawing.Point(8, 24);
            this.StyleListBox.Name = "StyleListBox";
            this.StyleListBox.Size = new System.Drawing.Size(152, 186);
            this.StyleListBox.TabIndex = 8;
            this.StyleListBox.SelectedIndexChanged += new System.EventHandler(this.StyleListBox_SelectedIndexChanged);
            // 
            // BrowseBtn
            // 
            this.BrowseBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.BrowseBtn.Location = new System.Drawing.Point(8, 216);
            this.BrowseBtn.Name = "BrowseBtn";
            this.BrowseBtn.Size = new System.Drawing.Size(152, 23);
            this.BrowseBtn.TabIndex = 7;
            this.BrowseBtn.Text = "Browse XML files...";
            this.BrowseBtn.Click += new System.EventHandler(this.BrowseBtn_Click);
            // 
            // OkBtn
            // 
            this.OkBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.OkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkBtn.Location = new System.Drawing.Point(408, 296);
            this.OkBtn.Name = "OkBtn";
            this.OkBtn.TabIndex = 6;
            this.OkBtn.Text = "&OK";
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(485, 296);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.TabIndex = 5;
            this.CancelBtn.Text = "&Cancel";
            // 
            // MainPanel
            // 
            this.MainPanel.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.MainPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                    this.StyleSheetPanel});
            this.MainPanel.Name = "MainPanel";
            this.MainPanel.Size = new System.Drawing.Size(568, 288);
            this.MainPanel.TabIndex = 7;
            // 
            // OpenStyleSheetFileDialog
            // 
            this.OpenStyleSheetFileDialog.DefaultExt = "XML";
            this.OpenStyleSheetFileDialog.Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*";
            this.OpenStyleSheetFileDialog.Title = "Select XML Style Sheet file to open";
            // 
            // label2
            // 
            this.label2.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.label2.Location = new System.Drawing.Point(8, 296);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(392, 24);
            this.label2.TabIndex = 9;
            this.label2.Text = "Click OK to apply the selected style sheet to your grid and all detailed grids.";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // StyleEditor
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(568, 326);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.MainPanel,
                                                                          this.OkBtn,
                                                                          this.CancelBtn,
                                                                          this.label2});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "StyleEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Apply Style Sheet";
            this.Load += new System.EventHandler(this.StyleEditor_Load);
            this.StyleSheetPanel.ResumeLayout(false);
            this.MainPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Order matters here: controls get their initial state, the grid is placed, templates and
        /// sections are filled, and only then is the data bound and the style list built, since
        /// binding and list selection both act on the finished grid.
        /// </summary>
        private void StyleEditor_Load(object sender, System.EventArgs e)
        {
            // Setting the index fires UIStyleComboBox_SelectedIndexChanged, which sets the grid's
            // UIStyle to WindowsClassic before the grid is shown.
            this.UIStyleComboBox.SelectedIndex = 0;

            this.m_grid.Dock = DockStyle.Fill;
            this.m_grid.BorderStyle = BorderStyle.FixedSingle;
            this.m_grid.AllowDrop = true;
            this.m_grid.ReadOnly = true;

            // The grid is added after StyleSheetPanel, which docks left; BringToFront puts the
            // Fill-docked grid last in docking order, so it takes only the space the panel leaves.
            this.MainPanel.Controls.Add( this.m_grid );
            this.m_grid.BringToFront();

            // populate the grid with states and dummy rows in all sections
            // to make the sample look better
            m_grid.Title = "States";

            // Placeholder text rows, one per section, so each section shows up in the preview and
            // picks up the style sheet's look for that section.
            TextRow fixedHeaderRow1 = new TextRow( "Rows in Fixed Header section" );
            TextRow headerRow1      = new TextRow( "Rows in Grid Header section" );
            TextRow groupHeaderRow1 = new TextRow( "Rows in Group Header section" );
            TextRow groupFooterRow1 = new TextRow( "Rows in Group Footer section" );
            TextRow footerRow1      = new TextRow( "Rows in Grid Footer section" );
            TextRow fixedFooterRow1 = new TextRow( "Rows in Fixed Footer section" );

            GroupByRow groupByRow = new GroupByRow();
            GroupManagerRow groupManagerRow = new GroupManagerRow();
            // Grouping by Country splits the sample into two groups, USA and Canada; the Country
            // column is then hidden because the group already shows it.
            Group group = new Group();
            group.GroupBy = "Country";

            ColumnManagerRow columnManagerRow = new ColumnManagerRow();
            DataRow dataRow = new DataRow();

            m_grid.FixedHeaderRows.Add( groupByRow );
            m_grid.FixedHeaderRows.Add( columnManagerRow );
            m_grid.FixedHeaderRows.Add( m_mainInsertionRow );
            m_grid.FixedHeaderRows.Add( fixedHeaderRow1 );

            m_grid.HeaderRows.Add( headerRow1 );

            group.HeaderRows.Add( groupManagerRow );
            group.HeaderRows.Add( groupHeaderRow1 );

            // The template from which each bound item's data row is built; it and the group and
            // detail templates must be in place before DataSource is set.
            m_grid.DataRowTemplate = dataRow;

            group.FooterRows.Add( groupFooterRow1 );
            m_grid.GroupTemplates.Add( group );

            m_grid.FooterRows.Add( footerRow1 );
            m_grid.FixedFooterRows.Add( fixedFooterRow1 );

            // Detail grid setup runs in a try; if any step throws, the detail preview is dropped
            // and the UI style label and combo box are disabled.
            DetailGrid detailGrid = null;
            try
            {
                detailGrid = new DetailGrid();
                InsertionRow detailGridInsertionRow = new InsertionRow();
                TextRow detailHeaderRow1 = new TextRow( "Rows in Detail Header section" );
                TextRow detailFooterRow1 = new TextRow( "Rows in Detail Footer section" );

                detailGrid.HeaderRows.Add( detailGridInsertionRow );
                detailGrid.HeaderRows.Add( detailHeaderRow1 );
                detailGrid.FooterRows.Add( detailFooterRow1 );
                m_grid.DetailGridTemplates.Add( detailGrid );

                // Names the member of each sample item that supplies the detail rows, here the
                // nested city arrays.
                detailGrid.DataMember = "Cities";
            }
            catch
            {
                detailGrid = null;
                this.UIStyleLabel.Enabled = false;
                this.UIStyleComboBox.Enabled = false;
            }

            this.m_grid.DataSource = this.m_sampleData;

            // Swaps the template for the live detail grid of the first data row, so the column
            // order and sort below apply to that single instance, not to the template in
            // DetailGridTemplates.
            if( detailGrid != null )
                detailGrid = ((ReadOnlyDataRowList)this.m_grid.DataRows)[0].DetailGrids[0];

            (this.m_grid.Columns[ "Country" ]).Visible = false;
            this.m_grid.Columns[ "State" ].VisibleIndex = 0;
            this.m_grid.Columns[ "State" ].Title = "State/Province";
            this.m_grid.Columns[ "Population" ].VisibleIndex = 1;
            this.m_grid.Columns[ "Capital" ].VisibleIndex = 2;

            if( detailGrid != null )
            {
                detailGrid.Columns[ "City" ].VisibleIndex = 0;
                detailGrid.Columns[ "Population" ].VisibleIndex = 1;
                detailGrid.Columns[ "Capital" ].VisibleIndex = 2;
            }

            // The main grid is sorted on Population, and the same sort entry is added to the first
            // row's detail grid.
            this.m_grid.SortedColumns.Add( "Population", false );
            if( detailGrid != null )
                detailGrid.SortedColumns.Add( "Population", false );

            this.m_grid.Paint += new PaintEventHandler( m_grid_Paint );

            // Each public static property of StyleSheet becomes one list item; if a getter throws
            // or returns something that is not a StyleSheet, the message is shown once and the
            // loop stops, keeping the items added so far.
            PropertyInfo[] styleSheetProperties = typeof( Xceed.Grid.StyleSheet ).GetProperties( BindingFlags.Public | BindingFlags.Static );
            // Property getters take no arguments, so the same empty array serves every Invoke
            // call.
            object[] invokeParameters = new object[0];
            StyleListItem defaultStyle = null;
            foreach( PropertyInfo property in styleSheetProperties )
            {
                try
                {
                    Xceed.Grid.StyleSheet styleSheet = (Xceed.Grid.StyleSheet)property.GetGetMethod().Invoke( null, invokeParameters );
                    StyleListItem item = new StyleListItem( property.Name, styleSheet );
                    this.StyleListBox.Items.Add( item );

                    // The item whose display text is "Default" is remembered so it can be
                    // preselected after the loop.
                    if( item.ToString() == "Default" )
                        defaultStyle = item;
                }
                catch
                {
                    MessageBox.Show( this.Parent, "Cannot display predefined style sheets. Your Xceed.Grid.DLL assembly is not located in the Global Assembly Cache.\n\nSince Visual Studio .NET is working with a dynamically loaded Xceed.Grid assembly, the XML Serializer does not have the privileges to create new StyleSheet instances." );
                    break;
                }
            }

            // Setting the index fires StyleListBox_SelectedIndexChanged, which applies the Default
            // sheet to the preview; without a Default item nothing is selected or applied.
            if( defaultStyle != null )
                this.StyleListBox.SelectedIndex = this.StyleListBox.Items.IndexOf( defaultStyle );
        }

        /// <summary>
        /// Writes each row's type name, right-aligned, over the preview, visiting sections in the
        /// same top-to-bottom order the grid uses; one StringFormat is shared for the whole pass
        /// and disposed at the end.
        /// </summary>
        private void m_grid_Paint( object sender, PaintEventArgs e)
        {
            using( StringFormat format = new StringFormat( StringFormatFlags.NoWrap ) )
            {
                format.Alignment = StringAlignment.Far;


                foreach( Xceed.Grid.Row fixedHeaderRow in m_grid.FixedHeaderRows )
                    this.PaintRow( fixedHeaderRow, e, format );

                foreach( Xceed.Grid.Row headerRow in m_grid.HeaderRows )
                    this.PaintRow( headerRow, e, format );

                // Groups are walked recursively for their header and footer rows; the data rows
                // inside them are drawn by the DataRows loop below.
                foreach( Xceed.Grid.Group group in m_grid.Groups )
                    this.PaintGroup( group, e, format );

                foreach( Xceed.Grid.DataRow dataRow in m_grid.DataRows )
                {
                    this.PaintRow( dataRow, e, format );

                    // Each data row's detail grids are drawn right after the row, recursing into
                    // deeper detail levels.
                    foreach( Xceed.Grid.DetailGrid detailGrid in dataRow.DetailGrids )
                        this.PaintDetailGrid( detailGrid, e, format );
                }

                foreach( Xceed.Grid.Row footerRow in m_grid.FooterRows )
                    this.PaintRow( footerRow, e, format );

                foreach( Xceed.Grid.Row fixedFooterRow in m_grid.FixedFooterRows )
                    this.PaintRow( fixedFooterRow, e, format );
            }
        }

        /// <summary>
        /// Mirrors m_grid_Paint for one detail grid and calls itself for detail grids of its data
        /// rows, so recursion depth follows the depth of the bound data.
        /// </summary>
        private void PaintDetailGrid( Xceed.Grid.DetailGrid detailGrid, PaintEventArgs e, StringFormat format)
        {
            foreach( Xceed.Grid.Row detailHeaderRow in detailGrid.HeaderRows )
                this.PaintRow( detailHeaderRow, e, format );

            foreach( Xceed.Grid.Group detailGroup in detailGrid.Groups )
                this.PaintGroup( detailGroup, e, format );

            foreach( Xceed.Grid.DataRow detailDataRow in detailGrid.DataRows )
            {
                this.PaintRow( detailDataRow, e, format );

                foreach( Xceed.Grid.DetailGrid detailDetailGrid in detailDataRow.DetailGrids )
                    this.PaintDetailGrid( detailDetailGrid, e, format );
            }

            foreach( Xceed.Grid.Row detailFooterRow in detailGrid.FooterRows )
                this.PaintRow( detailFooterRow, e, format );
        }

        /// <summary>
        /// Draws a group's header rows, then any nested groups recursively, then its footer rows.
        /// </summary>
        private void PaintGroup( Xceed.Grid.Group group, PaintEventArgs e, StringFormat format )
        {
            foreach( Xceed.Grid.Row groupHeaderRow in group.HeaderRows )
                this.PaintRow( groupHeaderRow, e, format );

            foreach( Xceed.Grid.Group subGroup in group.Groups )
                this.PaintGroup( subGroup, e, format );

            foreach( Xceed.Grid.Row groupFooterRow in group.FooterRows )
                this.PaintRow( groupFooterRow, e, format );
        }

        /// <summary>
        /// Rows with empty Bounds are skipped; for the others the label box spans the full display
        /// width at the row's Y. For example, Y=40, Height=18 and a display width of 400 give
        /// (0,40,400,18), so the text ends at the grid's right edge.
        /// </summary>
        private void PaintRow( Xceed.Grid.Row row, PaintEventArgs e, StringFormat format )
        {
            Rectangle bounds = row.Bounds;

            if( bounds.IsEmpty )
                return;

            bounds = new Rectangle( 0, row.Bounds.Y, m_grid.DisplayRectangle.Width, row.Height );
            e.Graphics.DrawString( "(" + row.GetType().Name + ")", this.Font, Brushes.RosyBrown, bounds, format );
        }

        /// <summary>
        /// The cases depend on the item order set in InitializeComponent, so reordering or adding
        /// items needs matching case changes; any exception from setting UIStyle is ignored and
        /// leaves the previous style.
        /// </summary>
        private void UIStyleComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                switch( this.UIStyleComboBox.SelectedIndex )
                {
                    case 0: // UIStyle.WindowsClassic
                        this.m_grid.UIStyle = UIStyle.WindowsClassic;
                        break;
                    case 1: // UIStyle.WindowsXP
                        this.m_grid.UIStyle = UIStyle.WindowsXP;
                        break;
                    case 2: // UIStyle.System
                        this.m_grid.UIStyle = UIStyle.System;
                        break;
                    default:
                        break;
                }
            }
            catch
            {
            }
        }

        private void StyleListBox_SelectedIndexChanged( object sender, System.EventArgs e )
        {
            // The index is -1 when the selection is cleared, for example when Browse removes the
            // selected item before re-adding it.
            if( this.StyleListBox.SelectedIndex < 0 )
                return;

            // A direct cast is used because the list only ever receives StyleListItem objects,
            // from the Load loop and from Browse.
            StyleListItem item = (StyleListItem)this.StyleListBox.Items[this.StyleListBox.SelectedIndex];

            // apply the selected stylesheet on the sample grid and all detail grids.
            this.m_grid.ApplyStyleSheet( item.StyleSheet );
            // The sheet is also pushed into every detail grid explicitly, walking all data rows of
            // the main grid.
            this.ApplyStyleSheetToDetails( this.m_grid.DataRows, item.StyleSheet );
        }

        /// <summary>
        /// Depth-first: each detail grid gets the sheet, and then the same walk runs on its own
        /// data rows, reaching every detail level.
        /// </summary>
        private void ApplyStyleSheetToDetails( Xceed.Grid.Collections.DataRowList dataRows, StyleSheet styleSheet )
        {
            foreach( DataRow dataRow in dataRows )
            {
                foreach( DetailGrid detailGrid in dataRow.DetailGrids )
                {
                    detailGrid.ApplyStyleSheet( styleSheet );
                    this.ApplyStyleSheetToDetails( detailGrid.DataRows, styleSheet );
                }
            }
        }

        private void BrowseBtn_Click( object sender, System.EventArgs e )
        {
            // Only an OK result from the file dialog loads anything; a cancelled file dialog
            // leaves the list and the preview unchanged.
            if( this.OpenStyleSheetFileDialog.ShowDialog( this ) == DialogResult.OK )
            {
                // load the StyleSheet from the file
                try
                {
                    // A failure to load or deserialize the file goes to the catch below, and the
                    // list is left as it was.
                    StyleSheet styleSheet = StyleSheet.Load( this.OpenStyleSheetFileDialog.FileName );

                    // make a unique item
                    StyleListItem item = new StyleListItem( "FILE: " + Path.GetFileName( this.OpenStyleSheetFileDialog.FileName ), styleSheet );
                    // Matching is by displayed file name only, so "a\Blue.xml" and then
                    // "b\Blue.xml" both show as "FILE: Blue.xml", and the second one replaces the
                    // first.
                    int existingItemIndex = this.StyleListBox.FindStringExact( item.ToString() );

                    if( existingItemIndex != -1 )
                        this.StyleListBox.Items.RemoveAt( existingItemIndex );

                    // add the item
                    this.StyleListBox.Items.Add( item );
                    // Selecting the new item fires StyleListBox_SelectedIndexChanged, which
                    // applies the loaded sheet to the preview at once.
                    this.StyleListBox.SelectedItem = item;
                }
                catch
                {
                    MessageBox.Show( this, "Could not load selected XML Style Sheet file.\n\nIf your Xceed.Grid.dll assembly is not located in the Global Assembly Cache, the XML Serializer does not have the privileges to create new StyleSheet instances in design mode." );
                }
            }
        }

        #region Utility functions

        /// <summary>
        /// Centers the form first, then overrides with the saved bounds when a well-formed value
        /// exists, then re-centers if the form is mostly off the working area. A parse error in the
        /// saved value skips the rest, leaving the form centered.
        /// </summary>
        private void RestorePosition( Control parentControl )
        {
            using( RegistryKey key = Registry.CurrentUser.OpenSubKey( GridControlDesigner.RegistryDesignerPath ) )
            {
                try
                {
                    // center parent to the screen working space by default
                    CenterToScreen();

                    if( key != null )
                    {
                        string restoredLocationString = key.GetValue( StyleEditor.RectangleRegistryValueName ) as string;

                        if( restoredLocationString != null )
                        {
                            string[] numbers = restoredLocationString.Split( new char[] { ',' } );
                            // Any value that does not split into exactly four parts is ignored,
                            // and the centered position is kept.
                            if( numbers.Length == 4 )
                            {
                                int x = int.Parse( numbers[0], System.Globalization.CultureInfo.InvariantCulture );
                                int y = int.Parse( numbers[1], System.Globalization.CultureInfo.InvariantCulture );
                                int width = int.Parse( numbers[2], System.Globalization.CultureInfo.InvariantCulture );
                                int height = int.Parse( numbers[3], System.Globalization.CultureInfo.InvariantCulture );

                                this.Bounds = new Rectangle( x, y, width, height );
                                // The form scales itself as it loads; the saved size, scaled
                                // already, is applied again after that.
                                this.Load += delegate { this.Size = new Size( width, height ); };
                            }
                        }
                    }

                    // check if this editor intersects the screen/
                    Rectangle screenBounds = Rectangle.Empty;
                    // With an owner control, the working area of the monitor containing that
                    // control is used; without one, the primary screen's working area is used.
                    if( parentControl != null )
                        screenBounds = Screen.GetWorkingArea( parentControl );
                    else
                        screenBounds = Screen.PrimaryScreen.WorkingArea;

                    // Only the top-left quarter of the form must lie inside the working area. For
                    // example, with an area of 1920x1040 and bounds (1700,100,600,400), the
                    // quarter (1700,100,300,200) ends at x=2000, so the form is re-centered.
                    Rectangle desiredSubRectangle = this.DesktopBounds;
                    desiredSubRectangle.Width /= 2;
                    desiredSubRectangle.Height /= 2;

                    if( !screenBounds.Contains( desiredSubRectangle ) )
                    {
                        this.CenterToScreen();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes the current Bounds as invariant-culture text, for example (120,80,584,364)
        /// becomes "120,80,584,364", creating the designer key if it is missing. Registry errors
        /// are ignored.
        /// </summary>
        private void SavePosition()
        {
            RegistryKey key = null;

            try
            {
                key = Registry.CurrentUser.OpenSubKey( GridControlDesigner.RegistryDesignerPath, true );
                if( key == null )
                    key = Registry.CurrentUser.CreateSubKey( GridControlDesigner.RegistryDesignerPath );

                Rectangle storeRect = this.Bounds;
                string storeRectString = storeRect.X.ToString( System.Globalization.CultureInfo.InvariantCulture )
                    + "," + storeRect.Y.ToString( System.Globalization.CultureInfo.InvariantCulture )
                    + "," + storeRect.Width.ToString( System.Globalization.CultureInfo.InvariantCulture )
                    + "," + storeRect.Height.ToString( System.Globalization.CultureInfo.InvariantCulture );

                key.SetValue( StyleEditor.RectangleRegistryValueName, storeRectString );
            }
            catch
            {
            }

            // The key is closed outside the try, so it is also released when SetValue throws.
            if( key != null )
                key.Close();
        }

        #endregion Utility functions
    }
}
