// Stand-in of the grid runtime library's gradient maps. Skeleton.
namespace Xceed.Grid
{
  public class GradientMap
  {
  }
  public class GradientStop
  {
  }
  public class GradientStopList : System.Collections.CollectionBase
  {
  }
}
