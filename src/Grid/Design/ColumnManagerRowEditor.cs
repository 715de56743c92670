namespace Xceed.Grid.Design
{
  /// <summary>
  /// Column manager row of the designer's own grid; its cells carry the column selection tabs, and
  /// its row selector selects and moves it as those of the other rows do.
  /// </summary>
  internal class ColumnManagerRowEditor : ColumnManagerRow
  {
    public ColumnManagerRowEditor()
      : base( new DesignRowSelector() )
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
