using System.Windows.Forms;

namespace Xceed.Editors.Design
{
  /// <summary>
  /// Dialog of the items dialog that lists the column titles with a check box each; the checked
  /// ones are the columns to remove.
  /// </summary>
  internal class ColumnRemovalSelector : Form
  {
    #region Constructors

    public ColumnRemovalSelector()
    {
      InitializeComponent();
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// The listed column titles, in the order they were added.
    /// </summary>
    public CheckedListBox.ObjectCollection Items
    {
      get
      {
        return checkedListBoxColumns.Items;
      }
    }

    #endregion

    #region Public Methods

    public void Clear()
    {
      checkedListBoxColumns.Items.Clear();
    }

    public void Add( string title )
    {
      checkedListBoxColumns.Items.Add( title );
    }

    /// <summary>
    /// Tells whether the given listed title was checked for removal.
    /// </summary>
    public bool ShouldRemove( object item )
    {
      return checkedListBoxColumns.CheckedItems.Contains( item );
    }

    #endregion

    #region Private Methods

    private void InitializeComponent()
    {
      this.labelPrompt = new System.Windows.Forms.Label();
      this.checkedListBoxColumns = new System.Windows.Forms.CheckedListBox();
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
      this.labelPrompt.Text = "Check the columns to remove:";
      this.labelPrompt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // checkedListBoxColumns
      // 
      this.checkedListBoxColumns.CheckOnClick = true;
      this.checkedListBoxColumns.Dock = System.Windows.Forms.DockStyle.Fill;
      this.checkedListBoxColumns.IntegralHeight = false;
      this.checkedListBoxColumns.Name = "checkedListBoxColumns";
      this.checkedListBoxColumns.TabIndex = 10;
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
      // ColumnRemovalSelector
      // 
      this.AcceptButton = this.btnOK;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size( 274, 300 );
      this.Controls.Add( this.checkedListBoxColumns );
      this.Controls.Add( this.labelPrompt );
      this.Controls.Add( this.buttonPanel );
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.MinimumSize = new System.Drawing.Size( 200, 200 );
      this.Name = "ColumnRemovalSelector";
      this.Padding = new System.Windows.Forms.Padding( 5, 0, 5, 0 );
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Remove Columns";
      this.buttonPanel.ResumeLayout( false );
      this.ResumeLayout( false );
    }

    #endregion

    #region Attributes

    private System.Windows.Forms.Label labelPrompt;
    private System.Windows.Forms.CheckedListBox checkedListBoxColumns;
    private System.Windows.Forms.Panel buttonPanel;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;

    #endregion
  }
}
