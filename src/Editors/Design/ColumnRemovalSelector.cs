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
      this.checkedListBoxColumns = new System.Windows.Forms.CheckedListBox();
      this.checkedListBoxColumns.CheckOnClick = true;
      this.checkedListBoxColumns.Name = "checkedListBoxColumns";
      ColumnRemovalSelector.InitializeListDialog( this, this.checkedListBoxColumns, "Check the columns to remove:", "Remove Columns" );
    }

    /// <summary>
    /// Lays out a dialog of the items dialog: a prompt above a list that fills it, and OK and
    /// Cancel buttons below.
    /// </summary>
    internal static void InitializeListDialog( Form dialog, ListBox listBox, string prompt, string title )
    {
      Label labelPrompt = new Label();
      Panel buttonPanel = new Panel();
      Button btnOK = new Button();
      Button btnCancel = new Button();
      dialog.SuspendLayout();

      labelPrompt.Dock = DockStyle.Top;
      labelPrompt.Name = "labelPrompt";
      labelPrompt.Size = new System.Drawing.Size( 264, 24 );
      labelPrompt.Text = prompt;
      labelPrompt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

      listBox.Dock = DockStyle.Fill;
      listBox.IntegralHeight = false;
      listBox.TabIndex = 10;

      btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btnOK.DialogResult = DialogResult.OK;
      btnOK.Location = new System.Drawing.Point( 98, 6 );
      btnOK.Name = "btnOK";
      btnOK.Size = new System.Drawing.Size( 80, 24 );
      btnOK.TabIndex = 20;
      btnOK.Text = "OK";

      btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btnCancel.DialogResult = DialogResult.Cancel;
      btnCancel.Location = new System.Drawing.Point( 184, 6 );
      btnCancel.Name = "btnCancel";
      btnCancel.Size = new System.Drawing.Size( 80, 24 );
      btnCancel.TabIndex = 30;
      btnCancel.Text = "Cancel";

      buttonPanel.Size = new System.Drawing.Size( 264, 36 );
      buttonPanel.Controls.Add( btnOK );
      buttonPanel.Controls.Add( btnCancel );
      buttonPanel.Dock = DockStyle.Bottom;
      buttonPanel.Name = "buttonPanel";

      dialog.AcceptButton = btnOK;
      dialog.CancelButton = btnCancel;
      dialog.ClientSize = new System.Drawing.Size( 274, 300 );
      dialog.Controls.Add( listBox );
      dialog.Controls.Add( labelPrompt );
      dialog.Controls.Add( buttonPanel );
      dialog.FormBorderStyle = FormBorderStyle.SizableToolWindow;
      dialog.MinimumSize = new System.Drawing.Size( 200, 200 );
      dialog.Name = dialog.GetType().Name;
      dialog.Padding = new Padding( 5, 0, 5, 0 );
      dialog.ShowInTaskbar = false;
      dialog.StartPosition = FormStartPosition.CenterParent;
      dialog.Text = title;
      dialog.ResumeLayout( false );
    }

    #endregion

    #region Attributes

    private System.Windows.Forms.CheckedListBox checkedListBoxColumns;

    #endregion
  }
}
