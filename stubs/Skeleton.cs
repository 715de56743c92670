// Stand-in of the grid runtime library. Skeleton, filled type by type.
namespace Xceed.Grid
{
  public class GridElement : System.ComponentModel.Component
  {
  }

  public class VisualGridElement : GridElement
  {
    protected virtual void OnMouseDown( System.Windows.Forms.MouseEventArgs e ) { }
    protected virtual void OnMouseUp( System.Windows.Forms.MouseEventArgs e ) { }
    protected virtual void OnMouseMove( System.Windows.Forms.MouseEventArgs e ) { }
    protected virtual void OnMouseEnter( System.EventArgs e ) { }
    protected virtual void OnMouseLeave( System.EventArgs e ) { }
    protected virtual void PaintForeground( GridPaintEventArgs e ) { }
  }

  public class GridElementStyle : System.ComponentModel.Component
  {
  }

  public class VisualGridElementStyle : GridElementStyle
  {
  }

  public class GroupBase : VisualGridElement
  {
  }

  public class Group : GroupBase
  {
  }

  public class DetailGrid : GroupBase
  {
    protected virtual DetailGrid CreateInstance( DetailGrid synchronizationRoot ) { return null; }
  }

  public class Column : VisualGridElement
  {
    protected virtual Column CreateInstance() { return null; }
  }

  public class DataBoundColumn : Column
  {
  }

  public class Row : VisualGridElement
  {
    protected virtual Row CreateInstance() { return null; }
    protected virtual int DefaultHeight { get { return 0; } }
  }

  public class CellRow : Row
  {
  }

  public class DataRow : CellRow
  {
  }

  public class ValueRow : CellRow
  {
  }

  public class TextRow : Row
  {
  }

  public class InsertionRow : CellRow
  {
  }

  public class ColumnManagerRow : CellRow
  {
  }

  public class GroupByRow : Row
  {
    protected virtual void InsertGroupCore( DetailGrid detailGrid, int index, string fieldName ) { }
    protected virtual void MoveGroupCore( DetailGrid detailGrid, int index, int insertAt ) { }
    protected virtual void RemoveGroupCore( DetailGrid detailGrid, int index ) { }
  }

  public class GroupManagerRow : Row
  {
  }

  public class SummaryRow : CellRow
  {
  }

  public class SpacerRow : Row
  {
  }

  public class Cell : VisualGridElement
  {
  }

  public class DataCell : Cell
  {
  }

  public class ValueCell : Cell
  {
  }

  public class InsertionCell : Cell
  {
  }

  public class ColumnManagerCell : Cell
  {
  }

  public class GroupByCell : VisualGridElement
  {
  }

  public class SummaryCell : Cell
  {
  }

  public class RowSelector : VisualGridElement
  {
    protected virtual RowSelector CreateInstance( Row parentRow ) { return null; }
  }

  public class RowSelectorPane : VisualGridElement
  {
  }

  public class GroupMargin : VisualGridElement
  {
  }

  public class FixedColumnSplitter : VisualGridElement
  {
  }

  public class StyleSheet
  {
  }



  public class Borders
  {
  }

  public class GridPaintEventArgs : System.EventArgs
  {
  }

  public class CellValidationErrorEventArgs : System.EventArgs
  {
  }

  public class AddingDataRowEventArgs : System.EventArgs
  {
  }

  public class Licenser
  {
  }

  public class ApplyToDesignerAttribute : System.Attribute
  {
  }


  public enum RowLocation
  {
  }

  public enum ScrollDirection
  {
  }

  public enum AutoHeightMode
  {
  }

  public enum HorizontalDirection
  {
  }

  public enum VerticalDirection
  {
  }

  public enum UIVirtualizationMode
  {
  }

  public enum SortDirection
  {
  }

  public enum ColumnWidthAdjustment
  {
  }

  [System.Flags]
  public enum ErrorBehaviors
  {
  }

  public delegate void CellValidationErrorEventHandler( object sender, CellValidationErrorEventArgs e );
  public delegate void AddingDataRowEventHandler( object sender, AddingDataRowEventArgs e );
}
namespace Xceed.Grid.Collections
{
  public class RowList
  {
  }

  public class CellList
  {
  }

  public class ColumnList
  {
  }

  public class DataRowList
  {
  }

  public class ReadOnlyDataRowList
  {
  }

  public class SortedColumnList
  {
  }

}
namespace Xceed.UI
{
  public enum UIStyle
  {
  }
}
