// Stand-in of the grid runtime library's small types: enums, event data, the designer attribute
// and the licenser. The licenser keeps no licence: Unlock checks nothing and grants nothing.
using System;

namespace Xceed.Grid
{
  public enum RowLocation
  {
    None,
    FixedHeader,
    Header,
    Footer,
    FixedFooter,
    FixedTop,
    FixedBottom,
    InHeader,
    InFooter,
    TopOfMargin,
    BottomOfMargin,
    BottomFixedHeader,
    BottomFixedFooter
  }

  public enum ScrollDirection { Up, Down, PageLeft, FirstRow }
  public enum AutoHeightMode { None, AllContent }
  public enum HorizontalDirection { Left, Right }
  public enum VerticalDirection { Up, Down }
  public enum UIVirtualizationMode { None, Rows }
  public enum SortDirection { None, Ascending, Descending }
  public enum ColumnWidthAdjustment { None, FixedUseAll }

  [Flags]
  public enum ErrorBehaviors
  {
    None = 0,
    ShowErrorIcon = 1,
    ShowErrorText = 2,
    CancelEdit = 4
  }

  public class AddingDataRowEventArgs : EventArgs
  {
    private readonly DataRow m_dataRow;

    public AddingDataRowEventArgs( DataRow dataRow )
    {
      m_dataRow = dataRow;
    }

    public DataRow DataRow
    {
      get { return m_dataRow; }
    }
  }

  public delegate void AddingDataRowEventHandler( object sender, AddingDataRowEventArgs e );

  /// <summary>
  /// Marks the properties whose value the designer copies to its own display of the grid.
  /// </summary>
  [AttributeUsage( AttributeTargets.Property )]
  public sealed class ApplyToDesignerAttribute : Attribute
  {
    public static readonly ApplyToDesignerAttribute Yes = new ApplyToDesignerAttribute( true );
    public static readonly ApplyToDesignerAttribute No = new ApplyToDesignerAttribute( false );
    public static readonly ApplyToDesignerAttribute Default = No;

    private readonly bool m_apply;

    public ApplyToDesignerAttribute( bool apply )
    {
      m_apply = apply;
    }

    public override bool Equals( object obj )
    {
      ApplyToDesignerAttribute other = obj as ApplyToDesignerAttribute;
      return ( other != null ) && ( other.m_apply == m_apply );
    }

    public override int GetHashCode()
    {
      return m_apply.GetHashCode();
    }

    public override bool IsDefaultAttribute()
    {
      return this.Equals( Default );
    }
  }

  public sealed class Licenser
  {
    private Licenser()
    {
    }

    public static void Unlock()
    {
    }
  }
}
