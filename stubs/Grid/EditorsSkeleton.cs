// Stand-in of the grid's cell editors. Skeleton.
namespace Xceed.Grid.Editors
{
  public class ComboBoxEditor
  {
  }

  public class NumericEditor
  {
  }

  public class GridNumericTextBox
  {
  }

}
