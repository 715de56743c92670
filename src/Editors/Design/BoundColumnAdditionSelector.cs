using System.Windows.Forms;

namespace Xceed.Editors.Design
{
  /// <summary>
  /// Dialog of the items dialog that lists the data source's fields not yet shown as columns; the
  /// selected ones are added as bound columns.
  /// </summary>
  internal class BoundColumnAdditionSelector : Form
  {
    #region Constructors

    public BoundColumnAdditionSelector()
    {
      InitializeComponent();
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// The fields chosen, as the objects that were added.
    /// </summary>
    public ListBox.SelectedObjectCollection SelectedItems
    {
      get
      {
        return listBoxFields.SelectedItems;
      }
    }

    #endregion

    #region Public Methods

    public void Clear()
    {
      listBoxFields.Items.Clear();
    }

    /// <summary>
    /// Lists a field; the list shows the item's text.
    /// </summary>
    public void Add( object field )
    {
      listBoxFields.Items.Add( field );
    }

    #endregion

    #region Private Methods

    private void InitializeComponent()
    {
      this.labelPrompt = new System.Windows.Forms.Label();
      this.listBoxFields = new System.Windows.Forms.ListBox();
      this.buttonPanel = new System.Windows.Forms.Panel();
      this.btnOK = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.buttonPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelPrompt
      // 
      this.labelPrompt.Dock = System.Windows.Forms.DockStyle.Top;
      this.labelPrompt.Name = "labelPrompt";
      this.labelPrompt.Size = new System.Drawing.Size( 264, 24 );
      this.labelPrompt.Text = "Select the fields to add as columns:";
      this.labelPrompt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // listBoxFields
      // 
      this.listBoxFields.Dock = System.Windows.Forms.DockStyle.Fill;
      this.listBoxFields.IntegralHeight = false;
      this.listBoxFields.Name = "listBoxFields";
      this.listBoxFields.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
      this.listBoxFields.TabIndex = 10;
      // 
      // buttonPanel
      // 
      this.buttonPanel.Controls.Add( this.btnOK );
      this.buttonPanel.Controls.Add( this.btnCancel );
      this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.buttonPanel.Name = "buttonPanel";
      this.buttonPanel.Size = new System.Drawing.Size( 264, 36 );
      // 
      // btnOK
      // 
      this.btnOK.Anchor = ( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnOK.Location = new System.Drawing.Point( 98, 6 );
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size( 80, 24 );
      this.btnOK.TabIndex = 20;
      this.btnOK.Text = "OK";
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point( 184, 6 );
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size( 80, 24 );
      this.btnCancel.TabIndex = 30;
      this.btnCancel.Text = "Cancel";
      // 
      // BoundColumnAdditionSelector
      // 
      this.AcceptButton = this.btnOK;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size( 274, 300 );
      this.Controls.Add( this.listBoxFields );
      this.Controls.Add( this.labelPrompt );
      this.Controls.Add( this.buttonPanel );
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.MinimumSize = new System.Drawing.Size( 200, 200 );
      this.Name = "BoundColumnAdditionSelector";
      this.Padding = new System.Windows.Forms.Padding( 5, 0, 5, 0 );
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Add Bound Columns";
      this.buttonPanel.ResumeLayout( false );
      this.ResumeLayout( false );
    }

    #endregion

    #region Attributes

    private System.Windows.Forms.Label labelPrompt;
    private System.Windows.Forms.ListBox listBoxFields;
    private System.Windows.Forms.Panel buttonPanel;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;

    #endregion
  }
}
