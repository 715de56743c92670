/*
 * Maps a ColumnInfo onto a grid column: the passed column is reused only when both its data type
 * and field name match, otherwise a new column is built.
 */
using System.ComponentModel.Design.Serialization;

using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Design;

namespace Xceed.Editors.Design
{
  internal abstract class ColumnConverter
  {
    public static Grid.Column ColumnInfoToColumn( ColumnInfo columnInfo, Grid.Column column )
    {
      if( columnInfo.DataType != column.DataType || column.FieldName != columnInfo.Name )
        column = new Column( columnInfo.Name, columnInfo.DataType );

      column.SortDirection = columnInfo.SortDirection;
      column.Width = columnInfo.Width;
      // Design-time visibility is stored in Tag.
      column.Tag = columnInfo.GetDesignTimeVisibility();

      return column;
    }
  }
}
