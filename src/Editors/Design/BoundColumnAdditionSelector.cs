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
      this.listBoxFields = new System.Windows.Forms.ListBox();
      this.listBoxFields.Name = "listBoxFields";
      this.listBoxFields.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
      ColumnRemovalSelector.InitializeListDialog( this, this.listBoxFields, "Select the fields to add as columns:", "Add Bound Columns" );
    }

    #endregion

    #region Attributes

    private System.Windows.Forms.ListBox listBoxFields;

    #endregion
  }
}
