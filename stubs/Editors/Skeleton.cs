// Stand-in of the editors runtime library. Skeleton.
namespace Xceed.Editors
{
  public class Licenser
  {
  }

  public class WinTextBox : Xceed.UI.ThemedControl
  {
  }

  public class WinComboBox : WinTextBox
  {
  }

  public class WinButton : Xceed.UI.ThemedControl
  {
  }

  public class WinPanel : Xceed.UI.ThemedControl
  {
  }

  public class WinNumericTextBox : WinTextBox
  {
  }

  public class ColumnInfo
  {
  }

  public class ComboBoxItem
  {
  }

  public enum ColumnSortDirection
  {
  }

  public enum ButtonType
  {
  }

  public enum ButtonImageType
  {
  }

  public enum ButtonBackgroundImageType
  {
  }

}
