using System;

namespace Xceed.Grid.Design
{
  /// <summary>
  /// Column manager row of the designer's own grid; its cells carry the column selection tabs.
  /// </summary>
  internal class ColumnManagerRowEditor : ColumnManagerRow
  {
    public ColumnManagerRowEditor()
      : base()
    {
    }

    protected ColumnManagerRowEditor( ColumnManagerRowEditor template )
      : base( template )
    {
    }

    protected override Row CreateInstance()
    {
      return new ColumnManagerRowEditor( this );
    }

    protected override Cell CreateCell( Column parentColumn )
    {
      return new ColumnManagerCellEditor( parentColumn );
    }
  }
}
