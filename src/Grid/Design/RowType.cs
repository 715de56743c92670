/*
 * Seven row kinds, from None through the column and group managers.
 */
namespace Xceed.Grid.Design
{
  internal enum RowType
  {
    None,
    Text,
    Value,
    Insertion,
    Spacer,
    ColumnManager,
    GroupManager,
  };
}
