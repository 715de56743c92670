using System.Drawing;
using Xceed.Utils.Drawing;
using Xunit;

namespace Tests
{
  public class DrawingTests
  {
    [Fact]
    public void MergeWeighsTheFirstColourAgainstTheSecond()
    {
      Color merged = XceedColor.Merge( Color.FromArgb( 200, 100, 0 ), 0.3, Color.FromArgb( 0, 100, 250 ) );

      Assert.Equal( Color.FromArgb( 60, 100, 175 ).ToArgb(), merged.ToArgb() );
    }
  }
}
